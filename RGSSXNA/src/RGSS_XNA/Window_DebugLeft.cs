/*
 * Debug menu's left column: each row stands for a block of ten switches or variables, with all
 * switch rows first and then all variable rows. Every update passes the selected block's kind and
 * first id to the paired right window. The scroll row and cursor live in static fields, so a
 * reopened window resumes where the last one was cancelled.
 */
using RGSS_XNA;

namespace RGSS_XNA 
{
	class Window_DebugLeft : Window_Selectable {
		internal Window_DebugRight _right_window;
		private int _item_max, switch_max, variable_max;
		/// <summary>
		/// Static, so they outlive the window: written in process_cancel and read back in
		/// initialize.
		/// </summary>
		static internal int last_top_row, last_index;

		internal Window_DebugLeft() {
		}
		internal Window_DebugLeft(int x, int y) {
			this.initialize(x, y);
		}
		public void initialize(int x, int y) {
			base.initialize(x, y, window_width, window_height);
			refresh();
			top_row = last_top_row;
			select(last_index);
			activate();
		}

		internal int window_width { get {
				return 164;
			} }
		internal int window_height { get {
				return Graphics.height;
			} }
		override internal int item_max { get {
				return _item_max;
			} }

		public override void update() {
			base.update();
			if (_right_window == null) {
				return;
			}
			// The right window's setters refresh only when the value changes, so pushing both
			// every frame redraws nothing while the cursor stays put.
			_right_window.mode = mode;
			_right_window.top_id = top_id;
		}
		internal string mode { get {
				return index < switch_max ? "switch" : "variable";
			} }
		internal int top_id { get {
				// First id in the row: index 3 gives 31, and with switch_max 10, index 12 is
				// variable row 2 and gives 21.
				return (index - (index < switch_max ? 0 : switch_max)) * 10 + 1;
			} }

		public override void refresh() {
			// Rows of ten over Length - 1 entries, rounded up: a length of 101 gives (100 + 9) /
			// 10 = 10 rows, and 102 gives 11.
			switch_max = (Globals.data_system.switches.Length - 1 + 9) / 10;
			variable_max = (Globals.data_system.variables.Length - 1 + 9) / 10;
			_item_max = switch_max + variable_max;
			create_contents();
			draw_all_items();
		}
		internal override void draw_item(int index) {
			string text;

			if (index < switch_max) {
				int id = index * 10;
				text = string.Format("S [{0:0000}-{1:0000}]", id + 1, id + 10);
			} else {
				int id = (index - switch_max) * 10;
				text = string.Format("V [{0:0000}-{1:0000}]", id + 1, id + 10);
			}
			draw_text(item_rect_for_text(index), text);
		}

		internal override void process_cancel() {
			base.process_cancel();
			last_top_row = top_row;
			last_index = index;
		}

		/// <summary>
		/// Calls update at once so the right window gets its mode and top id without waiting a
		/// frame.
		/// </summary>
		internal Window_DebugRight right_window { set {
				_right_window = value;
				this.update();
			} }

	}
}
