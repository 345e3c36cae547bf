/*
 * Shared use-item flow for item-style menus. determine_item either opens the actor window as a
 * side panel for items that target allies, or uses the item at once. Using an item consumes it
 * through the party member chosen as user and applies it to each target the item's repeat count.
 * It then checks for a reserved common event and game over. The viewport narrows while the side
 * panel shows and is restored when the panel hides.
 */
using System.Linq;
using GenericsPlus;

namespace RGSS_XNA
{
  using RPG = global::RPG;

  class Scene_ItemBase : Scene_MenuBase
  {
    #region attribs
    protected Window_MenuActor actor_window;
    protected Window_Selectable item_window;
    #endregion
    
    #region overwriten
    internal override void start()
    {
      base.start();
      create_actor_window();
    }
    #endregion
    
    #region properties
    internal virtual RPG.BaseItem item { get { return item_window.item; } }
    
    internal virtual Game_Battler user
    { 
      // The user is the movable party member with the highest pha value.
      get { return Globals.game_party.movable_members.Max_by((member) => member.pha); }
    }
    
    /// <summary>
    /// Even item indexes count as the left column.
    /// </summary>
    internal virtual bool cursor_left { get { return item_window.index % 2 == 0; } }
    #endregion
    
    #region methods
    internal virtual void create_actor_window()
    {
      actor_window = new Window_MenuActor();
      actor_window.set_handler(":ok", on_actor_ok);
      actor_window.set_handler(":cancel", on_actor_cancel);
    }
    
    internal virtual void show_sub_window(Window_Base window)
    {
      int x = Graphics.width - window.width;
      // The panel goes opposite the cursor column. At width 544 with a 160-wide panel and the
      // cursor left, the panel is at x 384 and the viewport spans 0..384.
      window.x = cursor_left ? x : 0;
      viewport.x = viewport.ox = cursor_left ? 0 : window.width;
      viewport.width = x;
      window.show().activate();
    }
    
    internal virtual void hide_sub_window(Window_Base window)
    {
      viewport.x = viewport.ox = 0;
      viewport.width = Graphics.width;
      window.hide().deactivate();
      activate_item_window();
    }
    
    internal virtual void on_actor_ok()
    {
      if (item_usable)
        use_item();
      else
        Sound.play_buzzer();
    }
    
    internal virtual void on_actor_cancel() { hide_sub_window(actor_window); }
    
    internal virtual void determine_item()
    {
      // Ally-targeting items wait for an actor choice; other items are used at once, and the list
      // regains focus.
      if (((RPG.UsableItem)item).for_friend)
      {
        show_sub_window(actor_window);
        actor_window.select_for_item((RPG.UsableItem)item);
      }
      else
      {
        use_item();
        activate_item_window();
      }
    }
    
    internal virtual void activate_item_window() 
    { 
      item_window.refresh(); 
      item_window.activate(); 
    }
    
    internal virtual RList<Game_Battler> item_target_actors
    {
      get
      {
        // Not for friends gives an empty list and for-all gives the whole party; otherwise only
        // the member at the actor window's cursor is targeted.
        if (!((RPG.UsableItem)item).for_friend)
          return new RList<Game_Battler>();
        else if (((RPG.UsableItem)item).for_all)
          return Globals.game_party.members;
        RList<Game_Battler> aux = new RList<Game_Battler>();
        aux.Add(Globals.game_party.members[actor_window.index]);
        return aux;
      }
    }
    
    internal virtual bool item_usable
    {
      // Usable only if the user may use the item and at least one target would be affected, so an
      // empty target list makes it unusable.
      get { return user.usable(item) && item_effects_valid; }
    }
    
    internal virtual bool item_effects_valid
    {
      get { return item_target_actors.Any((target) => 
        { return target.item_test(user, (RPG.UsableItem)item); }); }
    }
    
    internal virtual void use_item_to_actors()
    {
      item_target_actors.each((target) =>
        { Extensions.Times(((RPG.UsableItem)item).repeats, (i) => {
          target.item_apply(user, (RPG.UsableItem)item); }); });
    }
    
    internal virtual void use_item()
    {
      play_se_for_item();
      user.use_item(item as RPG.UsableItem);
      // Effects are applied after the user consumes the item and before the common-event and
      // game-over checks.
      use_item_to_actors();
      check_common_event();
      check_gameover();
      actor_window.refresh();
    }
    
    internal virtual void play_se_for_item() {}
    internal virtual void check_common_event()
    {
      // A reserved common event sends the game straight to a new map scene.
      if (Globals.game_temp.common_event_reserved)
        SceneManager.@goto(new Scene_Map());
    }
    #endregion
  }
}
