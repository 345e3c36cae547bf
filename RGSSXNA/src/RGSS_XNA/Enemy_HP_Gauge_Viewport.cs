using System;

namespace RGSS_XNA
{
	/// <summary>
	/// One layer of an enemy's HP gauge under its battler: ":back" is the frame, ":hp" the fill,
	/// whose viewport width slides to the enemy's HP rate. Colours are windowskin text colours.
	/// </summary>
	class Enemy_HP_Gauge_Viewport : Viewport
	{
		const int GAUGE_WIDTH = 96;
		const int GAUGE_HEIGHT = 6;
		Game_Enemy battler;
		Sprite_Battler base_sprite;
		string type;
		Sprite sprite;
		int gauge_width;
		int target_width;

		internal Enemy_HP_Gauge_Viewport(Game_Enemy enemy, Sprite_Battler sprite, string type) {
			battler = enemy;
			base_sprite = sprite;
			this.type = type;
			// The frame is one pixel larger on every side than the fill.
			int dw = type == ":back" ? GAUGE_WIDTH + 2 : GAUGE_WIDTH;
			int dh = type == ":back" ? GAUGE_HEIGHT + 2 : GAUGE_HEIGHT;
			initialize("Enemy HP " + type, 0, 0, dw, dh);
			z = type == ":back" ? 60 : 61;
			create_gauge_sprite(dw, dh);
			target_width = gauge_width = type == ":hp" ? (int)(dw * battler.hp_rate) : dw;
			width = gauge_width;
			visible = false;
			update_position();
		}
		void create_gauge_sprite(int dw, int dh) {
			var enemy = battler.enemy;
			sprite = new Sprite(this);
			sprite.bitmap = new Bitmap(dw, dh);
			if (type == ":back") {
				sprite.bitmap.fill_rect(0, 0, dw, dh, Colour.text_colour(enemy.back_gauge_colour));
			} else {
				sprite.bitmap.gradient_fill_rect(0, 0, dw, dh, Colour.text_colour(enemy.hp_gauge_colour1), Colour.text_colour(enemy.hp_gauge_colour2));
			}
		}
		// Called when the enemy's HP changes: the fill slides to the new rate over the next frames.
		internal void new_hp_updates() {
			if (type != ":hp") return;
			target_width = (int)(GAUGE_WIDTH * battler.hp_rate);
		}
		public override void update() {
			base.update();
			update_gauge();
			update_position();
			update_visible();
		}
		void update_gauge() {
			if (gauge_width == target_width) return;
			int step = Math.Max(1, Math.Abs(target_width - gauge_width) / 8);
			gauge_width += gauge_width < target_width ? Math.Min(step, target_width - gauge_width) : -Math.Min(step, gauge_width - target_width);
			width = gauge_width;
		}
		void update_position() {
			int ox = base_sprite.viewport != null ? base_sprite.viewport.ox : 0;
			int oy = base_sprite.viewport != null ? base_sprite.viewport.oy : 0;
			int frame_width = GAUGE_WIDTH + 2;
			x = battler.screen_x - ox - frame_width / 2 + (type == ":back" ? 0 : 1);
			y = battler.screen_y - oy + 2 + (type == ":back" ? 0 : 1);
		}
		void update_visible() {
			// Shown while the battler is on screen; an enemy whose kind must be defeated first stays
			// without a gauge until the party has beaten one.
			bool show = base_sprite.battler_visible && !battler.hidden && width > 0;
			if (battler.enemy.require_death_show_gauge && !Globals.game_party.defeated_enemies.include_qm(battler.enemy_id)) show = false;
			visible = show;
		}
		public override void dispose() {
			if (disposed) return;
			sprite.dispose();
			base.dispose();
		}
	}
}
