/*
 * Holds a menu as a list of name/symbol/enabled/ext entries that subclasses fill in
 * make_command_list, and draws each entry as text. On confirm it dispatches to the handler
 * registered under the selected entry's symbol. Window size depends on the list, so initialize
 * builds the list before sizing the window, then draws, selects the first entry and activates.
 */
using System;
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
	class Window_Command : Window_Selectable {
		[Overwrite]
		internal virtual int alignment {
			get {
				return Menu.command_window_align();
			}
		}
		internal Window_Command() {            
		}
		internal Window_Command(int x, int y) {
			initialize(x, y);
		}
		public void initialize(int x, int y) {
			clear_command_list();
			make_command_list();
			initialize(x, y, window_width, window_height);
			refresh();
			select(0);
			activate();
		}
		internal virtual int window_width {
			get {
				return 160;
			}
		}
		internal virtual int window_height {
			get {
				return fitting_height(visible_line_number);
			}
		}
		internal virtual int visible_line_number {
			get {
				return item_max;
			}
		}
		internal override int item_max {
			get {
				return list.Count;
			}
		}
		protected RList<WindowCommand>	list;
		public void clear_command_list() {
			list = new RList<WindowCommand>();
		}
		internal virtual void make_command_list() {
		}
		public void add_command(string name, string symbol) {
			add_command(name, symbol, true, "");
		}
		public void add_command(string name, string symbol, bool enabled)
		{
			add_command(name, symbol, enabled, "");
		}
		public void add_command(string name, string symbol, bool enabled, object ext) {
			list.push(new WindowCommand(name, symbol,  enabled,  ext));
		}
		internal string command_name(int index) {
			return list[index].name;
		}
		internal bool command_enabled(int index) {
			return list[index].enabled;
		}
		internal WindowCommand current_data {
			get {
				// Index -1 means nothing is selected, and the current_* accessors below then
				// return null, false or 0.
				if (index < 0) {
					return null;
				}
				return list[index];
			}
		}
		internal override bool current_item_enabled {
			get {
				if (current_data == null) {
					return false;
				}
				return current_data.enabled;
			}
		}
		internal string current_symbol {
			get {
				if (current_data == null) {
					return null;
				}
				return current_data.symbol;
			}
		}
		internal object		current_ext {
			get {
				if (current_data == null) {
					return 0;
				}
				return current_data.ext;
			}
		}
		/// <summary>
		/// Scans every entry without stopping, so with duplicate symbols the last match ends up
		/// selected; no match leaves the selection unchanged.
		/// </summary>
		public void select_symbol(string symbol)  {
			list.Each_index(new Action<int>(i => {
				if (list[i].symbol == symbol) {
					select(i);
				}
			}));
		}
		public void select_ext(int ext) {
			list.Each_index(new Action<int>(i => {
				if (list[i].ext is int && (int)list[i].ext == ext) {
					select(i);
				}
			}));
		}
		internal override void draw_item(int index) {
			change_color(normal_color, command_enabled(index));
			draw_text(item_rect_for_text(index), command_name(index), alignment);
		}
		internal virtual int alignment_overwritten {
			get {
				return 0;
			}
		}
		/// <summary>
		/// This getter returns true, so confirm is processed even without an ":ok" handler, and
		/// call_ok_handler then picks the target.
		/// </summary>
		internal override bool ok_enabled {
			get { 
				return true;
			}
		}
		/// <summary>
		/// process_ok has already deactivated the window before this runs. The symbol's own handler
		/// wins over ":ok", and if neither exists the window reactivates so it keeps taking input.
		/// </summary>
		internal override void call_ok_handler() {
			if (handle(current_symbol)) {
				call_handler(current_symbol);
			}
			else if (handle(":ok")) {
				base.call_ok_handler();
			}
			else {
				activate();
			}
		}
		/// <summary>
		/// Rebuilds the list before recreating contents, because the contents size is derived from
		/// item_max.
		/// </summary>
		public override void refresh() {
			clear_command_list();
			make_command_list();
			create_contents();
			base.refresh();
		}
	}
}
