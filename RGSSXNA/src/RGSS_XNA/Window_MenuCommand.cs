/*
 * Builds the main menu's command window, rebuilding its entries from a configured order of symbols
 * and enabling each one from game switches and party state. process_ok saves the chosen symbol and
 * the scroll offset in static fields before the base handler runs. select_last reads both back
 * when the window is next built, so the cursor returns to the last choice across menu openings.
 * init_command_position clears both, so a later opening starts fresh.
 */
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
	class Window_MenuCommand : Window_Command
	{
		/// <summary>
		/// Static so the cursor position survives between menu openings.
		/// </summary>
		internal static string last_command_symbol= "";
		/// <summary>
		/// Scroll offset saved on confirm. Null means nothing is saved, so select_last keeps
		/// whatever scroll the selection itself produced.
		/// </summary>
		static int? last_command_oy;
		internal Window_MenuCommand() {
			initialize();
		}
        [Alias("init_command_position_ame", "init_command_position")]
		internal static void init_command_position() {
			// Clears the remembered symbol, then the remembered scroll, so the next menu starts at
			// the top.
			init_command_position_ame();
			last_command_oy = null;
		}
		public void initialize() {
			// select_last runs after base setup because it looks up the saved symbol among the
			// commands already added.
			initialize(0, 0);
			select_last();
		}
		internal override int window_width {
			get {
				return 160;
			}
		}
		internal override int visible_line_number {
			get {
				// One visible line per command, so the window grows with the list.
				return item_max;
			}
		}
		[Overwrite]
		internal int visible_line_number_overwritten_from_file_Yanfly_Ace_Menu_Engine()
		{
			// Keeps the configured row count between 1 and the command count. For example, 10 rows
			// with 7 commands gives 7, and 0 rows gives 1.
			return Microsoft.Xna.Framework.MathHelper.Clamp(YEA.MENU.MAIN_MENU_ROWS, 1, item_max);
		}
		[Overwrite]
		internal int alignment_overwritten_from_file_Yanfly_Ace_Menu_Engine()
		{
			return (int)Menu.main_menu_align();
		}
		internal void make_command_list_overwritten_from_file_Yanfly_Ace_Menu_Engine() {
			add_main_commands();
			add_formation_command();
			add_original_commands();
			add_save_command();
			add_game_end_command();
		}
		[Alias("norvetro_dif_menu_command_add_to_menu", "add_main_commands")]
		internal void add_main_commands() {
			norvetro_dif_menu_command_add_to_menu();
			// Difficulty follows the four main commands and shares their enabled rule, so it is
			// greyed out when no party exists.
			add_command("Difficulty", ":dif", main_commands_enabled);
		}
		
		[Overwrite]
		internal override void make_command_list() {
			// Commands appear in configured order. The class and slot entries add nothing, and
			// unknown symbols may come from both common event and custom tables.
			foreach (var command in YEA.MENU.COMMANDS) {
				switch (command) {
					case ":item":
						add_command(Vocab.item, ":item", main_commands_enabled);
						break;
					case ":skill":
						add_command(Vocab.skill, ":skill", main_commands_enabled);
						break;
					case ":equip":
						add_command(Vocab.equip, ":equip", main_commands_enabled);
						break;
					case ":status":
						add_command(Vocab.status, ":status", main_commands_enabled);
						break;
					case ":formation":
						add_formation_command();
						break;
					case ":save":
						// Original commands are inserted just before save.
						add_original_commands();
						add_save_command();
						break;
					case ":game_end":
						add_game_end_command();
						break;
					case ":class":
						break;
					case ":sslots":
						break;
					case ":grathnode":
						// These two symbols reach the custom table only when their companion
						// feature is flagged as imported.
						if (Globals.imported["KRX-GrathnodeInstall"]) {
							process_custom_command(command); 
						}
						break;
					case ":gogototori":
						if (Globals.imported["KRX-AlchemicSynthesis"]) {
							process_custom_command(command);
						}
						break;
					default:
						// A symbol present in both tables gets one entry from each.
						process_common_event_command(command);
						process_custom_command(command);
						break;
            }
        }
		}
		internal void process_common_event_command(string command) {
			if (!YEA.MENU.COMMON_EVENT_COMMANDS.include_qm(command)) {
				return;
			}
			// Entry layout: [0] name, [1] enable switch, [2] show switch, [3] common event id (the
			// ext, an int). A switch of 0 or less means always.
			int SWITCH = (int)YEA.MENU.COMMON_EVENT_COMMANDS[command][2];	
			// A failing show switch skips the entry entirely. For example, show switch 0 always
			// shows it, while show switch 12 shows it only while switch 12 is on.
			bool	swich = SWITCH <= 0 || Globals.game_switches[SWITCH];
			if (!swich) {
				return;                                     
			}
			string NAME = (string)YEA.MENU.COMMON_EVENT_COMMANDS[command][0];
			sDynamic SW = YEA.MENU.COMMON_EVENT_COMMANDS[command][1];
			sDynamic ICON = YEA.MENU.COMMON_EVENT_COMMANDS[command][3];                                  
			// The enable switch only greys the entry out. For example, enable switch 5 off gives a
			// visible but disabled command.
			bool sw = (int)SW <= 0 || Globals.game_switches[(int)SW];	                          
			// The element at index 3 is passed as add_command's fourth argument.
			add_command(NAME, command, sw, (int)ICON);  
		}
		internal void process_custom_command(string command) {
			if (!YEA.MENU.CUSTOM_COMMANDS.include_qm(command)) {
				return;
			}
			sDynamic SWITCH = YEA.MENU.CUSTOM_COMMANDS[command][2];	
			// Same show and enable rules as the common event table, but only the first three
			// elements are read.
			bool	swich = (int)SWITCH <= 0 || Globals.game_switches[(int)SWITCH];
			if (!swich) {
				return;                                     
			}
			sDynamic NAME = YEA.MENU.CUSTOM_COMMANDS[command][0];
			sDynamic SW = YEA.MENU.CUSTOM_COMMANDS[command][1];
			bool sw = (int)SW <= 0 || Globals.game_switches[(int)SW];        
			add_command((string)NAME, command, sw);        
		}
		internal bool main_commands_enabled  {
			get {
				return Globals.game_party.exists;
			}
		}
		
		
		[Overwrite]
		internal bool save_enabled_overwritten_from_file_Yanfly_Ace_Save_Engine() {
			// Always true here, while add_save_command uses save_enabled, which follows the
			// system's save_disabled flag.
			return true;
		}
		
		
		
		
		
		public void add_formation_command()
		{
			add_command(Vocab.formation, ":formation", formation_enabled);
		}
		internal bool formation_enabled
{
			get
			{
				// For example, a single-member party disables formation even when the system
				// allows it.
				return Globals.game_party.members.Count >= 2 && !Globals.game_system.formation_disabled;
			}
		}
		public void add_original_commands() {
			
		}
		public void add_save_command()
		{
			add_command(Vocab.save, ":save", save_enabled);
		}
		internal bool save_enabled {
			get {
				return !Globals.game_system.save_disabled;
			}
		}
		public void add_game_end_command() {
			add_command(Vocab.game_end, ":game_end");
		}
		[Alias("window_menucommand_process_ok_ame", "process_ok")]
		internal override void process_ok() {
			// Remember the scroll before the handler runs, since the handler may leave this scene.
			last_command_oy = oy;
			window_menucommand_process_ok_ame();
		}
		[Alias("window_menucommand_select_last_ame", "select_last")]
		internal override void select_last() {
			// Selecting restores the cursor but may scroll to fit, so the saved oy is applied
			// afterward and then cleared after one use.
			window_menucommand_select_last_ame();	       
			if (last_command_oy != null) {
				oy = (int)last_command_oy;
			}
			last_command_oy = null;
		}
		internal void window_menucommand_process_ok_ame() {
			// Stores the confirmed symbol for the next select_last, then runs the base handler.
			last_command_symbol = current_symbol;
			base.process_ok();
		}
		internal void window_menucommand_select_last_ame() {
			select_symbol(last_command_symbol); 
		}
		public void norvetro_dif_menu_command_add_to_menu() {
			// Same four entries and enable rule as the matching cases in make_command_list.
			add_command(Vocab.item, ":item", main_commands_enabled);
			add_command(Vocab.skill, ":skill", main_commands_enabled);
			add_command(Vocab.equip, ":equip", main_commands_enabled);
			add_command(Vocab.status, ":status", main_commands_enabled);
		}
		internal static void init_command_position_ame() {
			last_command_symbol = null;
		}
	}
}
