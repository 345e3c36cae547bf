/*
 * Models a battler in combat: rolling hit, evasion and critical for an item or skill, computing
 * and applying damage, applying item effects, and tracking states and buffs with turn counters.
 * The shared result object gathers what one action did (damage, added and removed states and
 * buffs, success) and is cleared before each item application and at action, turn and battle end.
 * Actions are a queue whose head is the current action, and speed is taken from them. Methods with
 * _abe, _ace or _eti suffixes are base steps that the wrappers in the other partial files call, so
 * public entry points such as item_apply, add_state or die pass through those wrappers first.
 */
using System;
using System.Linq;
using GenericsPlus;

namespace RGSS_XNA
{
    public abstract partial class Game_Battler : Game_BattlerBase, IBinarizable
    {
        /// <summary>
        /// Effect codes compared with effect.code in item_effect_test and item_effect_apply; codes
        /// missing from those switches fall to default.
        /// </summary>
        private const int EFFECT_RECOVER_HP = 11;
        private const int EFFECT_RECOVER_MP = 12;
        private const int EFFECT_GAIN_TP = 13;
        private const int EFFECT_ADD_STATE = 21;
        private const int EFFECT_REMOVE_STATE = 22;
        private const int EFFECT_ADD_BUFF = 31;
        private const int EFFECT_ADD_DEBUFF = 32;
        private const int EFFECT_REMOVE_BUFF = 33;
        private const int EFFECT_REMOVE_DEBUFF = 34;
        private const int EFFECT_SPECIAL = 41;
        private const int EFFECT_GROW = 42;
        private const int EFFECT_LEARN_SKILL = 43;
        private const int EFFECT_COMMON_EVENT = 44;
        /// <summary>
        /// Compared with effect.data_id of a special effect; only this value triggers escape.
        /// </summary>
        private const int SPECIAL_EFFECT_ESCAPE = 0;

        internal string battler_name;
        internal int battler_hue;
        internal int action_times;
        /// <summary>
        /// Action queue; current_action reads index 0 and remove_current_action shifts it off.
        /// </summary>
        internal RList<Game_Action> actions;
        /// <summary>
        /// Lowest speed among queued actions, set by make_speed; 0 when the queue is empty.
        /// </summary>
        internal float speed;
        /// <summary>
        /// Target reused when force_action is called with target_index -2.
        /// </summary>
        public int last_target_index;
        internal int animation_id;
        internal bool animation_mirror;
        internal SpriteEffectType sprite_effect_type;
        private bool guarding;
        /// <summary>
        /// Reset whenever sprite effects are cleared and saved by the binary write chain.
        /// </summary>
        internal int pseudo_ani_id;
        /// <summary>
        /// Set by item_apply for the length of one application and null outside it.
        /// </summary>
        internal string element_popup_tag;
        /// <summary>
        /// Copy of the action queue taken by force_action; null when no copy is pending.
        /// </summary>
        private RList<Game_Action> cloned_actions;
        public string _name = "";

        internal abstract Game_Unit friends_unit { get; }
        internal abstract Game_Unit opponents_unit { get; }

        internal virtual int screen_x { get; set; }
        internal virtual int screen_y { get; set; }

        /// <summary>
        /// result is built with this battler so later steps can record outcomes into it;
        /// clear_sprite_effects then resets animation_id, animation_mirror, sprite_effect_type and
        /// pseudo_ani_id through the wrapper chain.
        /// </summary>
        public Game_Battler()
        {
            battler_name = "";
            battler_hue = 0;
            actions = new RList<Game_Action>();
            speed = 0f;
            result = new Game_ActionResult(this);
            last_target_index = 0;
            guarding = false;
            clear_sprite_effects();
        }

        internal virtual void game_battler_clear_sprite_effects_ace()
        {
            animation_id = 0;
            animation_mirror = false;
            sprite_effect_type = SpriteEffectType.none;
        }

        internal virtual void clear_actions()
        {
            actions.Clear();
        }

        internal override void clear_states()
        {
            base.clear_states();
            result.clear_status_effects();
        }

