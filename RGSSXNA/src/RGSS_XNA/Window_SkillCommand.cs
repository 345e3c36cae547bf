/*
 * Skill-type menu for one actor: it lists the actor's added skill types, sorted, as ":skill"
 * commands that carry the type id as ext. Every update passes the selected type id to the linked
 * skill list window. Changing the actor rebuilds the list and selects the type of the actor's last
 * used skill.
 */
using System;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
	internal class Window_SkillCommand : Window_Command
	{
		
		internal Window_SkillList _skill_window;
		
		Game_Actor _actor;
		
		internal Window_SkillCommand (int x, int y)
		{
            initialize(x, y);
		}

        internal void initialize(int x, int y)
		{
            base.initialize(x, y);
			actor = null;
		}
		
		internal override int window_width {
			get {
				return 160;
			}
		}
		
		internal override Game_Actor actor {
			set {
				// Assigning the same actor again skips the rebuild, so the cursor stays where it
				// is.
				if (this._actor == value) {
					return;
				}
				
				this._actor = value;
				this.refresh ();
				this.select_last ();
			}
		}
		
		internal override int visible_line_number {
			get {
				return 4;
			}
		}
		
		internal override void make_command_list ()
		{
			if (this._actor == null) {
				return;
			}

            this._actor.added_skill_types.Sort();
			this._actor.added_skill_types.each ((ud) => {
				string command_name = Globals.data_system.skill_types [ud];
				this.add_command (command_name, ":skill", true, ud);
			});
		}
		
		public override void update ()
		{
			base.update ();
			if (this._skill_window != null) {
				// current_ext is the skill type id attached in make_command_list.
				this._skill_window.stype_id = (int)(this.current_ext);
			}
		}
		
		internal Window_SkillList skill_window {
			set {
				this._skill_window = value;
				this.update ();
			}
		}
		
		internal override void select_last ()
		{
			// Selects the command whose ext matches the last skill's type, or the first command
			// when there is no last skill.
			Skill skill = (Skill)_actor.last_skill.@object;
			if (skill != null) {
				this.select_ext (skill.stype_id);
			} else {
				this.select (0);
			}
		}
	}
}
