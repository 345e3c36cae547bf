/*
 * Lists skills during battle in a window that starts hidden and spans the full width between the
 * bottom of the help window and the top of the info viewport. Showing it reselects the last skill
 * and shows the help window, and hiding it hides the help window too.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_BattleSkill : Window_SkillList {
		Viewport info_viewport;

		internal Window_BattleSkill(Window_Help help_window, Viewport info_viewport) {
			this.initialize(help_window, info_viewport);
		}
		public void initialize(Window_Help help_window, Viewport info_viewport) {
			int y = help_window.height;
			base.initialize(0, y, Graphics.width, info_viewport.y - y);
			visible = false;
			this.help_window = help_window;
			this.info_viewport = info_viewport;
		}
		internal override Window_Base show() {
			select_last();
			_help_window.show();
			return base.show();
		}
		internal override Window_Base hide() {
			_help_window.hide();
			return base.hide();
		}
	}

}
