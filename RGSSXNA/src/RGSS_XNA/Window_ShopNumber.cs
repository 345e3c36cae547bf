/*
 * Quantity picker for one shop item. set loads the item, the limit and the price, plus an optional
 * currency unit, then resets the count and redraws. Each active update reads the arrow keys,
 * clamps the count and redraws with a cursor sound only on a change. The total drawn is price
 * times count.
 */
using RGSS_XNA;
using System;

namespace RGSS_XNA
{
	class Window_ShopNumber : Window_Selectable {
		internal int number, max, price;
		string _currency_unit;

		internal Window_ShopNumber() {
		}
		internal Window_ShopNumber(int x, int y, int height) {
			this.initialize(x, y, height);
		}
		public void initialize(int x, int y, int height) {
			base.initialize(x, y, window_width, height);
			_item = null;
			max = 1;
			price = 0;
			number = 1;
			_currency_unit = Vocab.currency_unit;
		}
		internal int window_width { get {
				return 304;
			} }
		public void set(RPG.BaseItem item, int max, int price) {
			set(item, max, price, null);
		}
		public void set(RPG.BaseItem item, int max, int price, string currency_unit) {
			_item = item;
			this.max = max;
			this.price = price;
			// A null unit keeps the unit already held, which starts as Vocab.currency_unit.
			if (currency_unit != null) {
				_currency_unit = currency_unit;
			}
			// The count goes back to 1 on each set, so an earlier quantity never carries over.
			number = 1;
			refresh();
		}
		internal string currency_unit { set {
				_currency_unit = value;
				this.refresh();
			} }

		public override void refresh() {
			contents.clear();
			// The item name sits just above the middle and the total price just below it.
			draw_item_name(_item, 0, item_y);
			draw_number();
			draw_total_price();
		}
		public void draw_number() {
			change_color(normal_color);
			draw_text(cursor_x - 28, item_y, 22, line_height, "×");
			draw_text(cursor_x, item_y, cursor_width - 4, line_height, number, 2);
		}
		public void draw_total_price() {
			int width = contents_width - 8;
			draw_currency_value(price * number, _currency_unit, 4, price_y, width);
		}

		internal int item_y { get {
				// With contents_height 120 and line_height 24 this is 60 - 36 = 24.
				return contents_height / 2 - line_height * 3 / 2;
			} }
		internal int price_y { get {
				// With the same numbers the price line starts at 60 + 12 = 72.
				return contents_height / 2 + line_height / 2;
			} }
		internal int cursor_width { get {
			// Two figures give a cursor 32 pixels wide.
			return figures * 10 + 12;
		} }
		internal int cursor_x { get {
				// With two figures the box spans from contents_width - 36 to 4 pixels short of the
				// right edge.
				return contents_width - cursor_width - 4;
			} }
		internal int figures { get {
				return 2;
			} }
	
		public override void update() {
			base.update();
			if (active) {
				int last_number = number;
				update_number();
				if (number != last_number) {
					Sound.play_cursor();
					refresh();
				}
			}
		}

		public void update_number() {
			// Keys held together each apply in turn, and each step is clamped on its own.
			if (Input.repeat(Command.RIGHT)) {
				change_number(1);
			}
			if (Input.repeat(Command.LEFT)) {
				change_number(-1);
			}
			if (Input.repeat(Command.UP)) {
				change_number(10);
			}
			if (Input.repeat(Command.DOWN)) {
				change_number(-10);
			}
		}
		public void change_number(int amount) {
			// The amount stays between 1 and max, but a max below 1 still gives 1.
			number = Math.Max(Math.Min(number + amount, max), 1);
		}

		internal override void update_cursor() {
			// The cursor frames only the number, on the item line.
			cursor_rect.set(cursor_x, item_y, cursor_width, line_height);
		}
	}
}
