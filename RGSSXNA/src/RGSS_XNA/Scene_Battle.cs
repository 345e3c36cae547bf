/*
 * Runs the battle scene through its lifecycle. It holds the window and battler fields, the start,
 * update and terminate steps, wait helpers that run frames from inside blocking calls, window
 * creation, command input handlers and the turn loop. start builds the spriteset and windows,
 * post_start opens the battle, and each update then runs troop events and one battler action while
 * BattleManager is in a turn. Waiting methods loop on update_for_wait, so events, log output and
 * animations block their caller while frames keep running. Handlers bound at creation move focus
 * between the party command, actor command, skill, item, actor and enemy windows and fill
 * BattleManager.actor.input.
 */
using GenericsPlus;
using RPG;using Color = System.Drawing.Color;using Math = System.Math;using Random = System.Random;using System.Collections.Generic;using String = System.String;using Regex = System.Text.RegularExpressions.Regex;using RegexOptions_YEA = System.Text.RegularExpressions.RegexOptions;using Time = System.DateTime;using IO = System.IO.Stream;using System.Linq;using System;using System.IO;

namespace RGSS_XNA
{
	partial class Scene_Battle : Scene_Base
	{
		#region Sprite_Variables
		//--------------------------------------------------------------------------
		// * Windows
		//--------------------------------------------------------------------------
		public Viewport info_viewport   = null; // Information Viewport
		/// <summary>
		/// create_help_window sets this to a Window_BattleHelp, and set_help_window relies on that
		/// when it casts the field.
		/// </summary>
		public Window_Help help_window  = null; // Help Window
		/// <summary>
		/// Created with the other windows; nothing in this scene drives it directly.
		/// </summary>
		public Window_ScrollText scroll_text_window = null;       // Scroll Text Window
		/// <summary>
		/// wait_for_message updates this window, and update_message_open resets its openness when a
		/// message starts.
		/// </summary>
		public Window_Message message_window  = null; // Message Window
		/// <summary>
		/// Built with method_wait and method_wait_for_effect pointing back at this scene's wait
		/// helpers.
		/// </summary>
		public Window_BattleLog log_window    = null; // Battle Log Window
		/// <summary>
		/// Offset to x 128 inside info_viewport; its selected row follows the actor giving input.
		/// </summary>
		public Window_BattleStatus status_window  = null; // Status Window
		public Window_PartyCommand party_command_window = null;   // Party Command Window
		/// <summary>
		/// Starts at x = Graphics.width inside info_viewport, so it comes into view only as the
		/// viewport's ox slides toward 128.
		/// </summary>
		public Window_ActorCommand actor_command_window = null;   // Active Command Window
		//--------------------------------------------------------------------------
		// * Other
		//--------------------------------------------------------------------------
		internal Game_Battler subject       = null;    // Active Battlers
		/// <summary>
		/// Created by scene_battle_create_spriteset_abe and polled by wait_for_animation and
		/// wait_for_effect.
		/// </summary>
		internal Spriteset_Battle spriteset = null; // Spriteset
		/// <summary>
		/// Opened by command_skill; its size is set from info_viewport and the actor command
		/// window.
		/// </summary>
		private Window_BattleSkill skill_window = null; // Skill Window
		/// <summary>
		/// Opened by command_item; it copies the skill window's size.
		/// </summary>
		private Window_BattleItem item_window = null;   // Item Window
		/// <summary>
		/// Target list for skills and items aimed at friends; its cursor index becomes the input
		/// target.
		/// </summary>
		private Window_BattleActor actor_window = null; // Actor Window
		/// <summary>
		/// Last skill picked in on_skill_ok.
		/// </summary>
		private RPG.Skill skill       = null;    // Skill Object
		/// <summary>
		/// Last item picked in on_item_ok; use_item also writes the item being used here.
		/// </summary>
		private RPG.UsableItem item   = null;    // Item Object
		#endregion
		#region Enemy_Target
		//--------------------------------------------------------------------------
		// * Enemy Selection
		//--------------------------------------------------------------------------
		public Window_BattleEnemy enemy_window = null;
		#endregion
		#region Status_Aid
		//--------------------------------------------------------------------------
		// * Status Aid Window
		//--------------------------------------------------------------------------
		public Window_BattleStatusAid status_aid_window = null;
		#endregion
		#region Continous_Autobattle
		//--------------------------------------------------------------------------
		// * Disable Autobattle Window
		//--------------------------------------------------------------------------
		private Window_DisableAutobattle disable_autobattle_window = null;
		#endregion
		#region Comparison
		//--------------------------------------------------------------------------
		// * Comparison Windows
		//--------------------------------------------------------------------------
		private Window_Comparison actor_info_window = null;
		/// <summary>
		/// Its visible flag decides whether toggle_enemy_info shows or hides both comparison
		/// windows.
		/// </summary>
		private Window_Comparison enemy_info_window = null;
		#endregion
		#region YEA-BattleSystem
		/// <summary>
		/// Built around enemy_info_window in create_comparison_windows.
		/// </summary>
		private Window_ComparisonHelp info_help_window = null;
		#endregion
		#region start / terminate (first)
		/// <summary>
		/// The spriteset is built before the windows, with battle type setup first in
		/// create_spriteset. The wait_for_message hook is given to BattleManager last, once
		/// message_window exists, because wait_for_message updates that window.
		/// </summary>
		internal override void start()
		{
			base.start();
			create_spriteset();
			create_all_windows();
			BattleManager.method_wait_for_message = wait_for_message;
		}
		#endregion
		#region post_start
		//--------------------------------------------------------------------------
		// * Execution Processing
		//--------------------------------------------------------------------------
		internal override void post_start()
		{
			// battle_start runs after the scene's own post-start step, so opening events and party
			// input begin once the scene is up.
			base.post_start();
			battle_start();
		}
		#endregion
		#region pre_terminate
		//--------------------------------------------------------------------------
		// * Pre-termination Processing
		//--------------------------------------------------------------------------
		internal override void pre_terminate()
		{
			base.pre_terminate();
			// The screen fades over 30 frames when the next scene is the map and over 60 when it
			// is the title. Other next scenes get no fade here.
			if(SceneManager._scene is Scene_Map) Graphics.fadeout(30);
			if(SceneManager._scene is Scene_Title) Graphics.fadeout(60);
		}
		#endregion
		#region terminate (first)
		//--------------------------------------------------------------------------
		// * Termination Processing
		//--------------------------------------------------------------------------
		internal override void terminate()
		{
			// The spriteset and the info viewport are disposed here, and any music effect still
			// playing is stopped.
			base.terminate();
			dispose_spriteset();
			info_viewport.dispose();
			RPG.ME.stop();
		}
		#endregion
		#region update
		//--------------------------------------------------------------------------
		// * Frame Update
		//--------------------------------------------------------------------------
		internal void scene_battle_update_cab()
		{
			// Events and one action step run only while BattleManager is in a turn. Win and loss
			// are judged every frame, also during command input.
			base.update();
			if(BattleManager.in_turn)
			{
				process_event();
				process_action();
			}
			BattleManager.judge_win_loss();
		}
        #endregion
        #region update_basic
		internal void scene_battle_update_basic_abe()
		{
			// Per-frame upkeep shared by update and by every wait: the game timer, troop,
			// spriteset, viewport slide and message-open check.
			base.update_basic();
			Globals.game_timer.update();
			Globals.game_troop.update();
			spriteset.update();
			update_info_viewport();
			update_message_open();
		}
		#endregion
		#region update_for_wait
		//--------------------------------------------------------------------------
		// * Update Screen (for wait)
		//--------------------------------------------------------------------------
		public void update_for_wait()
		{ update_basic(); }
		#endregion
		#region wait
		//--------------------------------------------------------------------------
		// * Wait
		//     duration : time
		//--------------------------------------------------------------------------
		public void wait(int duration)
		{
			// An index i below duration / 2 always runs update_for_wait; the remaining indices run
			// it only when show_fast is false. With integer division, wait(10) with show_fast true
			// updates 5 frames and wait(7) updates 3. abs_wait ignores show_fast.
			duration.Times(i => {
				if(i < duration / 2 || !show_fast) {
					update_for_wait();
				}
			});
		}
		#endregion
		#region show_fast
		//--------------------------------------------------------------------------
		// * Get Skip Flag (true if skipping)
		//--------------------------------------------------------------------------
		internal bool scene_battle_show_fast_abe
		{ get { return Input.press(Command.A) || Input.press(Command.C); } }
		#endregion
		#region abs_wait
		//--------------------------------------------------------------------------
		// * Absolute Wait
		//     Parameter: Waiting time
		//--------------------------------------------------------------------------
		public void abs_wait(int duration)
		{
			// Always runs exactly duration frames, whatever show_fast says; abs_wait(15) updates
			// 15 times.
			duration.Times(i =>
			{ update_for_wait(); });
		}
		#endregion
		#region abs_wait_short
		//--------------------------------------------------------------------------
		// * Short Absolute Wait
		//--------------------------------------------------------------------------
		//    Basically is a 15 frame time check.
		//--------------------------------------------------------------------------
		public void abs_wait_short()
		{ abs_wait(15); }
		#endregion
		#region wait_for_message
		//--------------------------------------------------------------------------
		// * Wait for Message Window
		//--------------------------------------------------------------------------
		public void wait_for_message()
		{
			// The message window gets one update before game_message.visible is polled. The loop
			// then runs frames until that flag turns false, so the caller is blocked until the
			// message closes.
			message_window.update();
			while(Globals.game_message.visible)
			{ update_for_wait(); }
		}
		#endregion
		#region wait_for_animation
		//--------------------------------------------------------------------------
		// * Wait for Showing of Animation
		//--------------------------------------------------------------------------
		public void wait_for_animation()
		{
			// At least one frame passes even when no animation is running; frames then continue
			// while spriteset.animation stays true.
			update_for_wait();
			while(spriteset.animation)
			{ update_for_wait(); }
		}
		#endregion
		#region wait_for_effect
		//--------------------------------------------------------------------------
		// * Wait for Effect Execution
		//--------------------------------------------------------------------------
		public void wait_for_effect()
		{
			// Same pattern as wait_for_animation, polling spriteset.effect.
			update_for_wait();
			while(spriteset.effect)
			{ update_for_wait(); }
		}
		#endregion
		#region update_info_viewport
		//--------------------------------------------------------------------------
		// * Update Information Viewport
		//--------------------------------------------------------------------------
		public void update_info_viewport()
		{
			// A target ox is picked each frame: 0 while party commands are active, 128 while actor
			// commands are active, 64 during a turn. When more than one of these holds, each one
			// calls move_info_viewport in that order, so the viewport can step twice in one frame.
			if(party_command_window.active) { move_info_viewport(0); }
			if(actor_command_window.active) { move_info_viewport(128); }
			if(BattleManager.in_turn) { move_info_viewport(64); }
		}
		#endregion
		#region move_info_viewport
		//--------------------------------------------------------------------------
		// * Move Information Viewport
		//     ox : Final X-cordinate
		//--------------------------------------------------------------------------
		public void move_info_viewport(int ox)
		{
			// ox moves at most 16 pixels per call toward the goal and never overshoots it. For
			// example, from 64 to 128 takes four frames (80, 96, 112, 128), and from 70 to 64
			// takes one.
			int n = info_viewport.ox;
			if(n < ox) { info_viewport.ox = Math.Min(ox, n + 16); }
			if(n > ox) { info_viewport.ox = Math.Max(ox, n - 16); }
		}
		#endregion
		#region update_message_open
		//--------------------------------------------------------------------------
		// * Update for When Opening Message Window
		//--------------------------------------------------------------------------
		public void update_message_open()
		{
			// When a message becomes busy, the message window restarts from openness 0 and the
			// status and command windows close. The is_close check makes this run once per message
			// rather than on every frame.
			if(Globals.game_message.busy && !status_window.is_close)
			{
				message_window.openness = 0;
				status_window.close();
				party_command_window.close();
				actor_command_window.close();
			}
        }
		#endregion
		#region Create / Dispose Objects
		//==============================================================================
		// ** Create / Dispose Objects
		//------------------------------------------------------------------------------
		//  These are for creating and disposable of the objects this sprite will
		// utilize for the duration of their lifetime.
		//==============================================================================

