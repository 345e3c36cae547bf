using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
	/// <summary>
	/// Settings of the Yanfly scripts the game was built with. Table rows are read by index, so
	/// each entry holds the type its reader unboxes (float, int, bool, string, string[]).
	/// </summary>
	public static class YEA
	{
		public static class CORE
		{
			public static int RESIZE_WIDTH = 960, RESIZE_HEIGHT = 640;
			/// <summary>
			/// The game draws at the screen's own size.
			/// </summary>
			public static void SetupByScreenSize(int width, int height)
			{
				RESIZE_WIDTH = width;
				RESIZE_HEIGHT = height;
			}
			/// <summary>
			/// The first name is the default font; its SpriteFonts are Graphics/Font/name_14, _24, _48.
			/// </summary>
			public static string[] FONT_NAME = { "DejaVu Sans" };
			public static Color FONT_COLOUR = new Color(255, 255, 255, 255);
			public static Color FONT_OUTLINE_COLOUR = new Color(0, 0, 0, 128);
			/// <summary>
			/// Frames each animation cell is shown.
			/// </summary>
			public static int ANIMATION_RATE = 3;
		}

		public static class BATTLE
		{
			/// <summary>
			/// Popup texts ({0} is the number or name) and timing: full is the frames a popup holds,
			/// fade the opacity it loses each frame afterwards.
			/// </summary>
			public static RDictionary<string, sDynamic> POPUP_SETTINGS = new RDictionary<string, sDynamic> {
				{":hp_dmg", "-{0} "}, {":hp_heal", "+{0} "}, {":mp_dmg", "-{0} MP"}, {":mp_heal", "+{0} MP"},
				{":tp_dmg", "-{0} TP"}, {":tp_heal", "+{0} TP"}, {":drained", "DRAIN"},
				{":missed", "MISS"}, {":evaded", "EVADE!"}, {":failed", "FAILED"}, {":nulled", "NULL"},
				{":weakpoint", "WEAKPOINT"}, {":resistant", "RESIST"}, {":immune", "IMMUNE"}, {":absorbed", "ABSORB"},
				{":add_state", "+{0}"}, {":rem_state", "-{0}"}, {":dur_state", "{0}"},
				{":add_buff", "{0}+"}, {":add_debuff", "{0}-"},
				{":fade", 8}, {":full", 60},
			};
			static sDynamic[] rule(float zoom1, float size, float red, float green, float blue)
			{
				return new sDynamic[] { zoom1, 1.0f, size, true, false, red, green, blue, CORE.FONT_NAME };
			}
			/// <summary>
			/// Rows: start zoom, end zoom, font size, bold, italic, red, green, blue, font names.
			/// </summary>
			public static RDictionary<string, sDynamic[]> POPUP_RULES = new RDictionary<string, sDynamic[]> {
				{"DEFAULT", rule(2.0f, 24, 255, 255, 255)}, {"CRITICAL", rule(2.0f, 24, 255, 80, 80)},
				{"HP_DMG", rule(2.0f, 36, 255, 255, 255)}, {"HP_HEAL", rule(2.0f, 36, 130, 250, 130)},
				{"MP_DMG", rule(2.0f, 36, 220, 180, 255)}, {"MP_HEAL", rule(2.0f, 36, 160, 230, 255)},
				{"TP_DMG", rule(2.0f, 36, 242, 108, 78)}, {"TP_HEAL", rule(2.0f, 36, 251, 175, 92)},
				{"DRAIN", rule(2.0f, 36, 250, 190, 255)}, {"ADDSTATE", rule(2.0f, 24, 240, 100, 100)},
				{"REMSTATE", rule(2.0f, 24, 125, 170, 225)}, {"BUFF", rule(2.0f, 24, 255, 240, 150)},
				{"DEBUFF", rule(2.0f, 24, 160, 130, 200)}, {"WEAK_ELE", rule(0.5f, 24, 240, 110, 80)},
				{"IMMU_ELE", rule(0.5f, 24, 185, 235, 255)}, {"REST_ELE", rule(0.5f, 24, 145, 230, 180)},
				{"ABSB_ELE", rule(0.5f, 24, 250, 190, 255)},
				{"ELEMENT_1", rule(2.0f, 36, 255, 255, 255)}, {"ELEMENT_2", rule(2.0f, 36, 255, 140, 60)},
			};
			public static bool SHOW_ENEMY_HP_GAUGE = true, DEFEAT_ENEMIES_FIRST = false;
			/// <summary>
			/// Windowskin text colour indexes.
			/// </summary>
			public static int ENEMY_BACKGAUGE_COLOUR = 19, ENEMY_HP_GAUGE_COLOUR1 = 20, ENEMY_HP_GAUGE_COLOUR2 = 21;
		}

		public static class ENEMY_INFO
		{
			/// <summary>
			/// In test play everything about an enemy is shown.
			/// </summary>
			public static bool SHOW_DEBUG_ALL = true;
			public static bool DEFAULT_SHOW_PARAMS = false, DEFAULT_SHOW_ELEMENTS = false, DEFAULT_SHOW_STATES = false;
			public static bool AUTO_SCAN_ELEMENT = true, AUTO_SCAN_STATES = true;
			/// <summary>
			/// Element id to icon index.
			/// </summary>
			public static RDictionary<int, int> ELEMENT_ICONS = new RDictionary<int, int> {
				{3, 96}, {4, 97}, {5, 98}, {6, 99}, {7, 100}, {8, 101}, {9, 102}, {10, 103},
			};
			public static SE INFO_SFX = new SE("Book1", 80, 150);
		}

		public static class ITEM
		{
			/// <summary>
			/// Category commands of the item menu; custom ones need a row in CUSTOM_ITEM_COMMANDS.
			/// </summary>
			public static RList<string> COMMANDS = new RList<string> { ":item", ":weapon", ":armor", ":key_item" };
			/// <summary>
			/// Rows: name, enable switch, show switch, ":handler" (a public method of Scene_Item).
			/// </summary>
			public static RDictionary<string, sDynamic[]> CUSTOM_ITEM_COMMANDS = new RDictionary<string, sDynamic[]>();
			public static int MAX_ICONS_DRAWN = 10, STATUS_FONT_SIZE = 20;
			public static RDictionary<string, string> VOCAB_STATUS = new RDictionary<string, string> {
				{":empty", "---"}, {":hp_recover", "HP Heal"}, {":mp_recover", "MP Heal"}, {":tp_recover", "TP Heal"},
				{":tp_gain", "TP Gain"}, {":applies", "Applies"}, {":removes", "Removes"},
			};
		}

		public static class MENU
		{
			/// <summary>
			/// Main menu commands in order; symbols other than the standard ones need a row in
			/// COMMON_EVENT_COMMANDS or CUSTOM_COMMANDS.
			/// </summary>
			public static RList<string> COMMANDS = new RList<string> {
				":item", ":skill", ":equip", ":status", ":formation", ":dif", ":debug", ":save", ":game_end",
			};
			/// <summary>
			/// Rows: name, enable switch, show switch, common event id.
			/// </summary>
			public static RDictionary<string, sDynamic[]> COMMON_EVENT_COMMANDS = new RDictionary<string, sDynamic[]>();
			/// <summary>
			/// Rows: name, enable switch, show switch, handler method of Scene_Menu.
			/// </summary>
			public static RDictionary<string, sDynamic[]> CUSTOM_COMMANDS = new RDictionary<string, sDynamic[]> {
				{":dif", new sDynamic[] { "Difficulty", 0, 0, "command_dif" }},
				{":debug", new sDynamic[] { "Debug", 0, 0, "command_debug" }},
			};
			public static int MAIN_MENU_ROWS = 10;
			/// <summary>
			/// Help window 0 top, 1 middle, 2 bottom; alignments 0 left, 1 centre, 2 right.
			/// </summary>
			public static int HELP_WINDOW_LOCATION = 0, COMMAND_WINDOW_ALIGN = 1, MAIN_MENU_ALIGN = 0;
			public static bool MAIN_MENU_RIGHT = false;
		}

		public static class PARTY
		{
			public static bool ENABLE_MENU = true, LOCK_FIRST_ACTOR = false;
			public static bool SPLIT_EXP = false;
			public static float RESERVE_EXP_RATE = 0.5f;
			public static int LOCKED_ICON = 125, REQUIRED_ICON = 126, REMOVE_ICON = 185;
		}

		public static class SAVE
		{
			public static string ACTION_LOAD = "Load", ACTION_SAVE = "Save", ACTION_DELETE = "Delete";
			public static string LOAD_HELP = "Loads the data from the saved game.";
			public static string SAVE_HELP = "Saves the current progress in your game.";
			public static string DELETE_HELP = "Deletes all data from this save file.";
			public static string SELECT_HELP = "Please select a file slot.";
			public static SE DELETE_SOUND = new SE("Collapse3", 100, 100);
			public static string EMPTY_TEXT = "No Save Data", PLAYTIME = "Playtime", TOTAL_SAVE = "Total Saves: ";
			public static string TOTAL_GOLD = "Total Gold: ", LOCATION = "Location: ";
			/// <summary>
			/// Variable ids listed in the save file's two columns.
			/// </summary>
			public static int[] COLUMN1_VARIABLES = { }, COLUMN2_VARIABLES = { };
			public static int SAVE_ICON = 368, EMPTY_ICON = 375;
		}

		public static class SYSTEM
		{
			/// <summary>
			/// Menu label of the options scene, which replaces Game End.
			/// </summary>
			public static string COMMAND_NAME = "System";
		}
	}

	/// <summary>
	/// Settings read as variables by the message and party scripts.
	/// </summary>
	public static class Variable
	{
		/// <summary>
		/// Lines a message shows; above 4, consecutive messages merge.
		/// </summary>
		public static int message_rows = 4;
		public static int max_battle_members = 4;
	}
}
