/*
 * Loads the game database into Globals, builds fresh game-state objects, and saves and loads those
 * objects in numbered slot files inside a save folder on Android external storage. init creates
 * that folder, loads the database through a chain of load_database methods that each add a notetag
 * pass, and then creates the game objects. Each slot has two files written through Marshal: a
 * header with summary data and a contents file with every saved game-state object. Loading swaps
 * the Globals game objects for the ones read back, then rebuilds the map if the database version
 * changed. Every file path is resolved against rootdir.
 */
using System;
using RPG;
using GenericsPlus;

using System.IO;
using Marshal=RGSS_XNA.Marshal;

namespace RGSS_XNA
{
    internal static class DataManager {
        /// <summary>
        /// Called at startup. The database is loaded before the game objects are created, and the
        /// battle test setup runs last.
        /// </summary>
        internal static void init()
        {
            // The save directory must exist before any save file is opened in it.
            if(!Directory.Exists(rootdir)) Directory.CreateDirectory(rootdir);
            last_savefile_index = 0;
            load_database();
            create_game_objects();
            // Battle test runs only after the game objects exist, since it fills the party and
            // troop.
            if(Globals.BTEST) setup_battle_test();
        }
        /// <summary>
        /// Slot of the latest successful save or load. Apart from the reset in init, only the two
        /// without_rescue methods write it, and only after their main work has finished.
        /// </summary>
        internal static int last_savefile_index = 0;
        /// <summary>
        /// Innermost link of the load_database chain. Battle test mode loads the battle test
        /// database in place of the normal one and skips check_player_location.
        /// </summary>
        internal static void load_database_abe()
        {
            if(Globals.BTEST) {
                load_battle_test_database();
            } else {
                load_normal_database();
                check_player_location();
            }
        }

        /// <summary>
        /// Reads each database file through Cache into its Globals array. System is read as a
        /// single object rather than an array.
        /// </summary>
        internal static void pellatro_passage_mod_runtime_load_normal_database()
        {
            Globals.data_actors		    = load_datas<global::RPG.Actor>     ("Data/Actors");
            Globals.data_classes	    = load_datas<global::RPG.Class>     ("Data/Classes");
            Globals.data_skills		    = load_datas<global::RPG.Skill>     ("Data/Skills");
            Globals.data_items		    = load_datas<global::RPG.Item>      ("Data/Items");
            Globals.data_weapons        = load_datas<global::RPG.Weapon>    ("Data/Weapons");
            Globals.data_armors         = load_datas<global::RPG.Armor>     ("Data/Armors");
            Globals.data_enemies        = load_datas<global::RPG.Enemy>     ("Data/Enemies");
            Globals.data_troops         = load_datas<global::RPG.Troop>     ("Data/Troops");
            Globals.data_states         = load_datas<global::RPG.State>     ("Data/States");
            Globals.data_animations     = load_datas<global::RPG.Animation> ("Data/Animations");
            Globals.data_tilesets       = load_datas<global::RPG.Tileset>   ("Data/Tilesets");
            Globals.data_common_events  = load_datas<global::RPG.CommonEvent>("Data/CommonEvents");
            Globals.data_system         = load_data<RPG.System>  ("Data/System");
            Globals.data_mapinfos       = load_datas<global::RPG.MapInfos>  ("Data/MapInfos");
        }

        /// <summary>
        /// Thin wrapper over Cache. T must be IBinarizable with a parameterless constructor, so an
        /// instance can be created and then filled from the file.
        /// </summary>
        public static T load_data<T>(string filename) where T:IBinarizable,new()
        {
            return Cache.load_data<T>(filename);
        }

        /// <summary>
        /// Same as load_data, but returns an array of T.
        /// </summary>
        public static T[] load_datas<T>(string filename) where T:IBinarizable,new()
        {
            return Cache.load_datas<T>(filename);
        }

        #region "Aliases"

        /// <summary>
        /// Runs the base loader first, then adds the passage tables, which are keyed by int.
        /// </summary>
        [Alias("pellatro_passage_mod_runtime_load_normal_database","load_normal_database")]
        internal static void load_normal_database()
        {
            pellatro_passage_mod_runtime_load_normal_database();

            try {
                // Passage data is optional. If it is missing or unreadable, an empty map stands in
                // so that lookups still work.
                Globals.data_passages = load_data<SDictionary<int,Table>>("Data/Passages");
            }catch(Exception)
            {
                Globals.data_passages = new RDictionary<int, Table>();
            }
        }

        /// <summary>
        /// Entry point of the chain. Calls nest as aim, etin, ehpb, abe, so the data is loaded
        /// first and the notetag passes run as the calls return: abe, then ehpb, then etin, then
        /// aim.
        /// </summary>
        [Alias("load_database_aim","load_database")]
		internal static void load_database()
        {
            load_database_aim();
            load_notetags_aim();
        }