		#region Create_Spriteset
		//--------------------------------------------------------------------------
		// * Create Spriteset
		//--------------------------------------------------------------------------
		public void scene_battle_create_spriteset_abe()
		{ spriteset = new Spriteset_Battle(); }
		#endregion
		#region dispose_spriteset
		//--------------------------------------------------------------------------
		// * Dispose Spriteset
		//--------------------------------------------------------------------------
		public void dispose_spriteset()
		{ spriteset.dispose(); }
		#endregion
		#region create_all_windows
		//--------------------------------------------------------------------------
		// * Create All Windows
		//--------------------------------------------------------------------------
		public void scene_battle_create_all_windows_abe()
		{
			// The order matters: the info viewport needs status_window's height, the command
			// windows go into that viewport, the skill and item windows need help_window and the
			// viewport, and the target windows come last. These calls reach the scene's wrapped
			// versions, such as create_party_command_window.
			create_message_window();
			create_scroll_text_window();
			create_log_window();
			create_status_window();
			create_info_viewport();
			create_party_command_window();
			create_actor_command_window();
			create_help_window();
			create_skill_window();
			create_item_window();
			create_actor_window();
			create_enemy_window();
		}
		#endregion
		#region create_message_window
		//--------------------------------------------------------------------------
		// * Create Message Window
		//--------------------------------------------------------------------------
		public void create_message_window()
		{ message_window = new Window_Message(); }
		#endregion
		#region create_scroll_text_window
		//--------------------------------------------------------------------------
		// * Create Scroll Window
		//--------------------------------------------------------------------------
		public void create_scroll_text_window()
		{ scroll_text_window = new Window_ScrollText(); }
		#endregion
		#region create_log_window
		//--------------------------------------------------------------------------
		// * Create Battle Window
		//--------------------------------------------------------------------------
		public void create_log_window()
		{
			// log_window's pauses go back through the scene's wait and wait_for_effect, so frames
			// keep running while the log waits.
			log_window = new Window_BattleLog();
			log_window.method_wait = wait;
			log_window.method_wait_for_effect = wait_for_effect;
		}
		#endregion
		#region create_status_window
		//--------------------------------------------------------------------------
		// * Create Status Window
		//--------------------------------------------------------------------------
		public void create_status_window()
		{
			status_window = new Window_BattleStatus();
			// Offset by 128 pixels inside info_viewport, the same distance the viewport's ox
			// slides to during actor command input.
			status_window.x = 128;
		}
		#endregion
		#region create_info_viewport
		//--------------------------------------------------------------------------
		// * Create Information Viewport
		//--------------------------------------------------------------------------
		public void scene_battle_create_info_viewport_abe()
		{
			// The viewport is bottom-aligned at the status window's height, placed at z 100, and
			// starts at ox 64, the in-turn position used by update_info_viewport.
			info_viewport        = new Viewport("Info VP");
			info_viewport.y      = Graphics.height - status_window.height;
			info_viewport.height = status_window.height;
			info_viewport.z      = 100;
			info_viewport.ox     = 64;
			status_window.viewport = info_viewport;
		}
		#endregion
		#region create_party_command_window
		//--------------------------------------------------------------------------
		// * Create Party Command Window
		//--------------------------------------------------------------------------
		public void scene_battle_create_party_command_window_abe()
		{
			// The party window starts with no selection; party_command_window.setup later begins
			// party input.
			party_command_window          = new Window_PartyCommand();
			party_command_window.viewport = info_viewport;
			party_command_window.set_handler(":fight",  command_fight);
			party_command_window.set_handler(":escape", command_escape);
			party_command_window.unselect();
		}
		#endregion
		#region create_actor_command_window
		//--------------------------------------------------------------------------
		// * Create Actor Command Window
		//--------------------------------------------------------------------------
		public void scene_battle_create_actor_command_window_abe()
		{
			// Cancel is bound to prior_command, so backing out of the first actor returns to party
			// commands through scene_battle_prior_command_abe.
			actor_command_window          = new Window_ActorCommand();
			actor_command_window.viewport = info_viewport;
			actor_command_window.set_handler(":attack",  command_attack);
			actor_command_window.set_handler(":skill",   command_skill);
			actor_command_window.set_handler(":guard",   command_guard);
			actor_command_window.set_handler(":item",    command_item);
			actor_command_window.set_handler(":cancel",  prior_command);
			actor_command_window.x = Graphics.width;
		}
		#endregion
		#region create_help_window
		//--------------------------------------------------------------------------
		// * Create Help Window
		//--------------------------------------------------------------------------
		public void create_help_window_overwritten_from_file_Yanfly_Battle_Engine()
		{
			// A plain Window_Help, created hidden.
			help_window = new Window_Help();
			help_window.visible = false;
		}
		#endregion
		#region create_skill_window
		//--------------------------------------------------------------------------
		// * Create Skill Window
		//--------------------------------------------------------------------------
		public void scene_battle_create_skill_window_abe()
		{
			// The skill window is given help_window and info_viewport at construction, so
			// help_window must already exist.
			skill_window          = new Window_BattleSkill(help_window, info_viewport);
			skill_window.set_handler(":ok",      on_skill_ok);
			skill_window.set_handler(":cancel",  on_skill_cancel);
		}
		#endregion
		#region create_item_window
		//--------------------------------------------------------------------------
		// * Create Item Window
		//--------------------------------------------------------------------------
		public void scene_battle_create_item_window_abe()
		{
			// Takes the same help window and viewport as the skill window.
			item_window          = new Window_BattleItem(help_window, info_viewport);
			item_window.set_handler(":ok",      on_item_ok);
			item_window.set_handler(":cancel",  on_item_cancel);
		}
		#endregion
		#region create_actor_window
		//--------------------------------------------------------------------------
		// * Create Actor Window
		//--------------------------------------------------------------------------
		public void create_actor_window()
		{
			// The actor target window sits in info_viewport; OK and cancel go to on_actor_ok and
			// on_actor_cancel.
			actor_window          = new Window_BattleActor(info_viewport);
			actor_window.set_handler(":ok",      on_actor_ok);
			actor_window.set_handler(":cancel",  on_actor_cancel);
		}
		#endregion
		#region create_enemy_window
		//--------------------------------------------------------------------------
		// * Create Enemy Window
		//--------------------------------------------------------------------------
		public void create_enemy_window()
		{
			// The enemy target window also sits in info_viewport; OK and cancel reach the scene's
			// enemy handlers, which first close the comparison windows.
			enemy_window = new Window_BattleEnemy(info_viewport);
			enemy_window.set_handler(":ok",       on_enemy_ok);
			enemy_window.set_handler(":cancel",   on_enemy_cancel);
		}
		#endregion
		#endregion
		#region refresh_status
		//--------------------------------------------------------------------------
		// * Refresh Status Window
		//--------------------------------------------------------------------------
		public void refresh_status_overwritten_from_file_Yanfly_Battle_Engine() 
		{ status_window.refresh(); }
		#endregion
		#region Battle Progression
		//==============================================================================
		// ** Battle Progression
		//------------------------------------------------------------------------------
		//  These method control the advancement of events from one stage of the battle
		// to another.
		//==============================================================================
		#region next_command
		//--------------------------------------------------------------------------
		// * Move to Next Command Input
		//--------------------------------------------------------------------------
		public void scene_battle_next_command_abe()
		{
			// BattleManager.next_command returns true when another actor still needs input. False
			// means all input is done, so the turn starts.
			if(BattleManager.next_command())
			{ start_actor_command_selection(); }
			else
			{ turn_start(); }
		}
		#endregion
		#region prior_command
		//--------------------------------------------------------------------------
		// * Move to Previous Command Input
		//--------------------------------------------------------------------------
		public void scene_battle_prior_command_abe()
		{
			// False means no earlier actor remains, so input goes back to the party command
			// window.
			if(BattleManager.prior_command())
			{ start_actor_command_selection(); }
			else
			{ start_party_command_selection(); }
		}
		#endregion
		#region start_party_command_selection
		//--------------------------------------------------------------------------
		// * Start Party Command Selection
		//--------------------------------------------------------------------------
		public void start_party_command_selection_abe()
		{
			// Nothing happens while the scene is changing. BattleManager.input_start decides
			// whether the party gives commands: if it does, the party window is set up; if not,
			// that window is deactivated and the turn starts at once.
			if(!scene_changing)
			{
				refresh_status();
				status_window.unselect();
				status_window.open();
				if(BattleManager.input_start())
				{
					actor_command_window.close();
					party_command_window.setup();
				}
				else
				{
					party_command_window.deactivate();
					turn_start();
				}
			}
		}
		#endregion
		#region command_fight
		//--------------------------------------------------------------------------
		// * Fight Command
		//--------------------------------------------------------------------------
		public void command_fight() { next_command(); }
		#endregion
		#region command_escape
		//--------------------------------------------------------------------------
		// * Escape Command
		//--------------------------------------------------------------------------
		public void command_escape()
		{
			// A failed escape costs the party its turn. On success, nothing further is done here.
			if(!BattleManager.process_escape())
			{ turn_start(); }
		}
		#endregion
		#region start_actor_command_selection
		//--------------------------------------------------------------------------
		// * Start Actor Command Selection
		//--------------------------------------------------------------------------
		public void start_actor_command_selection()
		{
			// Highlights the actor's status row and replaces the party commands with this actor's
			// command list.
			status_window.select(BattleManager.actor.index);
			party_command_window.close();
			actor_command_window.setup(BattleManager.actor);
		}
		#endregion
		#region command_attack
		//--------------------------------------------------------------------------
		// * Attack Command
		//--------------------------------------------------------------------------
		public void scene_battle_command_attack_abe()
		{
			// The attack is recorded before enemy selection, which then only fills the target
			// index.
			BattleManager.actor.input.set_attack();
			select_enemy_selection();
		}
		#endregion
		#region command_skill
		//--------------------------------------------------------------------------
		// * Skill Command
		//--------------------------------------------------------------------------
		public void scene_battle_command_skill_abe()
		{
			skill_window.actor   = BattleManager.actor;
			// The skill type id comes from the selected command's ext value, which the cast
			// requires to be an int.
			skill_window.stype_id = (int) actor_command_window.current_ext;
			skill_window.refresh();
			skill_window.show().activate();
		}
		#endregion
		#region command_guard
		//--------------------------------------------------------------------------
		// * Guard Command
		//--------------------------------------------------------------------------
		public void command_guard()
		{
			// Guard needs no target, so input moves straight on to the next actor.
			BattleManager.actor.input.set_guard();
			next_command();
		}
		#endregion
		#region command_item
		//--------------------------------------------------------------------------
		// * Item Command
		//--------------------------------------------------------------------------
		public void scene_battle_command_item_abe()
		{
			// The item list is refreshed before it is shown, so it reflects current inventory
			// counts.
			item_window.refresh();
			item_window.show().activate();
		}
		#endregion
		#region select_actor_selection
		//--------------------------------------------------------------------------
		// * Start Actor Selection
		//--------------------------------------------------------------------------
		public void scene_battle_select_actor_selection_abe()
		{
			// The actor list is refreshed before it opens, so HP and state are current.
			actor_window.refresh();
			actor_window.show().activate();
		}
		#endregion
		#region on_actor_ok
		//--------------------------------------------------------------------------
		// * Actor Selection [OK]
		//--------------------------------------------------------------------------
		public void scene_battle_on_actor_ok_abe()
		{
			// The target index is the actor window's cursor position. Every list closes before
			// next_command.
			BattleManager.actor.input.target_index = actor_window.index;
			actor_window.hide();
			skill_window.hide();
			item_window.hide();
			next_command();
		}
		#endregion
		#region on_actor_cancel
		//--------------------------------------------------------------------------
		// * Actor Selection [Cancel]
		//--------------------------------------------------------------------------
		public void scene_battle_on_actor_cancel_abe()
		{
			// Focus goes back to the list the target came from, chosen by the actor command's
			// current symbol.
			actor_window.hide();
			switch(actor_command_window.current_symbol)
			{
				case ":skill": skill_window.activate(); break;
				case ":item": item_window.activate(); break;
			}
		}
		#endregion
		#region select_enemy_selection
		//--------------------------------------------------------------------------
		// * Start Enemy Selection
		//--------------------------------------------------------------------------
		public void scene_battle_select_enemy_selection_abe()
		{
			// The enemy list is refreshed before it opens, so it reflects enemies that are
			// currently alive.
			enemy_window.refresh();
			enemy_window.show().activate();
		}
		#endregion
		#region on_enemy_ok
		//--------------------------------------------------------------------------
		// * Enemy Selection [OK]
		//--------------------------------------------------------------------------
		public void scene_battle_on_enemy_ok_abe()
		{
			// The target index is the chosen enemy's own index, not the cursor position used for
			// actors.
			BattleManager.actor.input.target_index = enemy_window.enemy.index;
			enemy_window.hide();
			skill_window.hide();
			item_window.hide();
			next_command();
		}
		#endregion
		#region on_enemy_cancel
		//--------------------------------------------------------------------------
		// * Enemy Selection [Cancel]
		//--------------------------------------------------------------------------
		public void scene_battle_on_enemy_cancel_abe()
		{
			// An attack returns focus to the actor command window; a skill or item returns it to
			// its list.
			enemy_window.hide();
			switch(actor_command_window.current_symbol)
			{
				case ":attack": actor_command_window.activate(); break;
				case ":skill": skill_window.activate(); break;
				case ":item": item_window.activate(); break;
			}
		}
		#endregion
		#region on_skill_ok
		//--------------------------------------------------------------------------
		// * Skill Selection [OK]
		//--------------------------------------------------------------------------
		public void on_skill_ok_overwritten_from_file_Yanfly_Battle_Engine()
		{
			// A skill without need_selection skips targeting. The others go to enemy selection
			// when for_opponent is set, and to actor selection otherwise.
			skill = (RPG.Skill) skill_window.item;
			BattleManager.actor.input.set_skill(skill.id);
			BattleManager.actor.last_skill.@object = skill;
			if(!skill.need_selection)
			{
				skill_window.hide();
				next_command();
			}
			else if(skill.for_opponent) { select_enemy_selection(); }
			else { select_actor_selection(); }
		}
		#endregion
		#region on_skill_cancel
		//--------------------------------------------------------------------------
		// * Skill Selection [Cancel]
		//--------------------------------------------------------------------------
		public void scene_battle_on_skill_cancel_abe()
		{ skill_window.hide(); actor_command_window.activate(); }
		#endregion
		#region on_item_ok
		//--------------------------------------------------------------------------
		// * Item Selection [OK]
		//--------------------------------------------------------------------------
		public void on_item_ok_overwritten_from_file_Yanfly_Battle_Engine()
		{
			// Items follow the same routing as skills, and last_item is stored after the routing.
			item = item_window.item as RPG.UsableItem;
			BattleManager.actor.input.set_item(item.id);
			if(!item.need_selection)
			{
				item_window.hide();
				next_command();
			}
			else if(item.for_opponent) { select_enemy_selection(); }
			else { select_actor_selection(); }
			Globals.game_party.last_item.@object = item;
		}
		#endregion
		#region on_item_cancel
		//--------------------------------------------------------------------------
		// * Item Selection [Cancel]
		//--------------------------------------------------------------------------
		public void scene_battle_on_item_cancel_abe()
		{ item_window.hide(); actor_command_window.activate(); }
		#endregion
		#region battle_start
		//--------------------------------------------------------------------------
		// * Battle Start
		//--------------------------------------------------------------------------
		public void scene_battle_battle_start_abe()
		{
			// The manager starts first, then any battle events run, then party input opens.
			BattleManager.battle_start();
			process_event();
			start_party_command_selection();
		}
		#endregion
		#region turn_start
		//--------------------------------------------------------------------------
		// * Turn Start
		//--------------------------------------------------------------------------
		public void turn_start()
		{
			// Every command window closes and subject is cleared, so the next process_action pulls
			// the first battler from BattleManager.next_subject. The log waits once and then
			// clears.
			party_command_window.close();
			actor_command_window.close();
			status_window.unselect();
			subject = null;
			BattleManager.turn_start();
			log_window.wait();
			log_window.clear();
		}
		#endregion
		#region turn_end
		//--------------------------------------------------------------------------
		// * Turn End
		//--------------------------------------------------------------------------
		public void turn_end_overwritten_from_file_Yanfly_Battle_Engine()
		{
			// Same per-battler turn-end loop as turn_end, but it calls refresh_status after each
			// battler instead of redrawing one row.
			all_battle_members.each(battler => {
				battler.on_turn_end();
				refresh_status();
				log_window.display_auto_affected_status(battler);
				log_window.wait_and_clear();
			});
			BattleManager.turn_end();
			process_event();
			start_party_command_selection();
		}
		#endregion

