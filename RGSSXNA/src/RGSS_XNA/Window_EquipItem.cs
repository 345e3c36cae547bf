/*
 * Lists the items that can go into one equipment slot of one actor, plus a null entry. Setting the
 * actor or the slot id refreshes the list and scrolls it back to the top, but only when the value
 * changes. Every item is drawn enabled. As the cursor moves, a cloned actor wearing the
 * highlighted item is handed to the status window so it can preview the new parameters.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_EquipItem : Window_ItemList {
		private Game_Actor _actor;
		internal Window_EquipStatus _status_window;
		private int _slot_id;

		internal Window_EquipItem(int x, int y, int width, int height) {
			this.initialize(x, y, width, height);
		}
		internal void initialize(int x, int y, int width, int height) {
			base.initialize(x, y, width, height);
			_actor = null;
			slot_id = 0;
		}

		override internal Game_Actor actor { set {
				if (_actor == value) {
					return;
				}
				_actor = value;
				refresh();
				// Scrolls back to the top, since the new list may be shorter than the old scroll
				// position.
				oy = 0;
			} }
		internal int slot_id { set {
				if (_slot_id == value) {
					return;
				}
				_slot_id = value;
				refresh();
				oy = 0;
			} }

		internal override bool include(RPG.BaseItem item) {
			if (item == null) {
				// A null entry is always kept, so the list can offer an empty choice.
				return true;
			}
			if (!(item is RPG.EquipItem)) {
				return false;
			}
			// A negative slot id shows nothing except the null entry above.
			if (_slot_id < 0) {
				return false;
			}
			// Keeps only items whose equipment type matches the type of the current slot.
			if ((item as RPG.EquipItem).etype_id != _actor.equip_slots[_slot_id]) {
				return false;
			}
			return _actor.equippable(item);
		}

		internal override bool enable(RPG.BaseItem item) {
			return true;
		}

		internal override void select_last() {
		}

		internal Window_EquipStatus status_window { set {
				_status_window = value;
				this.call_update_help();
			} }

		internal override void update_help() {
			base.update_help();
			if (_actor != null && _status_window != null) {
				// The preview uses a clone, so force-equipping the highlighted item never touches
				// the real actor.
				Game_Actor temp_actor = _actor.Clone();
				temp_actor.force_change_equip(_slot_id, item as RPG.EquipItem);
				_status_window.set_temp_actor(temp_actor);
			}
		}
	}
}
