/*
 * Save-file scene with two window schemes. The overridden start, update and terminate build a help
 * window, a file list, an action window beside the list and a status window below that. Load, save
 * and delete go through the action window's handlers. A second set of *_overwritten methods keeps
 * a scrolling stack of save-file windows in a viewport, where the cursor index, top_index and the
 * viewport's oy must agree. Its cursor code also follows the mouse every third frame. Subclasses
 * supply the help text and the starting index through virtual properties.
 */
using System;
using System.Linq;
using GenericsPlus;


namespace RGSS_XNA
{
  class Scene_File : Scene_MenuBase
  {    
    #region attribs
    
    /// <summary>
    /// One window per save slot, indexed by slot number; _index selects into this list.
    /// </summary>
    private RList<Window_SaveFile> savefile_windows;
    private Viewport savefile_viewport;
    /// <summary>
    /// Cursor slot; the cursor methods keep it within 0..item_max-1.
    /// </summary>
    private int _index;
    
    #endregion
    #region attribs_overwriten
    public Window_FileAction action_window;
    public Window_FileList file_window;
    public Window_FileStatus status_window;
    #endregion
    
    #region overwriten
    internal void start_overwritten_from_file_Yanfly_Ace_Save_Engine()
    {
      base.start();
      create_help_window();
      create_savefile_viewport();
      create_savefile_windows();
      init_selection();
    }
    
    internal void terminate_overwritten()
    {
      base.terminate();
      savefile_viewport.dispose();
      savefile_windows.each((window) => window.dispose());
    }
    
    internal void update_overwritten()
    {
      base.update();
      savefile_windows.each((window) => window.update());
      update_savefile_selection();
    }
    
    internal void create_help_window_overwritten_from_file_Yanfly_Ace_Save_Engine()
    {
      // Single-line help window showing the subclass's help text.
      help_window = new Window_Help(1);
      help_window.set_text(help_window_text);
    }
    
    internal virtual String help_window_text
    {
      get { return ""; }
    }
    
    
    public void create_savefile_viewport()
    {
      savefile_viewport = new Viewport("Savefile VP");
      savefile_viewport.y = help_window.height;
      // The viewport starts below the help window and shrinks by the same height, so its bottom
      // edge stays put.
      savefile_viewport.height -= help_window.height;
      savefile_viewport.z = 201;
    }
    
    public void create_savefile_windows()
    {
      savefile_windows = new RList<Window_SaveFile>();
      // savefile_height reads the viewport, so the viewport must be created before these windows.
      Extensions.Times(item_max, (i) => {
        savefile_windows.Add(new Window_SaveFile(savefile_height, i));
      });
      savefile_windows.each((window) => {
        window.viewport = savefile_viewport;
      });
    }
    
    public void init_selection()
    {
      _index = first_savefile_index;
      savefile_windows[index].selected = true;
      // Tries to center the selection: index 5 with 4 visible gives top 3, then the top_index
      // setter clamps it.
      top_index = index - visible_max / 2;
      ensure_cursor_visible();
    }
    #endregion
    
    #region properties
    internal int item_max { get { return DataManager.savefile_max; } }
    
    internal int visible_max { get { return 4; } }
    
    /// <summary>
    /// Slot height is the viewport height split four ways; a 368-pixel viewport gives 92 per slot.
    /// </summary>
    internal int savefile_height { get { return savefile_viewport.height / visible_max; } }
    
    internal virtual int first_savefile_index { get { return 0; } }
    
    internal int index { get { return _index; } }
    
    internal virtual int top_index
    {
      // The top row is derived from the scroll offset, so oy is the only stored scroll state.
      get { return savefile_viewport.oy / savefile_height; }
      set
      {
        // Clamps to 0..item_max-visible_max; with 16 files and 4 visible, tops 0..12 are allowed.
        // The upper check runs last, so it wins when the two bounds conflict.
        if (value < 0) value = 0;
        if (value > item_max - visible_max)
          value = item_max - visible_max;
        savefile_viewport.oy = value * savefile_height;
      }
    }
    
