using System;
using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
    public abstract partial class Game_Battler : Game_BattlerBase, IBinarizable
    {
        #region ELEPOP
        /// <summary>
        /// Popups still queued are dropped only after the rest of the battle-end chain runs.
        /// </summary>
        [Alias("game_battler_on_battle_end_abe", "on_battle_end")]
        internal void on_battle_end()
        {
            game_battler_on_battle_end_abe();
            popups = new RList<Game_Popup>();
        }

        [Alias("game_battler_clear_sprite_effects_abe", "clear_sprite_effects")]
        internal void clear_sprite_effects()
        {
            game_battler_clear_sprite_effects_abe();
            pseudo_ani_id = 0;
        }

        /// <summary>
        /// Miss popups are made after the whole application, so they see the final miss and evade
        /// flags.
        /// </summary>
        [Alias("game_battler_item_apply_abe", "item_apply")]
        internal void game_battler_item_apply_elepop(Game_Battler user, RPG.UsableItem item)
        {
            // Run Original Code
            game_battler_item_apply_abe(user, item);
            // Create Popups for Misses
            make_miss_popups(user, item);
        }

        [Alias("game_battler_make_damage_value_abe", "make_damage_value")]
        internal void make_damage_value(Game_Battler user, RPG.UsableItem item)
        {
            // Run Original Code
            game_battler_make_damage_value_abe(user, item);
            // Create Rate Popup
            float rate = item_element_rate(user, item);
            // No rate popup while the game is only evaluating damage.
            if (!Globals.game_temp.evaluating) make_rate_popup(rate);
        }

        [Alias("game_battler_execute_damage_abe", "execute_damage")]
        internal void execute_damage(Game_Battler user)
        {
            // Run Original Code
            game_battler_execute_damage_abe(user);
            // Create Damage Popups
            make_damage_popups(user);
        }
        [Alias("game_battler_item_effect_recover_hp_abe", "item_effect_recover_hp")]
        internal void item_effect_recover_hp(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            // Run Original Code
            game_battler_item_effect_recover_hp_abe(user, item, effect);
            // Create Damage Popups
            make_damage_popups(user);
        }
        [Alias("game_battler_item_effect_recover_mp_abe", "item_effect_recover_mp")]
        internal void item_effect_recover_mp(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            // Run Original Code
            game_battler_item_effect_recover_mp_abe(user, item, effect);
            // Create Damage Popups
            make_damage_popups(user);
        }
        [Alias("game_battler_item_effect_gain_tp_abe", "item_effect_gain_tp")]
        internal void item_effect_gain_tp(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            // Run Original Code
            game_battler_item_effect_gain_tp_abe(user, item, effect);
            // Create Damage Popups
            make_damage_popups(user);
        }
        [Alias("game_battler_item_user_effect_abe", "item_user_effect")]
        internal void game_battler_item_user_effect_eti(Game_Battler user, RPG.UsableItem item)
        {
            // Run Original Code
            game_battler_item_user_effect_abe(user, item);
            // Restore original damage value to prevent screwier popup visuals
            result.restore_damage();
        }
        /// <summary>
        /// The popup appears only if the state is still present once adding has finished.
        /// </summary>
        [Alias("game_battler_add_new_state_abe", "add_new_state")]
        internal void add_new_state(int state_id)
        {
            // Run Original Code
            game_battler_add_new_state_abe(state_id);
            // Create Popups for State Effects
            if (_states.include_qm(state_id))
                make_state_popup(state_id, ":add_state");
        }
        /// <summary>
        /// The popup is made before the level changes, unlike states, whose popup follows the add.
        /// </summary>
        [Alias("game_battler_add_buff_abe", "add_buff")]
        internal void add_buff(int param_id, int turns)
        {
            // Create Popups for Buff Effects
            make_buff_popup(param_id, true);
            // Run Original Code
            game_battler_add_buff_abe(param_id, turns);
        }
        [Alias("game_battler_add_debuff_abe", "add_debuff")]
        internal void add_debuff(int param_id, int turns)
        {
            // Create Popups for Buff Effects
            make_buff_popup(param_id, false);
            // Run Original Code
            game_battler_add_debuff_abe(param_id, turns);
        }

        [Alias("game_battler_regenerate_all_abe", "regenerate_all")]
        internal void regenerate_all()
        {
            // Run Original Code
            game_battler_regenerate_all_abe();
            // If dead, don't make popups
            if (!alive) return;
            // Create Damage Popups for Regenerating Battler
            make_damage_popups(this);
        }
        /// <summary>
        /// When the enemy's dead, can it in fact collapse?
        /// </summary>
        /// <returns></returns>
        internal bool can_collapse_qm()
        {
            // If alive, the battler should never collapse
            if (!dead) return false;
            // If the battler is an enemy...
            if (!(this is Game_Actor))
            {
                // If the sprite is invisible, the battler should never collapse
                if (!sprite.battler_visible) return false;
                // If the sprite is solely responsible for collapse effects, we
                // don't need to call the method again
                RList<SpriteEffectType> invalid_effects = new RList<SpriteEffectType>()
                { SpriteEffectType.collapse, SpriteEffectType.boss_collapse, SpriteEffectType.instant_collapse };
                if (invalid_effects.include_qm(sprite.effect_type)) return false;
            }
            return true;
        }
        internal virtual bool draw_mp_qm()
        {
            return true;
        }
        internal virtual bool draw_tp_qm()
        {
            return Globals.data_system.opt_display_tp;
        }
        #endregion
    
        #region ElePop Version 1.06 & 1.07
        /// <summary>
        /// Writes the engine fields and then pseudo_ani_id. binary_read_ep reads the same sequence
        /// back.
        /// </summary>
        [Alias("binary_write_be", "binary_read")]
        public void binary_write_ep(BinaryWriter bw)
        {
            binary_write_be(bw);
            bw.Write(pseudo_ani_id);
        }
        [Alias("binary_read_be", "binary_read")]
        public void binary_read_ep(BinaryReader br)
        {
            binary_read_be(br);
            pseudo_ani_id = br.ReadInt32();
        }
        #endregion
    
        #region ElePop Version 1.08
        /// <summary>
        /// The tag is only set during this application and nulled afterwards, so popups from other
        /// sources don't inherit it.
        /// </summary>
        [Alias("game_battler_item_apply_elepop", "item_apply")]
        internal void item_apply(Game_Battler user, RPG.UsableItem item)
        {
            // Grab Popup Tag
            element_popup_tag = element_popup_tag_qm(user, item);
            // Run Original Code
            game_battler_item_apply_elepop(user, item);
            // Nullify Popup Tag
            element_popup_tag = null;
        }
        /// <summary>
        /// Ties pick the first attack element with the best rate. If elements 3 and 5 both rate
        /// 2.0, the tag is "ELEMENT_3". Tags absent from POPUP_RULES fall back to "HP_DMG".
        /// </summary>
        internal string element_popup_tag_qm(Game_Battler user, RPG.UsableItem item)
        {
            // If no item, default popup to HP_DMG tag.
            if (item == null) return "HP_DMG";
            // Get Element Index
            string tag = "ELEMENT_";
            if (item.damage.element_id < 0)
            {
                // Element unset? Use default;
                if (user.atk_elements.empty_qm()) return "HP_DMG";
                float max_rate = elements_max_rate(user.atk_elements);
                foreach (int item_id in user.atk_elements)
                {
                    if (element_rate(item_id) == max_rate)
                    { tag += item_id.ToString(); break; }
                }
            } else tag += item.damage.element_id.ToString();
            // If tag does not exist on POPUP_RULES, set it to default tag
            if (!YEA.BATTLE.POPUP_RULES.include_qm(tag)) tag = "HP_DMG";
            // Return Status
            return tag;
        }

        #endregion

        #region ElePop Version 1.09
        /// <summary>
        /// Stream layout is the base fields, cloned_actions and pseudo_ani_id, then pseudo_ani_id
        /// once more. binary_read consumes that same sequence.
        /// </summary>
        [Alias("binary_write_ep", "binary_write")]
        public override void binary_write(BinaryWriter bw)
        {
            binary_write_ep(bw);
            bw.Write(pseudo_ani_id);
        }
        [Alias("binary_read_ep", "binary_read")]
        public override void binary_read(BinaryReader br)
        {
            binary_read_ep(br);
            pseudo_ani_id = br.ReadInt32();
        }
        #endregion
    }
}
