/*
 * Debug screen with a left list window, a right editing window beside it and a help panel under
 * the right window. Confirming on the left fills the help text and moves focus to the right
 * window. Cancelling on the right moves focus back and clears the help panel. The help text
 * depends on the left window's mode. Leaving the scene refreshes the game map after the base
 * teardown.
 */
namespace RGSS_XNA
{
  class Scene_Debug : Scene_MenuBase
  {
    #region attribs
    private Window_DebugLeft left_window;
    private Window_DebugRight right_window;
    private Window_Base debug_help_window;
    #endregion
    
    #region overwriten
    internal override void start()
    {
      base.start();
      create_left_window();
      create_right_window();
      create_debug_help_window();
    }
    
    internal override void terminate()
    {
      base.terminate();
      Globals.game_map.refresh();
    }
    
    #endregion
    #region methods
    public void create_left_window()
    {
      left_window = new Window_DebugLeft(0, 0);
      left_window.set_handler(":ok"    , on_left_ok);
      left_window.set_handler(":cancel", return_scene);
    }
    
    public void create_right_window()
    {
      int w = left_window.width;
      // Screen width left over once the left window is placed; the right window starts at x equal
      // to the left window's width.
      int h = Graphics.width - w;
      right_window = new Window_DebugRight(w, 0, h);
      right_window.set_handler(":cancel", on_right_cancel);
      // Links the left window to the right one, so this must run after the right window exists.
      left_window.right_window = right_window;
    }
    
    public void create_debug_help_window()
    {
      int x = right_window.x;
      int y = right_window.height;
      int w = right_window.width;
      // The help panel shares the right window's x and width and fills the height below it.
      int h = Graphics.height - y;
      debug_help_window = new Window_Base(x, y, w, h);
    }
    
    public void on_left_ok()
    {
      refresh_help_window();
      right_window.activate();
      right_window.select(0);
    }
    
    public void on_right_cancel()
    {
      left_window.activate();
      right_window.unselect();
      debug_help_window.contents.clear();
    }
    
    public void refresh_help_window()
    {
      debug_help_window.draw_text_ex(4, 0, help_text);
    }

    
    #endregion
    
    internal string help_text
    {
      get
      {
        // Only the "switch" mode gets the toggle hint; any other mode shows the step keys.
        if (left_window.mode == "switch")
          return "C (Enter) : ON / OFF";
        return "← (Left)    :  -1\n" +
               "→ (Right)   :  +1\n" +
               "L (Pageup)   : -10\n" +
               "R (Pagedown) : +10";
      }
    }
  }
}
