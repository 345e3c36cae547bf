using GenericsPlus;

namespace RGSS_XNA
{
  /// <summary>
  /// Formation: the battle slots on the left, the whole party on the right. Pick a slot, then an
  /// actor to put there (one already in a slot trades places) or Remove to empty it. Locked actors
  /// keep their slot, required ones stay in battle, and one battle member always remains.
  /// </summary>
  class Scene_Party : Scene_MenuBase
  {
    /// <summary>
    /// A command list of actors whose lines carry the locked or required icon.
    /// </summary>
    internal class Window_PartyActors : Window_Command
    {
      internal Scene_Party scene;
      internal bool slots;
      internal Window_PartyActors(Scene_Party scene, bool slots, int x, int y)
      {
        this.scene = scene;
        this.slots = slots;
        initialize(x, y);
      }
      internal override int window_width { get { return slots ? 200 : Graphics.width - 200; } }
      internal override int window_height { get { return slots ? base.window_height : Graphics.height; } }
      internal override void make_command_list()
      {
        if (slots)
        {
          foreach (int id in Globals.game_party.battle_members_array)
          {
            var actor = Globals.game_actors[id];
            add_command(actor == null ? "-----" : actor.name, ":slot", actor == null || !actor.locked, id);
          }
        }
        else
        {
          add_command("Remove", ":actor", scene.can_place(0), 0);
          foreach (int id in Globals.game_party.actors)
          {
            add_command(Globals.game_actors[id].name, ":actor", scene.can_place(id), id);
          }
        }
      }
      internal override void draw_item(int index)
      {
        var rect = item_rect_for_text(index);
        int id = (int)list[index].ext;
        var actor = Globals.game_actors[id];
        int icon = actor == null ? (slots ? 0 : Icon.remove_party) : actor.locked ? Icon.locked_party : actor.required ? Icon.required_party : 0;
        if (icon > 0) draw_icon(icon, rect.x, rect.y, command_enabled(index));
        change_color(normal_color, command_enabled(index));
        draw_text(rect.x + 24, rect.y, rect.width - 24, line_height, command_name(index));
      }
    }

    Window_PartyActors slot_window;
    Window_PartyActors list_window;

    internal override void start()
    {
      base.start();
      if (Globals.game_party.initialize_battle_members_qm) Globals.game_party.initialize_battle_members();
      slot_window = new Window_PartyActors(this, true, 0, 0);
      slot_window.set_handler(":ok", on_slot_ok);
      slot_window.set_handler(":cancel", return_scene);
      list_window = new Window_PartyActors(this, false, slot_window.width, 0);
      list_window.set_handler(":ok", on_list_ok);
      list_window.set_handler(":cancel", on_list_cancel);
      list_window.unselect();
      list_window.deactivate();
    }

    internal int slot { get { return slot_window.index; } }

    /// <summary>
    /// Whether the chosen slot may take this actor (0 empties the slot).
    /// </summary>
    internal bool can_place(int actor_id)
    {
      var array = Globals.game_party.battle_members_array;
      if (slot_window == null || slot < 0) return false;
      var current = Globals.game_actors[array[slot]];
      if (actor_id == 0)
        return current != null && !current.required && array.Select(id => id != 0).Count > 1;
      if (current != null && current.actor_id == actor_id) return true;
      // An actor in another slot trades places, so the current one stays in battle.
      if (array.include_qm(actor_id)) return !Globals.game_actors[actor_id].locked;
      return current == null || !current.required;
    }

    public void on_slot_ok()
    {
      list_window.refresh();
      list_window.select(0);
      list_window.select_ext(Globals.game_party.battle_members_array[slot]);
      list_window.activate();
    }

    public void on_list_ok()
    {
      var array = Globals.game_party.battle_members_array;
      int actor_id = (int)list_window.current_ext;
      int other = actor_id == 0 ? -1 : array.index(actor_id);
      if (other >= 0) array[other] = array[slot];
      array[slot] = actor_id;
      Globals.game_party.rearrange_actors();
      Globals.game_player.refresh();
      Globals.game_map.need_refresh = true;
      slot_window.refresh();
      on_list_cancel();
    }

    public void on_list_cancel()
    {
      list_window.unselect();
      slot_window.activate();
    }
  }
}