        /// <summary>
        /// Each link first calls the next deeper loader and then runs its own notetag pass, so the
        /// pass always sees filled arrays.
        /// </summary>
        [Alias("load_database_abe","load_database")]
        internal static void load_database_ehpb()
        {
            load_database_abe();
            load_notetags_abe();
        }

        /// <summary>
        /// Runs the ehpb pass after the deeper links have loaded the data and run the abe pass.
        /// </summary>
        [Alias("load_database_ehpb","load_database")]
        internal static void load_database_etin()
        {
            load_database_ehpb();
            load_notetags_ehpb();
        }

        /// <summary>
        /// Last link before load_database's own aim pass; its etin pass runs after the ehpb pass.
        /// </summary>
        [Alias("load_database_etin","load_database")]
        internal static void load_database_aim()
        {
            load_database_etin();
            load_notetags_etin();
        }
        #endregion
        internal static void load_battle_test_database()
        {
        }
        /// <summary>
        /// The arrays are treated as BaseItem[], which lets one loop cover items, weapons and
        /// armors.
        /// </summary>
        internal static void load_notetags_aim()
        {
            BaseItem[][] objs = new BaseItem[][] { Globals.data_items, Globals.data_weapons, Globals.data_armors };
            foreach(BaseItem[] arr in objs) {
                foreach(BaseItem obj in arr) {
                    // Database arrays may hold null entries, so those are skipped.
                    if(obj != null) obj.load_notetags_aim();
                }
            }
        }
        /// <summary>
        /// Items are processed here and again in the aim and etin passes, so each item gets all
        /// three.
        /// </summary>
        internal static void load_notetags_abe()
        {
            BaseItem[][] objs = new BaseItem[][] { Globals.data_enemies, Globals.data_states, Globals.data_skills, Globals.data_items };
            foreach(BaseItem[] arr in objs) {
                foreach(BaseItem obj in arr) {
                    if(obj != null) obj.load_notetags_abe();
                }
            }
        }
        /// <summary>
        /// Applies to enemies only.
        /// </summary>
        internal static void load_notetags_ehpb()
        {
            foreach(global::RPG.Enemy enemy in Globals.data_enemies) {
                if(enemy != null) enemy.load_notetags_ehpb();
            }
        }
        /// <summary>
        /// Covers enemies, skills and items. States, weapons and armors are not included.
        /// </summary>
        internal static void load_notetags_etin()
        {
            BaseItem[][] objs = new BaseItem[][] { Globals.data_enemies, Globals.data_skills, Globals.data_items };
            foreach(BaseItem[] arr in objs) {
                foreach(BaseItem obj in arr) {
                    if(obj != null) obj.load_notetags_etin();
                }
            }
        }
        internal static void check_player_location()
        {
            int script_not_used_var = Globals.data_system.start_map_id;
        }
        /// <summary>
        /// Replaces every game-state global with a new instance, dropping any earlier state. It
        /// runs in init and again in setup_new_game.
        /// </summary>
        internal static void create_game_objects()
        {
            Globals.game_temp = new Game_Temp();
            Globals.game_system = new Game_System();
            Globals.game_timer = new Game_Timer();
            Globals.game_message = new Game_Message();
            Globals.game_switches = new Game_Switches();
            Globals.game_variables = new Game_Variables();
            Globals.game_self_switches = new Game_SelfSwitches();
            Globals.game_actors = new Game_Actors();
            Globals.game_party = new Game_Party();
            Globals.game_troop = new Game_Troop();
            Globals.game_map = new Game_Map();
            Globals.game_player = new Game_Player();
        }
        /// <summary>
        /// The order matters: objects first, then the starting party, then the start map, then the
        /// player is placed at the start coordinates and refreshed, and finally the frame counter
        /// is reset.
        /// </summary>
        internal static void setup_new_game()
        {
            create_game_objects();
            Globals.game_party.setup_starting_members();
            Globals.game_map.setup(Globals.data_system.start_map_id);
            Globals.game_player.moveto(Globals.data_system.start_x,Globals.data_system.start_y);
            Globals.game_player.refresh();
            Graphics.frame_count = 0;
        }
        /// <summary>
        /// Fills the party for the test, sets up a battle against the test troop, then starts the
        /// battle music.
        /// </summary>
        internal static void setup_battle_test()
        {
            Globals.game_party.setup_battle_test();
            BattleManager.setup(Globals.data_system.test_troop_id);
            BattleManager.play_battle_bgm();
        }
        /// <summary>
        /// Searches only the top level of rootdir, not subfolders.
        /// </summary>
        internal static bool save_file_exists
        {
            get
            {
                // Counts contents files only; header files end in "h" and don't match.
                return (Dirglob("Save*.rvdata2c").Length > 0);
            }
        }
        #region "Overwrites"

