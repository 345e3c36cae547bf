/*
 * Name-entry display: the actor's face, one underlined cell per allowed character, the typed text,
 * and a cursor on the next cell. add appends a character unless the name is full, back deletes the
 * last one, and restore_default brings back the starting name. Each of these returns whether it
 * did something and then redraws.
 */
using System;

namespace RGSS_XNA
{
	class Window_NameEdit : Window_Base {
		internal string name;
		internal int index;
		internal int max_char;
		private Game_Actor actor;
		private string default_name;

		internal Window_NameEdit(Game_Actor actor, int max_char) {
			this.initialize(actor, max_char);
		}
		public void initialize(Game_Actor actor, int max_char) {
			// Centres a block made of this four-line window, an 8 px gap and a nine-line height. x
			// and y are set before base.initialize, which receives them.
			x = (Graphics.width - 360) / 2;
			y = (Graphics.height - (fitting_height(4) + fitting_height(9) + 8)) / 2;

			base.initialize(x, y, 360, fitting_height(4));
			this.actor = actor;
			this.max_char = max_char;
			// The starting name is cut to max_char, and that cut version is what restore_default
			// brings back.
			default_name = name = actor.name.Substring(0, Math.Min(actor.name.Length, this.max_char));
			index = name.Length;
			deactivate();
			refresh();
		}

		internal bool restore_default() {
			name = default_name;
			index = name.Length;
			refresh();
			// Returns false when the default name is empty.
			return !name.empty();
		}
		internal bool add(string ch) {
			// index always equals name.Length, so it counts the characters already typed.
			if (index >= max_char) {
				return false;
			}
			name += ch;
			index++;
			refresh();
			return true;
		}
		internal bool back() {
			if (index == 0) {
				return false;
			}
			index--;
			name = name.Substring(0, index);
			refresh();
			return true;
		}

		internal int face_width { get {
				return 96;
			} }
		internal int char_width { get {
				// Cell width is the measured width of a sample string chosen by the japanese flag.
				return text_size(Globals.game_system.japanese ? ", " : "A").width;
			} }
		internal int left { get {
				int face_end = (contents_width + face_width) / 2;
				int name_width = (max_char + 1) * char_width;
				// Centres the name on the area right of the face, clamped to fit. E.g. contents
				// 336, face 96, max_char 6 and cell 20 give min(216 - 70, 336 - 140) = 146. The +
				// 1 leaves room for the cursor after a full name.
				return Math.Min(face_end - name_width / 2, contents_width - name_width);
			} }
		internal Rect item_rect(int index) {
			return new Rect(left + index * char_width, 36, char_width, line_height);
		}
		internal Rect underline_rect(int index) {
			Rect rect = item_rect(index);
			rect.x++;
			// Underline is 2 px tall, starts 4 px above the cell bottom and is inset 1 px on each
			// side.
			rect.y += rect.height - 4;
			rect.width -= 2;
			rect.height = 2;
			return rect;
		}

		internal Color underline_color { get {
				Color color = normal_color;
				color.alpha = 48;
				return color;
			} }

		public void draw_underline(int index) {
			contents.fill_rect(underline_rect(index), underline_color);
		}
		public void draw_char(int index) {
			Rect rect = item_rect(index);
			rect.x--;
			rect.width += 4;
			change_color(normal_color);
			draw_text(rect, name.Length > index ? name.Substring(index, 1) : "");
		}

		public override void refresh() {
			contents.clear();
			draw_actor_face(actor, 0, 0);
			max_char.Times(draw_underline);
			name.Length.Times(draw_char);
			// The cursor sits on the cell after the last character, which is cell max_char once
			// the name is full.
			cursor_rect.set(item_rect(index));
		}
	}
}