		internal GenericsPlus.RList<RGSS_XNA.Game_Battler> all_battle_members
		{
			// Party members come first, then troop members, in one list.
			get { return Globals.game_party.members.Concat(Globals.game_troop.members); }
		}
		#endregion
		#region Battle Actions
		//==============================================================================
		// ** Battle Actions
		//------------------------------------------------------------------------------
		//  These methods are for controlling the actions that take place during battle
		// based on events and actions of the enemies and actors.
		//==============================================================================
		#region process_event
		//--------------------------------------------------------------------------
		// * Process Event
		//--------------------------------------------------------------------------
		public void process_event()
		{
			// Troop events run to completion inside this call. Each pass updates the interpreter,
			// sets up any new event, waits for messages, waits for collapse effects once the whole
			// troop is dead, runs forced actions and judges the outcome. The loop stops when the
			// interpreter is idle or a scene change begins; otherwise one frame passes and it
			// repeats.
			while(!scene_changing)
			{
				Globals.game_troop.interpreter.update();
				Globals.game_troop.setup_battle_event();
				wait_for_message();
				if(Globals.game_troop.all_dead) { wait_for_effect(); }
				process_forced_action();
				BattleManager.judge_win_loss();
				if(!Globals.game_troop.interpreter.running) { break; }
				update_for_wait();
			}
		}
		#endregion
		#region process_forced_action
		//--------------------------------------------------------------------------
		// * Force Action Processing
		//--------------------------------------------------------------------------
		public void process_forced_action_overwritten_from_file_Yanfly_s_Core_Engine()
		{
			// Handles a single forced action. The force is cleared before process_action, so it is
			// not picked up again while the action runs.
			if(BattleManager.action_forced != null)
			{
				Game_Battler last_subject = subject;
				subject = BattleManager.action_forced_battler;
				BattleManager.clear_action_force();
				process_action();
				subject = last_subject;
			}
		}
		#endregion
		#region process_action
		//--------------------------------------------------------------------------
		// * Action Processing
		//--------------------------------------------------------------------------
		public void process_action()
		{
			// Handles one action per call. A subject without a current action is replaced by
			// BattleManager.next_subject, and when none is left the turn ends.
			if(scene_changing) { return; }
			if(subject == null || subject.current_action == null)
			{ subject = BattleManager.next_subject(); }
			if(subject == null)
			{
				turn_end();
				return;
			}
			if(subject.current_action != null)
			{
				// prepare runs before valid is checked. An invalid action is dropped without
				// executing, and the action is removed either way.
				subject.current_action.prepare();
				if(subject.current_action.valid)
				{
					status_window.open();
					execute_action();
				}
				subject.remove_current_action();
			}
			// Action-end processing runs only once the subject has no actions left. Otherwise
			// subject is kept, and the next call runs its next action.
			if(subject.current_action == null) { process_action_end(); }
		}
		#endregion
		#region process_action_end
		//--------------------------------------------------------------------------
		// * Action End Processing
		//--------------------------------------------------------------------------
		public void process_action_end_overwritten_from_file_Yanfly_Battle_Engine()
		{
			// Same closing steps as process_action_end, using refresh_status in place of a
			// single-row redraw.
			subject.on_action_end();
			refresh_status();
			log_window.display_auto_affected_status(subject);
			log_window.wait_and_clear();
			log_window.display_current_state(subject);
			log_window.wait_and_clear();
			BattleManager.judge_win_loss();
		}
		#endregion
		#region execute_action
		//--------------------------------------------------------------------------
		// * Execute Action
		//--------------------------------------------------------------------------
		public void execute_action_overwritten_from_file_Yanfly_Battle_Engine()
		{
			// Same steps as execute_action: the white flash, the use, then the log clear.
			subject.sprite_effect_type = SpriteEffectType.whiten;
			use_item();
			log_window.wait_and_clear();
		}
		#endregion
		#region use_item
		//--------------------------------------------------------------------------
		// * Use Skill / Item
		//--------------------------------------------------------------------------
		public void use_item_overwritten_from_file_Yanfly_Battle_Engine()
		{
			// The cost is paid and the status refreshed first. One animation is then shown for all
			// targets, and each target receives the item repeats times in a row.
			RPG.UsableItem item = subject.current_action.item;
			log_window.display_use_item(subject, item);
			subject.use_item(item);
			refresh_status();
			GenericsPlus.RList<Game_Battler> targets = subject.current_action.make_targets();
			show_animation(targets, item.animation_id);
			targets.each(target => {
				item.repeats.Times(i => { invoke_item(target, item); });
			});
		}
		#endregion
		#region invoke_item
		//--------------------------------------------------------------------------
		// * Apply Skill / Item Effects
		//    target : battler
		//    effect : effect
		//--------------------------------------------------------------------------
		public void scene_battle_invoke_item_abe(Game_Battler target, RPG.UsableItem item)
		{
			// A counter is tried first: when GM.rand() is below target.item_cnt, the target
			// counters. Otherwise a second GM.rand() call is compared with item_mrf for
			// reflection. If neither happens, effects apply to the target or its substitute. For
			// example, with item_cnt 0.3 a GM.rand() value of 0.5 means no counter.
			if(GM.rand() < target.item_cnt(subject, item)) { invoke_counter_attack(target, item); }
			else if(GM.rand() < target.item_mrf(subject, item)) { invoke_magic_reflection(target, item); }
			else { apply_item_effects(apply_substitute(target, item), item); }
			// Recorded for the original target, even when a counter, reflection or substitute
			// changed who was actually hit.
			subject.last_target_index = target.index;
		}
		#endregion
		#region apply_item_effects
		//--------------------------------------------------------------------------
		// * Apply Skill / Item Effects
		//    target : battler
		//    item   : Skill, Item
		//--------------------------------------------------------------------------
		public void apply_item_effects_overwritten_from_file_Yanfly_Battle_Engine(Game_Battler target, RPG.UsableItem item)
		{
			// Applies the item, refreshes the status and logs the results on the target.
			target.item_apply(subject, item);
			refresh_status();
			log_window.display_action_results(target, item);
		}
		#endregion
		#region invoke_counter_attack
		//--------------------------------------------------------------------------
		// * Counter Attack
		//    target : countering battler
		//    item : skill, item
		//--------------------------------------------------------------------------
		public void invoke_counter_attack_overwritten_from_file_Yanfly_Battle_Engine(Game_Battler target, RPG.UsableItem item)
		{
			// The target strikes back with its own attack skill, and the results are logged on
			// subject.
			log_window.display_counter(target, item);
			RPG.Skill skill = Globals.data_skills[target.attack_skill_id];
			subject.item_apply(target, skill);
			refresh_status();
			log_window.display_action_results(subject, skill);
		}
		#endregion