        /// <summary>
        /// Does nothing unless state_addable allows it. A state already present is not added again;
        /// its turn and step counters are rerolled, so reapplying refreshes the duration. push then
        /// uniq keeps each id once in added_states.
        /// </summary>
        internal override void add_state(int state_id)
        {
            if (state_addable(state_id))
            {
                if (!state(state_id)) add_new_state(state_id);
                reset_state_counts(state_id);
                result.added_states = result.added_states.push(state_id).uniq;
            }
        }

        /// <summary>
        /// All five checks must pass: alive, the state exists in the database, not resisted, not
        /// removed earlier in the same result, and not a restriction-removable state while
        /// restricted. The null check comes before state_restrict indexes the same entry.
        /// </summary>
        internal virtual bool state_addable(int state_id)
        {
            return alive && Globals.data_states[state_id] != null &&
                !state_resist(state_id) && !state_removed(state_id) && !state_restrict(state_id);
        }

        /// <summary>
        /// A state removed during the current action cannot be re-added until result is cleared.
        /// </summary>
        internal virtual bool state_removed(int state_id)
        {
            return result.removed_states.Contains(state_id);
        }

        internal virtual bool state_restrict(int state_id)
        {
            return Globals.data_states[state_id].remove_by_restriction && restriction > 0;
        }

        /// <summary>
        /// For the death state, die runs first; it zeroes hp and clears states and buffs, and only
        /// then is the death state pushed, so clear_states does not remove it. A state that
        /// restricts triggers on_restrict before sorting and refresh.
        /// </summary>
        internal virtual void game_battler_add_new_state_abe(int state_id)
        {
            if (state_id == death_state_id) die();
            _states.push(state_id);
            if (restriction > 0) on_restrict();
            sort_states();
            refresh();
        }

        /// <summary>
        /// Empties the action queue and removes every state flagged remove_by_restriction.
        /// </summary>
        internal virtual void on_restrict()
        {
            clear_actions();
            foreach (RPG.State st in states)
            {
                if (st.remove_by_restriction) remove_state(st.id);
            }
        }

        /// <summary>
        /// Turns are min_turns plus GM.rand of 1 + max(max_turns - min_turns, 0); e.g. min 3 and
        /// max 5 give 3 + GM.rand(3), and max below min gives GM.rand(1). Steps are copied from
        /// steps_to_remove.
        /// </summary>
        internal virtual void reset_state_counts(int state_id)
        {
            RPG.State st = Globals.data_states[state_id];
            int variance = 1 + Math.Max(st.max_turns - st.min_turns, 0);
            _state_turns[state_id] = st.min_turns + GM.rand(variance);
            _state_steps[state_id] = st.steps_to_remove;
        }

        /// <summary>
        /// Absent states are ignored. Removing the death state calls revive first, lifting hp from
        /// 0 to 1, before the state is erased.
        /// </summary>
        internal override void remove_state(int state_id)
        {
            if (state(state_id))
            {
                if (state_id == death_state_id) revive();
                erase_state(state_id);
                refresh();
                result.removed_states = result.removed_states.push(state_id).uniq;
            }
        }

        /// <summary>
        /// Writes _hp directly rather than going through the hp property.
        /// </summary>
        internal virtual void game_battler_die_eti()
        {
            _hp = 0;
            clear_states();
            clear_buffs();
        }

        /// <summary>
        /// Only changes hp at 0, so a living battler keeps its current hp.
        /// </summary>
        internal virtual void revive()
        {
            if (_hp == 0) _hp = 1;
        }

        /// <summary>
        /// Hides the battler only in battle; actions and states are cleared either way.
        /// </summary>
        internal virtual void escape()
        {
            if (Globals.game_party.in_battle) hide();
            clear_actions();
            clear_states();
            Sound.play_escape();
        }

        /// <summary>
        /// Raises the level by 1 up to a cap of 2. Against a debuff: -1 becomes 0; -2 becomes -1
        /// and erase_buff then zeroes level and turns. Turns are then raised to at least the new
        /// value even when the level ended at 0.
        /// </summary>
        internal virtual void game_battler_add_buff_abe(int param_id, int turns)
        {
            if (!alive) return;
            if (!buff_max(param_id)) _buffs[param_id] += 1;
            if (debuff(param_id)) erase_buff(param_id);
            overwrite_buff_turns(param_id, turns);
            result.added_buffs = result.added_buffs.push(param_id).uniq;
            refresh();
        }

