/*
 * Extends the battle scene with debug keys, a status aid window that takes the place of the status
 * and actor command windows while a skill or item list is open, a battle help window tied to the
 * target windows, continuous autobattle, enemy comparison windows and animation options. Most
 * methods wrap a same-scene method from Scene_Battle.cs by running it and adding window changes
 * before or after it, so creation, update and input pass through several layers.
 * Globals.game_temp.battle_aid holds the chosen skill or item from the moment it is picked until a
 * target is confirmed or the choice is cancelled. Globals.imported flags switch extra steps on in
 * on_actor_ok, turn_end and use_item.
 */
using System;
using System.Linq;
using RPG;
using Color = System.Drawing.Color;
using Timer = System.Diagnostics.Stopwatch;
using Math = System.Math;
using Random = System.Random;
using System.Threading;
using GenericsPlus;

namespace RGSS_XNA
{
	//==============================================================================
	// ** Scene_Battle
	//------------------------------------------------------------------------------
	//  This class performs battle screen processing.
	//==============================================================================
	partial class Scene_Battle : Scene_Base
	{
		//==============================================================================
		// ** Create / Dispose Objects
		//------------------------------------------------------------------------------
		//  These are for creating and disposable of the objects this sprite will
		// utilize for the duration of their lifetime.
		//==============================================================================
		#region Create_Spriteset
		[Alias("scene_battle_create_spriteset_abe", "create_spriteset")]
		internal void create_spriteset()
		{
			// Battle type setup runs before scene_battle_create_spriteset_abe builds the
			// Spriteset_Battle, and start calls this method ahead of create_all_windows, so every
			// window is built after both.
			BattleManager.init_battle_type();
			scene_battle_create_spriteset_abe();
		}
		#endregion
		//--------------------------------------------------------------------------
		// * Basic Update Processing
		//--------------------------------------------------------------------------
		[Alias("scene_battle_update_basic_abe", "update_basic")]
		internal void scene_battle_update_basic_cab()
		{
			// The core per-frame upkeep runs first, then the debug keys are polled;
			// update_for_wait reaches this through update_basic, so the keys also work while the
			// scene is blocked in a wait.
			scene_battle_update_basic_abe();
			update_debug();
		}
		//--------------------------------------------------------------------------
		// * Debug Keys (test play only)
		//--------------------------------------------------------------------------
		internal void update_debug()
		{
			// Keys act only in test play that is not a battle test, meaning TEST is true and BTEST
			// is false. Each key is checked on its own, so several keys triggered in the same
			// frame all run, in F5 to F8 order.
			if(!Globals.TEST || Globals.BTEST) { return; }
			if(Input.trigger(Command.F5)) { debug_heal_party(); }
			if(Input.trigger(Command.F6)) { debug_damage_party(); }
			if(Input.trigger(Command.F7)) { debug_fill_tp(); }
			if(Input.trigger(Command.F8)) { debug_kill_all(); }
		}
		//--------------------------------------------------------------------------
		// * Debug: Fully Recover Party
		//--------------------------------------------------------------------------
		internal void debug_heal_party()
		{
			// Iterates battle_members, dead ones included, so every fighter is fully restored; all
			// status rows are then redrawn.
			Sound.play_recovery();
			foreach(Game_Battler member in Globals.game_party.battle_members)
			{ member.recover_all(); }
			status_window.refresh();
		}
		//--------------------------------------------------------------------------
		// * Debug: Bring Party to 1 HP, 0 MP and 0 TP
		//--------------------------------------------------------------------------
		internal void debug_damage_party()
		{
			Sound.play_actor_damage();
			// Only living members are changed, so a dead actor is not revived to 1 HP. tp is a
			// float, hence 0f.
			foreach(Game_Battler member in Globals.game_party.alive_members)
			{
				member.hp = 1;
				member.mp = 0;
				member.tp = 0f;
			}
			status_window.refresh();
		}
		//--------------------------------------------------------------------------
		// * Debug: Fill Party TP
		//--------------------------------------------------------------------------
		internal void debug_fill_tp()
		{
			Sound.play_recovery();
			// Each living member's TP is set to that member's own max_tp.
			foreach(Game_Battler member in Globals.game_party.alive_members)
			{ member.tp = member.max_tp; }
			status_window.refresh();
		}
		//--------------------------------------------------------------------------
		// * Debug: Defeat All Enemies
		//--------------------------------------------------------------------------
		internal void debug_kill_all()
		{
			// Every living enemy gets hp 0 and its collapse effect at once. judge_win_loss then
			// finds no enemies alive, and the two log waits let the collapse effects play before
			// battle flow continues.
			foreach(Game_Battler enemy in Globals.game_troop.alive_members)
			{
				enemy.hp = 0;
				enemy.perform_collapse_effect();
			}
			BattleManager.judge_win_loss();
			log_window.wait();
			log_window.wait_for_effect();
		}
		//--------------------------------------------------------------------------
		// * Create All Windows
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_all_windows_abe", "create_all_windows")]
		internal void scene_battle_create_all_windows_cab()
		{
			// All base windows are built first, because the aid window needs status_window and
			// set_help_window needs actor_window and enemy_window, which
			// scene_battle_create_all_windows_abe creates last.
			scene_battle_create_all_windows_abe();
			create_battle_status_aid_window();
			set_help_window();
		}
		//--------------------------------------------------------------------------
		// * Create Information Viewport
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_info_viewport_abe", "create_info_viewport")]
		internal void create_info_viewport()
		{
			// The viewport exists and status_window has been placed in it before this refresh, so
			// the first drawing happens inside the viewport.
			scene_battle_create_info_viewport_abe();
			status_window.refresh();
		}
		//--------------------------------------------------------------------------
		// * Create Battle Status Window
		//--------------------------------------------------------------------------
		internal void create_battle_status_aid_window()
		{
			// The aid window keeps a reference to status_window and is pinned to the bottom-right
			// corner; for example, a 544x416 screen and a 128x120 window give x 416 and y 296.
			status_aid_window = new Window_BattleStatusAid();
			status_aid_window.status_window = status_window;
			status_aid_window.x = Graphics.width - 
			status_aid_window.width;
			status_aid_window.y = Graphics.height - 
			status_aid_window.height;
        }
		//--------------------------------------------------------------------------
		// * Create Help Window
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void create_help_window()
		{
			// A Window_BattleHelp replaces the plain help window and stays hidden until target
			// selection starts. set_help_window casts help_window back to this type, so the two
			// methods must agree on it.
			help_window = new Window_BattleHelp();
			help_window.hide();
		}
		//--------------------------------------------------------------------------
		// * Quick Access to Windows
		//--------------------------------------------------------------------------
		internal void set_help_window()
		{
		   ((Window_BattleHelp) help_window).actor_window = actor_window;
		   ((Window_BattleHelp) help_window).enemy_window = enemy_window;
		}
		//--------------------------------------------------------------------------
		// * Create Party Command Window
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_party_command_window_abe", "create_party_command_window")]
		internal void create_party_command_window_cab()
		{
			// After the inner layer binds fight and escape, the :dir6 symbol is also bound to
			// command_fight, so that input starts command entry as well.
			scene_battle_create_party_command_window_abe();
			party_command_window.set_handler(":dir6", command_fight);
		}
		//--------------------------------------------------------------------------
		// * Create Actor Command Window
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_actor_command_window_abe", "create_actor_command_window")]
		internal void create_actor_command_window_cab()
		{
			// :dir4 and :dir6 step back and forward between actors' command input through
			// prior_command and next_command.
			scene_battle_create_actor_command_window_abe();
			actor_command_window.set_handler(":dir4", prior_command);
			actor_command_window.set_handler(":dir6", next_command);
		}
		//--------------------------------------------------------------------------
		// * Create Skill Window
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_skill_window_abe", "create_skill_window")]
		internal void create_skill_window()
		{
			// The skill window takes the info viewport's height, fills the width left of the actor
			// command window and sits bottom-aligned. For example, viewport height 120, a 544x416
			// screen and a 128-wide command window give width 416 at y 296. It depends on
			// info_viewport and actor_command_window, which scene_battle_create_all_windows_abe
			// creates earlier.
			scene_battle_create_skill_window_abe();
			skill_window.height = info_viewport.rect.Height;
			skill_window.width = Graphics.width - 
			actor_command_window.width;
			skill_window.y = Graphics.height - skill_window.height;
        }
		//--------------------------------------------------------------------------
		// * Create Item Window
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_item_window_abe", "create_item_window")]
		internal void create_item_window()
		{
			// The item window copies the skill window's size, so create_skill_window must run
			// first. The y formula keeps it bottom-aligned.
			scene_battle_create_item_window_abe();
			item_window.height = skill_window.height;
			item_window.width = skill_window.width;
			item_window.y = Graphics.height - item_window.height;
        }
		//--------------------------------------------------------------------------
		// * Get Skip Flag (true if skipping)
		//--------------------------------------------------------------------------
		[Alias("scene_battle_show_fast_abe", "show_fast_qm")]
		internal bool scene_battle_show_fast_so
		{
			// Yields true with no input check. show_fast falls back to this when animations are
			// on, so show_fast is true on both of its paths and wait updates only the first half
			// of every duration.
			get { return true; }
		}
		//--------------------------------------------------------------------------
		// * Move to Next Command Input
		//--------------------------------------------------------------------------
		[Alias("scene_battle_next_command_abe", "next_command")]
		internal void next_command()
		{
			// Before BattleManager moves on, the status panel and actor commands come back and the
			// aid window goes, undoing what command_skill and command_item hid. The row of the
			// actor just finished is redrawn while status_window still selects that actor.
			status_window.show();
			redraw_current_status();
			actor_command_window.show();
			status_aid_window.hide();
			scene_battle_next_command_abe();
		}
		//--------------------------------------------------------------------------
		// * Move to Previous Command Input
		//--------------------------------------------------------------------------
		[Alias("scene_battle_prior_command_abe", "prior_command")]
		internal void prior_command()
		{
			// The leaving actor's row is redrawn before BattleManager.prior_command moves the
			// selection away from it.
			redraw_current_status();
			scene_battle_prior_command_abe();
		}
        // * Redraw Current Status
        //--------------------------------------------------------------------------
        internal void redraw_current_status()
		{
			// A negative index means no row is selected, as after status_window.unselect in
			// turn_start, so there is nothing to redraw.
			if(status_window.index < 0) { return; }
			status_window.draw_item(status_window.index);
		}
		//--------------------------------------------------------------------------
		// * Attack Command
		//--------------------------------------------------------------------------
		[Alias("scene_battle_command_attack_abe", "command_attack")]
		internal void command_attack()
		{
			// The actor's attack skill becomes the battle aid before
			// scene_battle_command_attack_abe records the attack and opens enemy selection, so
			// windows that read the aid can show it during targeting.
			Globals.game_temp.battle_aid = Globals.data_skills[BattleManager.actor.attack_skill_id];
			scene_battle_command_attack_abe();
		}
		//--------------------------------------------------------------------------
		// * Skill Command
		//--------------------------------------------------------------------------
		[Alias("scene_battle_command_skill_abe", "command_skill")]
		internal void command_skill()
		{
			// The skill list opens first, then the status panel and actor commands hide and the
			// aid window shows in their place. on_skill_cancel and next_command reverse these
			// three visibility changes.
			scene_battle_command_skill_abe();
			status_window.hide();
			actor_command_window.hide();
			status_aid_window.show();
		}
		//--------------------------------------------------------------------------
		// * Item Command
		//--------------------------------------------------------------------------
		[Alias("scene_battle_command_item_abe", "command_item")]
		internal void command_item()
		{
			// Same window swap as command_skill, done for the item list.
			scene_battle_command_item_abe();
			status_window.hide();
			actor_command_window.hide();
			status_aid_window.show();
		}
		//--------------------------------------------------------------------------
		// * Skill Selection [OK]
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void on_skill_ok()
		{
			// The chosen skill becomes both the battle aid and the actor's input. A skill for
			// opponents opens enemy selection and one for friends opens actor selection. Any other
			// skill needs no target, so the list closes, input moves on and the aid is cleared at
			// once. for_opponent is tested first, so a skill that reports both flags goes to enemy
			// selection.
			skill = skill_window.item as RPG.Skill;
			Globals.game_temp.battle_aid = skill;
			BattleManager.actor.input.set_skill(skill.id);
	    BattleManager.actor.last_skill.@object = skill;
			if(skill.for_opponent) { select_enemy_selection(); }
			else if(skill.for_friend) { select_actor_selection(); }
			else
			{
				skill_window.hide();
				next_command();
				Globals.game_temp.battle_aid = null;
			}
		}
		//--------------------------------------------------------------------------
		// * Skill Selection [Cancel]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_skill_cancel_abe", "on_skill_cancel")]
		internal void on_skill_cancel()
		{
			// The inner step hides the skill list and reactivates actor commands; the three window
			// changes made by command_skill are then undone.
			scene_battle_on_skill_cancel_abe();
			status_window.show();
			actor_command_window.show();
			status_aid_window.hide();
		}
		//--------------------------------------------------------------------------
		// * Item Selection [OK]
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void on_item_ok()
		{
			// Items are routed to a target exactly as in on_skill_ok. last_item is stored after
			// the routing, whichever branch ran.
			item = item_window.item as RPG.UsableItem;
			Globals.game_temp.battle_aid = item;
			BattleManager.actor.input.set_item(item.id);
			if(item.for_opponent) { select_enemy_selection(); }
			else if(item.for_friend) { select_actor_selection(); }
			else 
			{
				item_window.hide();
				next_command();
				Globals.game_temp.battle_aid = null;
			}
			Globals.game_party.last_item.@object = item;
		}
		//--------------------------------------------------------------------------
		// * Item Selection [Cancel]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_item_cancel_abe", "on_item_cancel")]
		internal void on_item_cancel()
		{
			// Mirror of on_skill_cancel, for the item list.
			scene_battle_on_item_cancel_abe();
			status_window.show();
			actor_command_window.show();
			status_aid_window.hide();
		}
		//--------------------------------------------------------------------------
		// * Start Actor Selection
		//--------------------------------------------------------------------------
		[Alias("scene_battle_select_actor_selection_abe", "select_actor_selection")]
		internal void select_actor_selection()
		{
			// The aid window is refreshed before the actor window activates. The status panel and
			// both lists then hide, leaving the target list and help window. on_actor_cancel shows
			// the list again.
			status_aid_window.refresh();
			scene_battle_select_actor_selection_abe();
			status_window.hide();
			skill_window.hide();
			item_window.hide();
			help_window.show();
		}
		//--------------------------------------------------------------------------
		// * Actor Selection [OK]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_actor_ok_abe", "on_actor_ok")]
		internal void on_actor_ok()
		{
			// The aid is cleared before scene_battle_on_actor_ok_abe records the target and calls
			// next_command, so the next actor starts with no aid.
			Globals.game_temp.battle_aid = null;
			scene_battle_on_actor_ok_abe();
			status_window.show();
			#region YEA-BattleCommandList
			// With the battle command list option on, the actor command window's current command
			// (attack, skill or item) is re-entered. Otherwise the usual command
			// window and aid swap is restored.
			if(Globals.imported["YEA-BattleCommandList"])
			{
				actor_command_window.show();
				// current_symbol is read after the next_command call inside
				// scene_battle_on_actor_ok_abe has run. Symbols other than the three listed run
				// nothing here.
				switch(actor_command_window.current_symbol)
				{
					case ":attack": command_attack(); break;
					case ":skill": command_skill(); break;
					case ":item": command_item(); break;
				}
			}
			else
			{
				#endregion
				actor_command_window.show();
				status_aid_window.hide();
				#region YEA-BattleCommandList
			}
			#endregion
        }
		//--------------------------------------------------------------------------
		// * Actor Selection [Cancel]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_actor_cancel_abe", "on_actor_cancel")]
		internal void on_actor_cancel()
		{
			// The half-built input is cleared and the aid dropped before the inner step hides the
			// actor window and reactivates the list. The list has to be shown again here because
			// select_actor_selection hid it.
			BattleManager.actor.input.clear();
			status_aid_window.refresh();
			Globals.game_temp.battle_aid = null;
			scene_battle_on_actor_cancel_abe();
			switch(actor_command_window.current_symbol)
			{
				case ":skill": skill_window.show(); break;
				case ":item": item_window.show(); break;
			}
		}
		//--------------------------------------------------------------------------
		// * Start Enemy Selection
		//--------------------------------------------------------------------------
		[Alias("scene_battle_select_enemy_selection_abe", "select_enemy_selection")]
		internal void select_enemy_selection()
		{
			// Unlike actor selection, the skill or item list stays visible under enemy selection.
			// on_enemy_cancel relies on that visibility to choose the help window's state.
			status_aid_window.refresh();
			scene_battle_select_enemy_selection_abe();
			help_window.show();
		}
		//--------------------------------------------------------------------------
		// * Enemy Selection [OK]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_enemy_ok_abe", "on_enemy_ok")]
		internal void scene_battle_on_enemy_ok_eti()
		{
			// The aid is cleared before scene_battle_on_enemy_ok_abe records the target and moves
			// on. on_enemy_ok reaches this after closing the comparison windows.
			Globals.game_temp.battle_aid = null;
			scene_battle_on_enemy_ok_abe();
		}
		//--------------------------------------------------------------------------
		// * Enemy Selection [Cancel]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_enemy_cancel_abe", "on_enemy_cancel")]
		internal void scene_battle_on_enemy_cancel_eti()
		{
			// Input and aid are cleared, then the inner step returns focus by current symbol. A
			// visible skill or item list means a skill or item was being targeted, so the help
			// window stays open; after the attack command it hides.
			BattleManager.actor.input.clear();
			status_aid_window.refresh();
			Globals.game_temp.battle_aid = null;
			scene_battle_on_enemy_cancel_abe();
			if(skill_window.visible || item_window.visible)
			{ help_window.show(); }
			else
			{ help_window.hide(); }
        }
		//--------------------------------------------------------------------------
		// * Battle Start
		//--------------------------------------------------------------------------
		[Alias("scene_battle_battle_start_abe", "battle_start")]
		internal void battle_start()
		{
			// Only forwards to scene_battle_battle_start_abe, which starts the manager, runs
			// events and opens party input.
			scene_battle_battle_start_abe();
		}
		//--------------------------------------------------------------------------
		// * Turn End
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void turn_end()
		{
			// Each party member and then each troop member runs its turn-end step, has its row
			// redrawn and has automatic state changes logged before the next battler starts.
			// status_redraw_target skips non-actors.
			all_battle_members.each(battler => {
				battler.on_turn_end();
				status_redraw_target(battler);
				log_window.display_auto_affected_status(battler);
                log_window.wait_and_clear();
			});
			#region YEA-CommandParty
			// With the YEA-CommandParty flag on and command_auto_end set, partyCommandAction is
			// cleared at every turn end.
			if(Globals.imported["YEA-CommandParty"])
			{
				if(Globals.game_party.command_auto_end)
				{ Globals.game_party.partyCommandAction.clear(); }
			}
			#endregion
			// The manager's turn end runs before troop events, so events see the new turn. Party
			// command input opens only after those events finish.
			BattleManager.turn_end();
			process_event();
			start_party_command_selection();
			end_battle_conditions_qm();
        }
		internal bool end_battle_conditions_qm()
		{
			// True when the party has no members, when every party member is dead, when the whole
			// troop is dead, or when BattleManager is aborting; otherwise false.
			if(Globals.game_party.members.empty) { return true; }
			if(Globals.game_party.all_dead) { return true; }
			if(Globals.game_troop.all_dead) { return true; }
			if(BattleManager.aborting) { return true; }
			return false;
		}
		//--------------------------------------------------------------------------
		// * Execute Action
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void execute_action()
		{
			// The subject flashes white while its skill or item is used. The log is cleared only
			// after every target has been processed.
			subject.sprite_effect_type = SpriteEffectType.whiten;
			use_item();
			log_window.wait_and_clear();
        }
		//--------------------------------------------------------------------------
		// * Apply Skill / Item Effects
		//    target : battler
		//    effect : effect
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void apply_item_effects(Game_Battler target, RPG.UsableItem item)
		{
			// Both the user's row and the target's row are redrawn because item_apply can change
			// either. When target is subject, as in magic reflection, one redraw is enough. The
			// collapse check then plays the target's collapse if it is due.
			target.item_apply(subject, item);
			status_redraw_target(subject);
			if(target != subject) { status_redraw_target(target); }
			log_window.display_action_results(target, item);
			#region YEA-LunaticObjects
			perform_collapse_check(target);
			#endregion
		}
		//--------------------------------------------------------------------------
		// * Counter Attack
		//    target : countering battler
		//    item : skill, item
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void invoke_counter_attack(Game_Battler target, RPG.UsableItem item)
		{
			// The countering target strikes back with its own attack skill. subject is the one
			// hit, so results are logged for subject, and both battlers are collapse-checked
			// because either may have fallen.
			log_window.display_counter(target, item);
			RPG.Skill skill = Globals.data_skills[target.attack_skill_id];
			subject.item_apply(target, skill);
			status_redraw_target(subject);
			if(target != subject) { status_redraw_target(target); }
			log_window.display_action_results(subject, skill);
            #region YEA-LunaticObjects
            perform_collapse_check(target);
            perform_collapse_check(subject);
            #endregion
        }
        //--------------------------------------------------------------------------
        // * Check Collapse
        //--------------------------------------------------------------------------
        internal void perform_collapse_check(Game_Battler target)
		{
			// The collapse effect plays only when can_collapse_qm allows it, but both log waits
			// run on every call.
			if(target.can_collapse_qm()) { target.perform_collapse_effect(); }
			log_window.wait();
			log_window.wait_for_effect();
		}
		//--------------------------------------------------------------------------
		// * Show Animation for Normal Attacks
		//    targets : array of targets
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void show_attack_animation(GenericsPlus.RList<Game_Battler> targets)
		{
			// Enemies and actors follow the same steps: first attack animation, a full animation
			// wait, then the second animation mirrored. The cast is picked by runtime type because
			// each type declares its own atk_animation_id1 and atk_animation_id2.
			if(subject is Game_Enemy)
			{
				show_normal_animation(targets, ((Game_Enemy) subject).atk_animation_id1);
				wait_for_animation();
				show_normal_animation(targets, ((Game_Enemy) subject).atk_animation_id2, true);
			}
			else
			{
				show_normal_animation(targets, ((Game_Actor) subject).atk_animation_id1);
				wait_for_animation();
				show_normal_animation(targets, ((Game_Actor) subject).atk_animation_id2, true);
			}
		}
		//--------------------------------------------------------------------------
		// * Show Animation - Normal
		//    targets : array of targets
		//    animation_id : animation ID (-1: from normal attack)
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void scene_battle_show_normal_animation_so(GenericsPlus.RList<Game_Battler> targets, int animation_id, bool mirror = false)
		{
			// For a screen-wide animation only the first target gets animation_id. Later targets
			// with no animation pending (animation_id <= 0) get pseudo_ani_id instead, so the
			// screen effect plays once. For example, with three targets and to_screen, target 1
			// gets animation_id while targets 2 and 3 get pseudo_ani_id. A later target whose
			// animation_id is already above 0 is overwritten. Non-screen animations set
			// animation_id on every target.
			RPG.Animation animation = Globals.data_animations[animation_id];
			if(animation == null) { return; }
			bool ani_check = false;
			targets.each(target => {
				if(ani_check && target.animation_id <= 0)
				{ target.pseudo_ani_id = animation_id; }
				else
				{ target.animation_id = animation_id; }
				target.animation_mirror = mirror;
				if(animation.to_screen) { ani_check = true; }
			});
        }
		//--------------------------------------------------------------------------
		// * Action End Processing
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void process_action_end()
		{
			subject.on_action_end();
			status_redraw_target(subject);
			log_window.display_auto_affected_status(subject);
			log_window.wait_and_clear();
			log_window.display_current_state(subject);
			log_window.wait_and_clear();
			BattleManager.judge_win_loss();
        }
		//--------------------------------------------------------------------------
		// * Use Skill / Item
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void use_item()
		{
			// The used item is stored in the scene's item field, the same field on_item_ok writes.
			// Its cost is paid and the user's row redrawn before any target is touched. The
			// lunacity and cast animation hooks then run, each behind its Globals.imported flag.
			item = subject.current_action.item;
			log_window.display_use_item(subject, item);
			subject.use_item(item);
			status_redraw_target(subject);
			#region YEA-LunaticObjects
			if(Globals.imported["YEA-LunaticObjects"]) { subject.lunacity_use_item_after(); }
			#endregion
			#region YEA-CastAnimations
			if(Globals.imported["YEA-CastAnimations"]) { subject.cast_animation(); }
			#endregion
			GenericsPlus.RList<Game_Battler> targets;
			// If make_targets or compact throws, the action continues with an empty target list:
			// the cost is already spent and nothing is invoked.
			try { targets = subject.current_action.make_targets().compact(); }
			catch { targets = new GenericsPlus.RList<Game_Battler>(); }
			// One shared animation plays here only when show_all_animation_qm allows it; otherwise
			// invoke_item may show one for each target.
			if(show_all_animation_qm(item)) { show_animation(targets, item.animation_id); }
			// Each target takes all of its repeats before the next target starts; with targets A
			// and B and repeats 2, the order is A, A, B, B.
			targets.each(target => {
				item.repeats.Times(i => { invoke_item(target, item); });
			});
		}
		//--------------------------------------------------------------------------
		// * Apply Skill / Item Effects
		//    target : battler
		//    effect : effect
		//--------------------------------------------------------------------------
		[Alias("scene_battle_invoke_item_abe", "invoke_item")]
		internal void invoke_item(Game_Battler target, RPG.UsableItem item)
		{
			// A per-target animation gets the target wrapped in a one-element list for
			// show_animation. This runs on every repeat, so the animation replays with each hit.
			if(separate_ani_qm(target, item))
			{
				var single_target = new GenericsPlus.RList<Game_Battler>();
				single_target.Add(target);
				show_animation(single_target, item.animation_id);
			}
			// A target whose dead state does not match for_dead_friend only has last_target_index
			// updated. For example, an item with for_dead_friend false used on a dead ally does
			// nothing. Matching targets go to scene_battle_invoke_item_abe for the counter,
			// reflection or normal effect.
			if(target.dead != item.for_dead_friend)
			{ subject.last_target_index = target.index; }
			else
			{ scene_battle_invoke_item_abe(target, item); }
		}
		#region YEA-LunaticObjects
		internal bool show_all_animation_qm(RPG.UsableItem item)
		{
			// True when the item asks for a single animation, or when its animation exists and
			// covers the screen. A negative id and a missing animation both return false.
			if(item.one_animation) { return true; }
			if(item.animation_id < 0) { return false; }
			if(Globals.data_animations[item.animation_id] == null) { return false; }
			if(!Globals.data_animations[item.animation_id].to_screen) { return false; }
			return true;
		}
		internal bool separate_ani_qm(Game_Battler target, RPG.UsableItem item)
		{
			// The negative-id test comes before data_animations is indexed and returns true, so
			// normal attacks animate per target. Single-animation items, missing animations and
			// screen animations return false. Any other animation plays per target only when the
			// target's dead state matches for_dead_friend, the same test invoke_item uses to apply
			// effects.
			if(item.one_animation) { return false; }
			if(item.animation_id < 0) { return true; }
			if(Globals.data_animations[item.animation_id] == null) { return false; }
			if(Globals.data_animations[item.animation_id].to_screen) { return false; }
			return target.dead == item.for_dead_friend;
		}
		#endregion
		//--------------------------------------------------------------------------
		// * Status Window Refresh for Target
		//--------------------------------------------------------------------------
		internal void status_redraw_target(Game_Battler target)
		{
			// Enemies have no status row, so only actors redraw. The row is the actor's position
			// in battle_members.
			if(!(target is Game_Actor)) { return; }
			status_window.draw_item(Globals.game_party.battle_members.index(target));
		}
		//--------------------------------------------------------------------------
		// * Start Party Command Selection
		//--------------------------------------------------------------------------
		[Alias("start_party_command_selection_abe", "start_party_command_selection")]
		internal void start_party_command_selection()
		{
			// The status window gets a full refresh before party input, except while the scene is
			// changing, when the inner step does nothing either.
			if(!scene_changing) { status_window.refresh(); }
			start_party_command_selection_abe();
		}

