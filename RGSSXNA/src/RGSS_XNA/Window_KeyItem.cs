
/*
 * Lets an event ask the player to pick a key item. start selects the key-item category, places the
 * window on the half of the screen away from the message window, and opens it with the first entry
 * selected. OK stores the chosen item's id in the message's item-choice variable. Cancel stores 0,
 * and both close the window.
 */
namespace RGSS_XNA
{
	class Window_KeyItem : Window_ItemList {
		private Window_Message message_window;

		internal Window_KeyItem(Window_Message message_window) {
			this.initialize(message_window);
		}
		public void initialize(Window_Message message_window) {
			this.message_window = message_window;
			base.initialize(0, 0, Graphics.width, fitting_height(4));
			openness = 0;
			deactivate();
			set_handler(":ok", this.on_ok);
			set_handler(":cancel", this.on_cancel);
		}

		public void start() {
			category = ":key_item";
			update_placement();
			refresh();
			select(0);
			open();
			activate();
		}
		public void update_placement() {
			// A message in the lower half puts this list at the top, and otherwise at the bottom.
			if (message_window.y >= Graphics.height / 2) {
				y = 0;
			} else {
				y = Graphics.height - height;
			}
		}
		public void on_ok() {
			// An empty or null selection stores 0, the same as cancelling.
			int value = item != null ? item.id : 0;
			Globals.game_variables[Globals.game_message.item_choice_variable_id] = value;
			close();
		}
		public void on_cancel() {
			Globals.game_variables[Globals.game_message.item_choice_variable_id] = 0;
			close();
		}
	}
}
