/*
 * Models playable audio settings. AudioFile holds a name, volume and pitch with binary read and
 * write, and the ME, SE, BGM and BGS subclasses turn the name into a path under Audio/ME,
 * Audio/SE, Audio/BGM or Audio/BGS and call the Sound player. Their play methods scale the stored
 * volume by a percentage from Globals.game_system when it exists, and an empty name stops playback
 * where the class handles it. BGM and BGS remember the last played track in a static last
 * property, which play updates and stop resets to an empty instance.
 */
using System;
using RGSS_XNA;
using System.IO;
using GenericsPlus;

namespace RPG
{
  // Audio file
  public abstract class AudioFile : RubyObject
  {
    public String name;
    public int volume;
    public int pitch;
    public AudioFile(BinaryReader br) { binary_read(br); }
    public override void binary_read(BinaryReader br)
    {
      name = br.ReadString();
      volume = br.ReadInt32();
      pitch = br.ReadInt32();
    }
    public override void binary_write(BinaryWriter bw)
    {
      bw.Write(name);
      bw.Write(volume);
      bw.Write(pitch);
    }
    public AudioFile()
    {
      // Defaults are an empty name with volume and pitch both 100.
      initialize("", 100, 100);
    }
    public AudioFile(String name, int volume) { initialize(name, volume, 100); }
    public AudioFile(String name, int volume, int pitch)
    {
      initialize(name, volume, pitch);
    }
    public void initialize(String name, int volume, int pitch)
    {
      this.name = name;
      this.volume = volume;
      this.pitch = pitch;
    }
    /// <summary>
    /// Writes the same three-field layout as binary_write, so a reader sees an empty name with
    /// volume and pitch 0.
    /// </summary>
    public static void WriteEmpty(BinaryWriter bw)
    {
      bw.Write("");
      bw.Write(0);
      bw.Write(0);
    }
    public abstract void play();
  }

  // Music Effect
  public class ME : AudioFile
  {
    public ME(BinaryReader br) : base(br) { }
    public ME() : base() { }
    public void play_overwritten_from_file_Lannonor_System_Options()
    {
      if (name == "")
      {
        Sound.stop_ME();
      }
      else
      {
        Sound.play_ME("Audio/ME/" + name, volume, pitch);
      }
    }
    public static void stop() { Sound.stop_ME(); }
    public static void fade(int time) { Sound.fade_ME(time); }
    [Overwrite]
    public override void play()
    {
      if (name.Length == 0)
      {
        Sound.stop_ME();
      }
      else
      {
        // Volume is scaled by the ":bgm" setting as a percentage, so volume 80 at setting 50 gives
        // 40; without a game system the stored volume is used.
        int vol = volume; if (Globals.game_system != null) vol = (int)(vol * Globals.game_system.volume(":bgm") * 0.01f);
        Sound.play_ME("Audio/ME/" + name, vol, pitch);
      }
    }
  }

  // Sound Effect
  public class SE : AudioFile
  {
    public SE(BinaryReader br) : base(br) { }
    public SE() : base() { }
    public SE(String name, int volume) : base(name, volume) { }
    public SE(String name, int volume, int pitch) : base(name, volume, pitch) { }
    public void play_overwritten_from_file_Lannonor_System_Options()
    {
      Sound.play_SE("Audio/SE/" + name, volume, pitch);
    }
    public static void stop() { Sound.stop_SE(); }
    [Overwrite]
    public override void play()
    {
      // An empty name is simply skipped here, and unlike the other classes this play does not stop
      // any sound.
      if (name.Length > 0)
      {
        int vol = volume;
        if (Globals.game_system != null) vol = (int)(vol * Globals.game_system.volume(":sfx") * 0.01f);
        Sound.play_SE("Audio/SE/" + name, vol, pitch);
      }
    }
  }

  // Backround Music
  public class BGM : AudioFile
  {
    public BGM(BinaryReader br) : base(br) { }
    public BGM() : base() { }
    public BGM(String name, int volume, int pitch)
    {
      // The folder prefix is removed so play does not add it twice: "Audio/BGM/Town" becomes
      // "Town".
      this.name = name.Replace("Audio/BGM/", "");
      this.volume = volume;
      this.pitch = pitch;
    }
    public override void play()
    {
      // This overload stores the instance itself in last and plays at the stored volume, without
      // the game system scaling that play(int) applies.
      last = this; if (name == "")
        Sound.stop_BGM();
      else
        Sound.play_BGM("Audio/BGM/" + name, volume, pitch);
    }
    // Stop Backround Music
    public static void stop()
    {
      _last = new BGM();
      Sound.stop_BGM();
    }
    // Fade BackroundMusic
    public static void fade(int time) { Sound.bgm_fade(time); }
    // Pause
    public static void pause() { Sound.bgm_pause(); }
    // Unpause
    public static void unpause() { Sound.bgm_unpause(); }
    // Replay
    public void replay() { play(0); }
    // Class variable
    static BGM _last = new BGM();
    public static BGM last { get { return _last; } set { _last = value; } }
    // Play Backround Music
    [Overwrite]
    internal void play(int pos = 0)
    {
      // replay calls this with position 0, and pos is passed to Sound.play_BGM as the start point.
      // last becomes an empty BGM when the name is empty, or the result of clone() otherwise.
      if (name.Length == 0)
      {
        Sound.stop_BGM();
        last = new BGM();
      }
      else
      {
        int vol = volume;
        if (Globals.game_system!=null) vol = (int)(vol * (Globals.game_system.volume(":bgm") * 0.01f));
        Sound.play_BGM("Audio/BGM/" + name, vol, pitch, pos);
        last = (BGM)clone();
      }
    }
  }

  // Background Sound
  public class BGS : AudioFile
  {
    /// <summary>
    /// Unlike BGM, this starts as null and is only set by stop or play.
    /// </summary>
    static BGS _last;
    public BGS() : base() { }
    public BGS(BinaryReader br) : base(br) { }
    public void play_overwritten_from_file_Lannonor_System_Options()
    {
      if (name == "")
        Sound.stop_BGS();
      else
      {
        Sound.play_BGS("Audio/BGS/" + name, volume, pitch);
      }
    }
    // Stop Backround Sound
    public static void stop()
    {
      _last = new BGS();
      Sound.stop_BGS();
    }
    // Backround Sound Fade
    public static void fade(int time)
    {
      Sound.bgs_fade(time);
    }
    // Pause
    public static void Pause()
    {
      Sound.bgs_pause();
    }
    // Unpause
      public static void Unpause()
    {
      Sound.bgs_unpause();
    }
    // Backround sound
    public static BGS last { get { return _last; } set { _last = value; } }
    // Replay with save settings.
    public void replay() { play(); }
    [Overwrite]
    public override void play()
    {
      if (name.Length == 0)
      {
        Sound.stop_BGS(); last = new BGS();
      }
      else
      {
        int vol = volume; if (Globals.game_system != null) vol =(int)(vol * Globals.game_system.volume(":bgs") * 0.01f); 
        Sound.play_BGS("Audio/BGS/" + name, vol, pitch, 0); last = (BGS)clone();
      }
    }
  }
}
