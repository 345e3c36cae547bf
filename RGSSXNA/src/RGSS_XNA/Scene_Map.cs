/*
 * Runs the field map scene. Each frame it updates the map, player, timer and sprites, then, unless
 * a message is showing, checks in turn for a game over, a player transfer, an encounter, a menu
 * request and a debug request. A transfer goes through pre_transfer, the player's own transfer and
 * post_transfer. These wrap a black or white fade around the disposal and rebuild of the
 * spriteset's FFX-LFX lights. Fades go through fade_loop, which keeps the map animating while
 * brightness or tint changes.
 */
using System;
using GenericsPlus;

namespace RGSS_XNA {
    internal class Scene_Map : Scene_Base {
        private bool menu_calling;
        public Window_Message message_window;
        private Window_ScrollText scroll_text_window;
        private Window_MapName map_name_window;
        public Spriteset_Map spriteset;

        /// <summary>
        /// Player and map state are reset before the spriteset and windows are built, and
        /// menu_calling starts false so an earlier request is dropped.
        /// </summary>
        internal override void start() {
            base.start();
            SceneManager.clear();
            Globals.game_player.straighten();
            Globals.game_map.refresh();
            Globals.game_message.visible = false;
            this.create_spriteset();
            this.create_all_windows();
            this.menu_calling = false;
        }
        internal override void perform_transition() {
            // A brightness of 0 is what fadeout leaves behind. In that case the scene appears at
            // once and then fades in over fadein_speed (30) frames instead of using the normal
            // transition.
            if (Graphics.brightness == 0) {
                Graphics.transition(0);
                this.fadein(this.fadein_speed);
            } else {
                base.perform_transition();
            }
        }
        internal override int transition_speed { get { return 15; } }
        internal override void pre_terminate() {
            base.pre_terminate();
            // SceneManager.scene is checked for Scene_Battle or Scene_Title to choose extra exit
            // work.
            if (SceneManager.scene is Scene_Battle) {
                this.pre_battle_scene();
            }
            if (SceneManager.scene is Scene_Title) {
                this.pre_title_scene();
            }
        }
        internal override void terminate() {
            base.terminate();
            // The snapshot is taken before the spriteset is disposed, so it still shows the map.
            SceneManager.snapshot_for_background();
            this.dispose_spriteset();
            if (SceneManager.scene is Scene_Battle) {
                this.perform_battle_transition();
            }
        }
        [Alias("pellatro_mouse_scene_map_update", "update")]
        internal override void update() {
            // Mouse event cursors are refreshed before the rest of the frame's update.
            Globals.mouse.update_event_cursors();
            pellatro_mouse_scene_map_update();
        }
        internal void pellatro_mouse_scene_map_update() {
            base.update();
            Globals.game_map.update(true);
            Globals.game_player.update();
            Globals.game_timer.update();
            this.spriteset.update();
            // Scene checks wait while a message is busy or visible.
            if (this.scene_change_ok) {
                this.update_scene();
            }
        }
        internal bool scene_change_ok {
            get {
                return !Globals.game_message.busy && !Globals.game_message.visible;
            }
        }
        #region Add FFX-LFX
        [Alias("pre_transfer_lfx", "pre_transfer")]
        internal void pre_transfer() {
            pre_transfer_lfx();
            // The fadeout inside pre_transfer_lfx finishes before the lights are disposed.
            this.spriteset.dispose_ffxlfx();
        }
        [Alias("post_transfer_lfx", "post_transfer")]
        internal void post_transfer() {
            // Lights are rebuilt for the new map before post_transfer_lfx resizes viewports and
            // fades back in.
            this.spriteset.initialize_ffxlfx();
            post_transfer_lfx();
        }
        [Alias("scene_map_post_transfer_ace", "post_transfer")]
        internal void post_transfer_lfx() {
            this.spriteset.update_viewport_sizes();
            scene_map_post_transfer_ace();
        }
        internal void refresh_ffxlfx_lights() {
            // Does nothing when there is no spriteset yet.
            if (this.spriteset == null)
                return;
            this.spriteset.refresh_ffxlfx();
        }
        internal void remove_lfx(int key) {
            this.spriteset.remove_lfx(key);
        }
        internal void player_lfx(string preset, bool fade) {
            // The preset is stored on the player even if the lookup gives null. Only a non-null
            // preset gets its fadein flag and is shown.
            Globals.game_player.light_cache = FFXLFX.Presets[preset];
            if (Globals.game_player.light_cache == null)
                return;
            Globals.game_player.light_cache.fadein = fade;
            this.spriteset.player_lfx();
        }
        internal void stop_player_lfx(bool fade) {
            this.spriteset.stop_player_lfx(fade);
        }
        #endregion
        #region Methods
        public void update_scene() {
            // scene_changing is checked again before each step, so once one step requests a new
            // scene the later steps are skipped for that frame.
            this.check_gameover();
            if (!scene_changing) {
                this.update_transfer_player();
            }
            if (!scene_changing) {
                this.update_encounter();
            }
            if (!scene_changing) {
                this.update_call_menu();
            }
            if (!scene_changing) {
                this.update_call_debug();
            }
        }
        public void update_for_fade() {
            // Called once per fade frame. It updates the map with false and the spriteset, but
            // skips player, timer and scene checks.
            this.update_basic();
            Globals.game_map.update(false);
            this.spriteset.update();
        }
        public void fade_loop(int duration, Action<byte> action) {
            // Each of the duration frames passes a level that reaches 255 on the last frame. With
            // duration 30, frame 0 gives 255 × 1/30 = 8.5, cast to 8, and frame 29 gives 255.
            duration.Times(i => {
                action((byte)(255 * ((i + 1.0f) / duration)));
                this.update_for_fade();
            });
        }
        public void fadein(int duration) {
            this.fade_loop(duration, v => Graphics.brightness = v);
        }
        public void fadeout(int duration) {
            this.fade_loop(duration, v => Graphics.brightness = 255 - v);
        }
        public void white_fadein(int duration) {
            this.fade_loop(duration, v => this.viewport.color.set(255f, 255f, 255f, 255 - v));
        }
        public void white_fadeout(int duration) {
            // The white overlay's alpha rises to 255; white_fadein lowers it back to 0.
            this.fade_loop(duration, v => this.viewport.color.set(255f, 255f, 255f, v));
        }
        public void create_spriteset() {
            this.spriteset = new Spriteset_Map();
        }
        public void dispose_spriteset() {
            this.spriteset.dispose();
        }
        public void create_all_windows() {
            this.create_message_window();
            this.create_scroll_text_window();
            this.create_location_window();
        }
        public void create_message_window() {
            this.message_window = new Window_Message();
        }
        public void create_scroll_text_window() {
            this.scroll_text_window = new Window_ScrollText();
        }
        public void create_location_window() {
            this.map_name_window = new Window_MapName();
        }
        public void update_transfer_player() {
            if (Globals.game_player.transfer) {
                this.perform_transfer();
            }
        }
        public void update_encounter() {
            if (Globals.game_player.encounter) {
                SceneManager.call(new Scene_Battle());
            }
        }
        public void update_call_menu() {
            // A pending menu request is dropped while the menu is disabled or an event is running.
            if (Globals.game_system.menu_disabled || Globals.game_map.interpreter.running) {
                this.menu_calling = false;
                return;
            }
            // The request is sticky: B pressed while the player is walking is kept until the
            // player stops.
            this.menu_calling |= Input.trigger(Command.B);
            if (this.menu_calling && !Globals.game_player.moving) {
                this.call_menu();
            }
        }
        public void call_menu() {
            Sound.play_ok();
            SceneManager.call(new Scene_Menu());
            Window_MenuCommand.init_command_position();
        }
        public void update_call_debug() {
            // Works only in test mode. It uses press, not trigger, so holding F9 also opens the
            // debug scene.
            if (Globals.TEST && Input.press(Command.F9)) {
                SceneManager.call(new Scene_Debug());
            }
        }
        public void perform_transfer() {
            this.pre_transfer();
            Globals.game_player.perform_transfer();
            this.post_transfer();
        }
        public void pre_transfer_lfx() {
            this.map_name_window.close();
            // fade_type 0 fades to black and 1 fades to white; any other value moves the player
            // with no fade.
            switch (Globals.game_temp.fade_type) {
                case 0:
                    this.fadeout(this.fadeout_speed);
                    break;
                case 1:
                    this.white_fadeout(this.fadeout_speed);
                    break;
            }
        }
        public void scene_map_post_transfer_ace() {
            switch (Globals.game_temp.fade_type) {
                case 0:
                    // Waits fadein_speed / 2 (15 frames) on the blank screen before fading in. The
                    // map name window reopens after the fade.
                    Graphics.wait(fadein_speed / 2);
                    this.fadein(this.fadein_speed);
                    break;
                case 1:
                    Graphics.wait(fadein_speed / 2);
                    this.white_fadein(this.fadein_speed);
                    break;
            }
            this.map_name_window.open();
        }
        public void pre_battle_scene() {
            // Called from pre_terminate before a battle: map characters are disposed and the field
            // music is saved before the battle music and start sound play.
            Graphics.update();
            this.spriteset.dispose_characters();
            BattleManager.save_bgm_and_bgs();
            BattleManager.play_battle_bgm();
            Sound.play_battle_start();
        }
        public void pre_title_scene() {
            this.fadeout(this.fadeout_speed_to_title);
        }
        public void perform_battle_transition() {
            Graphics.transition(60, "BattleStart", 100);
            Graphics.freeze();
        }
        /// <summary>
        /// Fade lengths are in frames; the fade to the title takes twice as long.
        /// </summary>
        internal int fadeout_speed { get { return 30; } }
        internal int fadein_speed { get { return 30; } }
        internal int fadeout_speed_to_title { get { return 60; } }
        #endregion
    }
}
