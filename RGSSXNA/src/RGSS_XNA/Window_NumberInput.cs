/*
 * Number-entry box for a message. start reads the target variable, clamps it to the digit count,
 * sizes and places the window next to the message window, then opens and activates it. Each update
 * moves the cursor between digits, rolls the selected digit up or down, and handles confirm.
 * Confirming stores the number back in the variable and closes the window.
 */
using RGSS_XNA;
using System;

namespace RGSS_XNA
{
	class Window_NumberInput : Window_Base {
		private Window_Message message_window;
		private int number, digits_max, index;

		internal Window_NumberInput(Window_Message message_window) {
			this.initialize(message_window);
		}
		public void initialize(Window_Message message_window) {
			this.message_window = message_window;
			base.initialize(0, 0, 0, 0);
			number = 0;
			digits_max = 1;
			index = 0;
			openness = 0;
			deactivate();
		}

		public void start() {
			digits_max = Globals.game_message.num_input_digits_max;
			number = Globals.game_variables[Globals.game_message.num_input_variable_id];
			// Clamped to 0 up to 10^digits - 1, e.g. with 3 digits, 1234 becomes 999 and -5
			// becomes 0.
			number = Math.Min(Math.Max(number, 0), (int)Math.Pow(10, digits_max) - 1);
			index = 0;
			update_placement();
			create_contents();
			refresh();
			open();
			activate();
		}
		public void update_placement() {
			// Each digit takes 20 px plus padding on both sides. The box goes 8 px above a message
			// in the lower half and 8 px below one otherwise.
			width = digits_max * 20 + padding * 2;
			height = fitting_height(1);
			x = (Graphics.width - width) / 2;
			if (message_window.y >= Graphics.height / 2) {
				y = message_window.y - height - 8;
			} else {
				y = message_window.y + message_window.height + 8;
			}
		}

		public void cursor_right(bool wrap) {
			// Stops at the last digit unless wrap is set, e.g. with 4 digits, index 3 goes to 0
			// only with wrap.
			if (index < digits_max - 1 || wrap) {
				index = (index + 1) % digits_max;
			}
		}
		public void cursor_left(bool wrap) {
			if (index > 0 || wrap) {
				index = (index + digits_max - 1) % digits_max;
			}
		}

		public override void update() {
			base.update();
			process_cursor_move();
			process_digit_change();
			process_handling();
			update_cursor();
		}
		public void process_cursor_move() {
			if (!active) {
				return;
			}
			int last_index = index;
			if (Input.repeat(Command.RIGHT)) {
				// Wrap is passed as the trigger state, so only a fresh press wraps and a held key
				// stops at the edge.
				cursor_right(Input.trigger(Command.RIGHT));
			}
			if (Input.repeat(Command.LEFT)) {
				cursor_left(Input.trigger(Command.LEFT));
			}
			if (index != last_index) {
				Sound.play_cursor();
			}
		}

		public void process_digit_change() {
			if (!active) {
				return;
			}
			if (Input.repeat(Command.UP) ||  Input.repeat(Command.DOWN)) {
				Sound.play_cursor();
				// Rolls one digit without carry. E.g. 4 digits, index 1, number 4719 gives place
				// 100 and n 7. UP gives 4819 and DOWN gives 4619, 9 rolls up to 0, and adding 9
				// mod 10 takes 0 down to 9.
				int place = (int)Math.Pow(10, digits_max - 1 - index);
				int n = number / place % 10;
				number -= n * place;
				if (Input.repeat(Command.UP)) {
					n = (n + 1) % 10;
				}
				if (Input.repeat(Command.DOWN)) {
					n = (n + 9) % 10;
				}
				number += n * place;
				refresh();
			}
		}

		public void process_handling() {
			if (!active) {
				return;
			}
			if (Input.trigger(Command.C)) {
				process_ok();
				return;
			}
			if (Input.trigger(Command.B)) {
				process_cancel();
				return;
			}
		}
		public void process_ok() {
			Sound.play_ok();
			Globals.game_variables[Globals.game_message.num_input_variable_id] = number;
			deactivate();
			close();
		}
		public void process_cancel() {
		}

		internal Rect item_rect(int index) {
			return new Rect(index * 20, 0, 20, line_height);
		}

		public override void refresh() {
			contents.clear();
			change_color(normal_color);
			string s = string.Format("{0:00000000}", number);
			// Pads to eight digits and keeps the last digits_max, e.g. 42 with 3 digits shows
			// "042". This holds for 1 to 8 digits.
			s = s.Substring(8 - digits_max, digits_max);
			digits_max.Times(i => {
				Rect rect = item_rect(i);
				rect.x += 1;
				draw_text(rect, s.Substring(i, 1), 1);
			});
		}

		public void update_cursor() {
			cursor_rect.set(item_rect(index));
		}
	}
}
