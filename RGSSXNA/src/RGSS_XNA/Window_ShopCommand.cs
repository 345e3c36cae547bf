/*
 * A three-column shop bar with buy, sell and cancel, whose width comes from the caller.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_ShopCommand : Window_HorzCommand {
		private bool purchase_only;
		private int _window_width;
		internal Window_ShopCommand() {
		}
		internal Window_ShopCommand(int window_width, bool purchase_only) {
			this.initialize(window_width, purchase_only);
		}
		public void initialize(int window_width, bool purchase_only) {
			// Both fields are set before the base initialize, because window_width and
			// make_command_list read them.
			_window_width = window_width;
			this.purchase_only = purchase_only;
			base.initialize(0, 0);
		}
		override internal int window_width { get { return _window_width; } }
		override internal int col_max { get { return 3; } }

		internal override void make_command_list() {
			add_command(Vocab.ShopBuy, ":buy");
			// The sell command is greyed out for shops that only buy.
			add_command(Vocab.ShopSell, ":sell", !purchase_only);
			add_command(Vocab.ShopCancel, ":cancel");
		}
	}
}