        /// <summary>
        /// Mirror of the buff step with a floor of -2: +1 becomes 0; +2 becomes +1 and is then
        /// erased.
        /// </summary>
        internal virtual void game_battler_add_debuff_abe(int param_id, int turns)
        {
            if (!alive) return;
            if (!debuff_max(param_id)) _buffs[param_id] -= 1;
            if (buff(param_id)) erase_buff(param_id);
            overwrite_buff_turns(param_id, turns);
            result.added_debuffs = result.added_debuffs.push(param_id).uniq;
            refresh();
        }

        /// <summary>
        /// Nothing happens when dead or when the level is already 0; otherwise level and turns are
        /// zeroed and the id is recorded in removed_buffs.
        /// </summary>
        internal virtual void remove_buff(int param_id)
        {
            if (!alive) return;
            if (_buffs[param_id] == 0) return;
            erase_buff(param_id);
            result.removed_buffs = result.removed_buffs.push(param_id).uniq;
            refresh();
        }

        internal virtual void erase_buff(int param_id)
        {
            _buffs[param_id] = 0;
            _buff_turns[param_id] = 0;
        }

        public bool buff(int param_id)
        {
            return _buffs[param_id] > 0;
        }

        public bool debuff(int param_id)
        {
            return _buffs[param_id] < 0;
        }

        internal virtual bool buff_max(int param_id)
        {
            return _buffs[param_id] == 2;
        }

        internal virtual bool debuff_max(int param_id)
        {
            return _buffs[param_id] == -2;
        }

        /// <summary>
        /// Keeps the longer duration: 3 turns left and a new value of 2 leaves 3.
        /// </summary>
        internal virtual void overwrite_buff_turns(int param_id, int turns)
        {
            if (_buff_turns[param_id] < turns) _buff_turns[param_id] = turns;
        }

        /// <summary>
        /// Counts each current state down by 1, stopping at 0; remove_states_auto later removes the
        /// states at 0.
        /// </summary>
        internal virtual void update_state_turns()
        {
            foreach (RPG.State st in states)
            {
                if (_state_turns[st.id] > 0) _state_turns[st.id] -= 1;
            }
        }

        internal virtual void update_buff_turns()
        {
            for (int i = 0; i < _buff_turns.Count; i++)
            {
                if (_buff_turns[i] > 0) _buff_turns[i] -= 1;
            }
        }

        internal virtual void remove_battle_states()
        {
            foreach (RPG.State st in states)
            {
                if (st.remove_at_battle_end) remove_state(st.id);
            }
        }

        internal virtual void remove_all_buffs()
        {
            for (int i = 0; i < _buffs.Count; i++) remove_buff(i);
        }

        internal virtual void remove_states_auto(int timing)
        {
            foreach (RPG.State st in states)
            {
                if (_state_turns[st.id] == 0 && st.auto_removal_timing == timing)
                    remove_state(st.id);
            }
        }

        /// <summary>
        /// Removes buffs or debuffs whose turn count has reached 0 or below; neutral entries are
        /// skipped.
        /// </summary>
        internal virtual void remove_buffs_auto()
        {
            for (int i = 0; i < _buffs.Count; i++)
            {
                if (_buffs[i] != 0 && _buff_turns[i] <= 0) remove_buff(i);
            }
        }

        /// <summary>
        /// Each state flagged remove_by_damage rolls separately, with chance_by_damage read as a
        /// percent out of 100.
        /// </summary>
        internal virtual void remove_states_by_damage()
        {
            foreach (RPG.State st in states)
            {
                if (st.remove_by_damage && GM.rand(100) < st.chance_by_damage)
                    remove_state(st.id);
            }
        }

        /// <summary>
        /// Starts at 1 and adds 1 for each rate in action_plus_set that its roll beats; rates 0.5
        /// and 0.2 give between 1 and 3 actions.
        /// </summary>
        internal virtual int make_action_times
        {
            get
            {
                int times = 1;
                foreach (float rate in action_plus_set)
                    times = GM.rand() < rate ? times + 1 : times;
                return times;
            }
        }

