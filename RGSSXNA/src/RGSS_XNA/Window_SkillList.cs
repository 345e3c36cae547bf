using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Two-column list of the actor's skills of one skill type, each with its TP or MP cost; skills
	/// the actor cannot use now are drawn translucent and cannot be chosen.
	/// </summary>
	class Window_SkillList : Window_Selectable {
		Game_Actor _actor;
		int _stype_id;
		protected RList<Skill> data;

		internal Window_SkillList() {
		}
		internal Window_SkillList(int x, int y, int width, int height) {
			initialize(x, y, width, height);
		}
		public new void initialize(int x, int y, int width, int height) {
			base.initialize(x, y, width, height);
			_actor = null;
			_stype_id = 0;
			data = new RList<Skill>();
		}
		internal override Game_Actor actor {
			get { return _actor; }
			set {
				if (_actor == value) return;
				_actor = value;
				refresh();
				oy = 0;
			}
		}
		/// <summary>
		/// The skill type listed; a change rebuilds the list and scrolls to the top.
		/// </summary>
		internal int stype_id {
			get { return _stype_id; }
			set {
				if (_stype_id == value) return;
				_stype_id = value;
				refresh();
				oy = 0;
			}
		}
		internal override int col_max { get { return 2; } }
		internal override int item_max { get { return data != null ? data.Count : 1; } }
		internal override BaseItem item { get { return data != null && index >= 0 && index < data.Count ? data[index] : null; } }
		internal override bool current_item_enabled { get { return enable(item as Skill); } }
		internal virtual bool include(Skill item) {
			return item != null && item.stype_id == _stype_id;
		}
		internal virtual bool enable(Skill item) {
			return _actor != null && _actor.usable(item);
		}
		internal void make_item_list() {
			data = _actor != null ? _actor.skills.Select(skill => include(skill)) : new RList<Skill>();
		}
		/// <summary>
		/// The actor's last used skill, or the first.
		/// </summary>
		internal override void select_last() {
			int i = _actor == null ? -1 : data.FindIndex(_actor.last_skill.@object as Skill);
			select(i >= 0 ? i : 0);
		}
		internal override void draw_item(int index) {
			Skill skill = data[index];
			if (skill == null) return;
			Rect rect = item_rect(index);
			rect.width -= 4;
			draw_item_name(skill, rect.x, rect.y, enable(skill));
			draw_skill_cost(rect, skill);
		}
		/// <summary>
		/// The TP cost right-aligned, or else the MP cost; nothing for a free skill.
		/// </summary>
		internal void draw_skill_cost(Rect rect, Skill skill) {
			if (_actor.skill_tp_cost(skill) > 0) {
				change_color(tp_cost_color, enable(skill));
				draw_text(rect, _actor.skill_tp_cost(skill).ToString(), 2);
			} else if (_actor.skill_mp_cost(skill) > 0) {
				change_color(mp_cost_color, enable(skill));
				draw_text(rect, _actor.skill_mp_cost(skill).ToString(), 2);
			}
		}
		internal override void update_help() {
			_help_window.set_item(item);
		}
		public override void refresh() {
			make_item_list();
			create_contents();
			draw_all_items();
		}
	}
}
