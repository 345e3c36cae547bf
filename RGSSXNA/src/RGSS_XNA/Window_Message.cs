using System;
using System.Collections;
using System.Collections.Generic;

namespace RGSS_XNA
{
	/// <summary>
	/// The message box that runs game_message: its texts drawn a character a frame with escape
	/// codes, the face, waits and pauses, then the choice, number input or key item that the
	/// interpreter set up. visible stays set from the first text until the box has closed.
	/// The steps run as a coroutine resumed once a frame: yielding null waits a frame, yielding an
	/// IEnumerable runs it as a nested step first.
	/// </summary>
	class Window_Message : Window_Base {
		private Window_Gold gold_window;
		private Window_ChoiceList choice_window;
		private Window_NumberInput number_window;
		private Window_KeyItem item_window;
		private Bitmap back_bitmap;
		private Sprite back_sprite;
		private Stack<IEnumerator> fiber;
		private int background, position;
		private bool show_fast, line_show_fast, pause_skip;
		// The text still to draw, and where the next character goes.
		private string text;
		private TextPos pos;

		public Window_Message() {
			this.initialize();
		}
		public void initialize() {
			base.initialize(0, 0, window_width, window_height);
			z = 200;
			openness = 0;
			create_all_windows();
			create_back_bitmap();
			create_back_sprite();
			clear_instance_variables();
		}
		internal int window_width { get { return Graphics.width; } }
		internal int window_height { get { return fitting_height(visible_line_number); } }
		/// <summary>
		/// As many rows as the interpreter merges into one message.
		/// </summary>
		internal int visible_line_number { get { return Variable.message_rows; } }

		public void clear_instance_variables() {
			fiber = null;
			background = 0;
			position = 2;
			clear_flags();
		}
		public void clear_flags() {
			show_fast = false;
			line_show_fast = false;
			pause_skip = false;
		}
		public void create_all_windows() {
			gold_window = new Window_Gold();
			gold_window.x = Graphics.width - gold_window.width;
			gold_window.y = 0;
			gold_window.openness = 0;
			choice_window = new Window_ChoiceList(this);
			number_window = new Window_NumberInput(this);
			item_window = new Window_KeyItem(this);
		}
		/// <summary>
		/// The dim background (type 1): dark in the middle, fading out over 12 pixels at the top
		/// and bottom edges.
		/// </summary>
		public void create_back_bitmap() {
			back_bitmap = new Bitmap(width, height);
			back_bitmap.gradient_fill_rect(new Rect(0, 0, width, 12), back_color2, back_color1, true);
			back_bitmap.fill_rect(new Rect(0, 12, width, height - 24), back_color1);
			back_bitmap.gradient_fill_rect(new Rect(0, height - 12, width, 12), back_color1, back_color2, true);
		}
		internal Color back_color1 { get { return new Color(0, 0, 0, 160); } }
		internal Color back_color2 { get { return new Color(0, 0, 0, 0); } }
		public void create_back_sprite() {
			back_sprite = new Sprite();
			back_sprite.bitmap = back_bitmap;
			back_sprite.visible = false;
			back_sprite.z = z - 1;
		}
		public override void dispose() {
			base.dispose();
			gold_window.dispose();
			choice_window.dispose();
			number_window.dispose();
			item_window.dispose();
			back_bitmap.dispose();
			back_sprite.dispose();
		}

