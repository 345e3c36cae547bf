/*
 * Builds a fixed list of pages once, at construction: eight parameters, then every named element
 * and every named state, split by the rows that fit. Draws the current page for one battler. The
 * scene shows and hides the panel with reveal and clear, and cycles pages with page_up and
 * page_down. The enemy panel's update also switches to whichever enemy the target window points
 * at. Values not covered by the battler's show_info checks print as ???, while the actor side
 * always shows its values.
 */
using System;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Battle info panel for one side (":actor" left, ":enemy" right) paging through parameters,
	/// element rates and state rates. Enemy values the party has not learnt show as "???".
	/// </summary>
	class Window_Comparison : Window_Base
	{
		internal string type;
		internal Game_Battler battler;
		internal int page;
		RList<string> page_kinds;
		RList<RList<int>> page_ids;

		internal Window_Comparison(string type) {
			this.type = type;
			// Between the help window at the top and the comparison help line at the bottom.
			int wy = fitting_height(2);
			int ww = Graphics.width / 2;
			// Half the screen wide; the actor side takes the left half, and any other type takes
			// the right.
			initialize(type == ":actor" ? 0 : ww, wy, ww, Graphics.height - wy - fitting_height(1));
			z = 200;
			visible = false;
			make_pages();
		}
		internal int page_max { get { return page_kinds.Count; } }
		internal string page_title {
			get {
				switch (page_kinds[page]) {
					case ":param": return "Parameters";
					case ":element": return "Element Rates";
					default: return "State Rates";
				}
			}
		}
		internal void make_pages() {
			page_kinds = new RList<string>();
			page_ids = new RList<RList<int>>();
			var ids = new RList<int>();
			for (int i = 0; i < 8; i++) ids.Add(i);
			add_pages(":param", ids);
			ids = new RList<int>();
			var elements = Globals.data_system.elements;
			// Index 0 is skipped, and blank element names are left out.
			for (int i = 1; i < elements.Length; i++) if (!string.IsNullOrEmpty(elements[i])) ids.Add(i);
			add_pages(":element", ids);
			ids = new RList<int>();
			for (int i = 1; i < Globals.data_states.Length; i++) {
				var state = Globals.data_states[i];
				if (state != null && !string.IsNullOrEmpty(state.name)) ids.Add(i);
			}
			add_pages(":state", ids);
		}
		// Long lists are split over as many pages as they need; the first line holds the name.
		void add_pages(string kind, RList<int> ids) {
			// One line is kept for the name, so 10 lines of contents give 9 rows per page, and
			// never fewer than 1.
			int rows = Math.Max(1, contents.height / line_height - 1);
			// An empty list adds no page of that kind.
			for (int i = 0; i < ids.Count; i += rows) {
				page_kinds.Add(kind);
				page_ids.Add(ids.From_To(i, Math.Min(rows, ids.Count - i)));
			}
		}
		internal void reveal(Game_Battler battler) {
			this.battler = battler;
			refresh();
			show();
		}
		internal void clear() {
			battler = null;
			hide();
		}
		internal void page_up() {
			if (page_max == 0) return;
			// Adding page_max before subtracting keeps the result non-negative: with 4 pages, page
			// 0 goes to 3.
			page = (page + page_max - 1) % page_max;
			refresh();
		}
		internal void page_down() {
			if (page_max == 0) return;
			page = (page + 1) % page_max;
			refresh();
		}
		public override void update() {
			base.update();
			// The enemy side follows the target cursor while it is shown.
			if (type != ":enemy" || !visible) return;
			var scene = SceneManager.battle_scene;
			if (scene == null || scene.enemy_window == null) return;
			var enemy = scene.enemy_window.enemy;
			// Redraws only when the targeted enemy changes, and the current page is kept.
			if (enemy != null && enemy != battler) reveal(enemy);
		}
		public override void refresh() {
			contents.clear();
			if (battler == null || page_max == 0) return;
			reset_font_settings();
			change_color(normal_color);
			draw_text(4, 0, contents.width - 8, line_height, battler.name);
			var kind = page_kinds[page];
			var ids = page_ids[page];
			for (int i = 0; i < ids.Count; i++) draw_row(kind, ids[i], 4, line_height * (i + 1), contents.width - 8);
		}
		internal void draw_row(string kind, int id, int dx, int dy, int dw) {
			int icon = 0;
			string label, value;
			// The actor side always shows its values; on the enemy side each kind has its own
			// show_info check.
			bool known = type == ":actor";
			switch (kind) {
				case ":param":
					label = Vocab.param(id);
					known = known || battler.show_info_param_qm();
					value = battler.param(id).ToString();
					break;
				case ":element":
					icon = Icon.element(id);
					label = Globals.data_system.elements[id];
					known = known || battler.show_info_element_qm(id);
					value = percent(battler.element_rate(id));
					break;
				default:
					var state = Globals.data_states[id];
					icon = state.icon_index;
					label = state.name;
					known = known || battler.show_info_state_qm(id);
					// A resisted state reads 0% whatever its rate.
					value = percent(battler.state_resist(id) ? 0f : battler.state_rate(id));
					break;
			}
			if (icon > 0) draw_icon(icon, dx, dy);
			change_color(system_color);
			draw_text(dx + 24, dy, dw - 24, line_height, label);
			change_color(normal_color);
			// The value is right-aligned on the same row as the label.
			draw_text(dx, dy, dw, line_height, known ? value : "???", 2);
		}
		string percent(float rate) {
			// E.g. a rate of 1.5 shows as 150% and 0.5 as 50%.
			return ((int)Math.Round(rate * 100)).ToString() + "%";
		}
	}
}
