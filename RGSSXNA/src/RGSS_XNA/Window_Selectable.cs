/*
 * Base for cursor-driven item lists. Each update runs the base window update, then arrow and page
 * keys, then confirm, cancel and page handlers, then mouse hover. Actions are looked up by symbol
 * strings in a handler dictionary, and the process_* methods deactivate the window before calling
 * one. Every index change goes through the index setter, which repositions the cursor rectangle,
 * scrolls it into view through oy and refreshes the help window.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
	class Window_Selectable : Window_Base {
		[Overwrite]
		internal virtual void process_cursor_move()
		{
			// Vertical keys are read only with more than one row, and horizontal keys only with
			// more than one column, unless allowAllCursorMove is set. The trigger state is passed
			// as wrap, so wrapping happens on a fresh press but not while a key repeats.
			if (!cursor_movable) {
				return;
			}
			int last_index = index;
			if (row_max > 1 || allowAllCursorMove) {
				if (Input.repeat(Command.DOWN)) {
					cursor_down(Input.trigger(Command.DOWN));
				}
				if (Input.repeat(Command.UP)) {
					cursor_up(Input.trigger(Command.UP));
				}
			}
			if (col_max > 1 || allowAllCursorMove) {
				if (Input.repeat(Command.RIGHT)) {
					cursor_right(Input.trigger(Command.RIGHT));
				}
				if (Input.repeat(Command.LEFT)) {
					cursor_left(Input.trigger(Command.LEFT));
				}
			}
			// Page keys move the cursor here only when no page handler exists; otherwise
			// process_handling hands them to that handler.
			if (!handle(":pagedown") && Input.repeat(Command.R)) {
				cursor_pagedown();
			}
			if (!handle(":pageup") && Input.repeat(Command.L)) {
				cursor_pageup();
			}
			if (index != last_index) {
				Sound.play_cursor();
			}
		}
		[Alias("pellatro_mouse_window_selectable_update", "update")]
		public override void update() {
			pellatro_mouse_window_selectable_update();
			process_mouse_handling();
		}
		public virtual void process_mouse_handling() {
			if (!Globals.mouse.enabled || !cursor_movable) {
				return;
			}
			// delay is null until the first call and then counts frames. The mouse is checked only
			// when delay is a multiple of 3, so calls 0, 3 and 6 check while 1 and 2 skip.
			delay = delay.HasValue ? delay + 1 : 0;
			if (((delay ?? 0) % 3) > 0 || Mouse.pos == null) {
				return;
			}
			int mouse_x = Mouse.pos.Value.X;
			int mouse_y = Mouse.pos.Value.Y;
			// Window position in screen coordinates, shifted by the viewport's scroll and
			// placement when a viewport is set.
			int real_x = viewport != null ? x - viewport.ox + viewport.rect.X : x;
			int real_y = viewport != null ? y - viewport.oy + viewport.rect.Y : y;
			if (mouse_x.between(real_x, real_x + width) &&
				mouse_y.between(real_y, real_y + height)) {
				// Converts to contents coordinates by removing the window origin and padding, then
				// adds oy so that scrolled rows line up with item_rect.
				mouse_x -= real_x;
				mouse_x -= padding;
				mouse_y -= real_y;
				mouse_y -= padding;
				mouse_y += oy;
				Mouse.current_window = this;
				for (int i = 0; i < item_max; i++) {
					var r = item_rect(i);
					if (mouse_x.between(r.x, r.x + r.width) &&
						mouse_y.between(r.y, r.y + r.height)) {
						int last_index = index;
						select(i);
						// Hovering the item that is already selected stops the scan, while a new
						// selection plays the cursor sound once.
						if (index == last_index) {
							break;
						}
						else {							
							Sound.play_cursor();
							return;
						}
					}
				}
			}
		}
		protected bool allowAllCursorMove;
		public Window_ItemType _types_window;
		int? delay;
		internal Window_Selectable() {
		}
		internal Window_Selectable(int x, int y, int width, int height){
			initialize(x, y, width, height);
		}
		/// <summary>
		/// Starts with no selection, an empty handler set and the window inactive, so it ignores
		/// input until activated.
		/// </summary>
		public void initialize(int x, int y, int width, int height) {
			base.initialize(x, y, width, height);
			_index   = -1;
			handler = new Dictionary<string, Action>();
			cursor_fix = false;
			cursor_all = false;
			update_padding();
			deactivate();
		}
		internal virtual int col_max {
			get { return 1; }
		}
		internal virtual int spacing {
			get { return 32; }
		}
		internal override void update_padding() {
			base.update_padding();
			update_padding_bottom();
		}
		public void update_padding_bottom() {
			// Pixels left over after whole lines go into bottom padding: with height 130,
			// standard_padding 12 and item_height 24, (130 - 24) % 24 = 10 extra bottom pixels.
			int remaining_height = (height - standard_padding*2) % item_height;
			padding_bottom = padding + remaining_height;
		}

		internal virtual int item_max {
			get {
				return 0;
			}
		}
		internal virtual int item_width {
			get {
				// Splits the inner width into col_max items separated by spacing. Width 300,
				// padding 12, spacing 32 and two columns give (276 + 32) / 2 - 32 = 122, and 122 +
				// 32 + 122 = 276.
				return (width - standard_padding * 2 + spacing) / col_max + -spacing;
			}
		}
		internal virtual int item_height {
			get {
				return line_height;
			}
		}
		public override int height {
			set {
				base.height = value;
				update_padding();
			}
		}
		public override bool active {
			set {
				base.active = value;
				update_cursor();
				call_update_help();	
			}
		}
		// No selection until initialize: the active setter that Window.initialize calls then lays
		// out no item before the contents exist.
		internal int _index = -1;
		internal int index { 
			get {return _index;}
			set {
				_index = value;
				update_cursor();
				call_update_help();
				}
		}
		public void select(int iindex) {
			index = iindex;
		}
		public void unselect() {
			index = -1;
		}
		internal int row {
			get {
				return index / col_max;
			}
		}
		internal int row_max {
			get {
				// Ceiling of item_max / col_max, never below 1: 5 items in 2 columns is 3 rows,
				// and 0 items is 1 row.
				return Math.Max((item_max + col_max - 1) / col_max, 1);
			}
		}
		internal int top_row {
			get {
				return oy / item_height;
			}
			set {
				// Clamped to 0..row_max-1, then stored as the oy scroll offset in pixels.
				if (value < 0) {
					value = 0;
				}
				if (value > row_max - 1) {
					value = row_max - 1;
				}
				oy = value * item_height;
			}
		}
		internal int page_row_max {
			get {
				return (height - padding - padding_bottom) / item_height;
			}
		}
		internal int page_item_max {
			get {
				return page_row_max * col_max;
			}
		}
		internal bool horizontal {
			get {
				// True when a single row fits the page, and left and right wrapping depends on it.
				return page_row_max == 1;
			}
		}
		internal int bottom_row {
			get {
				return top_row + page_row_max - 1;
			}
			set {
				top_row = value - (page_row_max - 1);
			}
		}
		public override int contents_height {
			get {
				// Rounds the base height down to whole lines, but grows it to hold every row.
				return Math.Max(base.contents_height - base.contents_height % item_height, row_max * item_height);
			}
		}
		internal virtual Rect item_rect(int index) {
			return new Rect(index % col_max * (item_width + spacing), index / col_max * item_height, item_width, item_height);
		}
		internal Rect item_rect_for_text(int index) {
			Rect rect = item_rect(index);
			rect.x += 4;
			rect.width -= 8;
			return rect;
		}
		internal Window_Help	_help_window;
		internal Window_Help	 help_window {
			get {return _help_window;}
			set {
				_help_window = value;
				call_update_help();
				}
		}

		internal bool cursor_fix;
		internal bool cursor_all;
		Dictionary<string, Action> handler;
		public void set_handler(string symbol, Action method) {
			handler[symbol] = method;
		}
		internal bool handle(string symbol){
			return handler.ContainsKey(symbol);
		}
		internal virtual void call_handler(string symbol) {
			if (handle(symbol)) {
				handler[symbol]();
			}
		}
		internal virtual bool cursor_movable {
			get {
				// The cursor cannot move while the window is inactive, closed, fixed, covering all
				// items, or holding an empty list.
				return active && is_open && !cursor_fix && !cursor_all && item_max > 0;
			}
		}
		internal virtual void cursor_down() {
			cursor_down(false);
		}
		internal virtual void cursor_down(bool wrap)	{
			// Moves one row down if one exists. Wrapping to the top is allowed only in
			// single-column lists: index 4 of 5 wraps to (4 + 1) % 5 = 0.
			if(index < item_max - col_max || wrap && col_max == 1)	{
				select((index + col_max) % item_max);
			}
		}
		internal virtual void cursor_up()	{
			cursor_up(false);
		}
		internal virtual void cursor_up(bool wrap)	{
			// Mirror of cursor_down: index 0 of 5 with wrap gives (0 - 1 + 5) % 5 = 4.
			if(index >= col_max || wrap && col_max == 1)	{
				select((index - col_max + item_max) % item_max);
			}
		}
		internal virtual void cursor_right()	{
			cursor_right(false);
		}
		internal virtual void cursor_right(bool wrap)	{
			// Needs two or more columns, and past either end it wraps only when the list fits in
			// one row.
			if(col_max >= 2)	{
				if(index < item_max - 1 || wrap && horizontal)	{
					select((index+1)%item_max);
				}
			}
		}
		internal virtual void cursor_left()	{
			cursor_left(false);
		}
		internal virtual void cursor_left(bool wrap)	{
			if(col_max >= 2)	{
				if(index > 0 || wrap && horizontal)	{
					select((index-1+item_max)%item_max);
				}
			}
		}
		internal virtual void cursor_pagedown() {
			// Scrolls one page only if rows remain below it, and moves the index by a page,
			// clamped to the last item.
			if(top_row + page_row_max < row_max) {
				top_row += page_row_max;
				select(Math.Min(_index + page_item_max, item_max - 1));
			}
		}
		internal virtual void cursor_pageup() {
			if(top_row > 0)	{
				// The top_row setter clamps at 0, and the index is clamped at the first item.
				top_row -= page_row_max;
				select(Math.Max(_index - page_item_max, 0));
			}
		}
		public void pellatro_mouse_window_selectable_update() {
			base.update();
			process_cursor_move();
			process_handling();
		}

		internal virtual void process_cursor_move_overwritten_from_file_Yanfly_s_Core_Engine()
		{
			if (!cursor_movable) {
				return;
			}
			int last_index = _index;
			if (Input.repeat(Command.DOWN)) {
				cursor_down(Input.trigger(Command.DOWN));
			}
			if (Input.repeat(Command.UP)) {
				cursor_up(Input.trigger(Command.UP));
			}
			if (Input.repeat(Command.RIGHT)) {
				cursor_right(Input.trigger(Command.RIGHT));
			}
			if (Input.repeat(Command.LEFT)) {
				cursor_left(Input.trigger(Command.LEFT));
			}
			if (!handle(":pagedown") && Input.trigger(Command.R)) {
				cursor_pagedown();
			}
			if (!handle(":pageup") && Input.trigger(Command.L)) {
				cursor_pageup();
			}
			if (_index != last_index)
			{
				Sound.play_cursor();
			}
		}


		/// <summary>
		/// Handles at most one action per frame, in this order: confirm, cancel, page down, page
		/// up.
		/// </summary>
		internal virtual void process_handling() {
			if (!is_open || !active) {
				return;
			}
			if (ok_enabled && Input.trigger(Command.C)) {
				process_ok();

				return;
			}
			if (cancel_enabled && Input.trigger(Command.B)) {
				process_cancel();

				return;
			}
			if (handle(":pagedown") && Input.trigger(Command.R)) {
				process_pagedown();

				return;
			}
			if (handle(":pageup") && Input.trigger(Command.L)) {

				process_pageup();
			}
		}
		internal virtual bool ok_enabled {
			get {
				return handle(":ok");
			}
		}
		internal virtual bool cancel_enabled {
			get {
				return handle(":cancel");
			}
		}
		internal virtual void process_ok() {
			// A disabled item plays the buzzer and leaves the window active. An enabled item
			// deactivates the window first, leaving the handler to reactivate it or switch
			// windows.
			if (current_item_enabled) {
				Sound.play_ok();
				Input.update();
				deactivate();
				call_ok_handler();
			} else {
				Sound.play_buzzer();
			}
		}
		internal virtual void call_ok_handler() {
			call_handler(":ok");
		}
		internal virtual void process_cancel() {
			Sound.play_cancel();
			Input.update();
			deactivate();
			call_cancel_handler();
		}
		internal virtual void call_cancel_handler() {
			call_handler(":cancel");
		} 
		internal virtual void process_pageup() {
			Sound.play_cursor();
			Input.update();
			deactivate();
			call_handler(":pageup");
		}
		internal virtual void process_pagedown() {
			Sound.play_cursor();
			Input.update();
			deactivate();
			call_handler(":pagedown");
		}
		internal virtual void update_cursor() {
			// With cursor_all set, the cursor covers every row and the list scrolls to the top. A
			// negative index hides the cursor; otherwise the item is scrolled into view before the
			// cursor is placed on it.
			if (cursor_all) {
				cursor_rect.set(0, 0, contents.width, row_max * item_height);
				top_row = 0;
			} 
			else if (_index < 0) {
				cursor_rect.empty();
			} else {
				ensure_cursor_visible();
				cursor_rect.set(item_rect(_index));
			}
		}
		internal virtual void ensure_cursor_visible() {
			if (row < top_row) {
				top_row = row;
			}
			if (row > bottom_row) {
				bottom_row = row;
			}
		}
		internal virtual void call_update_help() {
			if (active && _help_window != null) {
				update_help();
			}
		}
		internal virtual void update_help() {
			_help_window.clear();
		}
		internal virtual bool current_item_enabled {
			get {
				return true;
			}
		}
		public void draw_all_items() {
			item_max.Times(i => {
				draw_item(i);
			});
		}
		internal virtual void draw_item(int index) {
		}
		public void clear_item(int index) {
			contents.clear_rect(item_rect(index));
		}
		public void redraw_item(int index) {
			if (index >= 0) {
				clear_item(index);
			}
			if (index >= 0) {
				draw_item(index);
			}
		}
		public void redraw_current_item() {
			redraw_item(_index);
		}
		public override void refresh() {
			contents.clear();
			draw_all_items();
		}
		protected BaseItem _item;
		internal virtual BaseItem item {
			get {return _item;}
		}
		internal virtual Game_Actor actor {
			get { return null; }
			set {}
		}
        internal virtual void select_last() { }
	}
}