		public override void update() {
			base.update();
			update_all_windows();
			update_back_sprite();
			update_fiber();
		}
		public void update_all_windows() {
			gold_window.update();
			choice_window.update();
			number_window.update();
			item_window.update();
		}
		public void update_back_sprite() {
			back_sprite.visible = background == 1;
			back_sprite.y = y;
			back_sprite.opacity = openness;
			back_sprite.update();
		}
		/// <summary>
		/// A message that is busy and not scrolling text starts the coroutine; with none running
		/// and nothing to show, the message is no longer visible.
		/// </summary>
		public void update_fiber() {
			if (fiber != null) {
				resume();
			} else if (Globals.game_message.busy && !Globals.game_message.scroll_mode) {
				fiber = new Stack<IEnumerator>();
				fiber.Push(fiber_main().GetEnumerator());
				resume();
			} else {
				Globals.game_message.visible = false;
			}
		}
		/// <summary>
		/// Runs the coroutine up to its next one-frame wait; when its last step ends, it is dropped.
		/// </summary>
		private void resume() {
			while (fiber.Count > 0) {
				IEnumerator step = fiber.Peek();
				if (!step.MoveNext()) {
					fiber.Pop();
				} else if (step.Current is IEnumerable) {
					fiber.Push((step.Current as IEnumerable).GetEnumerator());
				} else {
					return;
				}
			}
			fiber = null;
		}
		/// <summary>
		/// Shows message after message in the open box while the next one keeps its background
		/// and position, then closes the box. Each message is cleared once its input is done,
		/// which ends the interpreter's wait; the frame after gives it time to add the next one.
		/// </summary>
		private IEnumerable fiber_main() {
			Globals.game_message.visible = true;
			update_background();
			update_placement();
			while (true) {
				if (Globals.game_message.has_text) {
					yield return process_all_text();
				}
				yield return process_input();
				Globals.game_message.clear();
				gold_window.close();
				yield return null;
				if (!text_continue) {
					break;
				}
			}
			yield return close_and_wait();
			Globals.game_message.visible = false;
		}
		internal bool text_continue {
			get { return Globals.game_message.has_text && !settings_changed; }
		}
		internal bool settings_changed {
			get { return background != Globals.game_message.background || position != Globals.game_message.position; }
		}
		private IEnumerable wait(int duration) {
			for (int i = 0; i < duration; i++) {
				yield return null;
			}
		}
		public void update_show_fast() {
			if (Input.trigger(Command.C)) {
				show_fast = true;
			}
		}
		private IEnumerable wait_for_one_character() {
			update_show_fast();
			if (!show_fast && !line_show_fast) {
				yield return null;
			}
		}
		private IEnumerable open_and_wait() {
			open();
			while (!is_open) {
				yield return null;
			}
		}
		private IEnumerable close_and_wait() {
			close();
			while (!all_close) {
				yield return null;
			}
		}
		internal bool all_close {
			get { return is_close && choice_window.is_close && number_window.is_close && item_window.is_close; }
		}
		public void update_background() {
			background = Globals.game_message.background;
			// 0 is the normal window, 1 the dim sprite, 2 transparent.
			opacity = (byte)(background == 0 ? 255 : 0);
		}
		/// <summary>
		/// Position 0 is the top, 1 the middle, 2 the bottom; the gold window takes the top corner
		/// unless the message is there.
		/// </summary>
		public void update_placement() {
			position = Globals.game_message.position;
			y = position * (Graphics.height - height) / 2;
			gold_window.y = y > 0 ? 0 : Graphics.height - gold_window.height;
		}

		private IEnumerable process_all_text() {
			yield return open_and_wait();
			text = convert_escape_characters(Globals.game_message.all_text);
			new_page();
			while (text.Length > 0) {
				string c = text.Substring(0, 1);
				text = text.Substring(1);
				yield return process_character(c);
			}
		}
		private IEnumerable process_input() {
			if (Globals.game_message.choice) {
				yield return input_and_wait(choice_window, choice_window.start);
			} else if (Globals.game_message.num_input) {
				yield return input_and_wait(number_window, number_window.start);
			} else if (Globals.game_message.item_choice) {
				yield return input_and_wait(item_window, item_window.start);
			} else if (!pause_skip) {
				yield return input_pause();
			}
		}
		/// <summary>
		/// The input windows deactivate themselves once the player has chosen.
		/// </summary>
		private IEnumerable input_and_wait(Window window, Action start) {
			start();
			while (window.active) {
				yield return null;
			}
		}
		private IEnumerable input_pause() {
			pause = true;
			yield return wait(10);
			while (!Input.trigger(Command.B) && !Input.trigger(Command.C)) {
				yield return null;
			}
			Input.update();
			pause = false;
		}

