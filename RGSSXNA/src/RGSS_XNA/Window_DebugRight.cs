/*
 * Debug menu's right column: shows ten consecutive switches or variables starting at top_id, each
 * with its id, its name and its current value. Mode and top id are normally pushed in by the left
 * window, and each one redraws only when it changes. While active, C flips the selected switch,
 * and in variable mode left/right add or subtract 1 while L/R add or subtract 10.
 */
using RGSS_XNA;

namespace RGSS_XNA 
{
	class Window_DebugRight : Window_Selectable {
		internal string _mode;
		internal int _top_id;

		internal Window_DebugRight() {
		}
		internal Window_DebugRight(int x, int y, int width) {
			this.initialize(x, y, width);
		}
		public void initialize(int x, int y, int width) {
			base.initialize(x, y, width, fitting_height(10));
			_mode = "switch";
			_top_id = 1;
			refresh();
		}

		override internal int item_max { get {
				return 10;
			} }

		public override void refresh() {
			contents.clear();
			draw_all_items();
		}

		internal override void draw_item(int index) {
			int id = top_id + index;
			string name1 = string.Format("{0:0000}:", id);
			TextSize size = text_size(name1);
			int name_width = size.width;
			string name2, status;

			if (mode == "switch") {
				// Ids past the end of the name table get a null name here, which is turned into
				// empty text below.
				name2 = id < Globals.data_system.switches.Length ? Globals.data_system.switches[id] : null;
				status = Globals.game_switches[id] ? "[ON]" : "[OFF]";
			} else {
				name2 = id < Globals.data_system.variables.Length ? Globals.data_system.variables[id] : null;
				int value = Globals.game_variables[id];
				status = value.ToString();
			}
			// A switch or variable with no name set, or past the named ones, draws as empty text.
			if (name2 == null) {
				name2 = "";
			}
			Rect rect = item_rect_for_text(index);
			change_color(normal_color);
			draw_text(rect, name1);
			rect.x += name_width;
			// The name column stops 60 px short of the right edge. Width is then widened back by
			// 60 so the right-aligned status ends at the full row edge.
			rect.width -= name_width + 60;
			draw_text(rect, name2);
			rect.width += 60;
			draw_text(rect, status, 2);
		}

		internal string mode { get {
				return _mode;
			} set {
				// Assigning the same value does not redraw, which lets the left window set this
				// every frame.
				if (_mode != value) {
					_mode = value;
					refresh();
				}
			} }
		internal int top_id { get {
				return _top_id;
			} set {
				if (_top_id != value) {
					_top_id = value;
					refresh();
				}
			} }

		/// <summary>
		/// Id of the highlighted row, e.g. top_id 21 with index 4 gives 25.
		/// </summary>
		internal int current_id { get {
				return top_id + index;
			} }

		public override void update() {
			base.update();
			// The two checks are separate, but mode holds only one value at a time, so at most one
			// handler runs.
			if (active && mode == "switch") {
				update_switch_mode();
			}
			if (active && mode == "variable") {
				update_variable_mode();
			}
		}
		public void update_switch_mode() {
			if (Input.trigger(Command.C)) {
				Sound.play_ok();
				// Toggles the game switch, then redraws only that row.
				Globals.game_switches[current_id] = !Globals.game_switches[current_id];
				redraw_current_item();
			}
		}
		public void update_variable_mode() {
			// Repeat means held keys keep stepping. Presses add up: holding RIGHT and R together
			// gives +11 per repeat. The sound and redraw happen only if the net change is not
			// zero.
			int value = Globals.game_variables[current_id];
			if (Input.repeat(Command.RIGHT)) {
				value++;
			}
			if (Input.repeat(Command.LEFT)) {
				value--;
			}
			if (Input.repeat(Command.R)) {
				value += 10;
			}
			if (Input.repeat(Command.L)) {
				value -= 10;
			}
			if (Globals.game_variables[current_id] != value) {
				Globals.game_variables[current_id] = value;
				Sound.play_cursor();
				redraw_current_item();
			}
		}

	}
}
