
/*
 * Shows one actor's status. Cancel returns, page keys switch actors, and on_actor_change puts the
 * new actor in the window and reactivates it.
 */
namespace RGSS_XNA {
    internal class Scene_Status : Scene_MenuBase {
        private Window_Status status_window;

        internal override void start() {
            base.start();
            this.status_window = new Window_Status(this.actor);
            this.status_window.set_handler(":cancel", this.return_scene);
            this.status_window.set_handler(":pagedown", this.next_actor);
            this.status_window.set_handler(":pageup", this.prev_actor);
        }
        internal override void on_actor_change() {
            this.status_window.actor = this.actor;
            this.status_window.activate();
        }
    }
}
