/*
 * Lays command items out in a single row that scrolls sideways. Items sit one after another along
 * contents that can be wider than the window, and column scrolling moves ox instead of oy. Up,
 * down and page movement are emptied, so only left and right move the cursor.
 */
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
	class Window_HorzCommand : Window_Command
	{
		internal override int visible_line_number {
			get {
				return 1;
			}
		}
		internal override int col_max {
			get {
				return 4;
			}
		}
		internal override int spacing {
			get {
				return 8;
			}
		}
		public override int contents_width {
			get {
				// With item_width 100, spacing 8 and four items: 4 * 108 - 8 = 424 pixels, with no
				// trailing gap.
				return ((item_width + spacing) * item_max) - spacing;
			}
		}
		public override int contents_height {
			get {
				return item_height;
			}
		}
		internal int top_col {
			get {
				// Each column is item_width + spacing wide, so ox 216 with width 100 and spacing 8
				// is column 2.
				return this.ox / (this.item_width + this.spacing);
			}
			set {
				if (value < 0) {
					value = 0;
				}
				// The first visible column is clamped to 0..item_max-1.
				if (value > this.item_max - 1) {
					value = this.item_max - 1;
				}
				this.ox = value * (this.item_width + this.spacing);
			}
		}
		internal int bottom_col {
			get {
				return this.top_col + this.col_max - 1;
			}
			set {
				this.top_col = value - (this.col_max - 1);
			}
		}
		internal override void ensure_cursor_visible() {
			if (this.index < this.top_col) {
				this.top_col =this.index;
			}
			if (this.index > this.bottom_col) {
				this.bottom_col =this.index;
			}
		}
		internal override Rect item_rect(int index) {
			Rect rect = base.item_rect(index);
			rect.x = index * (this.item_width + this.spacing);
			rect.y = 0;
			return rect;
		}
		internal override int alignment
		{
			get
			{
				return 1;
			}
		}
		
		internal override void cursor_down()
		{
		}
		
		internal override void cursor_down(bool wrap)
		{	
		}
		
		internal override void cursor_up()
		{
		}
		
		internal override void cursor_up(bool wrap)
		{
		}
		
		internal override void cursor_pagedown()
		{
		}
		
		internal override void cursor_pageup()
		{
		}
	}
}
