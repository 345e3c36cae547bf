/*
 * Item menu with a category command window, a types window that slides in over it, a status window
 * beside it and an item list below. start runs the chained start methods, then adds the types and
 * status windows and relocates by the help-window location setting. Item, weapon and armor move
 * the category window off-screen and bring the types window to x = 0. The types window's x tells
 * on_item_cancel which window gets focus back. A category position saved in game_temp is restored
 * once, then cleared, and it is also cleared on return.
 */
using System;

namespace RGSS_XNA
{
  using GenericsPlus;

  class Scene_Item : Scene_ItemBase
  {    
    #region attribs_overwritten
    private Window_ItemCategory category_window_overwritten { get; set; }
    private Window_ItemCommand category_window { get; set; }
    private Window_ItemType types_window;
    private Window_ItemStatus status_window;
    #endregion
    
    #region overwriten
    /// <summary>
    /// The item list is placed below the category window, so help and category are built first.
    /// </summary>
    internal void scene_item_start_ame()
    {
      base.start();
      create_help_window();
      create_category_window();
      create_item_window();
    }
    
    public void create_category_window_overwritten()
    {
      category_window_overwritten = new Window_ItemCategory();
      category_window.viewport = viewport;
      category_window.help_window = help_window;
      category_window.y = help_window.height;
      category_window.set_handler(":ok", on_category_ok);
      category_window.set_handler(":cancel", return_scene);
    }
    
    public void create_item_window()
    {
      int y = category_window.y + category_window.height;
      int h = Graphics.height - y;
      item_window = new Window_ItemList(0, y, Graphics.width, h);
      item_window.viewport = viewport;
      item_window.help_window = help_window;
      item_window.set_handler(":ok", on_item_ok);
      item_window.set_handler(":cancel", on_item_cancel);
      // The category window gets the list cast to Window_ItemList; "as" yields null for any other
      // type.
      category_window.item_window = item_window as Window_ItemList;
    }
    
    public void on_category_ok()
    {
      item_window.activate();
      item_window.select_last();
    }
    
    public void on_item_ok()
    {
      // Records the chosen item as the party's last item before using it.
      Globals.game_party.last_item.@object = item;
      determine_item();
    }
    
    public void scene_item_on_item_cancel_aim()
    {
      item_window.unselect();
      category_window.activate();
    }
    
    internal override void play_se_for_item()
    {
      Sound.play_use_item();
    }
    
    internal override void use_item()
    {
      base.use_item();
      // Only the selected row is redrawn after use.
      item_window.redraw_current_item();
    }
    #endregion
    #region other_falseeditions
    
    [Alias("scene_item_start_aim", "start")]
    internal override void start()
    {
      scene_item_start_aim();
      create_types_window();
      create_status_window();
      relocate_windows();
    }
    
    [Overwrite]
    internal override void return_scene()
    {
      // Clears the saved category position so a later visit starts at the default.
      Globals.game_temp.scene_item_index = null;
      Globals.game_temp.scene_item_oy    = null;
      base.return_scene();
    }
    
    [Overwrite]
    internal void create_category_window()
    {
      int y = help_window.height;
      this.category_window = new Window_ItemCommand(0, y);
      category_window.viewport = this.viewport;
      category_window.help_window = this.help_window;
      category_window.y = help_window.height;
      // Restores cursor and scroll only when an index was saved; oy is read with .Value too, so it
      // must be set whenever the index is.
      if (Globals.game_temp.scene_item_index != null)
      {
        category_window.select(Globals.game_temp.scene_item_index.Value);
        category_window.oy = Globals.game_temp.scene_item_oy.Value;
      }
      // null marks the position as consumed until something stores a new one.
      Globals.game_temp.scene_item_index = null;
      Globals.game_temp.scene_item_oy    = null;
      category_window.set_handler(":ok", on_category_ok);
      category_window.set_handler(":cancel", return_scene);
      // Item, weapon and armor all open the types window, which reads the category's current
      // symbol.
      category_window.set_handler(":item", open_types);
      category_window.set_handler(":weapon", open_types);
      category_window.set_handler(":armor", open_types);
      process_custom_item_commands();
    }
    