        /// <summary>
        /// A battler that cannot move keeps an empty queue; otherwise a new list of
        /// make_action_times actions replaces it.
        /// </summary>
        internal virtual void make_actions()
        {
            clear_actions();
            if (!movable) return;
            actions = new RList<Game_Action>();
            int times = make_action_times;
            for (int i = 0; i < times; i++) actions.Add(new Game_Action(this));
        }

        internal virtual void make_speed()
        {
            if (actions.Count > 0)
            {
                speed = actions.ConvertAll(action => action.speed).min();
                return;
            }
            speed = 0f;
        }

        internal virtual Game_Action current_action
        {
            get { return actions[0]; }
        }

        internal virtual void remove_current_action()
        {
            actions.shift();
        }

        /// <summary>
        /// Replaces the whole queue with a single forced skill action. target_index -2 reuses
        /// last_target_index, -1 picks a random target, and any other value is used as given.
        /// </summary>
        internal virtual void game_battler_force_action_ace(int skill_id, int target_index)
        {
            clear_actions();
            Game_Action action = new Game_Action(this, true);
            action.set_skill(skill_id);
            if (target_index == -2)
                action.target_index = last_target_index;
            else if (target_index == -1)
                action.decide_random_target();
            else
                action.target_index = target_index;
            actions.push(action);
        }

        /// <summary>
        /// Order of the damage pipeline: formula, element rate, physical or magical reduction,
        /// recovery rate, critical, variance, guard, then truncation to int. E.g. formula 100,
        /// element 1.5, pdr 1, not critical, variance 20: 150 gets amp 30, then guard with grd 1
        /// halves the varied value.
        /// </summary>
        internal virtual void game_battler_make_damage_value_abe(Game_Battler user, RPG.UsableItem item)
        {
            float value = item.damage.eval(user, this, Globals.game_variables, typeof(Globals));
            value *= item_element_rate(user, item);
            if (item.physical) value *= pdr;
            if (item.magical) value *= mdr;
            if (item.damage.recover) value *= rec;
            if (result.critical) value = apply_critical(value);
            value = apply_variance(value, item.damage.variance);
            value = apply_guard(value);
            result.make_damage((int)value, item);
        }

        /// <summary>
        /// A negative element_id means the attack's own element: the highest rate among the user's
        /// attack elements, or 1 when it has none.
        /// </summary>
        internal virtual float item_element_rate(Game_Battler user, RPG.UsableItem item)
        {
            if (item.damage.element_id < 0)
            {
                if (user.atk_elements.Count != 0) return elements_max_rate(user.atk_elements);
                return 1f;
            }
            return element_rate(item.damage.element_id);
        }

        /// <summary>
        /// Callers check that the list is not empty before calling.
        /// </summary>
        internal virtual float elements_max_rate(RList<int> elements)
        {
            RList<float> rates = new RList<float>();
            foreach (int element_id in elements) rates.push(element_rate(element_id));
            return rates.max();
        }

        internal virtual float apply_critical(float damage)
        {
            return damage * 3f;
        }

        /// <summary>
        /// amp is |damage| × variance / 100 truncated, and var is the sum of two GM.rand(amp + 1)
        /// rolls minus amp. E.g. 200 at variance 10 gives amp 20. The sign flip means a positive
        /// var enlarges both damage and healing.
        /// </summary>
        internal virtual float apply_variance(float damage, int variance)
        {
            int amp = (int)Math.Max(Extensions.abs(damage) * variance / 100f, 0f);
            int var = GM.rand(amp + 1) + GM.rand(amp + 1) - amp;
            return damage >= 0f ? damage + var : damage - var;
        }

        /// <summary>
        /// Only positive damage is reduced, and only while guarding; 100 with grd 1 becomes 50.
        /// </summary>
        internal virtual float apply_guard(float damage)
        {
            return damage / (damage > 0f && guard ? 2f * grd : 1f);
        }

        /// <summary>
        /// on_damage runs before hp falls, so TP charge and damage-based state removal see the
        /// damage before it is applied. A negative hp_damage heals, and drain amounts go to the
        /// user.
        /// </summary>
        internal virtual void game_battler_execute_damage_abe(Game_Battler user)
        {
            if (result.hp_damage > 0) on_damage(result.hp_damage);
            hp -= result.hp_damage;
            mp -= result.mp_damage;
            user.hp += result.hp_drain;
            user.mp += result.mp_drain;
        }

