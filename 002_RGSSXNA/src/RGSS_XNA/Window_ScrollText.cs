using System;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Full-screen scrolling text (event 105): while game_message is in scroll mode its texts
	/// rise from below the screen until past the top, then the message is cleared.
	/// </summary>
	class Window_ScrollText : Window_Base {
		private string text;
		private int all_text_height;
		private float scroll_pos;

		public Window_ScrollText() {
			this.initialize();
		}
		public void initialize() {
			base.initialize(0, 0, Graphics.width, Graphics.height);
			opacity = 0;
			arrows_visible = false;
			hide();
		}
		public override void update() {
			base.update();
			if (Globals.game_message.scroll_mode) {
				if (text != null) {
					update_message();
				}
				if (text == null && Globals.game_message.has_text) {
					start_message();
				}
			}
		}
		public void start_message() {
			text = Globals.game_message.all_text;
			refresh();
			show();
		}
		/// <summary>
		/// The text is drawn one window height down in contents a window height taller at each
		/// end than the text, so scrolling from 0 starts with it just below the bottom edge.
		/// </summary>
		public override void refresh() {
			reset_font_settings();
			update_all_text_height();
			create_contents();
			draw_text_ex(4, height, text);
			oy = 0;
			scroll_pos = 0;
		}
		public void update_all_text_height() {
			all_text_height = 1;
			string[] lines = convert_escape_characters(text).Split('\n');
			// all_text ends every line with a newline, so the last piece is empty.
			for (int i = 0; i < lines.Length - 1; i++) {
				all_text_height += calc_line_height(lines[i], false);
			}
			reset_font_settings();
		}
		public override int contents_height {
			get { return all_text_height > 0 ? all_text_height + height * 2 : base.contents_height; }
		}
		public void update_message() {
			scroll_pos += scroll_speed;
			oy = (int)scroll_pos;
			if (scroll_pos >= all_text_height + height) {
				terminate_message();
			}
		}
		internal float scroll_speed {
			get { return Globals.game_message.scroll_speed * (show_fast ? 1.0f : 0.5f); }
		}
		internal bool show_fast {
			get { return !Globals.game_message.scroll_no_fast && (Input.press(Command.A) || Input.press(Command.C)); }
		}
		public void terminate_message() {
			text = null;
			Globals.game_message.clear();
			hide();
		}
	}
}