    internal int bottom_index 
    { 
      get { return top_index + visible_max - 1; }
      // Setting the bottom row sets top to bottom minus three; bottom 9 gives top 6.
      set { top_index = value - (visible_max - 1); }
    }
    
    #endregion
    
    #region methods

    #region savefile dudes
    public void update_savefile_selection()
    {
      // C and B are handled before any cursor movement, and each returns, so one action happens
      // per frame.
      if (Input.trigger(Command.C))
      {
        on_savefile_ok();
        return;
      }
      if (Input.trigger(Command.B))
      {
        on_savefile_cancel();
        return;
      }
      update_cursor();
    }
    
    internal virtual void on_savefile_ok() { }
    
    internal virtual void on_savefile_cancel()
    { 
      Sound.play_cancel();
      return_scene();
    }
    
    public void pellatro_mouse_scene_file_update_cursor()
    {
      // Remembered so the selection flags move only when the index actually changed.
      int last_index = index;
      if (Input.repeat(Command.DOWN))
        cursor_down(Input.trigger(Command.DOWN));
      if (Input.repeat(Command.UP))
        cursor_up(Input.trigger(Command.UP));
      if (Input.trigger(Command.R))
        cursor_pagedown();
      if (Input.trigger(Command.L))
        cursor_pageup();
      if (index != last_index)
      {
        Sound.play_cursor();
        savefile_windows[last_index].selected = false;
        savefile_windows[index].selected = true;
      }
    }
    
    public void cursor_down(bool wrap)
    {
      if (index < item_max - 1 || wrap)
        _index = (index + 1) % item_max;
      ensure_cursor_visible();
    }
    
    public void cursor_up(bool wrap)
    {
      if (index > 0 || wrap)
        _index = (index - 1 + item_max) % item_max;
      ensure_cursor_visible();
    }
    
    public void cursor_pagedown()
    {
      // Pages only when another page exists. Top and index both move by four, with the index
      // capped at the last file; top 0, index 2 and 16 files give top 4, index 6.
      if (top_index + visible_max < item_max)
      {
        top_index += visible_max;
        _index = Math.Min(index + visible_max, item_max - 1);
      }
    }
    
    public void cursor_pageup()
    {
      // Mirror of paging down: index 6 with top 4 gives top 0 and index 2, with the index floored
      // at 0.
      if (top_index > 0)
      {
        top_index -= visible_max;
        _index = Math.Max(index - visible_max, 0);
      }
    }
    
    public void ensure_cursor_visible()
    {
      // Scrolls only as far as needed: a cursor above the view becomes the top row, and one below
      // becomes the bottom row.
      if (_index < top_index) top_index = index;
      if (_index > bottom_index) bottom_index = index;
    }
    #endregion
    #region other_falseeditions
    [Overwrite]
    internal override void start()
    {
      base.start();
      // This start builds the list-based window set, not the save-file stack.
      create_all_windows();
    }
    
    [Overwrite]
    internal override void terminate()
    {
      base.terminate();
    }
    
    [Overwrite]
    internal override void update()
    {
      base.update();
    }
    
    internal void create_all_windows()
    {
      create_help_window();
      create_file_window();
      create_action_window();
      create_status_window();
    }
    
    [Overwrite]
    internal override void create_help_window()
    {
      help_window = new Window_Help();
      help_window.set_text(YEA.SAVE.SELECT_HELP);
    }
    
    #region windows
    internal void create_file_window()
    {
      int y = help_window.height;
      file_window = new Window_FileList(0, y);
      file_window.set_handler(":ok", on_file_ok);
      file_window.set_handler(":cancel", return_scene);
    }
    
    internal void create_action_window()
    {
      int x = file_window.width;
      int y = help_window.height;
      // The action window sits right of the file list at the same y and is given the list.
      action_window = new Window_FileAction(x, y, file_window);
      action_window.help_window = help_window;
      action_window.set_handler(":cancel", on_action_cancel);
      action_window.set_handler(":load", on_action_load);
      action_window.set_handler(":save", on_action_save);
      action_window.set_handler(":delete", on_action_delete);
    }
    