        /// <summary>
        /// Cost is paid or the item consumed before global effects; the only global effect here
        /// reserves a common event.
        /// </summary>
        internal virtual void use_item(RPG.UsableItem item)
        {
            if (item is RPG.Skill) pay_skill_cost(item as RPG.Skill);
            if (item is RPG.Item) consume_item(item as RPG.Item);
            foreach (RPG.UsableItem.Effect effect in item.effects) item_global_effect_apply(effect);
        }

        internal virtual void consume_item(RPG.Item item)
        {
            Globals.game_party.consume_item(item);
        }

        internal virtual void item_global_effect_apply(RPG.UsableItem.Effect effect)
        {
            if (effect.code == EFFECT_COMMON_EVENT)
                Globals.game_temp.reserve_common_event(effect.data_id);
        }

        /// <summary>
        /// Fails at once if the target's dead state does not match for_dead_friend. In battle that
        /// match is enough; outside battle the item also needs an opponent target, something to
        /// recover, or a valid effect.
        /// </summary>
        internal virtual bool item_test(Game_Battler user, RPG.UsableItem item)
        {
            if (item.for_dead_friend != dead) return false;
            if (Globals.game_party.in_battle) return true;
            if (item.for_opponent) return true;
            if (item.damage.recover && item.damage.to_hp && hp < mhp) return true;
            if (item.damage.recover && item.damage.to_mp && mp < mmp) return true;
            if (item_has_any_valid_effects(user, item)) return true;
            return false;
        }

        internal virtual bool item_has_any_valid_effects(Game_Battler user, RPG.UsableItem item)
        {
            foreach (RPG.UsableItem.Effect effect in item.effects)
            {
                if (item_effect_test(user, item, effect)) return true;
            }
            return false;
        }

        internal virtual float item_cnt(Game_Battler user, RPG.UsableItem item)
        {
            if (!item.physical) return 0f;
            if (!opposite(user)) return 0f;
            return cnt;
        }

        internal virtual float item_mrf(Game_Battler user, RPG.UsableItem item)
        {
            if (item.magical) return mrf;
            return 0f;
        }

        /// <summary>
        /// success_rate is a percent turned into a fraction; physical items also scale by the
        /// user's hit. E.g. 95 with hit 0.9 gives 0.855.
        /// </summary>
        internal virtual float item_hit(Game_Battler user, RPG.UsableItem item)
        {
            float rate = item.success_rate * 0.01f;
            if (item.physical) rate *= user.hit;
            return rate;
        }

        internal virtual float item_eva(Game_Battler user, RPG.UsableItem item)
        {
            if (item.physical) return eva;
            if (item.magical) return mev;
            return 0f;
        }

        /// <summary>
        /// Zero unless the damage can be critical; otherwise the user's rate reduced by this
        /// battler's critical evasion, e.g. cri 0.2 against cev 0.5 gives 0.1.
        /// </summary>
        internal virtual float item_cri(Game_Battler user, RPG.UsableItem item)
        {
            if (!item.damage.critical) return 0f;
            return user.cri * (1f - cev);
        }

        /// <summary>
        /// Goes through item_apply, so the popup tag and miss popups apply to plain attacks too.
        /// </summary>
        internal virtual void attack_apply(Game_Battler attacker)
        {
            item_apply(attacker, Globals.data_skills[attacker.attack_skill_id]);
        }

        /// <summary>
        /// Rolls run in order: used from item_test, missed only if used, evaded only if not missed.
        /// Damage is skipped for items with no damage, but effects and the user effect still run on
        /// a hit. make_damage_value and execute_damage reach this through the popup wrappers.
        /// </summary>
        internal virtual void game_battler_item_apply_abe(Game_Battler user, RPG.UsableItem item)
        {
            result.clear();
            result.used = item_test(user, item);
            result.missed = result.used && GM.rand() >= item_hit(user, item);
            result.evaded = !result.missed && GM.rand() < item_eva(user, item);
            if (result.hit)
            {
                if (!item.damage.none)
                {
                    result.critical = GM.rand() < item_cri(user, item);
                    make_damage_value(user, item);
                    execute_damage(user);
                }
                foreach (RPG.UsableItem.Effect effect in item.effects)
                    item_effect_apply(user, item, effect);
                item_user_effect(user, item);
            }
        }

