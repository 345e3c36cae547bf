/*
 * Game-end menu over a darkened background, offering return to title, shutdown, or cancel back to
 * the previous scene. Each exit path first closes the command window, driving the scene's update
 * loop until the close finishes. It then fades everything out before switching scenes or exiting.
 */
namespace RGSS_XNA
{
  class Scene_End : Scene_MenuBase
  {
    protected Window_GameEnd command_window;
    
    
    internal override void start()
    {
      base.start();
      create_command_window();
    }
    
    internal override void pre_terminate()
    {
      base.pre_terminate();
      close_command_window();
    }
    
    internal override void create_background()
    {
      base.create_background();
      // Adds a darkening tone on top of the color the base background already sets.
      background_sprite.tone.set(0, 0, 0, 128);
    }

    
    public virtual void create_command_window()
    {
      command_window = new Window_GameEnd();
      command_window.set_handler(":to_title", command_to_title);
      command_window.set_handler(":shutdown", command_shutdown);
      command_window.set_handler(":cancel"  , return_scene);
    }
    
    public void close_command_window()
    {
      command_window.close();
      // Blocks here, calling update() each pass, until the window reports that it is fully closed.
      while (!command_window.is_close)
      {
        update();
      }
    }
    
    public void command_to_title()
    {
      close_command_window();
      fadeout_all();
      SceneManager.@goto(new Scene_Title());
    }
    
    public void command_shutdown()
    {
      close_command_window();
      fadeout_all();
      SceneManager.exit();
    }
  }
}