		public void new_page() {
			contents.clear();
			if (!Globals.game_message.face_name.empty()) {
				draw_face(Globals.game_message.face_name, Globals.game_message.face_index, 0, 0);
			}
			reset_font_settings();
			pos = new TextPos { x = new_line_x, y = 0, new_x = new_line_x, height = calc_line_height(text) };
			clear_flags();
		}
		internal int new_line_x {
			get { return Globals.game_message.face_name.empty() ? 0 : 112; }
		}
		/// <summary>
		/// Draws as draw_text_ex does, waiting a frame after each character or icon unless the
		/// text is shown fast. A line that would pass the bottom of the box, with text left, and a
		/// form feed (with the newline that ends its line) start a new page after a pause.
		/// </summary>
		private IEnumerable process_character(string c) {
			switch (c) {
			case "\n":
				line_show_fast = false;
				process_new_line(ref text, pos);
				if (pos.y + pos.height > contents.height && text.Length > 0) {
					yield return input_pause();
					new_page();
				}
				break;
			case "\f":
				if (text.StartsWith("\n")) {
					text = text.Substring(1);
				}
				yield return input_pause();
				new_page();
				break;
			case "\x1b":
				yield return process_message_escape(obtain_escape_code(ref text));
				break;
			default:
				process_normal_character(c, pos);
				yield return wait_for_one_character();
				break;
			}
		}
		/// <summary>
		/// \$ opens the gold window, \. waits a quarter second and \| a second, \! waits for a
		/// key, \&gt; and \&lt; start and stop showing the line at once, \^ skips the closing
		/// pause; the others are draw_text_ex's.
		/// </summary>
		private IEnumerable process_message_escape(string code) {
			switch (code.ToUpper()) {
			case "$": gold_window.open(); break;
			case ".": yield return wait(15); break;
			case "|": yield return wait(60); break;
			case "!": yield return input_pause(); break;
			case ">": line_show_fast = true; break;
			case "<": line_show_fast = false; break;
			case "^": pause_skip = true; break;
			case "I":
				process_draw_icon(obtain_escape_param(ref text), pos);
				yield return wait_for_one_character();
				break;
			default: process_escape_character(code, ref text, pos); break;
			}
		}

		/// <summary>
		/// The choice list beside the message box: the chosen index, or on cancel the index the
		/// cancel type names (type 5 gives 4, the cancel branch), goes to game_message.choice_proc.
		/// Cancel is allowed unless the cancel type is 0.
		/// </summary>
		class Window_ChoiceList : Window_Command {
			private Window_Message message_window;

			internal Window_ChoiceList(Window_Message message_window) : base(0, 0) {
				this.message_window = message_window;
				openness = 0;
				deactivate();
			}
			public void start() {
				update_placement();
				refresh();
				select(0);
				open();
				activate();
			}
			public void update_placement() {
				int max_choice_width = 0;
				foreach (string s in Globals.game_message.choices) {
					max_choice_width = Math.Max(max_choice_width, text_size(s).width);
				}
				width = Math.Min(Math.Max(max_choice_width + 12, 96) + padding * 2, Graphics.width);
				height = fitting_height(Globals.game_message.choices.Count);
				x = Graphics.width - width;
				if (message_window.y >= Graphics.height / 2) {
					y = message_window.y - height;
				} else {
					y = message_window.y + message_window.height;
				}
			}
			internal override void make_command_list() {
				foreach (string choice in Globals.game_message.choices) {
					add_command(choice, ":choice");
				}
			}
			internal override void draw_item(int index) {
				Rect rect = item_rect_for_text(index);
				draw_text_ex(rect.x, rect.y, command_name(index));
			}
			internal override bool cancel_enabled {
				get { return Globals.game_message.choice_cancel_type > 0; }
			}
			internal override void call_ok_handler() {
				Globals.game_message.choice_proc(index);
				close();
			}
			internal override void call_cancel_handler() {
				Globals.game_message.choice_proc(Globals.game_message.choice_cancel_type - 1);
				close();
			}
		}
	}
}