        /// <summary>
        /// Recovery effects count when the gauge is not full or a negative value would take from
        /// it. Learning a skill needs an actor that does not know it yet; codes not listed, such as
        /// TP gain, always count.
        /// </summary>
        internal virtual bool item_effect_test(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            switch (effect.code)
            {
                case EFFECT_RECOVER_HP:
                    return hp < mhp || effect.value1 < 0f || effect.value2 < 0f;
                case EFFECT_RECOVER_MP:
                    return mp < mmp || effect.value1 < 0f || effect.value2 < 0f;
                case EFFECT_ADD_STATE:
                    return !state(effect.data_id);
                case EFFECT_REMOVE_STATE:
                    return state(effect.data_id);
                case EFFECT_ADD_BUFF:
                    return !buff_max(effect.data_id);
                case EFFECT_ADD_DEBUFF:
                    return !debuff_max(effect.data_id);
                case EFFECT_REMOVE_BUFF:
                    return buff(effect.data_id);
                case EFFECT_REMOVE_DEBUFF:
                    return debuff(effect.data_id);
                case EFFECT_LEARN_SKILL:
                    return actor != null && !(this as Game_Actor).skills.Contains(Globals.data_skills[effect.data_id]);
                default:
                    return true;
            }
        }

        internal virtual bool skill_learn(RPG.Skill skill)
        {
            return false;
        }

        /// <summary>
        /// Recovery and TP gain go through the popup wrappers; codes not listed are ignored.
        /// </summary>
        internal virtual void item_effect_apply(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            switch (effect.code)
            {
                case EFFECT_RECOVER_HP: item_effect_recover_hp(user, item, effect); break;
                case EFFECT_RECOVER_MP: item_effect_recover_mp(user, item, effect); break;
                case EFFECT_GAIN_TP: item_effect_gain_tp(user, item, effect); break;
                case EFFECT_ADD_STATE: item_effect_add_state(user, item, effect); break;
                case EFFECT_REMOVE_STATE: item_effect_remove_state(user, item, effect); break;
                case EFFECT_ADD_BUFF: item_effect_add_buff(user, item, effect); break;
                case EFFECT_ADD_DEBUFF: item_effect_add_debuff(user, item, effect); break;
                case EFFECT_REMOVE_BUFF: item_effect_remove_buff(user, item, effect); break;
                case EFFECT_REMOVE_DEBUFF: item_effect_remove_debuff(user, item, effect); break;
                case EFFECT_SPECIAL: item_effect_special(user, item, effect); break;
                case EFFECT_GROW: item_effect_grow(user, item, effect); break;
                case EFFECT_LEARN_SKILL: item_effect_learn_skill(user, item, effect); break;
                case EFFECT_COMMON_EVENT: item_effect_common_event(user, item); break;
            }
        }

        /// <summary>
        /// value = (mhp × value1 + value2) × rec, times the user's pha for items. E.g. mhp 500,
        /// value1 0.1, value2 50, rec 1 heals 100 and lowers hp_damage by 100. Success is set even
        /// when the amount is 0, unlike MP and TP.
        /// </summary>
        internal virtual void game_battler_item_effect_recover_hp_abe(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            float value = (mhp * effect.value1 + effect.value2) * rec;
            if (item is RPG.Item) value *= user.pha;
            int amount = (int)value;
            result.hp_damage -= amount;
            result.success = true;
            hp += amount;
        }

        internal virtual void game_battler_item_effect_recover_mp_abe(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            float value = (mmp * effect.value1 + effect.value2) * rec;
            if (item is RPG.Item) value *= user.pha;
            int amount = (int)value;
            result.mp_damage -= amount;
            if (amount != 0) result.success = true;
            mp += amount;
        }

        internal virtual void game_battler_item_effect_gain_tp_abe(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            int value = (int)effect.value1;
            result.tp_damage -= value;
            if (value != 0) result.success = true;
            tp += value;
        }

