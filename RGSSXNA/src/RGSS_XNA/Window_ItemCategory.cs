/*
 * A screen-wide bar of four category tabs on one row. While an item list is attached, each update
 * copies the highlighted tab's symbol into that list, so the list's category follows the cursor.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_ItemCategory : Window_HorzCommand {
		internal Window_ItemList _item_window;
		
		internal Window_ItemCategory() {
		this.initialize();
	}
	public void initialize() {
		base.initialize(0, 0);
	}
	override internal int window_width { get {
			return Graphics.width;
		} }
		override internal int col_max { get {
				return 4;
			} }

		public override void update() {
			base.update();
			if (_item_window != null) {
				// The item list gets the category every frame and follows the highlighted tab
				// without a confirm.
				_item_window.category = current_symbol;
			}
		}
		internal override void make_command_list() {
			add_command(Vocab.item, ":item");
			add_command(Vocab.weapon, ":weapon");
			add_command(Vocab.armor, ":armor");
			add_command(Vocab.key_item, ":key_item");
		}
		/// <summary>
		/// Setting the list calls update at once, so it gets the current tab before the next frame.
		/// </summary>
		internal Window_ItemList item_window { set {
				_item_window = value;
				this.update();
			} }
	}
}
