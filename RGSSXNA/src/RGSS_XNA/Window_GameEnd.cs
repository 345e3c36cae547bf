/*
 * End-game menu: a 160-wide command window centred on the screen with to-title, shutdown and
 * cancel commands. It starts at openness 0 and then calls open.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_GameEnd : Window_Command {
		internal Window_GameEnd() {
			this.initialize();
		}
		public void initialize() {
			base.initialize(0, 0);
			// Runs after base.initialize, once width and height are known, to centre the window.
			update_placement();
			openness = 0;
			open();
		}

		override internal int window_width { get {
				return 160;
			} }

		public void update_placement() {
			x = (Graphics.width - width) / 2;
			y = (Graphics.height - height) / 2;
		}

		internal override void make_command_list() {
			add_command(Vocab.to_title, ":to_title");
			add_command(Vocab.shutdown, ":shutdown");
			add_command(Vocab.cancel, ":cancel");
		}
	}
}