		#region Refresh
		//--------------------------------------------------------------------------
		// * Refresh Status Window
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void refresh_status()
		{ }
		#region YEA-BattleSystem
		/// <summary>
		/// Redraws only the rows of battle members flagged auto_battle, using battler.index as the
		/// row.
		/// </summary>
		internal void refresh_autobattler_status_window_overwritten()
		{
			Globals.game_party.battle_members.each(battler => {
				if(battler.auto_battle) { status_window.draw_item(battler.index); }
			});
		}
		#endregion
		#endregion
		internal void hide_extra_gauges()
		{ }
		internal void show_extra_gauges()
		{ }
		#region YEA-BattleSystem
		//--------------------------------------------------------------------------
		// * Create All Windows
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_all_windows_cab", "create_all_windows")]
		internal void scene_battle_create_all_windows_eti()
		{
			// Continuous autobattle starts off in every new battle. The inner creation layers run
			// next, and the disable-autobattle window is added last.
			Globals.game_temp.continous_autobattle = false;
			scene_battle_create_all_windows_cab();
			create_disable_autobattle_window();
		}
		//--------------------------------------------------------------------------
		// * Create Party Command Window
		//--------------------------------------------------------------------------
		[Alias("create_party_command_window_cab", "create_party_command_window")]
		internal void create_party_command_window()
		{
			// :autobattle on the party command window runs command_pautobattle. This adds to the
			// fight, escape and :dir6 handlers set by the inner layers.
			create_party_command_window_cab();
			party_command_window.set_handler(":autobattle",
			command_pautobattle);
		}
		//--------------------------------------------------------------------------
		// * Party Command: Auto Battle
		//--------------------------------------------------------------------------
		internal void command_pautobattle()
		{
			// Each battle member still able to give input gets auto-chosen actions; the cast
			// assumes such members are Game_Actor. Continuous mode is then switched on, its cancel
			// window shown and the autobattlers' rows redrawn. The turn starts with no per-actor
			// input.
			Globals.game_party.battle_members.each(battler => {
				if(battler.inputable) { ((Game_Actor) battler).make_auto_battle_actions(); }
			});
			Globals.game_temp.continous_autobattle = true;
			if(Globals.game_temp.continous_autobattle) { disable_autobattle_window.show(); }
			refresh_autobattler_status_window();
			turn_start();
		}
		//--------------------------------------------------------------------------
		// * Create Disable Autobattle Window
		//--------------------------------------------------------------------------
		internal void create_disable_autobattle_window()
		{ disable_autobattle_window = new Window_DisableAutobattle(); }
		//--------------------------------------------------------------------------
		// * Frame Update
		//--------------------------------------------------------------------------
		[Alias("scene_battle_update_cab", "update")]
		internal override void update()
		{
			// Scene update runs events, actions and the win/loss check before the
			// disable-autobattle window is updated, so a B press seen there takes effect after
			// this frame's action step.
			scene_battle_update_cab();
			update_continous_autobattle_window();
		}
		//--------------------------------------------------------------------------
		// * Basic Update Processing
		//--------------------------------------------------------------------------
		[Alias("scene_battle_update_basic_cab", "update_basic")]
		internal override void update_basic()
		{
			// The autobattle window also updates here, so it keeps reacting during waits, which
			// reach update_basic through update_for_wait rather than update.
			scene_battle_update_basic_cab();
			update_continous_autobattle_window();
		}
		//--------------------------------------------------------------------------
		// * Update Disable Autobattle Window
		//--------------------------------------------------------------------------
		internal void update_continous_autobattle_window()
		{
			// Does nothing while the window is hidden. Its contents become fully transparent (0)
			// while a message is visible and opaque (255) otherwise, so it does not draw over
			// message text. Holding B closes it.
			if(!disable_autobattle_window.visible) { return; }
            int opacity = Globals.game_message.visible ? 0 : 255;
			disable_autobattle_window.contents_opacity = opacity;
			if(Input.press(Command.B)) { close_disable_autobattle_window(); }
		}
		//--------------------------------------------------------------------------
		// * Close Disable Autobattle Window
		//--------------------------------------------------------------------------
		internal void close_disable_autobattle_window()
		{
			// The cancel sound plays only when B is held and the window is visible, so calls from
			// elsewhere are silent. Clearing continous_autobattle ends continuous mode.
			if(Input.press(Command.B) && disable_autobattle_window.visible) { Sound.play_cancel(); }
			Globals.game_temp.continous_autobattle = false;
			disable_autobattle_window.hide();
		}
		//--------------------------------------------------------------------------
		// * Create Actor Command Window
		//--------------------------------------------------------------------------
		[Alias("create_actor_command_window_cab", "create_actor_command_window")]
		internal void create_actor_command_window()
		{
			// :autobattle on the actor command window lets a single actor take auto-chosen
			// actions.
			create_actor_command_window_cab();
			actor_command_window.set_handler(":autobattle",
			command_aautobattle);
		}
		//--------------------------------------------------------------------------
		// * Actor Command: Auto Battle
		//--------------------------------------------------------------------------
		internal void command_aautobattle()
		{
			// Auto actions fill the current actor's input, then next_command moves to the next
			// actor or starts the turn.
			BattleManager.actor.make_auto_battle_actions();
			next_command();
		}
		//--------------------------------------------------------------------------
		// * Quick Status for all Autobattlers
		//--------------------------------------------------------------------------
		internal void refresh_autobattler_status_window()
		{
			// Same row redraw as refresh_autobattler_status_window_overwritten; this is the one
			// command_pautobattle calls.
			Globals.game_party.battle_members.each(battler => {
				if(battler.auto_battle) { status_window.draw_item(battler.index); }
			});
		}
		#endregion
		#region YEA-InfoWindow
		//--------------------------------------------------------------------------
		// * Create All Windows
		//--------------------------------------------------------------------------
		[Alias("scene_battle_create_all_windows_eti", "create_all_windows")]
		internal void create_all_windows()
		{
			// Outermost window-creation layer, called by start. Every inner layer builds its
			// windows before the comparison windows are created.
			scene_battle_create_all_windows_eti();
			create_comparison_windows();
		}
		//--------------------------------------------------------------------------
		// * Create Comparison Windows
		//--------------------------------------------------------------------------
		internal void create_comparison_windows()
		{
			// One comparison window runs in :actor mode and one in :enemy mode; the comparison
			// help window is bound to the enemy one.
			actor_info_window = new Window_Comparison(":actor");
			enemy_info_window = new Window_Comparison(":enemy");
			#region YEA-BattleSystem
			info_help_window = new Window_ComparisonHelp(enemy_info_window);
			#endregion
		}
		#region YEA-BattleSystem
		//--------------------------------------------------------------------------
		// * Toggle Enemy Info
		//--------------------------------------------------------------------------
		internal void toggle_enemy_info()
		{
			// The info sound plays, then both comparison windows toggle, keyed on the enemy
			// window's visibility.
			YEA.ENEMY_INFO.INFO_SFX.play();
			if(enemy_info_window.visible)
			{ hide_comparison_windows(); }
			else
			{ show_comparison_windows(); }
		}
		//--------------------------------------------------------------------------
		// * Code to page up the enemy info window.
		//--------------------------------------------------------------------------
		internal void enemy_info_page_up()
		{
			YEA.ENEMY_INFO.INFO_SFX.play();
			// Both windows page together so the actor page and the enemy page stay in step.
			actor_info_window.page_up();
			enemy_info_window.page_up();
		}
		//--------------------------------------------------------------------------
		// * Code to page down the enemy info window.
		//--------------------------------------------------------------------------
		internal void enemy_info_page_down()
		{
			YEA.ENEMY_INFO.INFO_SFX.play();
			// Same paired paging as enemy_info_page_up, in the other direction.
			actor_info_window.page_down();
			enemy_info_window.page_down();
		}
		#endregion
		//--------------------------------------------------------------------------
		// * Enemy Selection [OK]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_enemy_ok_eti", "on_enemy_ok")]
		internal void on_enemy_ok()
		{
			// The comparison windows close before the target is confirmed, which puts the skill,
			// item and aid windows back at their bottom positions.
			hide_comparison_windows();
			scene_battle_on_enemy_ok_eti();
		}
		//--------------------------------------------------------------------------
		// * Enemy Selection [Cancel]
		//--------------------------------------------------------------------------
		[Alias("scene_battle_on_enemy_cancel_eti", "on_enemy_cancel")]
		internal void on_enemy_cancel()
		{
			// Same as on_enemy_ok: the comparison windows close before the cancel is handled.
			hide_comparison_windows();
			scene_battle_on_enemy_cancel_eti();
		}
		//--------------------------------------------------------------------------
		// * Show Comparison Windows
		//--------------------------------------------------------------------------
		internal void show_comparison_windows()
		{
			// Fills the windows with the current actor and the enemy under the enemy cursor. It
			// then hides the info viewport and moves the skill, item and aid windows to twice the
			// screen height, fully off screen; for example, y 832 on a 416-high screen.
			actor_info_window.reveal(BattleManager.actor);
			enemy_info_window.reveal(enemy_window.enemy);
			info_viewport.visible = false;
			skill_window.y = Graphics.height *  2;
			item_window.y = Graphics.height * 2;
			status_aid_window.y = Graphics.height * 2;
		}
		//--------------------------------------------------------------------------
		// * Hide Comparison Windows
		//--------------------------------------------------------------------------
		internal void hide_comparison_windows()
		{
			// Clears both comparison windows, shows the viewport again and puts the three windows
			// back bottom-aligned, using the same formula as at creation.
			actor_info_window.clear();
			enemy_info_window.clear();
			info_viewport.visible = true;
			skill_window.y = Graphics.height - skill_window.height;
			item_window.y = Graphics.height - item_window.height;
			status_aid_window.y = Graphics.height - status_aid_window.height;
		}
		#endregion
		#region QABS_Animation_Options
		[Alias("scene_battle_show_fast_so", "show_fast")]
		internal bool show_fast
		{
			get
			{
				// With animations turned off in game_system this returns true, so wait halves
				// every duration; otherwise scene_battle_show_fast_so decides.
				if(!Globals.game_system.animations_qm()) { return true; }
				return scene_battle_show_fast_so;
			}
		}
		//--------------------------------------------------------------------------
		// * Show Animation - Normal
		//    targets : array of targets
		//    animation_id : animation ID (-1: from normal attack)
		//--------------------------------------------------------------------------
		[Alias("scene_battle_show_normal_animation_so", "show_normal_animation")]
		internal void show_normal_animation(GenericsPlus.RList<Game_Battler> targets, int animation_id,
		bool mirror = false)
		{
			// Turning animations off in game_system makes every normal animation request do
			// nothing, including both attack animations.
			if(!Globals.game_system.animations_qm()) { return; }
			scene_battle_show_normal_animation_so(targets, animation_id, mirror);
		}
		#endregion
		#region QABS_Combat_System
		//--------------------------------------------------------------------------
		// * Check Substitute
		//    target : actual target
		//    item : skill, item
		//--------------------------------------------------------------------------
		[Alias("scene_battle_check_substitute_ace", "check_substitute")]
		internal bool check_substitute(Game_Battler target, RPG.UsableItem item)
		{
			// Substitution is considered only across sides; an actor hitting an actor, or an enemy
			// hitting an enemy, never triggers it. In other cases the HP and certain-hit test
			// decides.
			if((subject is Game_Actor) == (target is Game_Actor)) { return false; }
			return scene_battle_check_substitute_ace(target, item);
        }
        #endregion
		#region YEA-BattleSystem
		//--------------------------------------------------------------------------
		// * Force Action Processing
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void process_forced_action()
		{
			// The loop also processes forced actions that are queued while one runs. subject is
			// saved and restored so the interrupted battler resumes afterwards. The force is
			// cleared after process_action, and the loop ends once no force remains.
			while(BattleManager.action_forced_qm())
			{
				Game_Battler last_subject = subject;
				subject = BattleManager.action_forced_battler;
				process_action();
				subject = last_subject;
				BattleManager.clear_action_force();
			}
		}
		#region AttackAnimationOption
		//--------------------------------------------------------------------------
		// * Show Animation for Normal Attacks
		//    targets : array of targets
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void show_attack_animation_overwritten_from_file_Yanfly_Battle_Engine(GenericsPlus.RList<Game_Battler> targets)
		{
			// Actors play both attack animations with a wait between them, the second mirrored.
			// Enemies play no animation here, only the enemy attack sound and a 15-frame wait.
			if(subject is Game_Actor)
			{
				show_normal_animation(targets, ((Game_Actor) subject).atk_animation_id1, false);
				wait_for_animation();
				show_normal_animation(targets, ((Game_Actor) subject).atk_animation_id2, true);
			}
			else
			{
				Sound.play_enemy_attack();
				abs_wait_short();
			}
		}
		#endregion
		//--------------------------------------------------------------------------
		// * Show Animation - Normal
		//    targets : array of targets
		//    animation_id : animation ID (-1: from normal attack)
		//--------------------------------------------------------------------------
		[Overwrite]
		internal void scene_battle_show_normal_animation_so_overwritten(GenericsPlus.RList<Game_Battler> targets, int animation_id,
		bool mirror = false)
		{
			// Same target split as scene_battle_show_normal_animation_so, plus fixed waits: 15
			// frames after each target for non-screen animations, and one 15-frame wait at the end
			// for screen ones. For example, three targets take 45 frames for a non-screen
			// animation and 15 for a screen one.
			RPG.Animation animation = Globals.data_animations[animation_id];
			if(animation == null) { return; }
			bool ani_check = false;
			targets.each(target =>
			{
				if(ani_check && target.animation_id <= 0)
				{ target.pseudo_ani_id = animation_id; }
				else
				{ target.animation_id = animation_id; }
				target.animation_mirror = mirror;
				if(!animation.to_screen) { abs_wait_short(); }
				if(animation.to_screen) { ani_check = true; }
			});
			if(animation.to_screen) { abs_wait_short(); }
        }
        #endregion
    }
}
