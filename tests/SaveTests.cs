using System.IO;
using System.Linq;
using RGSS_XNA;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class SaveTests
    {
        readonly GameSession game;
        public SaveTests(GameSession game) { this.game = game; }

        static string SaveDir { get { return Path.Combine(System.Environment.GetEnvironmentVariable("RGSSXNA_SDCARD"), "Data", "Undefeated"); } }

        static Scene_File FileScene { get { return SceneManager.scene as Scene_File; } }

        static byte[] Dump(GameContents contents)
        {
            var stream = new MemoryStream();
            Marshal.dump(contents, stream);
            return stream.ToArray();
        }

        [Fact]
        public void The_crystal_saves_and_the_titles_continue_loads_it_back()
        {
            game.NewGame();
            // The save screen opens on the slot last used: File 1 here.
            game.On(() => { DataManager.delete_save_file(0); DataManager.last_savefile_index = 0; Globals.game_party.gain_gold(321); });
            game.Teleport(10, 13, 2);
            game.PressUntil("C", () => SceneManager.scene is Scene_Save);
            // C on the file list opens the actions with Save highlighted; C again saves.
            game.PressUntil("C", () => FileScene?.action_window?.active == true);
            game.PressUntil("C", () => File.Exists(Path.Combine(SaveDir, "Save01.rvdata2c")));
            // The slot's header tells the gold (read again if a second touch saves once more meanwhile).
            game.WaitFor(() => DataManager.load_header(0)?.infos?.gold == 321, 5);
            // and the party's characters, which the slot draws.
            Assert.Equal(game.On(() => Globals.game_party.battle_members.Select(a => ((Game_Actor)a).character_name)),
                game.On(() => DataManager.load_header(0).characters.Select(c => c.character_name)));

            game.On(() => { Globals.game_party.lose_gold(321); SceneManager.@goto(new Scene_Title()); });
            game.WaitFor(() => SceneManager.scene is Scene_Title);
            // Continue is the title's default command once a save exists; the load screen opens on it.
            game.PressUntil("C", () => SceneManager.scene is Scene_Load);
            game.PressUntil("C", () => FileScene?.action_window?.active == true);
            game.PressUntil("C", () => SceneManager.scene is Scene_Map);
            Assert.Equal(321, game.On(() => Globals.game_party.gold));
            Assert.Equal((1, 10, 13), game.On(() => (Globals.game_map.map_id, Globals.game_player.x, Globals.game_player.y)));
        }

        [Fact]
        public void A_save_loads_back_every_game_object_and_the_header_tells_the_slot()
        {
            game.NewGame();
            var snapshot = game.On(() =>
            {
                Globals.game_player.moveto(7, 11);
                Globals.game_player.set_direction(4);
                Globals.game_party.gain_gold(1234);
                Globals.game_party.gain_item(Globals.data_items[1], 5);
                Globals.game_party.gain_item(Globals.data_weapons[2], 1);
                Globals.game_switches[3] = true;
                Globals.game_variables[4] = 77;
                Globals.game_self_switches[new SelfSwitchKey(1, 2, 'A')] = true;
                Globals.game_actors[1].name = "Zed";
                Globals.game_actors[2].hp = 100;
                Globals.game_timer.start(90 * Graphics.frame_rate);
                Globals.game_troop.setup(2);
                Globals.game_map.events[3].moveto(15, 6);
                Graphics.frame_count = (3600 + 2 * 60 + 3) * Graphics.frame_rate;
                return DataManager.save_game(3) ? File.ReadAllBytes(Path.Combine(SaveDir, "Save04.rvdata2c")) : null;
            });
            Assert.NotNull(snapshot);

            // A new game and a minute of play change everything the save holds.
            game.NewGame();
            game.On(() => Graphics.frame_count += 60 * Graphics.frame_rate);
            // Loaded and read between two frames (the timer counts down on every frame), checked
            // here: a failed assert on the UI thread would end the game.
            var loaded = game.On(() =>
            {
                bool ok = DataManager.load_game(3);
                Globals.game_system.on_after_load();
                return new object[] { ok,
                (Globals.game_player.x, Globals.game_player.y, Globals.game_player.direction),
                Globals.game_party.gold,
                Globals.game_party.item_number(Globals.data_items[1]),
                Globals.game_party.item_number(Globals.data_weapons[2]),
                Globals.game_switches[3],
                Globals.game_variables[4],
                Globals.game_self_switches[new SelfSwitchKey(1, 2, 'A')],
                Globals.game_actors[1].name,
                Globals.game_actors[2].hp,
                (Globals.game_timer.working, Globals.game_timer.sec),
                Globals.game_troop.troop_id,
                (Globals.game_map.events[3].x, Globals.game_map.events[3].y),
                Globals.game_system.playtime_s,
                Globals.game_system.save_count,
                Dump(DataManager.make_save_contents()) };
            });
            Assert.Equal(new object[] { true, (7, 11, 4), 1234, 5, 1, true, 77, true, "Zed", 100, (true, 90), 2, (15, 6), "01:02:03", 1 }, loaded.Take(loaded.Length - 1));
            // Whatever the checks above miss: the loaded objects write the very bytes saved.
            Assert.Equal(snapshot, (byte[])loaded.Last());

            GameHeader header = game.On(() => DataManager.load_header(3));
            Assert.Equal(("01:02:03", 1, 1234, 1, "Village"), (header.playtime_s, header.infos.save_count, header.infos.gold, header.infos.map_id, header.infos.map_display_name));
            Assert.Equal(new[] { "Zed", "Mia" }, game.On(() => header.infos.battle_members_array.Where(id => id != 0).Select(id => header.infos.game_actors[id].name).ToArray()));
            Assert.Equal(77, header.infos.variables[4]);
        }

        [Fact]
        public void Delete_removes_both_files_of_the_slot_and_leaves_the_others()
        {
            game.NewGame();
            game.On(() => { DataManager.save_game(1); DataManager.save_game(2); });
            game.On(() => SceneManager.call(new Scene_Save()));
            game.WaitFor(() => SceneManager.scene is Scene_Save save && save.file_window != null);
            // Down to File 2, C: the action window; right from Save to Delete; C deletes.
            game.PressUntil("DOWN", () => FileScene.file_window.index == 1);
            game.PressUntil("C", () => FileScene?.action_window?.active == true);
            game.PressUntil("RIGHT", () => FileScene.action_window.current_symbol == ":delete");
            game.PressUntil("C", () => !File.Exists(Path.Combine(SaveDir, "Save02.rvdata2c")));
            Assert.False(File.Exists(Path.Combine(SaveDir, "Save02.rvdata2h")));
            Assert.True(File.Exists(Path.Combine(SaveDir, "Save03.rvdata2c")));
            Assert.Null(game.On(() => DataManager.load_header(1)));
            Assert.False(game.On(() => DataManager.load_game(1)));
        }
    }
}
