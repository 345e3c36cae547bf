/*
 * Lists the party's usable items during battle in a window that starts hidden. The window spans
 * the full screen width from the bottom of the help window down to the top of the info viewport.
 * Showing it reselects the last item and shows the help window too, and hiding it hides the help
 * window as well.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_BattleItem : Window_ItemList {
		Viewport info_viewport;

		internal Window_BattleItem(Window_Help help_window, Viewport info_viewport) {
			this.initialize(help_window, info_viewport);
		}
		public void initialize(Window_Help help_window, Viewport info_viewport) {
			int y = help_window.height;
			// Height is the gap between the two, e.g. help height 120 and viewport y 296 give a
			// window 176 tall at y 120.
			base.initialize(0, y, Graphics.width, info_viewport.y - y);
			visible = false;
			this.help_window = help_window;
			this.info_viewport = info_viewport;
		}

		internal override bool include(RPG.BaseItem item) {
			return Globals.game_party.usable(item);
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
