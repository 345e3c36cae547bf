/*
 * Banner that fades the map's display name in and out. open refreshes the text and starts a
 * 150-frame count. While the count runs and the map allows name display, contents opacity rises by
 * 16 per frame. Otherwise it falls by 16 per frame, and close just zeroes the count so the
 * fade-out begins.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_MapName : Window_Base {
		private int show_count;

		public Window_MapName() {
			this.initialize();
		}
		public void initialize() {
			base.initialize(0, 0, window_width, fitting_height(1));
			// Frame opacity 0 hides the window skin, so only the gradient and the text show.
			opacity = 0;
			contents_opacity = 0;
			show_count = 0;
			refresh();
		}

		internal int window_width { get {
				return 240;
			} }

		public override void update() {
			base.update();
			if (show_count > 0 && Globals.game_map.name_display) {
				update_fadein();
				// The 150 frames count down only while the name is shown, and the fade-out starts
				// once the count reaches zero.
				show_count--;
			} else {
				update_fadeout();
			}
		}
		public void update_fadein() {
			contents_opacity += 16;
		}
		public void update_fadeout() {
			contents_opacity -= 16;
		}

		internal override Window_Base open() {
			refresh();
			show_count = 150;
			contents_opacity = 0;
			// Returns itself without calling base.open, so only the count and opacity drive what
			// is seen.
			return this;
		}
		internal override Window_Base close() {
			show_count = 0;
			return this;
		}
		public override void refresh() {
			contents.clear();
			// An empty display name draws nothing at all, not even the background.
			if (!Globals.game_map.display_name.empty()) {
				draw_background(contents.rect);
				draw_text(contents.rect, Globals.game_map.display_name, 1);
			}
		}
		public void draw_background(Rect rect) {
			Rect r = rect;
			// The left half fades from clear to dark and the right half from dark to clear, so the
			// band is darkest in the centre, e.g. a width of 216 gives two halves of 108.
			r.width /= 2;
			contents.gradient_fill_rect(r, back_color2, back_color1);
			r.x = r.width;
			contents.gradient_fill_rect(r, back_color1, back_color2);
		}

		internal Color back_color1 { get {
				return new Color(0, 0, 0, 192);
			} }
		internal Color back_color2 { get {
				return new Color(0, 0, 0, 0);
			} }
	}
}