        /// <summary>
        /// Fixed at 4 slots, so indices 0 to 3 and files Save01 to Save04.
        /// </summary>
        [Overwrite]
        internal static int savefile_max
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// A static initializer, so it is computed once when the class is first used.
        /// </summary>
        private static string rootdir = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Data", "Undefeated");

        internal static int savefile_max_overwritten
        {
            get 
            {
                return 16;
            }
        }
        #endregion
        /// <summary>
        /// Example: index 3 gives "Save04.rvdata2". The format pads to at least two digits, so
        /// index 9 gives "Save10" and index 99 gives "Save100".
        /// </summary>
        internal static string make_filename(int index)
        {
            // Index 0 maps to "Save01". Callers add "c" for contents or "h" for the header.
            return string.Format("Save{0:00}.rvdata2", index + 1);
        }
        /// <summary>
        /// Any failure is turned into a false return value rather than an exception.
        /// </summary>
        internal static bool save_game(int index)
        {
            try {
                save_game_without_rescue(index);
                return true;
            } catch (Exception)
            {
                // A failed save deletes both files, so a half-written slot is never left behind.
                delete_save_file(index);
                return false;
            }
        }
        internal static bool load_game(int index)
        {
            bool ok;
            // Without a contents file the slot counts as empty, and false is returned without
            // trying to read.
            if(FileExists(make_filename(index) + "c")) {
                // Any error during reading, extraction or the map reload is reported as false.
                try {
                    load_game_without_rescue(index);
                    ok = true;
                } catch(Exception) {
                    ok = false;
                }
            } else {
                return false;
            }
            return ok;
        }
        /// <summary>
        /// Returns null when the header file is missing or cannot be read, so callers must handle
        /// null.
        /// </summary>
        internal static GameHeader load_header(int index)
        {
            GameHeader header;
            if(FileExists(make_filename(index) + "h")) {
                try {
                    header = load_header_without_rescue(index);
                } catch {
                    header = null;
                }
            } else {
                return null;
            }
            return header;
        }
        /// <summary>
        /// Writes the header first and the contents second. FileMode.Create truncates any existing
        /// file in the slot. If the contents write throws, the new header is already on disk, and
        /// save_game then deletes both files.
        /// </summary>
        internal static bool save_game_without_rescue(int index)
        {
            string filename = make_filename(index);
            Stream stream;
            using(FileStream script_1 = FileOpen(filename + "h", FileMode.Create, FileAccess.Write)) {
                stream = script_1;
                // on_before_save runs before anything is dumped, so both the header and the
                // contents get its updates.
                Globals.game_system.on_before_save();
                Marshal.dump(make_save_header(),stream);
            }
            using(FileStream script_2 = FileOpen(filename + "c", FileMode.Create, FileAccess.Write)) {
                stream = script_2;
                Marshal.dump(make_save_contents(),stream);
                // Set only after the contents dump, so a failed save leaves the last index
                // unchanged.
                last_savefile_index = index;
            }
            return true;
        }
        /// <summary>
        /// Reads only the contents file. The header is not needed to restore a game.
        /// </summary>
        internal static bool load_game_without_rescue(int index)
        {
            Stream stream;
            // Marshal turns the stream into GameContents, and extract_save_contents then installs
            // those objects in Globals.
            using(FileStream script_1 = FileOpen(make_filename(index) + "c", FileMode.Open, FileAccess.Read)) {
                stream = script_1;
                GameContents contents = Marshal.load_contents(stream);
                extract_save_contents(contents);
                // Runs after extraction, because it compares the loaded system's version with the
                // database.
                reload_map_if_updated();
                last_savefile_index = index;
            }
            return true;
        }
        /// <summary>
        /// Reads only the header, so a slot list can be built without loading full games.
        /// </summary>
        internal static GameHeader load_header_without_rescue(int index)
        {
            GameHeader header;
            using(FileStream script_1 = FileOpen(make_filename(index) + "h",FileMode.Open,FileAccess.Read)) {
                header = Marshal.load_header(script_1);
            }
            return header;
        }
        /// <summary>
        /// File.Delete does not throw when a file is absent, so a slot with only one of its two
        /// files still returns true.
        /// </summary>
        internal static bool delete_save_file(int index)
        {
            try {
                File.Delete(Path.Combine(rootdir, make_filename(index) + "c"));
                File.Delete(Path.Combine(rootdir, make_filename(index) + "h"));
                return true;
            } catch {
                return false;
            }
        }

