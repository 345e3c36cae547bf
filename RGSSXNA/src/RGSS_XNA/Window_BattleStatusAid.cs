namespace RGSS_XNA
{
	/// <summary>
	/// Narrow status panel showing only the actor selected in the status window; it stands in the
	/// actor command strip while the skill and item lists cover the status window.
	/// </summary>
	class Window_BattleStatusAid : Window_BattleStatus
	{
		internal Window_BattleStatus status_window;

		internal Window_BattleStatusAid() {
			visible = false;
			openness = 255;
		}
		internal override int window_width { get { return 128; } }
		internal override Window_Base show() {
			refresh();
			return base.show();
		}
		public override void refresh() {
			contents.clear();
			if (status_window == null || status_window.index < 0) return;
			draw_item(status_window.index);
		}
		// The one actor shown takes the whole contents.
		internal override Rect item_rect(int index) {
			return new Rect(0, 0, contents_width, contents_height);
		}
	}
}
