/*
 * Base for menu scenes: it shows the captured background bitmap with a dim color, takes the
 * party's menu actor, and can create a help window in the scene viewport. Actor switching sets
 * actor and then calls on_actor_change. Subclasses override that method to pass the new actor to
 * their windows.
 */
namespace RGSS_XNA
{
  class Scene_MenuBase : Scene_Base 
  {
    #region attribs
    protected Game_Actor actor;
    protected Sprite background_sprite;
    protected Window_Help help_window;
    #endregion
    
    #region overwriten
    internal override void start()
    {
      base.start();
      create_background();
      actor = Globals.game_party.menu_actor;
    }
    
    internal override void terminate()
    {
      base.terminate();
      dispose_background();
    }
    #endregion
    #region methods
    internal virtual void create_background()
    {
      background_sprite = new Sprite();
      background_sprite.bitmap = SceneManager.background_bitmap;
      background_sprite.color.set(16, 16, 16, 128);
    }
    
    
    public void dispose_background()
    {
      background_sprite.dispose();
    }
    
    internal virtual void create_help_window()
    {
      help_window = new Window_Help();
      help_window.viewport = viewport;
    }
    
    internal virtual void next_actor()
    {
      actor = Globals.game_party.menu_actor_next();
      on_actor_change();
    }
    
    internal virtual void prev_actor()
    {
      actor = Globals.game_party.menu_actor_prev();
      on_actor_change();
    }
    
    internal virtual void on_actor_change()
    {
    }
    #endregion
  }
}
