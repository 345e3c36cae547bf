/*
 * Extends the battler with enemy records, scan effects and forced-action undo, each wrapper
 * calling the base step defined in game_battler.cs through its aliased name. Killing an enemy runs
 * die, then game_battler_die_ehpb, then game_battler_die_eti, which records the enemy in the
 * party's defeated list and in the system's parameter info. Scan items unlock enemy info entries
 * when an actor uses them on an enemy. force_action copies the action queue before the forced
 * action replaces it, and on_action_end puts the copy back; the copy is cleared at battle end and
 * saved with the battler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
    public abstract partial class Game_Battler : Game_BattlerBase, IBinarizable
    {
        #region EHPB
        [Alias("game_battler_die_ehpb", "die")]
        new internal void die()
        {
            game_battler_die_ehpb();
            if (this is Game_Actor) return;
            Globals.game_party.add_defeated_enemy((this as Game_Enemy).enemy_id);
        }

        [Alias("game_battlerbase_hpequals_ehpb", "hp")]
        internal int hp
        {
            get { return game_battlerbase_hpequals_ehpb; }
            // Stores through the base hp first, then refreshes the enemy gauge sprite; actors,
            // scenes other than Scene_Battle and a drop to 0 all skip the refresh.
            set
            {
                game_battlerbase_hpequals_ehpb = value;
                if (!SceneManager.scene_is(typeof(Scene_Battle))) return;
                if (this is Game_Actor) return;
                if (value == 0) return;
                sprite.update_enemy_gauge_value();
            }
        }
        [Alias("game_battler_die_eti", "die")]
        internal void game_battler_die_ehpb()
        {
            game_battler_die_eti();
            if (this is Game_Actor) return;
            Globals.game_system.add_info_param_enemies((this as Game_Enemy).enemy_id);
        }

        [Alias("game_battler_item_user_effect_eti", "item_user_effect")]
        internal void item_user_effect(Game_Battler user, RPG.UsableItem item)
        {
            // Run Original Code
            game_battler_item_user_effect_eti(user, item);
            // Apply Scan Tag Analyzation
            scan_enemy_info_effect(user, item);
        }

        /// <summary>
        /// Runs after the item's user effect. Only an actor using the item on an enemy unlocks
        /// info; each scan_info tag opens a category for this enemy's enemy_id, and scan_ele and
        /// scan_state then open the listed element and state ids one by one.
        /// </summary>
        internal void scan_enemy_info_effect(Game_Battler user, RPG.UsableItem item)
        {
            // Make sure that this is an enemy and the user is the party!
            if (this is Game_Actor) return;
            if (!(user is Game_Actor)) return;
            // Begin Scanning!
            // Enemy Scanning Code
            foreach (string t in item.scan_info)
            {
                switch (t)
                {
                    // ":all" opens parameters plus every element index and every state index, the
                    // union of the three cases below; any other tag matches no case and is
                    // ignored.
                    case ":all" : // Scan All
                        //Add param, ele, and states
                        Globals.game_system.add_info_param_enemies((this as Game_Enemy).enemy_id);
                        for (int i = 0; i < Globals.data_system.elements.Length; i++) Globals.game_system.add_info_ele_enemies(i, (this as Game_Enemy).enemy_id);
                        for (int i = 0; i < Globals.data_states.Length; i++) Globals.game_system.add_info_state_enemies(i, (this as Game_Enemy).enemy_id);
                        break;
                    case ":param": // Scan Params
                        Globals.game_system.add_info_param_enemies((this as Game_Enemy).enemy_id);
                        break;
                    case ":ele": // Scan Elements
                        for (int i = 0; i < Globals.data_system.elements.Length; i++) Globals.game_system.add_info_ele_enemies(i, (this as Game_Enemy).enemy_id);
                        break;
                    case ":state": // Scan States
                        for (int i = 0; i < Globals.data_states.Length; i++) Globals.game_system.add_info_state_enemies(i, (this as Game_Enemy).enemy_id);
                        break;
                }   
            }
            // Element Scanning Code
            foreach (int t in item.scan_ele) Globals.game_system.add_info_ele_enemies(t, (this as Game_Enemy).enemy_id);
            // State Scanning Code
            foreach (int t in item.scan_state) Globals.game_system.add_info_state_enemies(t, (this as Game_Enemy).enemy_id);
        }

        #endregion
    
        #region YEA_BattleEngine
        /// <summary>
        /// Resets the animation fields through the base step, then pseudo_ani_id; the constructor
        /// reaches this through clear_sprite_effects.
        /// </summary>
        [Alias("game_battler_clear_sprite_effects_ace", "clear_sprite_effects")]
        internal void game_battler_clear_sprite_effects_abe()
        {
            game_battler_clear_sprite_effects_ace();
                pseudo_ani_id = 0;
        }

        [Alias("game_battler_force_action_ace", "force_action")]
        internal void force_action(int skill_id, int target_index)
        {
            // Clone the Real Action List (for Battle Cores without Preserve Actions)
            clone_current_actions();
            // Run Original Code call
            game_battler_force_action_ace(skill_id, target_index);
        }

        /// <summary>
        /// Keeps a copy of the queue so the forced action can be undone; a second forced action
        /// before restore overwrites the copy with the queue as it stands then.
        /// </summary>
        internal void clone_current_actions()
        {
            cloned_actions = actions.dup();
        }

        /// <summary>
        /// Does nothing when there is no copy; setting cloned_actions to null after restoring means
        /// each copy is restored at most once.
        /// </summary>
        internal void restore_cloned_actions()
        {
            if (cloned_actions == null) return;
            actions = cloned_actions.dup();
            cloned_actions = null;
        }

        [Alias("game_battler_on_action_end_ace", "on_action_end")]
        internal void on_action_end()
        {
            // Run Original Battle Core Script on_action_end
            game_battler_on_action_end_ace();
            // Restore the Cloned Actions (for Battle Cores without Preserve Actions)
            restore_cloned_actions();
        }

        /// <summary>
        /// Drops any leftover copy so an action queue from this battle is not restored in a later
        /// one.
        /// </summary>
        [Alias("game_battler_on_battle_end_ace", "on_battle_end")]
        new internal void game_battler_on_battle_end_abe()
        {
            game_battler_on_battle_end_ace();
            cloned_actions = null;
        }
        /// <summary>
        /// Writes cloned_actions after the base fields; binary_read_be must read it back at the
        /// same position.
        /// </summary>
        [Alias("binary_write_yce", "binary_write")]
        new public void binary_write_be(System.IO.BinaryWriter bw)
        {
            binary_write_yce(bw);

            bw.Write(cloned_actions);
        }
        [Alias("binary_read_yce", "binary_read")]
        new public void binary_read_be(System.IO.BinaryReader br)
        {
            binary_read_yce(br);

            br.Read(ref cloned_actions);
        }
        #endregion
        /// <summary>
        /// Hooks of YEA-LunaticObjects and YEA-CastAnimations, which are not imported: no item
        /// carries after-use effects or a cast animation, so both do nothing.
        /// </summary>
        internal void lunacity_use_item_after() { }
        internal void cast_animation() { }
    }
}
