/*
 * Horizontal three-column command bar for the equip screen, offering equip, optimize and clear
 * under the symbols ":equip", ":optimize" and ":clear". Its width is the constructor argument,
 * kept in a field that the window_width override returns.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_EquipCommand : Window_HorzCommand {
		private int _window_width;
	
		internal Window_EquipCommand(int x, int y, int width) {
			this.initialize(x, y, width);
		}
		public void initialize(int x, int y, int width) {
			_window_width = width;
			base.initialize(x, y);
		}
		
		override internal int window_width { get { return _window_width; } }
		override internal int col_max { get { return 3; } }

		internal override void make_command_list() {
			add_command(Vocab.equip2, ":equip");
			add_command(Vocab.optimize, ":optimize");
			add_command(Vocab.clear, ":clear");
		}
	}
}
