/*
 * Title menu with new game, continue and shutdown; continue is enabled and preselected only when a
 * save file exists. The window is centred horizontally, placed low on the screen and opens from
 * zero openness.
 */
namespace RGSS_XNA
{
	internal class Window_TitleCommand : Window_Command
	{
		
		internal Window_TitleCommand ()
		{
			initialize();
		}
		
		public void initialize()
		{
			initialize(0, 0);
			update_placement();
			if (continue_enabled)
				select_symbol (":continue");
            openness = 0;
            open();
		}
		
		internal override int window_width {
			get {
				return 160;
			}
		}
		
		public void update_placement()
		{
			x = (Graphics.width - width) / 2;
			// The cast comes before the halving: height 544 and window height 120 give (int)(870.4
			// - 120) = 750, then 375.
			y = (int)(Graphics.height * 1.6f - height) / 2;
		}
		
		internal override void make_command_list()
		{
			add_command(Vocab.new_game, ":new_game");
			add_command(Vocab.@continue, ":continue", continue_enabled);
			add_command(Vocab.shutdown, ":shutdown");
		}
		
		internal bool continue_enabled{
            get
            {
                return DataManager.save_file_exists;
            }

        }
	}
}
