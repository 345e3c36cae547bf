/*
 * Equipment screen for the current menu actor: a status window on the left, a command window and
 * slot list on the right, and an item list below. Control moves from command to slot to item, and
 * cancel handlers step it back. Each window keeps its own actor reference, which is reset when the
 * page keys switch actors. start builds the layout, then repositions windows by the help-window
 * location setting. An imported flag picks the layout, and exactly one of the two relocate methods
 * acts.
 */
namespace RGSS_XNA
{
  using GenericsPlus;


  class Scene_Equip : Scene_MenuBase
  {
    #region attribs_overwritten
    private Window_EquipCommand command_window;
    private Window_EquipItem item_window;
    private Window_EquipSlot slot_window;
    private Window_EquipStatus status_window;
    #endregion
    
    #region overwriten
    /// <summary>
    /// Build order matters: the status window sizes the command window, the command window places
    /// the slot window, and the slot window places the item list.
    /// </summary>
    internal void scene_equip_start_ame()
    {
      base.start();
      create_help_window();
      create_status_window();
      create_command_window();
      create_slot_window();
      create_item_window();
    }

    public void create_status_window()
    {
      status_window = new Window_EquipStatus(0, help_window.height);
      status_window.viewport = viewport;
      status_window.actor = actor;
    }

    public void create_command_window()
    {
      // The command window sits right of the status window and takes the rest of the screen width.
      int xButt = status_window.width;
      int y = help_window.height;
      int w = Graphics.width - status_window.width;
      command_window = new Window_EquipCommand(xButt, y, w);
      command_window.viewport = viewport;
      command_window.help_window = help_window;
      command_window.set_handler(":equip", command_equip);
      command_window.set_handler(":optimize", command_optimize);
      command_window.set_handler(":clear", command_clear);
      command_window.set_handler(":cancel", return_scene);
      command_window.set_handler(":pagedown", next_actor);
      command_window.set_handler(":pageup", prev_actor);
    }

    public void create_slot_window()
    {
      int x = status_window.width;
      int y = command_window.y + command_window.height;
      int w = Graphics.width - status_window.width;
      slot_window = new Window_EquipSlot(x, y, w);
      slot_window.viewport = viewport;
      slot_window.help_window = help_window;
      slot_window.status_window = status_window;
      slot_window.actor = actor;
      slot_window.set_handler(":ok", on_slot_ok);
      slot_window.set_handler(":cancel", on_slot_cancel);
    }

    public void create_item_window()
    {
      int x = 0;
      int y = slot_window.y + slot_window.height;
      int w = Graphics.width;
      // The item list spans the full width and fills everything below the slot window.
      int h = Graphics.height - y;
      item_window = new Window_EquipItem(x, y, w, h);
      item_window.viewport = viewport;
      item_window.help_window = help_window;
      item_window.status_window = status_window;
      item_window.actor = actor;
      item_window.set_handler(":ok", on_item_ok);
      item_window.set_handler(":cancel", on_item_cancel);
      // Given to the slot window only here, once the item window exists.
      slot_window.item_window = item_window;
    }

    public void command_equip()
    {
      slot_window.activate();
      slot_window.select(0);
    }

    public void command_optimize()
    {
      Sound.play_equip();
      actor.optimize_equipments();
      // Both windows redraw because the actor's whole equipment changed; focus then returns to the
      // command window.
      status_window.refresh();
      slot_window.refresh();
      command_window.activate();
    }

    public void command_clear()
    {
      Sound.play_equip();
      actor.clear_equipments();
      status_window.refresh();
      slot_window.refresh();
      command_window.activate();
    }

    public void on_slot_ok()
    {
      item_window.activate();
      item_window.select(0);
    }

    public void on_slot_cancel()
    {
      slot_window.unselect();
      command_window.activate();
    }

    public void on_item_ok()
    {
      Sound.play_equip();
      // The slot cursor index is the equip slot. The selected item is cast to an equip item, and
      // an explicit cast throws if the list item is another kind.
      actor.change_equip(slot_window.index, (global::RPG.EquipItem)item_window.item);
      // Focus returns to the slot list, and both lists redraw to show the new gear.
      slot_window.activate();
      slot_window.refresh();
      item_window.unselect();
      item_window.refresh();
    }

    public void on_item_cancel()
    {
      slot_window.activate();
      item_window.unselect();
    }
    
    internal override void on_actor_change()
    {
      // Each window holds its own actor reference, so all three must be reassigned on a switch.
      status_window.actor = actor;
      slot_window.actor   = actor;
      item_window.actor   = actor;
      command_window.activate();
    }
    
    [Alias("scene_equip_start_ame", "start")]
    internal override void start()
    {
      // Windows must exist before either relocation touches them, so the build runs first.
      scene_equip_start_ame();
      relocate_windows();
      relocate_aee_windows();
    }
    
    internal void relocate_windows()
    {
      // Does nothing when the imported flag is set; relocate_aee_windows handles that layout
      // instead.
      if (Globals.imported["YEA-AceEquipEngine"])
        return;
      // Example for Mid (1): status and command at y = 0, the slot list under the command window,
      // help under the slots, and the item list under help.
      int pos = Menu.help_window_location();
      switch (pos)
      {
        case 0: //[Top]
          help_window.y    = 0;
          status_window.y  = help_window.height;
          command_window.y = help_window.height;
          slot_window.y    = command_window.y + command_window.height;
          item_window.y    = slot_window.y + slot_window.height;
          break;
        case 1: //[Mid]
          status_window.y  = 0;
          command_window.y = 0;
          slot_window.y    = command_window.y + command_window.height;
          help_window.y    = slot_window.y + slot_window.height;
          item_window.y    = help_window.y + help_window.height;
          break;
        default: //[Bottom]
          status_window.y  = 0;
          command_window.y = 0;
          slot_window.y    = command_window.y + command_window.height;
          item_window.y    = slot_window.y + slot_window.height;
          help_window.y    = item_window.y + item_window.height;
          break;
      }
    }
    
    internal void relocate_aee_windows()
    {
      // Runs only when the flag is set, the opposite condition to relocate_windows.
      if (!Globals.imported["YEA-AceEquipEngine"])
        return;
      int pos = Menu.help_window_location();
      switch (pos)
      {
        case 0: //[Top]
          help_window.y    = 0;
          command_window.y = help_window.height;
          slot_window.y    = command_window.y + command_window.height;
          break;
        case 1: //[Mid]
          command_window.y = 0;
          help_window.y    = command_window.height;
          slot_window.y    = help_window.y + help_window.height;
          break;
        default: //[Bottom]
          command_window.y = 0;
          slot_window.y    = command_window.height;
          help_window.y    = slot_window.y + slot_window.height;
          break;
      }
      // In this layout the item and status windows both start at the slot window's y, wherever the
      // help window went.
      item_window.y    = slot_window.y;
      status_window.y  = slot_window.y;
    }
    #endregion
  }
}
