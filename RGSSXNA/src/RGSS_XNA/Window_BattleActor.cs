/*
 * Target picker for allies that sits over the battle status. When shown, it reads
 * Globals.game_temp.battle_aid to choose a select mode. ":any" is the default and ":dead" is used
 * for single targets that are dead friends. ":user" locks the cursor on the acting actor. ":all",
 * ":all_dead" and ":random" highlight the whole contents. current_item_enabled then rejects
 * choices that do not fit a dead-friend action.
 */
using GenericsPlus;

namespace RGSS_XNA
{
class Window_BattleActor  :  Window_BattleStatus
{
	string select_flag;
	Viewport info_viewport;
	[Overwrite]
	internal override Window_Base show() {
		create_flags();
		return base.show();
	}
	internal void create_flags() {
		// These defaults stay in force when there is no battle_aid.
		set_select_flag(":any");
		select(0);
		if (Globals.game_temp.battle_aid == null) return;
		if (Globals.game_temp.battle_aid.need_selection) {
			select(0);
			if (Globals.game_temp.battle_aid.for_dead_friend) {
				set_select_flag(":dead");
			}
		} else if (Globals.game_temp.battle_aid.for_user) {
			var a = BattleManager.actor;
			// The acting actor's slot in battle_members, or 0 when BattleManager has no current
			// actor.
			var i = a == null ? 0 : Globals.game_party.battle_members.index(a);
			select(i);
			set_select_flag(":user");
		} else if (Globals.game_temp.battle_aid.for_all) {
			select(0);
			set_select_flag(":all");
			if (Globals.game_temp.battle_aid.for_dead_friend) {
				set_select_flag(":all_dead");
			}
		} else if (Globals.game_temp.battle_aid.for_random) {
			select(0);
			if (Globals.game_temp.battle_aid.for_random) {
				set_select_flag(":random");
			}
		}
	}
	internal void set_select_flag(string flag) {
		select_flag = flag;
		switch (select_flag) {
		case ":all":
		case ":all_dead":
		// Group and random modes highlight every member at once.
		case ":random": cursor_all = true; break;
		default: cursor_all = false; break;
		}
	}
	//========================
	// * Update Cursor
	//========================
	[Overwrite]
	internal override void update_cursor() {
		if (cursor_all) {
			// The cursor covers the whole contents, and scrolling goes back to the top row.
			cursor_rect.set(0, 0, contents.width, contents.height);
			top_row = 0;
		} else if (index < 0) {
			cursor_rect.empty();
		} else {
			ensure_cursor_visible();
			cursor_rect.set(item_rect(index));
		}
	}
	
	[Overwrite]
	//===================
	// * Cursor Movable?
	//===================
	internal override bool cursor_movable {
		get {
			// User-only actions keep the cursor fixed on the acting actor.
			if (select_flag == ":user") return false;
			return base.cursor_movable;
		}
	}
	[Overwrite]
	//======================
	// * Current Item Enabled
	//======================
	internal override bool current_item_enabled {
		get {
			if (Globals.game_temp.battle_aid == null) return true;
			if (Globals.game_temp.battle_aid.need_selection) {
				var battler = Globals.game_party.battle_members[index];
				// A single dead-friend target is valid only if that member is dead.
				if (Globals.game_temp.battle_aid.for_dead_friend) return battler.dead;
			} else {
				if (Globals.game_temp.battle_aid.for_dead_friend) {
					// A group dead-friend action is enabled when at least one member is dead.
					foreach (var battler in Globals.game_party.battle_members) { if (battler.dead) return true; }
					return false;
				}
			}
			return true;
		}
	}
	
	internal Window_BattleActor(Viewport info_viewport) {
		initialize(info_viewport);
	}
	
	public void initialize(Viewport info_viewport) {
		initialize();
		// The window starts hidden but fully open, so show and hide alone control whether it
		// appears.
		this.y = info_viewport.y;
		visible = false;
		openness = 255;
		this.info_viewport = info_viewport;
	}
	internal Window_Base show_overwritten_from_file_Yanfly_Battle_Engine() {
		if (info_viewport != null) {
			var new_x = Graphics.width - width;
			x = new_x;
			info_viewport.width = new_x;
			select(0);
		}
		return base.show();
	}
	internal override Window_Base hide() {
		// Hiding gives the info viewport the full screen width again.
		if (info_viewport != null) info_viewport.width = Graphics.width;
		return base.hide();
	}
}

}
