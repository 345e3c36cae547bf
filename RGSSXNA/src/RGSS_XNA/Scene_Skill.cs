/*
 * Runs the skill menu for one actor. A command window picks a skill type, a status window shows
 * the actor and a skill list picks the skill to use, with help text tied to the command window and
 * the list. start builds the windows, then relocate_windows places them by
 * Menu.help_window_location. Page keys switch actors, and on_actor_change gives the new actor to
 * all three windows.
 */
using GenericsPlus;

namespace RGSS_XNA {
    internal class Scene_Skill : Scene_ItemBase {
        private Window_SkillCommand command_window;
        private Window_SkillStatus status_window;

        [Alias("scene_skill_start_ame", "start")]
        internal override void start() {
            this.scene_skill_start_ame();
            this.relocate_windows();
        }

        internal void relocate_windows() {
            // 0 keeps help on top; 1 puts command and status on top with help and then the list
            // below; any other value puts help at the bottom, after the list.
            switch (Menu.help_window_location()) {
                case 0:
                    this.help_window.y = 0;
                    this.command_window.y = this.help_window.height;
                    this.status_window.y = this.help_window.height;
                    this.item_window.y = this.status_window.y + this.status_window.height;
                    break;
                case 1:
                    this.command_window.y = 0;
                    this.status_window.y = 0;
                    this.help_window.y = this.status_window.y + this.status_window.height;
                    this.item_window.y = this.help_window.y + this.help_window.height;
                    break;
                default:
                    this.command_window.y = 0;
                    this.status_window.y = 0;
                    this.item_window.y = this.status_window.y + this.status_window.height;
                    this.help_window.y = this.item_window.y + this.item_window.height;
                    break;
            }
        }

        internal void scene_skill_start_ame() {
            base.start();
            this.create_help_window();
            this.create_command_window();
            this.create_status_window();
            this.create_item_window();
        }
        public void create_command_window() {
            int wy = this.help_window.height;
            this.command_window = new Window_SkillCommand(0, wy);
            this.command_window.viewport = this.viewport;
            this.command_window.help_window = this.help_window;
            this.command_window.actor = this.actor;
            this.command_window.set_handler(":skill", this.command_skill);
            this.command_window.set_handler(":cancel", this.return_scene);
            this.command_window.set_handler(":pagedown", this.next_actor);
            this.command_window.set_handler(":pageup", this.prev_actor);
        }
        public void create_status_window() {
            int wy = this.help_window.height;
            // Status sits to the right of the command window.
            this.status_window = new Window_SkillStatus(this.command_window.width, wy);
            this.status_window.viewport = this.viewport;
            this.status_window.actor = this.actor;
        }
        public void create_item_window() {
            int wx = 0;
            int wy = this.status_window.y + this.status_window.height;
            int ww = Graphics.width;
            int wh = Graphics.height - wy;
            this.item_window = new Window_SkillList(wx, wy, ww, wh);
            this.item_window.actor = this.actor;
            this.item_window.viewport = this.viewport;
            this.item_window.help_window = this.help_window;
            this.item_window.set_handler(":ok", this.on_item_ok);
            this.item_window.set_handler(":cancel", this.on_item_cancel);
            // The list fills the screen below status; linking it as the command's skill_window
            // lets the command choice drive it.
            this.command_window.skill_window = this.item_window as Window_SkillList;
        }
        internal override Game_Battler user { get { return this.actor; } }
        public void command_skill() {
            this.item_window.activate();
            // The cursor returns to the actor's last skill.
            this.item_window.select_last();
        }
        public void on_item_ok() {
            // The skill is recorded as the actor's last before determine_item acts on it.
            this.actor.last_skill.@object = this.item;
            this.determine_item();
        }
        public void on_item_cancel() {
            this.item_window.unselect();
            this.command_window.activate();
        }
        internal override void play_se_for_item() {
            Sound.play_use_skill();
        }
        internal override void use_item() {
            base.use_item();
            // After use, status and list redraw to show the new values.
            this.status_window.refresh();
            this.item_window.refresh();
        }
        internal override void on_actor_change() {
            this.command_window.actor = this.actor;
            this.status_window.actor = this.actor;
            this.item_window.actor = this.actor;
            // Control returns to the command window for the new actor.
            this.command_window.activate();
        }
    }
}