    internal void create_status_window()
    {
      int x = action_window.x;
      int y = action_window.y + action_window.height;
      // The status window stacks under the action window and is also given the file list.
      status_window = new Window_FileStatus(x, y, file_window);
    }
    #endregion
    
    #region flow
    internal void on_file_ok()
    {
      action_window.activate();
      // Preselects action 0 in a Load scene and action 1 otherwise. This local shadows the index
      // property.
      int index = SceneManager.scene_is(typeof(Scene_Load)) ? 0 : 1;
      action_window.select(index);
    }
    
    internal void on_action_cancel()
    {
      action_window.unselect();
      file_window.activate();
      // Restores the file-selection help text that the action window may have replaced.
      help_window.set_text(YEA.SAVE.SELECT_HELP);
    }
    
    internal void on_action_load()
    {
      // Loads the file under the list cursor; a false result plays the buzzer and stays in the
      // scene.
      if (DataManager.load_game(file_window.index))
        on_load_success();
      else
        Sound.play_buzzer();
    }
    
    [Overwrite]
    internal virtual void on_load_success()
    {
      Sound.play_load();
      // Fades out, lets the game system run its post-load steps, then goes to a new map scene.
      fadeout_all();
      Globals.game_system.on_after_load();
      SceneManager.@goto(new Scene_Map());
    }
    
    internal void on_action_save()
    {
      // Focus stays on the action window so the player can act again on the same file.
      action_window.activate();
      if (DataManager.save_game(file_window.index))
      {
        on_save_success();
        // Windows refresh only after a successful save.
        refresh_windows();
      }
      else
      {
        Sound.play_buzzer();
      }
    }
    
    [Overwrite]
    internal virtual void on_save_success()
    {
      Sound.play_save();
    }
    
    internal void on_action_delete()
    {
      action_window.activate();
      DataManager.delete_save_file(file_window.index);
      // The sound and the refresh follow the delete call unconditionally.
      on_delete_success();
      refresh_windows();
    }
    
    internal void on_delete_success()
    {
      YEA.SAVE.DELETE_SOUND.play();
    }
    
    internal void refresh_windows()
    {
      file_window.refresh();
      action_window.refresh();
      status_window.refresh();
    }
    #endregion
    #endregion
    
    #region other_falseeditions
    /// <summary>
    /// Frame counter for mouse sampling; it is null until the first frame with the mouse enabled.
    /// </summary>
    private int? delay;
    [Alias("pellatro_mouse_scene_file_update_cursor", "update_cursor")]
    internal void update_cursor()
    {
      pellatro_mouse_scene_file_update_cursor();
      process_mouse_handling();
    }
    
    internal void process_mouse_handling()
    {
      if (!Globals.mouse.enabled) // checks if mouse is enabled
        return;
      // The first enabled frame sets 0 and later frames count up. Only multiples of 3 continue, so
      // the mouse is sampled every third frame.
      delay = delay == null ? 0 : delay + 1;
      if ((delay % 3) > 0)
        return;
      int mx = Mouse.pos.Value.X;
      int my = Mouse.pos.Value.Y;
      int oix = savefile_viewport.ox;
      int oiy = savefile_viewport.oy;
      
      // Converts screen y to content y by adding the scroll offset and subtracting the viewport's
      // top. With viewport y 72, oy 184, mouse y 100 and height 92, (184+100-72)/92 = 2.
      int my2 = oiy + my - savefile_viewport.y;
      int last_index = index;
      int i = my2 / savefile_height;
      
      // Moves at most one slot per sample toward the pointer, without wrapping, so the cursor
      // walks there over several samples.
      if (index != i)
      {
        if (i > index)
          cursor_down(false);
        else 
          cursor_up(false);
        Sound.play_cursor();
        savefile_windows[last_index].selected = false;
        savefile_windows[index].selected = true;
      }
    }
    #endregion
    
    #endregion
  }
}
