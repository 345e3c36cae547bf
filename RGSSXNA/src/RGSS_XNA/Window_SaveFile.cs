/*
 * One save slot's panel. Slots stack down the screen, one window height apart by file index.
 * refresh draws the 1-based file label and loads the slot's header. When a header exists, it also
 * draws the party's character sprites and the play time. Setting selected puts the cursor over the
 * label or removes it.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_SaveFile : Window_Base {
		internal bool _selected;
		private int file_index;
		private int name_width;
		private GameHeader header;

		internal Window_SaveFile(int height, int index) {
			this.initialize(height, index);
		}
		public void initialize(int height, int index) {
			// Stacked by index: with height 100, slot 2 sits at y 200.
			base.initialize(0, index * height, Graphics.width, height);
			file_index = index;
			refresh();
			_selected = false;
		}
		public override void refresh() {
			contents.clear();
			change_color(normal_color);
			// Label is 1-based, so file_index 0 shows as file 1.
			string name = Vocab.File + " " + (file_index + 1);
			draw_text(4, 0, 200, line_height, name);
			// Label width is kept so the cursor can cover exactly the label plus 8 px.
			name_width = text_size(name).width;
			draw_party_characters(152, 58);
			draw_playtime(0, contents.height - line_height, contents.width - 4, 2);
		}
		public void draw_party_characters(int x, int y) {
			header = DataManager.load_header(file_index);
			// No header means the slot has no save, so only the label is drawn and draw_playtime
			// also draws nothing.
			if (header == null) {
				return;
			}
			// Sprites start at x 152 and are spaced 48 px apart, e.g. the third party member is
			// drawn at x 248.
			header.characters.Each_with_index((data, i) => draw_character(data.character_name, data.character_index, x + i * 48, y));
		}
		public void draw_playtime(int x, int y, int width, int align) {
			if (header == null) {
				return;
			}
			draw_text(x, y, width, line_height, header.playtime_s, 2);
		}

		internal bool selected { set {
				_selected = value;
				update_cursor();
			} }
		public void update_cursor() {
			if (_selected) {
				cursor_rect.set(0, 0, name_width + 8, line_height);
			} else {
				cursor_rect.empty();
			}
		}
	}
}
