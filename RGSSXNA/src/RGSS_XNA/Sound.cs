/*
 * Static audio manager for four channels. Sound effects, music effects (ME) and background sounds
 * (BGS) play as SoundEffectInstance objects, and background music (BGM) plays through MediaPlayer
 * as a Song. init must run before any play call, because it supplies the ContentManager and
 * creates the caches. Each play method loads its asset by name through ContentLoad, caches what
 * loads and records names that fail so they are not tried again. update must be called repeatedly
 * for fades, the music restart after an ME and the SE throttle to make progress.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
	public static class Sound
	{
		/// <summary>
		/// play_system_sound indexes its sounds list with no null check, so it must be set before
		/// any system sound plays.
		/// </summary>
		public static RPG.System data_system;
		
		private static ContentManager Content;
		
		/// <summary>
		/// Holds only the most recent SE instance, because each play_SE creates a new one, so
		/// stop_SE and soundVolume changes reach just the latest.
		/// </summary>
		private static SoundEffectInstance SE;
		
		private static SoundEffectInstance ME;
		
		private static SoundEffectInstance BGS;
		
		/// <summary>
		/// The Song chosen for music; MediaPlayer does the playing, and null tells update, the fade
		/// and the stop methods that no music is active.
		/// </summary>
		private static Song BGM;
		
		/// <summary>
		/// The fade flags are set by bgs_fade, bgm_fade and fade_ME, and update clears each when
		/// its fade ends or its channel is gone.
		/// </summary>
		public static bool BGSfading = false;
		
		public static bool BGMfading = false;
		
		public static bool MEfading = false;
		
		static float BGSvolume = 0f;
		
		static float BGMvolume = 0f;
		
		static float MEvolume = 0f;
		
		/// <summary>
		/// Elapsed fade time, raised by 16 on each update call and compared with the matching
		/// fadeoff length.
		/// </summary>
		static float BGStime = 0f;
		
		static float BGMtime = 0f;
		
		static float MEtime = 0f;
		
		static float BGSfadeoff = 0f;
		
		static float BGMfadeoff = 0f;
		
		static float MEfadeoff = 0f;
		
		public static BGS LastBGS;
		
		/// <summary>
		/// Name, volume and pitch of the last BGM started, used by bgm_replay; it is cleared when a
		/// BGM fails to load.
		/// </summary>
		public static BGM LastBGM;
		
		static SDictionary<string, SoundEffect> SElist;
		
		static SDictionary<string, SoundEffect> MElist;
		
		static SDictionary<string, SoundEffect> BGSlist;
		
		static SDictionary<string, Song> BGMlist;
		
		/// <summary>
		/// Names that failed to load; each play method returns early for them, and resume does not
		/// clear these lists, so a missing name stays skipped.
		/// </summary>
		static RList<string> NASElist;
		
		static RList<string> NAMElist;
		
		static RList<string> NABGMlist;
		
		static RList<string> NABGSlist;
		
		/// <summary>
		/// True while an ME has paused the music; during that time play_BGM only selects a song,
		/// and update starts the music again once the ME ends.
		/// </summary>
		static bool meStoppingBGM = false;
		
		static SoundEffectInstance BGStoSTOP = null;
		
		/// <summary>
		/// SE throttle: play_SE sets it to 5 and drops any SE while it is above 0, and update
		/// lowers it by one, so at most one SE starts per five update calls.
		/// </summary>
		static int last_played_se;
		
		/// <summary>
		/// Name last started on each channel; a play call with the same name while that channel is
		/// still playing only updates volume and pitch.
		/// </summary>
		static string BGM_name;
		
		static string ME_name;
		
		static string BGS_name;
		
		static string SE_name;
		
		static float BGM_Pitch;
		
		/// <summary>
		/// Last linear music level applied through calc_exp; play_BGM compares against it to skip
		/// setting an unchanged volume, and stop_BGM zeroes it so the next play applies the volume
		/// again.
		/// </summary>
		static float BGM_Volume;
		
		/// <summary>
		/// Song last handed to MediaPlayer.Play by play_BGM; update checks it to choose between
		/// resuming the paused song and starting BGM from the beginning.
		/// </summary>
		static Song BGMonMediaPlayer;
		
		/// <summary>
		/// MonoGame plays music from Song assets only, so there is no MIDI synthesizer to set up.
		/// </summary>
		internal static void setup_midi() { }
		
		/// <summary>
		/// The wrappers below pass 0 (cursor) through 23 (use skill), so the list needs 24 entries
		/// for all of them to work.
		/// </summary>
		public static void play_system_sound(int n)
		{
			data_system.sounds [n].play ();
		}
		
		public static void play_cursor()
		{
            play_system_sound(0);
		}
		
		public static void play_ok()
		{
            play_system_sound(1);
		}
		
		public static void play_cancel()
		{
			play_system_sound(2 ) ;
		}
		
		public static void play_buzzer()
		{
			play_system_sound(3);
		}
		
		public static void play_equip()
		{
			play_system_sound(4);
		}
		
		public static void play_save()
		{
			play_system_sound(5);
		}
		
		public static void play_load()
		{
			play_system_sound(6);
		}
		
		public static void play_battle_start()
		{
			play_system_sound(7);
		}
		
		public static void play_escape()
		{
			play_system_sound( 8);
		}
		
		public static void play_enemy_attack()
		{
			play_system_sound(9);
		}
		
		public static void play_enemy_damage()
		{
			play_system_sound(10);
		}
		
		public static void play_enemy_collapse()
		{
			play_system_sound(11);
		}
		
		public static void play_boss_collapse1()
		{
			play_system_sound(12);
		}
		
		public static void play_boss_collapse2()
		{
			play_system_sound(13);
		}
		
		public static void play_actor_damage()
		{
			play_system_sound(14);
		}
		
		public static void play_actor_collapse()
		{
			play_system_sound(15);
		}
		
		public static void play_recovery()
		{
			play_system_sound(16);
		}
		
		public static void play_miss()
		{
			play_system_sound(17);
		}
		
		public static void play_evasion()
		{
			play_system_sound( 18);
		}
		
		public static void play_magic_evasion()
		{
			play_system_sound(19);
		}
		
		public static void play_reflection()
		{
			play_system_sound(20);
		}
		
		public static void play_shop()
		{
			play_system_sound( 21);
		}
		
		public static void play_use_item()
		{
			play_system_sound(22);
		}
		
		public static void play_use_skill()
		{
			play_system_sound(23);
		}
		
		/// <summary>
		/// Must run before any other call; a second call replaces the caches and failure lists with
		/// empty ones.
		/// </summary>
		public static void init(ContentManager ContentManager)
		{
			Content = ContentManager;
			SElist = new SDictionary<string, SoundEffect>();
			BGSlist = new SDictionary<string, SoundEffect>();
			MElist = new SDictionary<string, SoundEffect>();
			BGMlist = new SDictionary<string, Song>();
			NASElist = new RList<string>();
			NABGMlist = new RList<string>();
			NABGSlist = new RList<string>();
			NAMElist = new RList<string>();
		}
		
		/// <summary>
		/// Works in this order: the three fades, the pending BGS stop, the music restart after an
		/// ME, then the SE throttle countdown.
		/// </summary>
		public static void update()
		{
			if (BGSfading)
			{
				if (BGS != null)
				{
					// With bgs_fade(1000), calls 1 to 62 lower the volume toward 0 (at call 31 the
					// time is 496, about half), and call 63 reaches 1008, then stops and drops the
					// sound.
					BGStime += (float)16;
					if (BGSfadeoff <= BGStime)
					{
						BGS.Stop();
						BGSfading = false;
						BGS = null;
					}
					else
					{
						BGS.Volume = MathHelper.Lerp(BGSvolume, (float)0, BGStime * 1f / BGSfadeoff);
					}
				}
				else
				{
					// The BGS is already gone, so the fade is abandoned.
					BGSfading = false;
				}
			}
			if (BGMfading)
			{
				if (BGM != null)
				{
					BGMtime += (float)16;
					if (BGMfadeoff <= BGMtime)
					{
						MediaPlayer.Stop();
						BGMfading = false;
						BGM = null;
					}
					else
					{
                        // Lerps down from the level captured by bgm_fade; with 0.8 captured, the
                        // halfway point of the fade sets 0.4.
                        MediaPlayer.Volume = MathHelper.Lerp(BGMvolume, (float)0, System.Math.Min(BGMtime * 1f / BGMfadeoff, 1f));
					}
				}
				else
				{
					BGMfading = false;
				}
			}
			if (MEfading)
			{
				if (ME != null)
				{
					MEtime += (float)16;
					if (MEfadeoff <= MEtime)
					{
						ME.Stop();
						MEfading = false;
						ME = null;
					}
					else
					{
						ME.Volume = MathHelper.Lerp(MEvolume, (float)0, MEtime * 1f / MEfadeoff);
					}
				}
				else
				{
					MEfading = false;
				}
			}
			// A BGS passed on by stop_BGS gets Stop again on each call while it still reports
			// Playing, and is released once it does not.
			if (BGStoSTOP != null)
			{
				if (BGStoSTOP.State == SoundState.Playing)
				{
					BGStoSTOP.Stop();
				}
				else
				{
					BGStoSTOP = null;
				}
			}
			if (meStoppingBGM)
			{
				// Runs once the ME has ended, whether it finished, was stopped or never loaded.
				if (ME == null || ME.State == SoundState.Stopped)
				{
					if (BGM != null)
					{
						// Resumes only when the player is still paused on the same song; if
						// play_BGM chose another song during the ME, that song starts from the
						// beginning instead.
						if (MediaPlayer.State == MediaState.Paused && BGMonMediaPlayer == BGM)
							MediaPlayer.Resume();
						else 
							MediaPlayer.Play(BGM);
					}
					meStoppingBGM = false;
				}
			}
			if (last_played_se > 0)
			{
				last_played_se--;
			}
		}
		
		/// <summary>
		/// Tries three asset paths and returns null if all fail: the path as given, then the file
		/// name passed through Cache.normalize, then that path with its first character passed
		/// through swap_case. Any exception, or a null result, moves on to the next attempt.
		/// </summary>
		static T ContentLoad<T>(string path) where T : class
		{
			T data = null;
			try
			{
				data = Content.Load<T>(path);
				// Turning a null result into an exception makes it fall through to the next
				// attempt, like a failed load.
				if (data == null)
				throw new ContentLoadException();
			}
			catch
			{
				try
				{
					string file = System.IO.Path.GetFileName(path);
					string dir = System.IO.Path.GetDirectoryName(path);
					path = System.IO.Path.Combine(dir, Cache.normalize(file));
					data = Content.Load<T>(path);
					if (data == null)
					throw new ContentLoadException();
				}
				catch
				{
					try
					{
						// path already holds the normalized name if the second attempt got that
						// far, so the first-character change applies to that name; an empty file
						// name makes file[0] throw, which ends in null.
						string file = System.IO.Path.GetFileName(path);
						string dir = System.IO.Path.GetDirectoryName(path);
						path = System.IO.Path.Combine (dir, file [0].swap_case () + file.Substring (1, file.Length - 1));
						data = Content.Load<T>(path);
						if (data == null)
						throw new ContentLoadException();
					}
					catch
					{
						return default(T);
					}
				}
			}
			return data;
		}
		
		public static void play_SE(string name, int volume, int pitch)
		{
			// A throttled SE is dropped, not queued.
			if (last_played_se > 0)
			{
				return;
			}
			if (NASElist.Contains(name))
			{
				return;
			}
			if (!SElist.ContainsKey(name))
			{
				try
				{
					SoundEffect sound = ContentLoad<SoundEffect>(name);
					if (sound == null)
					{
						throw new ContentLoadException(string.Format ("SE {0} could not be loaded", name));
					}
					SElist.Add(name, sound);
					// Each call creates a new instance (here and at the cached branch), so an
					// earlier SE keeps playing.
					SE = sound.CreateInstance();
				}
				catch (ContentLoadException)
				{
					NASElist.Add(name);
					return;
				}
			}
			else
			{
				SE = SElist[name].CreateInstance();
			}

            // Maps a percentage pitch around 100 to an offset: 100 gives 0, 150 gives 0.5 and 50
            // gives -0.5.
            SE.Pitch = (pitch - 100) / 100f;
            // For example, volume 80 with SoundVolume 50 gives 0.8 × 0.5 = 0.4.
            SE.Volume = volume / 100f * soundVolume;
            SE.Play();
            last_played_se = 5;
            SE_name = name;
		}
		
		public static void play_BGM(string name, int volume, int pitch)
		{
			// Trims trailing spaces so that padded names match the cache keys and BGM_name.
			name = name.TrimEnd(new char[]
                { ' ' });
			// The song is loaded and restarted only for a new name or when nothing is playing; the
			// same name while playing keeps playback and only updates the volume.
			bool flag = BGM_name != name || !BGM_is_playing;
			if (flag)
			{
				if (BGMlist.ContainsKey(name))
				{
					BGM = BGMlist[name];
				}
				else
				{
					if (NABGMlist.Contains(name))
					{
						return;
					}
					try
					{
						// ContentLoad returns null instead of throwing, so the null is turned into
						// the exception that records the name as missing.
						BGM = ContentLoad<Song>(name);
						if (BGM == null)
						{
							throw new ContentLoadException(string.Format ("BGM {0} could not be loaded", name));
						}
						BGMlist.Add(name, BGM);
					}
					catch (ContentLoadException)
					{
						NABGMlist.Add(name);
						BGM = null;
						LastBGM = null;
						return;
					}
					catch (InvalidOperationException)
					{
						BGM = null;
						LastBGM = null;
						return;
					}
				}
				// Starting a track, or keeping the current one, cancels any fade in progress.
				BGMfading = false;

				try
				{
					MediaPlayer.IsRepeating = true;
				}
				catch (Exception)
				{
				}
			}
			else
			{
				BGMfading = false;
			}
			BGM_Pitch = (pitch - 100) / 100f;
			// Linear level: volume 80 with MusicVolume 100 gives 0.8, which calc_exp turns into
			// about 0.48 for the player.
			float vol = volume / 100f * musicVolume;
			if (BGM_Volume != vol)
			{
                MediaPlayer.Volume = calc_exp(vol);
				BGM_Volume = vol;
			}
			if (flag && BGM != null)
			{
				// While an ME holds the music paused, the song is only selected, and update starts
				// it when the ME ends.
				if (!meStoppingBGM)
				{
					MediaPlayer.Play(BGM);
                    BGMonMediaPlayer = BGM;
				}
				LastBGM = new BGM(name, volume, pitch);
				BGM_name = name;
			}
		}

		/// <summary>
		/// Maps a linear level from 0 to 1 onto a curve where each 0.2 step below 1 halves the base
		/// term: 1 gives about 0.999, 0.8 gives 0.484, 0.5 about 0.151 and 0 about 0.0013.
		/// </summary>
		static float calc_exp(float volume)
		{
            float x = (float)((System.Math.Pow(2, (volume * 100 - 100) / 20) - .03) * 1.03);
            return x;
		}
		
		public static void play_BGS(string name, int volume, int pitch)
		{
			bool flag = BGS_name != name || !BGS_is_playing;
			if (flag)
			{
				// A BGS that is still playing is stopped at once and disposed before the new one
				// is created.
				if (BGS_is_playing)
				{
					BGS.Stop(true);
					BGS.Dispose();
					BGS = null;
				}
				if (BGSlist.ContainsKey(name))
				{
					BGS = BGSlist[name].CreateInstance();
				}
				else
				{
					if (NABGSlist.Contains(name))
					{
						return;
					}
					try
					{
						SoundEffect effect = ContentLoad<SoundEffect>(name);
						if (effect == null)
						{
							throw new ContentLoadException(string.Format ("BGS {0} not found", name));
						}
						BGSlist.Add(name, effect);
						BGS = effect.CreateInstance();
					}
					catch (ContentLoadException)
					{
						NABGSlist.Add(name);
						return;
					}
				}
				// Resets the fade length to 1000 and cancels any running fade for the new sound.
				BGSfadeoff = 1000f;
				BGSfading = false;
				BGS.IsLooped = true;
			}
			// Runs for a new BGS and for one that keeps playing; BGSvolume keeps the result as the
			// starting level for bgs_fade.
			BGS.Pitch = (pitch - 100) / 100f;
			BGS.Volume = volume / 100f * soundVolume;
			BGSvolume = BGS.Volume;
			if (flag)
			{
				BGS.Play();
				BGS_name = name;
			}
		}
		
		public static void play_ME(string name, int volume, int pitch)
		{
			bool flag = ME_name != name || !ME_is_playing;
			if (flag)
			{

				// An ME that is still playing is cut off and disposed before the new one is
				// created.
				if (ME != null && ME.State == SoundState.Playing)
				{
					ME.Stop(true);
					ME.Dispose ();
					ME = null;
				}
				
				if (MElist.ContainsKey(name))
				{
					ME = MElist[name].CreateInstance();
				}
				else
				{
					if (NAMElist.Contains(name))
					{
						return;
					}
					try
					{
						SoundEffect effect = ContentLoad<SoundEffect>(name);
						if (effect == null)
						{
							throw new ContentLoadException(string.Format ("ME {0} could not be loaded", name));
						}
						MElist.Add(name, effect);
						ME = MElist[name].CreateInstance();
					}
					catch (ContentLoadException)
					{
						NAMElist.Add(name);
						return;
					}
				}
			}

            // Reached with a new instance, or with the same ME still playing, which only gets its
            // pitch and volume updated; MEvolume keeps the level for fade_ME.
            ME.Pitch = (pitch - 100) / 100f;
            ME.Volume = volume / 100f * soundVolume;
            MEvolume = ME.Volume;

			if (flag)
			{
				ME.Play();
				ME_name = name;
				// Pauses the music under the ME, and update starts it again when the ME ends.
				if (BGM_is_playing)
				{
					meStoppingBGM = true;
					MediaPlayer.Pause();
				}
			}
		}
		
		/// <summary>
		/// This property and the two below count only the Playing state, so a paused or stopped
		/// channel counts as idle, and a play call with the same name restarts it.
		/// </summary>
		static bool BGM_is_playing{
            get
            {
                return BGM != null && MediaPlayer.State == MediaState.Playing;
            }

        }
		
		static bool ME_is_playing{ get
            {
                return ME != null && ME.State == SoundState.Playing;
            }

        }
		
		static bool BGS_is_playing{ get
            {
                return BGS != null && BGS.State == SoundState.Playing;
            }

        }
		
		public static void stop_ME()
		{
			// Stops the ME but keeps the instance; its Stopped state then lets update restart any
			// music the ME had paused.
			if (ME != null)
			ME.Stop(true);
		}
		
		public static void stop_SE()
		{
			if (SE != null)
			SE.Stop(true);
		}
		
		public static void stop_BGM()
		{
			if (BGM != null)
			{
				MediaPlayer.Stop();
                // Zeroed so that the next play_BGM sees a change and applies the volume again.
                BGM_Volume = 0;
				BGM = null;
			}
		}
		
		public static void stop_BGS()
		{
			if (BGS != null)
			{
				BGS.Stop(true);
				// Passed on to update, which repeats Stop until the instance no longer reports
				// Playing.
				BGStoSTOP = BGS;
				BGS = null;
			}
		}
		
		public static void stop_BGM(string p)
		{
			stop_BGM();
		}
		
		public static void stop_ME(string p)
		{
			stop_ME();
		}
		
		public static void bgm_fade(int time)
		{
			// Starts from the player's current volume; a time of 0 or less stops the music on the
			// next update, and 1000 takes 63 updates.
			BGMvolume = MediaPlayer.Volume;
			BGMfadeoff = (float)time;
			BGMtime = 0f;
			BGMfading = true;
		}
		
		public static void bgm_pause()
		{
            if (BGM != null)
                MediaPlayer.Pause();
		}
		
		public static void bgm_unpause()
		{
            if (BGM != null)
                MediaPlayer.Resume();
		}
		
		public static void bgs_fade(int time)
		{
			// Fades from the BGSvolume recorded by the last play_BGS, not from the instance's
			// current volume.
			BGSfadeoff = (float)time;
			BGStime = 0f;
			BGSfading = true;
		}
		
		public static void bgs_pause()
		{
			if (BGS != null)
			BGS.Pause();
		}
		
		public static void bgs_unpause()
		{
			if (BGS != null)
			BGS.Resume();
		}
		
		public static void fade_ME(int time)
		{
			// Like bgs_fade, it starts from the MEvolume recorded by play_ME.
			MEfadeoff = time;
			MEtime = 0;
			MEfading = true;
		}
		
		public static void ClearLastBGS()
		{
			LastBGS = null;
		}
		
		public static void ClearLastBGM()
		{
			LastBGM = null;
		}
		
		static float _musicVolume = 1f;
		
		static float musicVolume{
            get
            {
                return _musicVolume;
            }

            set
            {
                // Clamps to 0.01–1, and the lower bound keeps _musicVolume nonzero for the
                // division below; with BGM_Volume 0.4 and the setting going from 1 to 0.5, the
                // level becomes 0.2 and the player gets calc_exp(0.2), about 0.033.
                float newvol = MathHelper.Min(MathHelper.Max(value, 0.01f), 1f);
                if (BGM != null)
                {
                    // Rescales the stored level and applies it to the player volume.
                    BGM_Volume = BGM_Volume * newvol / _musicVolume;
                    MediaPlayer.Volume = calc_exp(BGM_Volume);
                }
                _musicVolume = newvol;
            }

        }
		
		static float _soundVolume = 1f;
		
		static float soundVolume{get
            {
                return _soundVolume;
            }

            set
            {
                // Uses the same clamp; live BGS, ME and latest SE volumes are rescaled by the
                // ratio of the new setting to the old, so 0.6 at setting 1 becomes 0.3 at setting
                // 0.5.
                float newvol = MathHelper.Min(MathHelper.Max(value, 0.01f), 1f);
                if (BGS != null)
                {
                    BGS.Volume = BGS.Volume * newvol / _soundVolume;
                }
                if (ME != null)
                {
                    ME.Volume = ME.Volume * newvol / _soundVolume;
                }
                if (SE != null)
                {
                    SE.Volume = SE.Volume * newvol / _soundVolume;
                }
                _soundVolume = newvol;
            }

        }
		
		/// <summary>
		/// Percentage interface: set divides by 100 and clamps, so 0 is raised to the 0.01 floor
		/// and 250 is cut to 1, and get truncates the scaled value.
		/// </summary>
		public static int MusicVolume{
            get
            {
                return (int)(musicVolume * 100);
            }

            set
            {
                musicVolume = value / 100f;
            }

        }
		
		public static int SoundVolume{
            get
            {
                return (int)(soundVolume * 100);
            }

            set
            {
                soundVolume = value / 100f;
            }

        }
		
		public static void bgm_replay()
		{
			// Does nothing when no BGM has been recorded or the last load failed.
			if (LastBGM != null)
            LastBGM.play(0);
		}
		
		internal static void play_BGM(string p1, int volume, int p2, int pos)
		{
			Sound.play_BGM(p1, volume, p2);
		}
		
		internal static void play_BGS(string p1, int volume, int p2, int pos)
		{
			Sound.play_BGS(p1, volume, p2);
		}
		
		public static void resume()
		{
			// Empties the asset caches and unloads everything the content manager loaded, so later
			// plays load assets afresh; the failure lists are kept.
			BGMlist.Clear();
			SElist.Clear();
			MElist.Clear();
			BGSlist.Clear();
			Content.Unload();
		}
	}
}