        /// <summary>
        /// data_id 0 applies the user's attack states; any other id applies that single state.
        /// </summary>
        internal virtual void item_effect_add_state(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            if (effect.data_id == 0)
            {
                item_effect_add_state_attack(user, item, effect);
                return;
            }
            item_effect_add_state_normal(user, item, effect);
        }

        /// <summary>
        /// For each attack state, chance = value1 × this battler's state rate × the user's
        /// attack-state rate × luck rate, rolled separately.
        /// </summary>
        internal virtual void item_effect_add_state_attack(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            foreach (int state_id in user.atk_states)
            {
                float chance = effect.value1;
                chance *= state_rate(state_id);
                chance *= user.atk_states_rate(state_id);
                chance *= luk_effect_rate(user);
                if (GM.rand() < chance)
                {
                    add_state(state_id);
                    result.success = true;
                }
            }
        }

        /// <summary>
        /// State rate and luck only scale the chance against an opposing battler; allies roll
        /// against value1 alone.
        /// </summary>
        internal virtual void item_effect_add_state_normal(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            float chance = effect.value1;
            if (opposite(user)) chance *= state_rate(effect.data_id);
            if (opposite(user)) chance *= luk_effect_rate(user);
            if (GM.rand() < chance)
            {
                add_state(effect.data_id);
                result.success = true;
            }
        }

        internal virtual void item_effect_remove_state(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            float chance = effect.value1;
            if (GM.rand() < chance)
            {
                remove_state(effect.data_id);
                result.success = true;
            }
        }

        internal virtual void item_effect_add_buff(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            add_buff(effect.data_id, (int)effect.value1);
            result.success = true;
        }

        /// <summary>
        /// Unlike buffs, debuffs roll against debuff_rate × luck rate.
        /// </summary>
        internal virtual void item_effect_add_debuff(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            float chance = debuff_rate(effect.data_id) * luk_effect_rate(user);
            if (GM.rand() < chance)
            {
                add_debuff(effect.data_id, (int)effect.value1);
                result.success = true;
            }
        }

        /// <summary>
        /// Reports success even when no buff was present.
        /// </summary>
        internal virtual void item_effect_remove_buff(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            if (_buffs[effect.data_id] > 0) remove_buff(effect.data_id);
            result.success = true;
        }

        internal virtual void item_effect_remove_debuff(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            if (_buffs[effect.data_id] < 0) remove_buff(effect.data_id);
            result.success = true;
        }

        internal virtual void item_effect_special(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            if (effect.data_id == SPECIAL_EFFECT_ESCAPE) escape();
            result.success = true;
        }

        internal virtual void item_effect_grow(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            add_param(effect.data_id, (int)effect.value1);
            result.success = true;
        }

        internal virtual void item_effect_learn_skill(Game_Battler user, RPG.UsableItem item, RPG.UsableItem.Effect effect)
        {
            if (actor != null) learn_skill(effect.data_id);
            result.success = true;
        }

        internal virtual void item_effect_common_event(Game_Battler user, RPG.UsableItem item)
        {
        }

        internal virtual void game_battler_item_user_effect_abe(Game_Battler user, RPG.UsableItem item)
        {
            user.tp += item.tp_gain * user.tcr;
        }

        /// <summary>
        /// 1 + (user luk − target luk) / 1000, never below 0; user 60 against target 40 gives 1.02.
        /// </summary>
        internal virtual float luk_effect_rate(Game_Battler user)
        {
            return Math.Max(1f + (user.luk - luk) * 0.001f, 0f);
        }

        /// <summary>
        /// True when exactly one of the two battlers has an actor.
        /// </summary>
        internal virtual bool opposite(Game_Battler battler)
        {
            return (actor != null) != (battler.actor != null);
        }

        internal virtual void perform_map_damage_effect()
        {
        }

        internal virtual void init_tp()
        {
            tp = GM.rand() * 25f;
        }

        internal virtual void clear_tp()
        {
            tp = 0f;
        }

        /// <summary>
        /// 50 × damage_rate × tcr, truncated; 100 damage against mhp 400 with tcr 1 adds 12.
        /// </summary>
        internal virtual void charge_tp_by_damage(float damage_rate)
        {
            tp += (int)(50f * damage_rate * tcr);
        }

