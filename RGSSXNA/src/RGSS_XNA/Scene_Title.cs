
/*
 * Runs the title screen: start builds two centered background images, a foreground with an
 * optional game title, and the New Game, Continue and Shutdown window, then plays the title music.
 * Each command first closes the command window and waits for the close to finish. terminate takes
 * a snapshot and then frees the sprites and their bitmaps.
 */
namespace RGSS_XNA {
    internal class Scene_Title : Scene_Base {
        private Sprite sprite1;
        private Sprite sprite2;
        private Sprite foreground_sprite;
        public Window_TitleCommand command_window;

        internal override void start() {
            base.start();
            SceneManager.clear();
            Graphics.freeze();
            this.create_background();
            this.create_foreground();
            this.create_command_window();
            this.play_title_music();
        }
        internal override int transition_speed { get { return 20; } }
        internal override void terminate() {
            base.terminate();
            SceneManager.snapshot_for_background();
            this.dispose_background();
            this.dispose_foreground();
        }

        public void create_background() {
            this.sprite1 = new Sprite();
            this.sprite1.bitmap = Cache.title1(Globals.data_system.title1_name);
            this.sprite2 = new Sprite();
            this.sprite2.bitmap = Cache.title2(Globals.data_system.title2_name);
            this.center_sprite(this.sprite1);
            this.center_sprite(this.sprite2);
        }
        public void create_foreground() {
            this.foreground_sprite = new Sprite();
            this.foreground_sprite.bitmap = new Bitmap(Graphics.width, Graphics.height);
            // The full-screen foreground sits at z 100, above both backgrounds, and gets text only
            // when opt_draw_title is set.
            this.foreground_sprite.z = 100;
            if (Globals.data_system.opt_draw_title) {
                this.draw_game_title();
            }
        }
        public void draw_game_title() {
            this.foreground_sprite.bitmap.font.size = 48;
            // The title goes in the upper half of the screen; alignment 1 centers it.
            var rect = new Rect(0, 0, Graphics.width, Graphics.height / 2);
            this.foreground_sprite.bitmap.draw_text(rect, Globals.data_system.game_title, 1);
        }
        public void dispose_background() {
            this.sprite1.bitmap.dispose();
            this.sprite1.dispose();
            this.sprite2.bitmap.dispose();
            this.sprite2.dispose();
        }
        public void dispose_foreground() {
            this.foreground_sprite.bitmap.dispose();
            this.foreground_sprite.dispose();
        }
        public void center_sprite(Sprite sprite) {
            // The sprite's origin is the bitmap's center, placed at the screen's center: a 640×480
            // image gets ox 320 and oy 240.
            sprite.ox = sprite.bitmap.width / 2;
            sprite.oy = sprite.bitmap.height / 2;
            sprite.x = Graphics.width / 2;
            sprite.y = Graphics.height / 2;
        }
        public void create_command_window() {
            this.command_window = new Window_TitleCommand();
            this.command_window.set_handler(":new_game", this.command_new_game);
            this.command_window.set_handler(":continue", this.command_continue);
            this.command_window.set_handler(":shutdown", this.command_shutdown);
        }
        public void close_command_window() {
            this.command_window.close();
            // Keeps updating the scene until the window is fully closed, so the close plays out
            // before the command continues.
            while (!this.command_window.is_close) {
                this.update();
            }
        }
        public void command_new_game() {
            // The game is set up first; the map's music autoplays only after everything has faded,
            // and then the map scene replaces the title.
            DataManager.setup_new_game();
            this.close_command_window();
            this.fadeout_all();
            Globals.game_map.autoplay();
            SceneManager.@goto(new Scene_Map());
        }
        public void command_continue() {
            this.close_command_window();
            SceneManager.call(new Scene_Load());
        }
        public void command_shutdown() {
            this.close_command_window();
            this.fadeout_all();
            SceneManager.exit();
        }
        public void play_title_music() {
            Globals.data_system.title_bgm.play(0);
            // Background sound and music effects are stopped so only the title music plays.
            RPG.BGS.stop();
            RPG.ME.stop();
        }
    }
}
