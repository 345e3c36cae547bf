/*
 * Game-over screen. It stops background music and sound, plays the game-over effect and fades the
 * frozen previous frame out over 60 frames. It then shows the game-over picture, which fades in
 * over 120 frames during the transition. Confirming with C fades everything and goes to a new
 * title scene. On termination the picture's bitmap is disposed together with its sprite.
 */
namespace RGSS_XNA
{
  using RPG = global::RPG;

  class Scene_Gameover : Scene_Base
  {
    private Sprite sprite;
    
    #region methods
    internal override void start()
    {
      base.start();
      play_gameover_music();
      fadeout_frozen_graphics();
      create_background();
    }
    
    internal override void terminate()
    {
      base.terminate();
      dispose_background();
    }
    
    internal override void update()
    {
      base.update();
      if (Input.trigger(Command.C))
        goto_title();
    }
    
    internal override void perform_transition()
    {
      Graphics.transition(fadein_speed);
    }
    
    public void play_gameover_music()
    {
      RPG.BGM.stop();
      RPG.BGS.stop();
      Globals.data_system.gameover_me.play();
    }
    
    public void fadeout_frozen_graphics()
    {
      Graphics.transition(fadeout_speed);
      // Freezing after the fade makes the next transition start from the faded-out frame.
      Graphics.freeze();
    }
    
    public void create_background()
    {
      sprite = new Sprite();
      sprite.bitmap = Cache.system("GameOver");
    }
    
    public void dispose_background()
    {
      sprite.bitmap.dispose();
      sprite.dispose();
    }
    #endregion

    #region properties
    internal int fadeout_speed { get { return 60; } }
    
    internal int fadein_speed { get { return 120; } }

    #endregion
    
    public void goto_title()
    {
      fadeout_all();
      SceneManager.@goto(new Scene_Title());
    }
  }
}