        /// <summary>
        /// A negative hrg gives positive damage capped by max_slip_damage; a positive hrg gives a
        /// negative value, which Math.Min keeps, so the battler heals.
        /// </summary>
        internal virtual void regenerate_hp()
        {
            int damage = -(int)(mhp * hrg);
            if (Globals.game_party.in_battle && damage > 0) perform_map_damage_effect();
            result.hp_damage = Math.Min(damage, max_slip_damage);
            hp -= result.hp_damage;
        }

        /// <summary>
        /// Without slip death, slip damage leaves at least 1 hp: hp 30 allows 29, and hp 0 allows
        /// 0.
        /// </summary>
        internal virtual int max_slip_damage
        {
            get
            {
                if (!Globals.data_system.opt_slip_death) return Math.Max(hp - 1, 0);
                return hp;
            }
        }

        internal virtual void regenerate_mp()
        {
            result.mp_damage = -(int)(mmp * mrg);
            mp -= result.mp_damage;
        }

        internal virtual void regenerate_tp()
        {
            tp += (int)(100f * trg);
        }

        internal virtual void game_battler_regenerate_all_abe()
        {
            if (alive)
            {
                regenerate_hp();
                regenerate_mp();
                regenerate_tp();
            }
        }

        internal virtual void on_battle_start()
        {
            if (!preserve_tp) init_tp();
        }

        /// <summary>
        /// Timing 1 states at zero turns and expired buffs are removed; the wrapper then restores
        /// any copied action queue.
        /// </summary>
        internal virtual void game_battler_on_action_end_ace()
        {
            result.clear();
            remove_states_auto(1);
            remove_buffs_auto();
        }

        /// <summary>
        /// result is cleared first, so it holds only regeneration numbers for the wrapper's popups.
        /// Counters drop before timing 2 removal, so a state with 1 turn left goes at this turn
        /// end.
        /// </summary>
        internal virtual void on_turn_end()
        {
            result.clear();
            regenerate_all();
            update_state_turns();
            update_buff_turns();
            remove_states_auto(2);
        }

        /// <summary>
        /// Drops battle-only states, all buffs and the queue, resets TP unless preserved, and makes
        /// the battler visible again.
        /// </summary>
        internal virtual void game_battler_on_battle_end_ace()
        {
            result.clear();
            remove_battle_states();
            remove_all_buffs();
            clear_actions();
            if (!preserve_tp) clear_tp();
            appear();
        }

        internal virtual void on_damage(int value)
        {
            remove_states_by_damage();
            charge_tp_by_damage((float)value / mhp);
        }

        internal virtual void perform_collapse_effect()
        {
        }

        internal virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal virtual int index
        {
            get { return -1; }
        }

        internal virtual void learn_skill(int s)
        {
        }

        internal virtual bool use_sprite
        {
            get { return false; }
        }

        internal virtual int screen_z
        {
            get { return 100; }
        }

        internal virtual void perform_damage_effect()
        {
        }

        /// <summary>
        /// binary_write runs binary_write_ep, then binary_write_be, then this. Field order must
        /// match binary_read_yce exactly; a new field needs the same position in both.
        /// </summary>
        public void binary_write_yce (System.IO.BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(action_times);
            bw.Write(speed);
            bw.Write(last_target_index);
            bw.Write(animation_id);
            bw.Write(animation_mirror);
            bw.Write((int)sprite_effect_type);
            bw.Write(_name);
            bw.Write(screen_x);
            bw.Write(screen_y);
        }
        public void binary_read_yce (System.IO.BinaryReader br)
        {
            base.binary_read(br);
            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            action_times = br.ReadInt32();
            speed = br.ReadSingle();
            last_target_index = br.ReadInt32();
            animation_id = br.ReadInt32();
            animation_mirror = br.ReadBoolean();
            sprite_effect_type = (SpriteEffectType)br.ReadInt32();
            _name = br.ReadString();
            screen_x = br.ReadInt32();
            screen_y = br.ReadInt32();

        }

        /// <summary>
        /// The hp setter and can_collapse_qm use members of sprite on non-actor battlers, so those
        /// paths rely on a subclass returning a sprite.
        /// </summary>
        internal virtual Sprite_Battler sprite
        {
            get{return null;}
        }
    }
}
