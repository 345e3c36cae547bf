using System;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// The party in the main menu, four members a page, each with face and simple status; members
	/// outside the battle party are drawn translucent, and a member picked for a formation swap is
	/// highlighted.
	/// </summary>
	class Window_MenuStatus : Window_Selectable {
		int _pending_index;

		internal Window_MenuStatus() {
		}
		internal Window_MenuStatus(int x, int y) {
			initialize(x, y);
		}
		public void initialize(int x, int y) {
			initialize(x, y, window_width, window_height);
			_pending_index = -1;
			refresh();
		}
		internal virtual int window_width { get { return Graphics.width - 160; } }
		internal virtual int window_height { get { return Graphics.height; } }
		internal override int item_max { get { return Globals.game_party.members.Count; } }
		internal override int item_height { get { return (height - standard_padding * 2) / 4; } }
		internal override void draw_item(int index) {
			Game_Actor actor = (Game_Actor)Globals.game_party.members[index];
			bool enabled = Globals.game_party.battle_members.Contains(actor);
			Rect rect = item_rect(index);
			draw_item_background(index);
			draw_actor_face(actor, rect.x + 1, rect.y + 1, enabled);
			draw_actor_simple_status(actor, rect.x + 108, rect.y + line_height / 2);
		}
		internal void draw_item_background(int index) {
			if (index == _pending_index) {
				contents.fill_rect(item_rect(index), pending_color);
			}
		}
		/// <summary>
		/// The chosen member becomes the menu actor before the handler runs.
		/// </summary>
		internal override void process_ok() {
			base.process_ok();
			Globals.game_party.menu_actor = (Game_Actor)Globals.game_party.members[index];
		}
		internal override void select_last() {
			select(Math.Max(Globals.game_party.menu_actor.index, 0));
		}
		/// <summary>
		/// The member marked for a swap, -1 for none; both the new and the old mark are redrawn.
		/// </summary>
		internal int pending_index {
			get { return _pending_index; }
			set {
				int last_pending_index = _pending_index;
				_pending_index = value;
				redraw_item(_pending_index);
				redraw_item(last_pending_index);
			}
		}
	}
}
