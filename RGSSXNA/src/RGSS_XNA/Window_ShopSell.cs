/*
 * Item list for the shop's sell screen. An entry is enabled only when it is an RPG.Item or an
 * RPG.EquipItem whose price is above zero. A null entry or any other kind of item is disabled, and
 * current_item_enabled applies the same test to the highlighted entry.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_ShopSell : Window_ItemList {
		
		internal Window_ShopSell() {
		}
		internal Window_ShopSell(int x, int y, int width, int height) {
			this.initialize(x, y, width, height);
		}
		internal void initialize(int x, int y, int width, int height) {
			base.initialize(x, y, width, height);
		}

		override internal bool current_item_enabled { get {
				return enable(data[index]);
			} }

		internal override bool enable(RPG.BaseItem item) {
			if (item is RPG.Item) {
				return item != null && (item as RPG.Item).price > 0;
			}
			if (item is RPG.EquipItem) {
				return item != null && (item as RPG.EquipItem).price > 0;
			}
			return false;
		}
	}
}
