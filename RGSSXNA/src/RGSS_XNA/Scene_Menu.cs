/*
 * Runs the main menu scene: it builds the command, gold and status windows, binds each command
 * symbol to a handler and can move the commands to the right. The command window comes from a
 * chain: create_command_window calls todd_dif_menu_add_menu_command, which calls
 * scene_menu_create_command_window_ame for the standard handlers and then adds the common-event
 * and custom commands from YEA.MENU. After that chain, ":dif" is bound. Skill, equip and status
 * share the status window for choosing an actor.
 */
using GenericsPlus;
namespace RGSS_XNA {
    internal class Scene_Menu : Scene_MenuBase {
        private Window_MenuCommand command_window;
        private Window_Gold gold_window;
        private Window_MenuStatus status_window;
        [Alias("scene_menu_start_ame", "start")]
        internal override void start() {
            this.scene_menu_start_ame();
            // Runs after start, because it moves all three windows.
            this.relocate_windows();
        }
        internal void relocate_windows() {
            // When Menu.main_menu_right() is true, commands and gold move to the right edge and
            // status moves to x 0.
            if (!Menu.main_menu_right()) return;
            this.command_window.x = Graphics.width - this.command_window.width;
            this.gold_window.x = Graphics.width - this.gold_window.width;
            this.status_window.x = 0;
        }
        internal void scene_menu_start_ame() {
            base.start();
            this.create_command_window();
            this.create_gold_window();
            this.create_status_window();
        }
        [Alias("scene_menu_create_command_window_ame", "create_command_window")]
        internal void todd_dif_menu_add_menu_command() {
            scene_menu_create_command_window_ame();
            process_common_event_commands();
            process_custom_commands();
        }
        internal void process_common_event_commands() {
            foreach (var symbol in YEA.MENU.COMMANDS) {
                if (YEA.MENU.COMMON_EVENT_COMMANDS.include_qm(symbol)) {
                    this.command_window.set_handler(symbol, command_common_event);
                }
            }
        }
        internal void command_common_event() {
            // The selected command's current_ext is used as a common event id. A null id, or an id
            // with no event, just leaves the menu.
            var common_event_id = command_window.current_ext;
            if (common_event_id == null) {
                this.return_scene();
                return;
            }
            if (Globals.data_common_events[(int)common_event_id] == null) {
                this.return_scene();
                return;
            }
            // Otherwise the event is reserved and the menu closes.
            Globals.game_temp.reserve_common_event((int)common_event_id);
            this.return_scene();
        }
        internal void process_custom_commands() {
            foreach (var symbol in YEA.MENU.COMMANDS) {
                if (!YEA.MENU.CUSTOM_COMMANDS.include_qm(symbol)) continue;
                // Index 3 of a custom command entry names a method on this scene, which is
                // looked up by reflection on every selection.
                var called_method = (string)YEA.MENU.CUSTOM_COMMANDS[symbol][3];
                // The named method must be a parameterless instance method on the runtime type,
                // because Invoke passes no arguments and GetMethod returns null for a name it
                // cannot find.
                this.command_window.set_handler(symbol, () => this.GetType().GetMethod(called_method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(this, new object[] { }));
            }
        }
        internal void command_debug() {
            SceneManager.call(new Scene_Debug());
        }
        internal void command_shop() {
            var goods = new RList<int[]>();
            SceneManager.call(new Scene_Shop());
            (SceneManager.scene as Scene_Shop).prepare(goods, false);
        }
        internal void command_totori() {
            if (!Globals.imported["KRX-AlchemicSynthesis"]) return;
        }

        [Overwrite]
        internal void command_formation() {
            SceneManager.call(new Scene_Party());
        }

        [Overwrite]
        internal void command_game_end() {
            SceneManager.call(new Scene_System());
        }

        [Alias("todd_dif_menu_add_menu_command", "create_command_window")]
        internal void create_command_window() {
            todd_dif_menu_add_menu_command();
            this.command_window.set_handler(":dif", command_dif);
        }

        internal void command_dif() {
            SceneManager.call(new Scene_Difficulty());
        }

        public void scene_menu_create_command_window_ame() {
            this.command_window = new Window_MenuCommand();
            // Skill, equip and status all go to command_personal; on_personal_ok later tells them
            // apart by current_symbol.
            this.command_window.set_handler(":item", this.command_item);
            this.command_window.set_handler(":skill", this.command_personal);
            this.command_window.set_handler(":equip", this.command_personal);
            this.command_window.set_handler(":status", this.command_personal);
            this.command_window.set_handler(":formation", this.command_formation);
            this.command_window.set_handler(":save", this.command_save);
            this.command_window.set_handler(":game_end", this.command_game_end);
            this.command_window.set_handler(":cancel", this.return_scene);
        }
        public void create_gold_window() {
            this.gold_window = new Window_Gold();
            // Gold sits in the bottom-left corner.
            this.gold_window.x = 0;
            this.gold_window.y = Graphics.height - this.gold_window.height;
        }
        public void create_status_window() {
            // Status starts at the top, right of the command window.
            this.status_window = new Window_MenuStatus(this.command_window.width, 0);
        }
        public void command_item() {
            SceneManager.call(new Scene_Item());
        }
        public void command_personal() {
            // The cursor returns to the last chosen actor, and the status window takes input.
            this.status_window.select_last();
            this.status_window.activate();
            this.status_window.set_handler(":ok", this.on_personal_ok);
            this.status_window.set_handler(":cancel", this.on_personal_cancel);
        }
        public void command_formation_overwritten_from_file_Yanfly_Party_System() {
            this.status_window.select_last();
            this.status_window.activate();
            this.status_window.set_handler(":ok", this.on_formation_ok);
            this.status_window.set_handler(":cancel", this.on_formation_cancel);
        }
        public void command_save() {
            SceneManager.call(new Scene_Save());
        }
        public void command_game_end_overwritten_from_file_Yanfly_System_Options() {
            SceneManager.call(new Scene_End());
        }
        public void on_personal_ok() {
            // Any other symbol does nothing.
            switch (this.command_window.current_symbol) {
                case ":skill":
                    SceneManager.call(new Scene_Skill());
                    break;
                case ":equip":
                    SceneManager.call(new Scene_Equip());
                    break;
                case ":status":
                    SceneManager.call(new Scene_Status());
                    break;
            }
        }
        public void on_personal_cancel() {
            this.status_window.unselect();
            this.command_window.activate();
        }
        public void on_formation_ok() {
            // A swap takes two presses. For example, OK on row 1 sets pending_index to 1; OK on
            // row 3 then calls swap_order(3, 1), resets pending_index to -1 and redraws row 3.
            if (this.status_window.pending_index >= 0) {
                Globals.game_party.swap_order(this.status_window.index, this.status_window.pending_index);
                this.status_window.pending_index = -1;
                this.status_window.redraw_item(this.status_window.index);
            } else {
                this.status_window.pending_index = this.status_window.index;
            }
            this.status_window.activate();
        }
        public void on_formation_cancel() {
            // The first cancel drops a pending mark; the next cancel returns control to the
            // command window.
            if (this.status_window.pending_index >= 0) {
                this.status_window.pending_index = -1;
                this.status_window.activate();
            } else {
                this.status_window.unselect();
                this.command_window.activate();
            }
        }
    }
}
