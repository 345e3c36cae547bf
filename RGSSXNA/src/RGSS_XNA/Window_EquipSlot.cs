/*
 * Lists an actor's equipment slots, showing each slot's type name next to the item in it. Slots
 * where equip_change_ok is false are drawn dimmed and cannot be confirmed. Each update writes the
 * cursor index into the linked item window as its slot id. Help updates show the slot's item in
 * the help window and clear the status window's preview.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_EquipSlot : Window_Selectable {
		private Game_Actor _actor;
		internal Window_EquipStatus _status_window;
		internal Window_EquipItem _item_window;

		internal Window_EquipSlot(int x, int y, int width) {
			this.initialize(x, y, width);
		}
		public void initialize(int x, int y, int width) {
			base.initialize(x, y, width, window_height);
			_actor = null;
			refresh();
		}

		internal int window_height { get {
				return fitting_height(visible_line_number);
			} }
		internal int visible_line_number { get {
				return 5;
			} }

		override internal Game_Actor actor { set {
				if (_actor == value) {
					return;
				}
				_actor = value;
				refresh();
			} }

		public override void update() {
			base.update();
			if (_item_window != null) {
				// The item window ignores repeats of the same slot id, so this per-frame write
				// refreshes that list only when the cursor moves.
				_item_window.slot_id = index;
			}
		}

		override internal int item_max { get {
				// With no actor the list is empty, and item returns null instead of indexing.
				return _actor == null ? 0 : _actor.equip_slots.Count;
			} }

		override internal RPG.BaseItem item { get {
				return _actor == null ? null : _actor.equips[index];
			} }

		internal override void draw_item(int index) {
			if (_actor == null) {
				return;
			}
			Rect rect = item_rect_for_text(index);
			change_color(system_color, enable(index));
			// Slot type label takes a fixed 92 px, and the item name starts right after it.
			draw_text(rect.x, rect.y, 92, line_height, slot_name(index));
			draw_item_name(_actor.equips[index], rect.x + 92, rect.y, enable(index));
		}

		internal string slot_name(int index) {
			return _actor == null ? "" : Vocab.etype(_actor.equip_slots[index]);
		}
		internal bool enable(int index) {
			return _actor == null ? false : _actor.equip_change_ok(index);
		}

		override internal bool current_item_enabled { get {
			return enable(index);
			} }

		internal Window_EquipStatus status_window { set {
				_status_window = value;
				this.call_update_help();
			} }
		internal Window_EquipItem item_window { set {
				_item_window = value;
				// Calls update at once so the new item window gets the current slot id straight
				// away.
				this.update();
			} }

		internal override void update_help() {
			base.update_help();
			if (_help_window != null) {
				_help_window.set_item(item);
			}
			if (_status_window != null) {
				// Clears the preview, so new values appear only while an item is being chosen.
				_status_window.set_temp_actor(null);
			}
		}
	}
}
