namespace RGSS_XNA
{
	/// <summary>
	/// Bottom line shown with the battle info windows: the current page's title and number, and the
	/// keys that page and close them.
	/// </summary>
	class Window_ComparisonHelp : Window_Base
	{
		Window_Comparison info_window;
		int shown_page = -1;

		internal Window_ComparisonHelp(Window_Comparison info_window) {
			this.info_window = info_window;
			int wh = fitting_height(1);
			initialize(0, Graphics.height - wh, Graphics.width, wh);
			z = 200;
			visible = false;
		}
		public override void update() {
			base.update();
			visible = info_window.visible;
			if (visible && shown_page != info_window.page) refresh();
			if (!visible) shown_page = -1;
		}
		public override void refresh() {
			contents.clear();
			shown_page = info_window.page;
			if (info_window.page_max == 0) return;
			change_color(system_color);
			draw_text(4, 0, contents.width - 8, line_height, string.Format("{0} {1}/{2}", info_window.page_title, info_window.page + 1, info_window.page_max));
			change_color(normal_color);
			draw_text(4, 0, contents.width - 8, line_height, "L/R: Page   A: Close", 2);
		}
	}
}
