
/*
 * Lets the player rename one actor. prepare must set the actor id and length limit before start.
 * The input window types into the edit window, and OK writes the name to the actor and returns.
 */
namespace RGSS_XNA {
    internal class Scene_Name : Scene_MenuBase {
        private int actor_id;
        private int max_char;
        private Window_NameEdit edit_window;
        private Window_NameInput input_window;

        public void prepare(int actor_id, int max_char) {
            this.actor_id = actor_id;
            this.max_char = max_char;
        }

        internal override void start() {
            base.start();
            this.actor = Globals.game_actors[this.actor_id];
            this.edit_window = new Window_NameEdit(this.actor, this.max_char);
            this.input_window = new Window_NameInput(this.edit_window);
            this.input_window.set_handler(":ok", this.on_input_ok);
        }

        public void on_input_ok() {
            this.actor.name = this.edit_window.name;
            this.return_scene();
        }
    }
}
