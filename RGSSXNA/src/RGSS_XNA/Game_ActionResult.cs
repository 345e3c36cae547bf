/*
 * Records what one action did to one battler: hit flags, HP, MP and TP damage and drain, and the
 * state and buff changes, plus messages built from them. make_damage turns a computed damage value
 * into these fields, capped by the battler's current MP and HP. The *_text properties format the
 * result through Vocab, using actor or enemy wording. Separately, store_damage adds the current
 * damage fields to a running total and restore_damage writes that total back, so several hits can
 * be reported as one. clear resets everything including that total, while the partial clear
 * methods leave it alone.
 */
using System;
using System.Linq;
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
    internal class Game_ActionResult
    {
        internal bool used;
        internal bool missed;
        internal bool evaded;
        internal bool critical;
        internal bool success;
        internal int hp_damage;
        internal int mp_damage;
        internal int tp_damage;
        internal int hp_drain;
        internal int mp_drain;
        internal RList<int> added_states = new RList<int>();
        internal RList<int> removed_states = new RList<int>();
        internal RList<int> added_buffs = new RList<int>();
        internal RList<int> added_debuffs = new RList<int>();
        internal RList<int> removed_buffs = new RList<int>();
        /// <summary>
        /// Owner of this result; make_damage and the text properties read it, so the parameterless
        /// constructor leaves them without a battler until it is set.
        /// </summary>
        Game_Battler battler;
        /// <summary>
        /// Running totals for store_damage and restore_damage; only clear, clear_stored_damage and
        /// restore_damage reset them.
        /// </summary>
        int stored_hp_damage;
        int stored_mp_damage;
        int stored_tp_damage;
        int stored_hp_drain;
        int stored_mp_drain;

        public Game_ActionResult() { }
        internal Game_ActionResult(Game_Battler battler)
        {
            this.battler = battler; clear();
        }
        /// <summary>
        /// Partial reset that keeps the stored totals; clear runs this and then
        /// clear_stored_damage.
        /// </summary>
        public void game_actionresult_clear_abe() { clear_hit_flags(); clear_damage_values(); clear_status_effects(); }
        public void clear_hit_flags()
        {
            used = false; missed = false; evaded = false; critical = false; success = false;
        }
        public void clear_damage_values()
        {
            hp_damage = 0; mp_damage = 0; tp_damage = 0; hp_drain = 0; mp_drain = 0;
        }
        public void make_damage(int value, RPG.UsableItem item)
        {
            // A zero value cancels any critical flag set earlier.
            if (value == 0)
                critical = false;
            // The item's damage type decides which pool receives the value; no type code is both
            // an HP and an MP type.
            if (item.damage.to_hp)
                hp_damage = value;
            if (item.damage.to_mp)
                mp_damage = value;
            // Caps MP loss at current MP: 500 against 120 MP leaves mp_damage 120, while a
            // negative value passes through unchanged.
            mp_damage = Math.Min(battler.mp, mp_damage);
            if (item.damage.drain)
            {
                // Drain copies the already capped damage, so mp_drain never exceeds current MP.
                hp_drain = hp_damage;
                mp_drain = mp_damage;
            }
            // HP drain is capped at current HP, but hp_damage itself is not.
            hp_drain = Math.Min(battler.hp, hp_drain);
            // HP-typed items count as a success even at zero damage, while MP items need a nonzero
            // amount.
            if (item.damage.to_hp || mp_damage != 0)
                success = true;
        }
        public void clear_status_effects()
        {
            added_states.Clear(); removed_states.Clear();
            added_buffs.Clear(); added_debuffs.Clear(); removed_buffs.Clear();
        }
        internal RList<RPG.State> added_state_objects { get { var list = new RList<RPG.State>(); foreach (int state_id in added_states) { list.Add(Globals.data_states[state_id]); } return list; } }
        internal RList<RPG.State> removed_state_objects { get { var list = new RList<RPG.State>(); foreach (int state_id in removed_states) { list.Add(Globals.data_states[state_id]); } return list; } }
        internal bool status_affected { get { return added_states.Count != 0 || removed_states.Count != 0 || added_buffs.Count != 0 || added_debuffs.Count != 0 || removed_buffs.Count != 0; } }
        /// <summary>
        /// A hit needs the action to be used and neither missed nor evaded.
        /// </summary>
        internal bool hit { get { return used && !missed && !evaded; } }
        internal string hp_damage_text
        {
            get
            {
                string fmt;
                // Drain is checked before plain damage, so a draining hit shows only the drain
                // message.
                if (hp_drain > 0)
                {
                    fmt = battler.actor != null ? Vocab.ActorDrain : Vocab.EnemyDrain;
                    return string.Format(fmt, battler.name, Vocab.hp, hp_drain);
                }
                else if (hp_damage > 0)      // HP damage
                {
                    fmt = battler.actor != null ? Vocab.ActorDamage : Vocab.EnemyDamage;
                    return string.Format(fmt, battler.name, hp_damage);
                }
                else if (hp_damage < 0)      // HP recover
                {
                    fmt = battler.actor != null ? Vocab.ActorRecovery : Vocab.EnemyRecovery;
                    return string.Format(fmt, battler.name, Vocab.hp, -hp_damage);
                }
                else                           // No damage
                {
                    fmt = battler.actor != null ? Vocab.ActorNoDamage : Vocab.EnemyNoDamage;
                    return string.Format(fmt, battler.name);
                }
            }
        }
        internal string mp_damage_text
        {
            get
            {
                string fmt;
                if (mp_drain > 0)
                {  // MP drain
                    fmt = battler.actor != null ? Vocab.ActorDrain : Vocab.EnemyDrain;
                    return string.Format(fmt, battler.name, Vocab.mp, mp_drain);
                }
                else if (mp_damage > 0)
                {  // MP loss
                    fmt = battler.actor != null ? Vocab.ActorLoss : Vocab.EnemyLoss;
                    return string.Format(fmt, battler.name, Vocab.mp, mp_damage);
                }
                else if (mp_damage < 0)
                {  // MP recover
                    fmt = battler.actor != null ? Vocab.ActorRecovery : Vocab.EnemyRecovery;
                    return string.Format(fmt, battler.name, Vocab.mp, -mp_damage);
                }
                else                           // No damage
                    return "";
            }
        }
        internal string tp_damage_text
        {
            get
            {
                string fmt;
                if (tp_damage > 0)
                {  // TP loss
                    fmt = battler.actor != null ? Vocab.ActorLoss : Vocab.EnemyLoss;
                    return string.Format(fmt, battler.name, Vocab.tp, tp_damage);
                }
                else if (tp_damage < 0)
                {  // TP recover
                    fmt = battler.actor != null ? Vocab.ActorGain : Vocab.EnemyGain;
                    return string.Format(fmt, battler.name, Vocab.tp, -tp_damage);
                }
                else                           // No damage
                    return "";
            }
        }

        #region OVERWRITE
        /// <summary>
        /// Full reset including the stored totals; calling it between hits that are being summed
        /// discards the total.
        /// </summary>
        [Alias("game_actionresult_clear_abe", "clear")] internal void clear() { game_actionresult_clear_abe(); clear_stored_damage(); }
        internal void clear_stored_damage()
        {
            stored_hp_damage = 0;
            stored_mp_damage = 0;
            stored_tp_damage = 0;
            stored_hp_drain = 0;
            stored_mp_drain = 0;
        }
        /// <summary>
        /// Adds rather than assigns: two hits of 30 and 45 HP, each followed by store_damage, leave
        /// stored_hp_damage at 75.
        /// </summary>
        internal void store_damage()
        {
            stored_hp_damage += hp_damage;
            stored_mp_damage += mp_damage;
            stored_tp_damage += tp_damage;
            stored_hp_drain += hp_drain;
            stored_mp_drain += mp_drain;
        }
        internal void restore_damage()
        {
            hp_damage = stored_hp_damage;
            mp_damage = stored_mp_damage;
            tp_damage = stored_tp_damage;
            hp_drain = stored_hp_drain;
            mp_drain = stored_mp_drain;
            // The totals are zeroed after copying, so a second restore_damage with no store in
            // between yields zeros.
            clear_stored_damage();
        }
        #endregion OVERWRITE
    }
}
