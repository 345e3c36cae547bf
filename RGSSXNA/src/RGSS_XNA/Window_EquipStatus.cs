
/*
 * Compares an actor's parameters with those of a preview actor: one name line, then six rows with
 * a label, the current value, an arrow and the preview value. The preview is a separate Game_Actor
 * passed in through set_temp_actor, and null means no preview column. Setting the actor or the
 * preview to the same reference as before skips the redraw.
 */
namespace RGSS_XNA
{
	class Window_EquipStatus : Window_Base {
		/// <summary>
		/// temp_actor is the preview copy, and _actor supplies the current values.
		/// </summary>
		Game_Actor temp_actor, _actor;

		internal Window_EquipStatus(int x, int y) {
			this.initialize(x, y);
		}
		public void initialize(int x, int y) {
			base.initialize(x, y, window_width, window_height);
			_actor = null;
			temp_actor = null;
			refresh();
		}

		internal int window_width { get {
				return 208;
			} }
		internal int window_height { get {
				return fitting_height(visible_line_number);
			} }
		internal int visible_line_number { get {
				return 7;
			} }

		internal Game_Actor actor { set {
				if (_actor == value) {
					return;
				}
				_actor = value;
				refresh();
			} }

		public override void refresh() {
			contents.clear();
			if (_actor != null) {
				draw_actor_name(_actor, 4, 0);
			}
			// Rows i = 0 to 5 show param ids 2 to 7 one line below the name, e.g. i = 0 draws
			// param 2 at y = line_height.
			6.Times(i => draw_item(0, line_height * (1 + i), 2 + i));
		}

		public void set_temp_actor(Game_Actor temp_actor) {
			if (this.temp_actor == temp_actor) {
				return;
			}
			this.temp_actor = temp_actor;
			refresh();
		}

		/// <summary>
		/// Columns: label at x + 4 (80 px wide), current value right-aligned in 32 px at x + 94,
		/// arrow at x + 126, new value at x + 150.
		/// </summary>
		public void draw_item(int x, int y, int param_id) {
			draw_param_name(x + 4, y, param_id);
			if (_actor != null) {
				draw_current_param(x + 94, y, param_id);
			}
			draw_right_arrow(x + 126, y);
			if (temp_actor != null) {
				draw_new_param(x + 150, y, param_id);
			}
		}

		public void draw_param_name(int x, int y, int param_id) {
			change_color(system_color);
			draw_text(x, y, 80/*width*/, line_height, Vocab.param(param_id));
		}
		public void draw_current_param(int x, int y, int param_id) {
			change_color(normal_color);
			draw_text(x, y, 32/*width*/, line_height, _actor.param(param_id).ToString(), 2);
		}
		public void draw_right_arrow(int x, int y) {
			change_color(system_color);
			draw_text(x, y, 22/*width*/, line_height, "→", 1);
		}
		public void draw_new_param(int x, int y, int param_id) {
			int new_value = temp_actor.param(param_id);
			// Colour comes from the difference, new value minus current value.
			change_color(param_change_color(new_value - _actor.param(param_id)));
			draw_text(x, y, 32/*width*/, line_height, new_value.ToString(), 2);
		}
	}
}
