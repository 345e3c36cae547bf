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
		/// The window is made as tall as the text and starts just below the screen; it is the
		/// window that rises, so its contents never need to be read outside their bounds.
		/// </summary>
		public override void refresh() {
			reset_font_settings();
			update_all_text_height();
			height = all_text_height + standard_padding * 2;
			create_contents();
			draw_text_ex(4, 0, text);
			y = (int)(scroll_pos = Graphics.height);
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
		/// <summary>
		/// Ends once the last line has passed the top of the screen.
		/// </summary>
		public void update_message() {
			scroll_pos -= scroll_speed;
			y = (int)scroll_pos;
			if (scroll_pos <= -height) {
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
