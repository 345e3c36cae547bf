using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Battle target picker listing the living enemies by name over the status area; group and random
	/// scopes highlight the whole list. A toggles the enemy info windows, L and R page them.
	/// </summary>
	class Window_BattleEnemy : Window_Selectable
	{
		bool info_shown;

		internal Window_BattleEnemy(Viewport info_viewport) {
			initialize(0, info_viewport.y, window_width, fitting_height(4));
			refresh();
			visible = false;
		}
		// The right strip is left to the status aid window, as for the actor picker.
		internal int window_width { get { return Graphics.width - 128; } }
		internal override int col_max { get { return 2; } }
		internal override int item_max { get { return Globals.game_troop.alive_members.Count; } }
		internal Game_Enemy enemy {
			get { return index < 0 ? null : Globals.game_troop.alive_members[index] as Game_Enemy; }
		}
		internal override void draw_item(int index) {
			change_color(normal_color);
			draw_text(item_rect_for_text(index), Globals.game_troop.alive_members[index].name);
		}
		internal override Window_Base show() {
			var aid = Globals.game_temp.battle_aid;
			cursor_all = aid != null && (aid.for_all || aid.for_random);
			select(0);
			info_shown = false;
			return base.show();
		}
		public override void update() {
			base.update();
			if (!active || !visible) return;
			var scene = SceneManager.battle_scene;
			if (scene == null) return;
			if (Input.trigger(Command.A)) {
				info_shown = !info_shown;
				scene.toggle_enemy_info();
			} else if (info_shown && Input.trigger(Command.L)) {
				scene.enemy_info_page_up();
			} else if (info_shown && Input.trigger(Command.R)) {
				scene.enemy_info_page_down();
			}
		}
	}
}