        #region "Overwrites"

        /// <summary>
        /// Builds a header with the party characters and play time but no infos. Saving here uses
        /// make_save_header instead.
        /// </summary>
        internal static GameHeader make_save_header_overwritten_from_file_Yanfly_Ace_Save_Engine()
        {
            return new GameHeader() {
                characters = Globals.game_party.characters_for_savefile(),
                playtime_s = Globals.game_system.playtime_s
            };
        }

        [Overwrite]
        internal static GameHeader make_save_header() {
            GameHeader script_2 = new GameHeader();
            script_2.characters = Globals.game_party.characters_for_savefile();
            script_2.playtime_s = Globals.game_system.playtime_s;
            script_2.infos = MakeInfos();
            return script_2;
        }
        
        /// <summary>
        /// Stores the Game_Variables and Game_Actors objects themselves rather than selected
        /// values, so they are dumped in the header as well as in the contents.
        /// </summary>
        private static AdditionalInfos MakeInfos() {
            AdditionalInfos script_1 = new AdditionalInfos();
            script_1.save_count = Globals.game_system.save_count;
            script_1.gold = Globals.game_party.gold;
            script_1.map_id = Globals.game_map.map_id;
            script_1.map_display_name = Globals.game_map.display_name;
            script_1.max_battle_members = Globals.game_party.max_battle_members;
            script_1.battle_members_array = Globals.game_party.battle_members_array;
            script_1.variables = Globals.game_variables;
            script_1.game_actors = Globals.game_actors;
            return script_1;
        }
        #endregion
        /// <summary>
        /// Collects the same objects that create_game_objects builds, except game_temp, which is
        /// not saved.
        /// </summary>
        internal static GameContents make_save_contents()
        {
            return new GameContents() {
                        system = Globals.game_system,
                        timer = Globals.game_timer,
                        message = Globals.game_message,
                        switches = Globals.game_switches,
                        variables = Globals.game_variables,
                        self_switches = Globals.game_self_switches,
                        actors = Globals.game_actors,
                        party = Globals.game_party,
                        troop = Globals.game_troop,
                        map = Globals.game_map,
                        player = Globals.game_player
            };
        }
        /// <summary>
        /// The inverse of make_save_contents. game_temp keeps its current instance.
        /// </summary>
        internal static void extract_save_contents(GameContents contents)
        {
            Globals.game_system = contents.system;
            Globals.game_timer = contents.timer;
            Globals.game_message = contents.message;
            Globals.game_switches = contents.switches;
            Globals.game_variables = contents.variables;
            Globals.game_self_switches = contents.self_switches;
            Globals.game_actors = contents.actors;
            Globals.game_party = contents.party;
            Globals.game_troop = contents.troop;
            Globals.game_map = contents.map;
            Globals.game_player = contents.player;
        }
        internal static void reload_map_if_updated()
        {
            // A save made under another database version rebuilds the map and recenters the player
            // on the saved position.
            if(Globals.game_system.version_id != Globals.data_system.version_id) {
                // Rebuilds the map from its saved id before recentering, so the player is placed
                // on the fresh map.
                Globals.game_map.setup(Globals.game_map.map_id);
                Globals.game_player.center(Globals.game_player.x,Globals.game_player.y);
            }
        }
        internal static DateTime savefile_time_stamp(int index)
        {
            DateTime time_stamp;
            if(FileExists(make_filename(index) + "c")) {
                try {
                    // Read from the contents file only. The header's time does not count.
                    time_stamp = File.GetLastWriteTime(Path.Combine(rootdir, make_filename(index) + "c"));
                } catch {
                    // DateTime(0) marks a missing or unreadable slot, so it sorts before any real
                    // save in latest_savefile_index.
                    time_stamp = new DateTime(0);
                }
            } else {
                return new DateTime(0);
            }
            return time_stamp;
        }
        internal static int latest_savefile_index
        {
            get
            {
                // Picks the slot with the newest contents file among slots 0 to savefile_max-1.
                return Extensions.Times(savefile_max).Max_by((i)=>savefile_time_stamp(i).Ticks);
            }
        }
        /// <summary>
        /// FileExists, FileOpen and Dirglob all resolve names against rootdir.
        /// </summary>
        private static bool FileExists(string name)
        {
            return File.Exists(Path.Combine(rootdir,name));
        }
        private static FileStream FileOpen(string name, FileMode mode, FileAccess access)
        {
            // Mode and access are passed through unchanged, so the caller decides between
            // truncating for a write and opening for a read.
            return File.Open(Path.Combine(rootdir, name), mode, access);
        }
        private static string[] Dirglob(string p)
        {
            return Directory.GetFiles(rootdir, p);
        }

    }
}