		// * Magic Reflection
		//    target : battler to have magic reflected to
		//    item : skill, item
		//--------------------------------------------------------------------------
		public void invoke_magic_reflection(Game_Battler target, RPG.UsableItem item)
		{
			// The subject receives its own item through apply_item_effects, with subject passed as
			// the target.
			log_window.display_reflection(target, item);
			apply_item_effects(subject, item);
		}

		#region apply_substitute
		//--------------------------------------------------------------------------
		// * Apply Substitute
		//    target : actual target
		//    item : skill, item
		//--------------------------------------------------------------------------
		internal Game_Battler apply_substitute(Game_Battler target, RPG.UsableItem item)
		{
			// A substitute is used only when check_substitute allows it, the target's unit has a
			// substitute battler, and that battler is not the target itself.
			if(check_substitute(target, item))
			{
				Game_Battler substitute_battler = target.friends_unit.substitute_battler;
				if(substitute_battler != null && target != substitute_battler)
				{
					log_window.display_substitute(substitute_battler, target);
					return substitute_battler;
				}
			}
			return target;
		}
		#endregion
		#region check_substitute
		//--------------------------------------------------------------------------
		// * Check Substitute
		//    target : actual target
		//    item : skill, item
		//--------------------------------------------------------------------------
		internal bool scene_battle_check_substitute_ace(Game_Battler target, RPG.UsableItem item)
		{
			// True when HP is below a quarter of max HP and the item is null or not certain. With
			// integer division, mhp 400 gives 100, so hp 99 qualifies and hp 100 does not.
			return target.hp < target.mhp / 4 && (item == null || !item.certain);
		}
		#endregion

