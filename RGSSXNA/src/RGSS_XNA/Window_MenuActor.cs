/*
 * Hidden at first, this actor list picks a party target and stores the chosen member in the party
 * before calling the ok handler.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_MenuActor : Window_MenuStatus {
	
		internal Window_MenuActor() {
		this.initialize();
	}
	public void initialize() {
		base.initialize(0, 0);
		visible = false;
	}

	internal override void process_ok() {
		if (!cursor_all) {
			// With cursor_all the stored target stays unchanged.
			Globals.game_party.target_actor = (Game_Actor)Globals.game_party.members[index];
		}
		call_ok_handler();
	}
	internal override void select_last() {
		// A negative saved index falls back to the first member.
		select(Globals.game_party.target_actor.index >= 0 ? Globals.game_party.target_actor.index : 0);
	}

		public void select_for_item(RPG.UsableItem item) {
			cursor_fix = item.for_user;
			cursor_all = item.for_all;
			// The user-only check comes first, so it wins over for_all.
			if (cursor_fix) {
				select(Globals.game_party.menu_actor.index);
			} else if (cursor_all) {
				select(0);
			} else {
				select_last();
			}
		}
	}
}