    internal void process_custom_item_commands()
    {
      String handler_name;
      foreach (String command in YEA.ITEM.COMMANDS)
      {
        if (YEA.ITEM.CUSTOM_ITEM_COMMANDS.include_qm(command))
        {
          // Element 3 holds the handler name. Its first character is dropped and the rest is
          // looked up as an instance method of this scene, public or not, so a stored ":foo" binds
          // foo. Commands with no matching method get no handler.
          handler_name = (String)YEA.ITEM.CUSTOM_ITEM_COMMANDS[command][ 3];
          System.Reflection.MethodInfo method = this.GetType().GetMethod(handler_name.Substring(1, handler_name.Length - 1), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
          // The method is invoked with no arguments, so a bound handler must take none.
          if (method != null)
            category_window.set_handler(command, () => method.Invoke(this, null));
        }
      }
    }
    
    internal void create_types_window()
    {
      int y = category_window.y;
      // Created off-screen at x equal to the screen width; open_types slides it to 0.
      types_window = new Window_ItemType(Graphics.width, y);
      types_window.viewport    = this.viewport;
      types_window.help_window = this.help_window;
      types_window.y           = help_window.height;
      types_window.item_window = item_window as Window_ItemList;
      // Linked both ways, types to list and list to types.
      item_window._types_window = types_window;
      types_window.set_handler(":ok", on_types_ok);
      types_window.set_handler(":cancel", on_types_cancel);
    }
    
    internal void create_status_window()
    {
      // The status window sits right of the category window, at its y.
      int x = category_window.width;
      int y = category_window.y;
      status_window = new Window_ItemStatus(x, y, item_window as Window_ItemList);
      status_window.viewport = viewport;
    }
    
    internal void relocate_windows_overwritten()
    {
      if (!Globals.imported["YEA-AceMenuEngine"])
        return;
      int pos  = Menu.help_window_location();
      switch (pos)
      {
        case 0: //[Top]
          help_window.y     = 0;
          category_window.y = help_window.height;
          item_window.y     = category_window.y + category_window.height;
          break;
        case 1: //[Mid]
          category_window.y = 0;
          help_window.y     = category_window.height;
          item_window.y     = help_window.y + help_window.height;
          break;
        default: //[Bottom]
          category_window.y = 0;
          item_window.y     = category_window.height;
          help_window.y     = item_window.y + item_window.height;
          break;
      }
      types_window.y  = category_window.y;
      status_window.y = category_window.y;
    }
    
    internal void open_types()
    {
      // The category window is moved off-screen, not hidden; on_types_cancel undoes both moves.
      category_window.x = Graphics.width;
      types_window.x    = 0;
      types_window.reveal(category_window.current_symbol);
    }
    
    internal void on_types_ok()
    {
      item_window.activate();
      item_window.select_last();
    }
    
    internal void on_types_cancel()
    {
      category_window.x = 0;
      category_window.activate();
      types_window.unselect();
      types_window.x = Graphics.width;
    }
    
    [Alias("scene_item_on_item_cancel_aim", "on_item_cancel")]
    internal void on_item_cancel()
    {
      // x > 0 means the types window is off-screen, so focus goes back to the category window; at
      // x = 0 it goes back to the types window.
      if (types_window.x > 0)
        scene_item_on_item_cancel_aim();
      else
      {
        item_window.unselect();
        types_window.activate();
      }
    }

    #region YEAMenu_FIve_Second_Meth
    internal void command_name1() { }
    internal void command_name2() { }
    #endregion
    
    #region YEAMenu_Ace_Meth
    [Alias("scene_item_start_ame", "start")]
    internal void scene_item_start_aim()
    {
      scene_item_start_ame();
      // Skips this relocation when the item-menu flag is set; start relocates again after the
      // types and status windows exist.
      if (Globals.imported["YEA-ItemMenu"])
        return;
      relocate_windows();
    }

    
    internal void relocate_windows()
    {
      // Bottom (any value besides 0 and 1) puts the category window at 0, the list under it and
      // help under the list.
      int Pos = Menu.help_window_location();
      switch (Pos)
      {
        case 0: //[Top]
          help_window.y     = 0;
          category_window.y = help_window.height;
          item_window.y     = category_window.y + category_window.height;
          break;
        case 1: //[Mid]
          category_window.y = 0;
          help_window.y     = category_window.height;
          item_window.y     = help_window.y + help_window.height;
          break;
        default: //[Bottom]
          category_window.y = 0;
          item_window.y     = category_window.height;
          help_window.y     = item_window.y + item_window.height;
          break;
      }
      // The call from scene_item_start_aim only arrives without the flag, before the types and
      // status windows exist, so this guard keeps it from touching them.
      if (Globals.imported["YEA-ItemMenu"])
      {
        types_window.y  = category_window.y;
        status_window.y = category_window.y;
      }
    }
    #endregion
    #endregion
  }
}