		#region show_animation
		//--------------------------------------------------------------------------
		// * Show Animation
		//    targets : array of targets
		//    animation_id : animation ID (-1: from normal attack)
		//--------------------------------------------------------------------------
		public void show_animation(GenericsPlus.RList<Game_Battler> targets, int animation_id)
		{
			// A negative id plays the subject's attack animations; any other id plays that
			// animation. The log then waits, and frames run until the spriteset animation ends.
			if(animation_id < 0) { show_attack_animation(targets); }
			else { show_normal_animation(targets, animation_id); }
			log_window.wait();
			wait_for_animation();
		}
		#endregion
		#region show_attack_animation
		//--------------------------------------------------------------------------
		// * Show Animation for Normal Attacks
		//    targets : array of targets
		//--------------------------------------------------------------------------
		public void show_attack_animation_overwritten_from_file_Yanfly_s_Core_Engine(GenericsPlus.RList<Game_Battler> targets)
		{
			// A subject whose actor is non-null is cast to Game_Actor, and both animations start
			// with no wait between them, the second mirrored. Any other subject gets the enemy
			// attack sound and a 15-frame wait.
			if(subject.actor != null)
			{
				show_normal_animation(targets, ((Game_Actor) subject).atk_animation_id1);
				show_normal_animation(targets, ((Game_Actor) subject).atk_animation_id2, true);
			}
			else
			{
				Sound.play_enemy_attack();
				abs_wait_short();
			}
		}
		#endregion
		#region show_normal_animation
		//--------------------------------------------------------------------------
		// * Show Animation for Normal Attacks
		//    targets : array of targets
		//    animation_id : animation ID
		//--------------------------------------------------------------------------
		public void show_normal_animation_overwritten_from_file_Yanfly_Battle_Engine(GenericsPlus.RList<Game_Battler> targets, int animation_id)
		{ show_normal_animation(targets, animation_id); }
		#endregion
		#region show_normal_animation
		//--------------------------------------------------------------------------
		// * Show Animation - Normal
		//    targets : array of targets
		//    animation_id : animation ID (-1: from normal attack)
		//--------------------------------------------------------------------------
		public void show_normal_animation_overwritten_from_file_Yanfly_s_Core_Engine(GenericsPlus.RList<Game_Battler> targets, int animation_id, bool mirror)
		{
			// Sets the animation on every target, with no screen-wide split. Non-screen animations
			// add 15 frames per target; screen animations wait 15 frames once at the end.
			RPG.Animation animation = Globals.data_animations[animation_id];
			if(animation != null)
			{
				targets.each(target => {
					target.animation_id = animation_id;
					target.animation_mirror = mirror;
					if(!animation.to_screen) { abs_wait_short(); }
				});
				if(animation.to_screen) { abs_wait_short(); }
			}
		}
		#endregion
		#endregion

	}
}
