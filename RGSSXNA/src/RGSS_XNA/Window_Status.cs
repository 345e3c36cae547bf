using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Full-screen status of one actor: name, class and nickname; face, level, states, HP, MP and
	/// experience; parameters and equipment; description. Cancel and page keys go to the scene's
	/// handlers.
	/// </summary>
	class Window_Status : Window_Selectable {
		Game_Actor _actor;

		internal Window_Status(Game_Actor actor) {
			initialize(0, 0, Graphics.width, Graphics.height);
			_actor = actor;
			refresh();
			activate();
		}
		/// <summary>
		/// Another actor redraws the window.
		/// </summary>
		internal override Game_Actor actor {
			get { return _actor; }
			set {
				if (_actor == value) return;
				_actor = value;
				refresh();
			}
		}
		public override void refresh() {
			contents.clear();
			draw_block1(line_height * 0);
			draw_horz_line(line_height * 1);
			draw_block2(line_height * 2);
			draw_horz_line(line_height * 6);
			draw_block3(line_height * 7);
			draw_horz_line(line_height * 13);
			draw_block4(line_height * 14);
		}
		internal void draw_block1(int y) {
			draw_actor_name(_actor, 4, y);
			draw_actor_class(_actor, 128, y);
			draw_actor_nickname(_actor, 288, y);
		}
		internal void draw_block2(int y) {
			draw_actor_face(_actor, 8, y);
			draw_basic_info(136, y);
			draw_exp_info(304, y);
		}
		internal void draw_block3(int y) {
			draw_parameters(32, y);
			draw_equipments(288, y);
		}
		internal void draw_block4(int y) {
			draw_text_ex(4, y, _actor.description);
		}
		internal void draw_horz_line(int y) {
			Color line_color = normal_color;
			line_color.alpha = 48;
			contents.fill_rect(0, y + line_height / 2 - 1, contents_width, 2, line_color);
		}
		internal void draw_basic_info(int x, int y) {
			draw_actor_level(_actor, x, y + line_height * 0);
			draw_actor_icons(_actor, x, y + line_height * 1);
			draw_actor_hp(_actor, x, y + line_height * 2);
			draw_actor_mp(_actor, x, y + line_height * 3);
		}
		/// <summary>
		/// Parameters 2 to 7 (attack to luck), one a line.
		/// </summary>
		internal void draw_parameters(int x, int y) {
			for (int i = 0; i < 6; i++) {
				draw_actor_param(_actor, x, y + line_height * i, i + 2);
			}
		}
		/// <summary>
		/// Total experience and what the next level needs; dashes at the maximum level.
		/// </summary>
		internal void draw_exp_info(int x, int y) {
			string s1 = _actor.is_max_level ? "-------" : _actor.exp.ToString();
			string s2 = _actor.is_max_level ? "-------" : (_actor.next_level_exp - _actor.exp).ToString();
			change_color(system_color);
			draw_text(x, y + line_height * 0, 180, line_height, Vocab.ExpTotal);
			draw_text(x, y + line_height * 2, 180, line_height, string.Format(Vocab.ExpNext, Vocab.level));
			change_color(normal_color);
			draw_text(x, y + line_height * 1, 180, line_height, s1, 2);
			draw_text(x, y + line_height * 3, 180, line_height, s2, 2);
		}
		internal void draw_equipments(int x, int y) {
			_actor.equips.Each_with_index((item, i) => draw_item_name(item, x, y + line_height * i));
		}
	}
}
