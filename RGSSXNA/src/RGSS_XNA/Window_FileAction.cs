/*
 * Horizontal bar with three columns, Load, Save and Delete, for the slot highlighted in a
 * Window_FileList. Each update watches the list's index; when it moves to a new index of zero or
 * more, the window refreshes. make_command_list loads that slot's header before adding the
 * commands. Load and Delete are enabled only when a header exists. Save is disabled in a
 * Scene_Load scene or while game_system saving is disabled. update_help shows the help text for
 * the highlighted command.
 */
using GenericsPlus;
using Microsoft.Xna.Framework;

namespace RGSS_XNA
{
class Window_FileAction  :  Window_HorzCommand
{
	Window_FileList file_window;
	/// <summary>
	/// The last file-list index acted on; it starts at the field default of 0.
	/// </summary>
	int current_index;
	GameHeader header;

	//--------------//
	// Constructors //
	//--------------//
	//==========================================================================
	// ** Window_FileAction
	//==========================================================================

	//=============
	// * Initialize
	//=============
	public Window_FileAction(int wx, int wy, Window_FileList window_FileList) {
		initialize(wx, wy, window_FileList);
	}

	//=============
	// * Initialize
	//=============
	void initialize(int dx, int dy, Window_FileList file_window) {
		this.file_window = file_window;
		initialize(dx, dy);
		// The bar starts inactive with no selection.
		deactivate();
		unselect();
	}

	//------------//
	// Properties //
	//------------//
	//==========================================================================
	// ** Window_FileAction - Properties
	//==========================================================================

	//===============
	// * Window Width
	//===============
	internal override int window_width {
		get {
			return Graphics.width - 128;
		}
	}

	//==============
	// * Column Max
	//==============
	internal override int col_max {
		get {
			return 3;
		}
	}

	//--------//
	// Update //
	//--------//
	// Override
	//==============
	// * Update
	//==============
	public override void update() {
		base.update();

		// A negative list index (nothing selected) leaves the commands as they are.
		if (file_window.index < 0) return;
		if (current_index == file_window.index) return;
		current_index = file_window.index;
		refresh();
	}

	//-----------------//
	// Command Methods //
	//-----------------//
	//==========================================================================
	// ** Window_FileAction - Command Methods
	//==========================================================================

	//==================
	// * Make Command List
	//==================
	internal override void make_command_list() {
		// The header must be loaded before the add_* calls, because the enabled checks read it.
		header = DataManager.load_header(file_window.index);
		
		add_load_command();
		add_save_command();
		add_delete_command();
	}
	
	//==================
	// * Add Load Command
	//==================
	void add_load_command() {
		add_command(YEA.SAVE.ACTION_LOAD, ":load", load_enabled);
	}
	
	//==================
	// * Load Enabled
	//==================
	bool load_enabled {
		get {
			if (header == null) return false;
			// A header means the slot holds a save.
			return true;
		}
	}

	//==================
	// * Add Save Command
	//==================
	void add_save_command() {
		add_command(YEA.SAVE.ACTION_SAVE, ":save", save_enabled);
	}

	//==================
	// * Save Enabled
	//==================
	bool save_enabled {
		get {
			if (header == null && SceneManager.scene_is(typeof(Scene_Load))) return false;
			// Save is disabled in the load scene whether or not the slot has a header.
			if (SceneManager.scene_is(typeof(Scene_Load))) return false;
			if (Globals.game_system.save_disabled) return false;
			return true;
		}
	}

	//==================
	// * Add Delete Command
	//==================
	void add_delete_command() {
		add_command(YEA.SAVE.ACTION_DELETE, ":delete", delete_enabled);
	}
	
	//==================
	// * Delete Enabled
	//==================
	bool delete_enabled {
		get {
			if (header == null) return false;
			return true;
		}
	}

	//--------------//
	// Help Methods //
	//--------------//
	//==========================================================================
	// ** Window_FileAction - Help Methods
	//==========================================================================

	//==================
	// * Update Help
	//==================
	internal override void update_help() { switch (current_symbol) {
	// Symbols with no case here leave the help window's text unchanged.
	case ":load":
		help_window.set_text(YEA.SAVE.LOAD_HELP);
		break;
	case ":save":
		help_window.set_text(YEA.SAVE.SAVE_HELP);
		break;
	case ":delete":
		help_window.set_text(YEA.SAVE.DELETE_HELP);
		break;
	}}
}

}
