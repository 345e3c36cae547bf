/*
 * Battle command window for the actor whose turn it is. setup(actor) stores the actor and rebuilds
 * the list: Attack, one entry per added skill type in sorted order, Guard, Item, then Auto unless
 * the "YEA-BattleCommandList" flag is set. It then selects the first entry, activates and opens.
 * Left arrow deactivates the window and calls the ":cancel" handler. Right arrow deactivates it
 * and calls ":dir6". Both handlers are whatever the owning scene registered.
 */
using System;
using GenericsPlus;
using Microsoft.Xna.Framework.Input;

namespace RGSS_XNA
{
class Window_ActorCommand  :  Window_Command
{
	//--------//
	// Update //
	//--------//
	// Override
	//==============
	// * Process Handling
	//==============
	[Overwrite]
	internal override void process_handling() {
		// No input is handled while the window is closed or inactive.
		if(!is_open || !active) return;
		if (Input.repeat(Command.LEFT))                 process_dir4();
		else if (Input.repeat(Command.RIGHT))           process_dir6();
		else                                            base.process_handling();
	}
	
	//==============
	// * Process Dir4
	//==============
	internal void process_dir4() {
		Sound.play_cursor();
		Input.update();
		deactivate();
		// Left arrow behaves as cancel.
		call_handler(":cancel");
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
	[Alias("window_actorcommand_make_command_list_cab", "make_command_list")]
	internal override void make_command_list() {
		// With no actor the list stays empty.
		if (actor == null) return;
		window_actorcommand_make_command_list_cab();
		// When the flag is set, the Auto entry is not added here.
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

	/// <summary>
	/// The window starts closed and inactive with no actor; setup must run before it shows
	/// commands.
	/// </summary>
	internal Window_ActorCommand() {
		initialize();
	}

	//=============
	// * Initialize
	//=============
	public void initialize() {
		initialize(0, 0);
		openness = 0;
		deactivate();
		_actor = null;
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
	internal void window_actorcommand_make_command_list_cab() {
		if (actor == null) return;
		
		add_attack_command();
		add_skill_commands();
		add_guard_command();
		add_item_command();
	}
	
	public void add_attack_command() {
		add_command(Vocab.attack, ":attack", actor.attack_usable);
	}
	
	public void add_skill_commands() {
		// Sorts the actor's own list in place, so its stored order changes too.
		actor.added_skill_types.Sort();
		actor.added_skill_types.each<int>(stype_id => {
			var name = Globals.data_system.skill_types[stype_id];
			// All skill entries share the ":skill" symbol; stype_id is passed as the extra value
			// that tells them apart.
			add_command(name, ":skill", true, stype_id);
		});
	}
	public void add_guard_command() {
		add_command(Vocab.guard, ":guard", actor.guard_usable);
	}
	
	public void add_item_command() {
		add_command(Vocab.item, ":item");
	}

	//---------------//
	// Multiple Actor//
	//---------------//
	// Attributes
	//==================
	// * Variables
	//==================
	Game_Actor _actor;
	// Expose getters and setters.
	//---------------//
	// Window_Command//
	//---------------//
	// Attributes
	//==============
	// * Actor
	//==============
	internal override Game_Actor actor {
		get {
			return _actor;
		}
		set {
			_actor = value;
		}
	}

	//----------------//
	// Voiding Method //
	//----------------//
	//=========
	// * Setup
	//=========
	public void setup(Game_Actor actor) {
	// The actor must be set before make_command_list, which returns early when the actor is null.
	this.actor = actor;
	clear_command_list();
	make_command_list();
	refresh();
	select(0);
	activate();
	open();
	}
}

}
