using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Battle help: while the actor or enemy target window is active, names the battler under its
	/// cursor with that battler's state and buff icons.
	/// </summary>
	class Window_BattleHelp : Window_Help {
		internal Window_BattleActor actor_window;
		internal Window_BattleEnemy enemy_window;

		internal Window_BattleHelp() {
		}
		public override void update() {
			base.update();
			// A hidden window forgets its text, so the next target shown is drawn afresh.
			if (!visible) {
				if (text != "") clear();
				return;
			}
			update_battler_name();
		}
		internal void update_battler_name() {
			Game_Battler battler = null;
			if (actor_window != null && actor_window.active) {
				// A window picking every ally at once names them all.
				if (actor_window.cursor_all) {
					refresh_text(string.Join(", ", Globals.game_party.battle_members.ConvertAll(m => m.name)));
					return;
				}
				int i = actor_window.index;
				battler = i >= 0 && i < Globals.game_party.battle_members.Count ? Globals.game_party.battle_members[i] : null;
			} else if (enemy_window != null && enemy_window.active) {
				battler = enemy_window.enemy;
			}
			if (battler != null && battler.name != text) refresh_battler_name(battler);
		}
		/// <summary>
		/// The name centred on the first line (in the middle with no icons), the icons centred below.
		/// </summary>
		internal void refresh_battler_name(Game_Battler battler) {
			contents.clear();
			reset_font_settings();
			text = battler.name;
			int icons = battler.state_icons.Count + battler.buff_icons.Count;
			draw_text(0, icons <= 0 ? line_height / 2 : 0, contents.width, line_height, text, 1);
			draw_actor_icons(battler, (contents.width - icons * 24) / 2, line_height, contents.width);
		}
		internal void refresh_text(string text) {
			if (text == this.text) return;
			this.text = text;
			contents.clear();
			reset_font_settings();
			draw_text(0, line_height / 2, contents.width, line_height, text, 1);
		}
	}
}
