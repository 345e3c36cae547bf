using RPG;

namespace RGSS_XNA
{
	/// <summary>
	/// Full-width window showing a description (an item's, a command's), drawn with escape codes.
	/// </summary>
	class Window_Help : Window_Base {
		protected string text;

		internal Window_Help() : this(2) {
		}
		internal Window_Help(int line_number) {
			initialize(0, 0, Graphics.width, fitting_height(line_number));
		}
		/// <summary>
		/// Redraws only when the text changes.
		/// </summary>
		internal void set_text(string text) {
			if (text == this.text) return;
			this.text = text;
			refresh();
		}
		internal void clear() {
			set_text("");
		}
		internal void set_item(BaseItem item) {
			set_text(item != null ? item.description : "");
		}
		public override void refresh() {
			contents.clear();
			draw_text_ex(4, 0, text);
		}
	}
}
