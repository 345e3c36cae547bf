/*
 * Party command window for battle with Fight, Escape and Auto. Escape is enabled by
 * BattleManager.can_escape, and Auto is left out when the "YEA-BattleCommandList" flag is set.
 * setup clears and rebuilds the list, selects the first entry, activates and opens. Right arrow
 * deactivates the window and calls the ":dir6" handler. There is no left-arrow handling, so all
 * other input goes to the base handling.
 */
using Microsoft.Xna.Framework.Input;
using GenericsPlus;

namespace RGSS_XNA
{
class Window_PartyCommand  :  Window_Command
{
	//--------//
	// Update //
	//--------//
	// Overwrite
	//==============
	// * Process Handling
	//==============
	[Overwrite]
	internal override void process_handling() {
		// No input is handled while the window is closed or inactive.
		if(!is_open || !active) return;
		if (Input.repeat(Command.RIGHT))                process_dir6();
		else                                            base.process_handling();
	}
	
	//==============
	// * Process Dir6
	//==============
	internal void process_dir6() {
		Sound.play_cursor();
		Input.update();
		deactivate();
		call_handler(":dir6");
	}

	//-------------//
	// Command List //
	//-------------//
	// Alias
	//===============
	// * Make Command List
	//===============
	[Alias("window_partycommand_cab", "make_command_list")]
	internal override void make_command_list() {
		window_partycommand_cab();
		if (Globals.imported[@"YEA-BattleCommandList"]) return;
		add_autobattle_command();
	}
	
	//===============
	// * Add Auto Command
	//===============
	internal void add_autobattle_command() {
		if (!show_autobattle_qm()) return;
		var text = "Auto";
		add_command(text, ":autobattle", enable_autobattle_qm());
	}
	
	//===============
	// * Show Auto Command?
	//===============
	internal bool show_autobattle_qm() {
		return true;
	}
	
	//===============
	// * Enable Auto Command?
	//===============
	internal bool enable_autobattle_qm() {
		return true;
	}

	internal Window_PartyCommand() {
		initialize();
	}

	//=============
	// * Initialize
	//=============
	public void initialize() {
		initialize(0, 0);
		// The window starts closed and inactive; setup is what opens it.
		openness = 0;
		deactivate();
	}

	//===============
	// * Window Width
	//===============
	internal override int window_width {
		get {
			return 128;
		}
	}

	//==================
	// * Visible Line Number
	//==================
	internal override int visible_line_number {
		get {
			return 4;
		}
	}
	
	//=================
	// * Originals
	//=================
	internal void window_partycommand_cab() {
	add_command(Vocab.fight,  ":fight");
	add_command(Vocab.escape, ":escape", BattleManager.can_escape);
	}

	//----------------//
	// Voiding Method //
	//----------------//
	//=========
	// * Setup
	//=========
	public void setup() {
	clear_command_list();
	// The list is cleared first, so repeated setup calls do not duplicate entries.
	make_command_list();
	refresh();
	select(0);
	activate();
	open();
	}
}

}
