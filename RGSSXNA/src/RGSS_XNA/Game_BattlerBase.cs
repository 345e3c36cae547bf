/*
 * Models the stat core of a battle participant: it derives parameters, rates and permissions from
 * the features carried by its states, and keeps HP, MP and TP within range. Nearly every query
 * funnels through all_features, which collects features from feature_objects (here just the
 * states; subclasses can add more), then filters them by code and combines them by product, sum or
 * set. Writes to HP, MP and parameter bonuses call refresh, which erases resisted states, clamps
 * HP and MP, and toggles the death state through overridable hooks. A second layer builds battle
 * popups from the current action result, state changes and element rates, queuing them only while
 * a battle scene is active. The raw fields are saved and loaded by a fixed-order binary writer and
 * reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
	// Game_BattlerBase
	public abstract class Game_BattlerBase : RubyObject
	{
		// Feature Codes
		const int FEATURE_ELEMENT_RATE = 11;
		/// <summary>
		/// Each FEATURE_ constant is matched against a feature's code in features() and
		/// features_with_id(); the data_id of a matching feature then picks the parameter, element,
		/// state or type it applies to.
		/// </summary>
		const int FEATURE_DEBUFF_RATE = 12;
		const int FEATURE_STATE_RATE = 13;
		const int FEATURE_STATE_RESIST = 14;
		const int FEATURE_PARAM = 21;
		const int FEATURE_XPARAM = 22;
		const int FEATURE_SPARAM = 23;
		const int FEATURE_ATK_ELEMENT = 31;
		const int FEATURE_ATK_STATE = 32;
		const int FEATURE_ATK_SPEED = 33;
		const int FEATURE_ATK_TIMES = 34;
		const int FEATURE_STYPE_ADD = 41;
		const int FEATURE_STYPE_SEAL = 42;
		const int FEATURE_SKILL_ADD = 43;
		const int FEATURE_SKILL_SEAL = 44;
		const int FEATURE_EQUIP_WTYPE = 51;
		const int FEATURE_EQUIP_ATYPE = 52;
		const int FEATURE_EQUIP_FIX = 53;
		const int FEATURE_EQUIP_SEAL = 54;
		const int FEATURE_SLOT_TYPE = 55;
		const int FEATURE_ACTION_PLUS = 61;
		const int FEATURE_SPECIAL_FLAG = 62;
		const int FEATURE_COLLAPSE_TYPE = 63;
		const int FEATURE_PARTY_ABILITY = 64;

		// Special Flag Constants
		const int FLAG_ID_AUTO_BATTLE = 0;
		/// <summary>
		/// These flag ids are compared with the data_id of FEATURE_SPECIAL_FLAG features in
		/// special_flag().
		/// </summary>
		const int FLAG_ID_GUARD = 1;
		const int FLAG_ID_SUBSTITUTE = 2;
		const int FLAG_ID_PRESERVE_TP = 3;

		// Buff Icon Constants
		const int ICON_BUFF_START = 64;
		/// <summary>
		/// Icons form rows of 8, one column per parameter id: buffs start at 64 and debuffs at 80,
		/// with one row per buff level (see buff_icon_index).
		/// </summary>
		const int ICON_DEBUFF_START = 80;

		/// <summary>
		/// HP and MP are stored raw; refresh clamps them to 0..mhp and 0..mmp, so assigning these
		/// fields directly skips that clamp.
		/// </summary>
		public int _hp = 0;
		public int _mp = 0;
		public float _tp = 0.0f;
		public bool _hidden = false;
		/// <summary>
		/// Flat bonus per parameter id 0–7, added before rates and buffs in param();
		/// clear_param_plus sizes it to 8 so indexing by id is valid.
		/// </summary>
		public RList<int> _param_plus = new RList<int>();
		public RList<int> _states = new RList<int>();
		/// <summary>
		/// Keyed by state id; erase entries through game_battlerbase_erase_state_abe so _states and
		/// both maps stay in step.
		/// </summary>
		public SDictionary<int, int> _state_turns = new SDictionary<int, int>();
		public SDictionary<int, int> _state_steps = new SDictionary<int, int>();

		/// <summary>
		/// Buff level per parameter id, one of 8 slots; positive levels are buffs, negative are
		/// debuffs, and each step is worth 25% in param_buff_rate.
		/// </summary>
		public RList<int> _buffs = new RList<int>();
		public RList<int> _buff_turns = new RList<int>();

		/// <summary>
		/// Stays null until the first popup is queued, so readers must check for null.
		/// </summary>
		internal RList<Game_Popup> popups;

		/// <summary>
		/// Holds the outcome of the latest action taken against this battler; the popup builders
		/// read it, and make_damage_popups clears its damage values.
		/// </summary>
		internal Game_ActionResult result = new Game_ActionResult(null);

		/// <summary>
		/// Resets run through the clear_ methods so that _param_plus and _buffs get their 8 zero
		/// slots before any param() call indexes them.
		/// </summary>
		public Game_BattlerBase()
		{
			_tp = 0;
			_hp = _mp = 0;
			_hidden = false;
			clear_param_plus();
			clear_states();
			clear_buffs();
		}

		#region Basic

		/// <summary>
		/// The eight base parameters are ids 0–7 of param(), and each is clamped by param_min and
		/// param_max, so mhp is at least 1.
		/// </summary>
		public int mhp
		{
			get
			{
				return param(0);
			}
		}

		public int mmp
		{
			get
			{
				return param(1);
			}
		}

		public int atk
		{
			get
			{
				return param(2);
			}
		}

		public int def
		{
			get
			{
				return param(3);
			}
		}

		public int mat
		{
			get
			{
				return param(4);
			}
		}

		public int mdf
		{
			get
			{
				return param(5);
			}
		}

		public int agi
		{
			get
			{
				return param(6);
			}
		}

		public int luk
		{
			get
			{
				return param(7);
			}
		}

		/// <summary>
		/// The ex-parameters are xparam ids 0–9, each the sum of matching feature values, so with
		/// no features they are 0.
		/// </summary>
		internal float hit
		{
			get
			{
				return xparam(0);
			}
		}

		internal float eva
		{
			get
			{
				return xparam(1);
			}
		}

		internal float cri
		{
			get
			{
				return xparam(2);
			}
		}

		internal float cev
		{
			get
			{
				return xparam(3);
			}
		}

		internal float mev
		{
			get
			{
				return xparam(4);
			}
		}

		internal float mrf
		{
			get
			{
				return xparam(5);
			}
		}

		internal float cnt
		{
			get
			{
				return xparam(6);
			}
		}

		internal float hrg
		{
			get
			{
				return xparam(7);
			}
		}

		internal float mrg
		{
			get
			{
				return xparam(8);
			}
		}

		internal float trg
		{
			get
			{
				return xparam(9);
			}
		}

		/// <summary>
		/// The sp-parameters are sparam ids 0–9, each the product of matching feature values, so
		/// with no features they are 1.
		/// </summary>
		internal float tgr
		{
			get
			{
				return sparam(0);
			}
		}

		internal float grd
		{
			get
			{
				return sparam(1);
			}
		}

		internal float rec
		{
			get
			{
				return sparam(2);
			}
		}

		internal float pha
		{
			get
			{
				return sparam(3);
			}
		}

		internal float mcr
		{
			get
			{
				return sparam(4);
			}
		}

		internal float tcr
		{
			get
			{
				return sparam(5);
			}
		}

		internal float pdr
		{
			get
			{
				return sparam(6);
			}
		}

		internal float mdr
		{
			get
			{
				return sparam(7);
			}
		}

		internal float fdr
		{
			get
			{
				return sparam(8);
			}
		}

		internal float exr
		{
			get
			{
				return sparam(9);
			}
		}

		internal virtual void clear_param_plus()
		{
			// Eight zeros, one per base parameter id; add_param and param_plus index this list
			// directly.
			_param_plus = new RList<int>() { 0, 0, 0, 0, 0, 0, 0, 0 };
		}

		//--------------------------------------------------------------------------
		// * Clear State Information
		//--------------------------------------------------------------------------
		internal virtual void clear_states()
		{
			// Fresh empty collections for state ids, turn counts and step counts.
			_states = new RList<int>();
			_state_turns = new SDictionary<int, int>();
			_state_steps = new SDictionary<int, int>();
		}

		// Game_BattlerBase erase_state alias
		internal virtual void game_battlerbase_erase_state_abe(int state_id)
		{
			// Removes the id from all three collections at once; if the id is absent, nothing
			// changes.
			_states.Remove(state_id);
			_state_turns.Remove(state_id);
			_state_steps.Remove(state_id);
		}

		internal virtual void clear_buffs()
		{
			// Levels reset to 0 for all 8 parameters, giving a buff rate of 1.0 each; turn counts
			// start empty.
			_buffs = new RList<int>() { 0, 0, 0, 0, 0, 0, 0, 0 };
			_buff_turns = new RList<int>();
		}

		//--------------------------------------------------------------------------
		// * Get State Information
		//--------------------------------------------------------------------------
		internal virtual bool state(int state_id)
		{
			// A linear search of the active state ids.
			return _states.Contains(state_id);
		}

		internal virtual bool death_state
		{
			get
			{
				// Asks whether death_state_id is among the active states; the hidden check lives
				// in dead and alive.
				return state(death_state_id);
			}
		}

		internal virtual int death_state_id
		{
			get
			{
				// State id 1 is treated as death; refresh adds and removes it through this
				// property, so overriding it changes which state HP 0 triggers.
				return 1;
			}
		}

		internal virtual RList<State> states
		{
			get
			{
				// Maps each stored id to its database entry, in the current order of _states, so
				// sort_states decides what callers see first.
				RList<State> result = new RList<State>();
				foreach (int id in _states)
				{
					result.Add(Globals.data_states[id]);
				}
				return result;
			}
		}

		internal virtual RList<int> state_icons
		{
			get
			{
				RList<int> result = new RList<int>();
				foreach (State state in states)
				{
					// States with icon index 0 add no icon, so this list can be shorter than
					// states.
					if (state.icon_index != 0) result.Add(state.icon_index);
				}
				return result;
			}
		}

		internal virtual RList<int> buff_icons
		{
			get
			{
				RList<int> result = new RList<int>();
				// Walks all 8 buff slots and emits one icon for each slot whose level is not 0, in
				// parameter-id order.
				for (int i = 0; i < _buffs.Count; i++)
				{
					int param_buff_level = _buffs[i];
					if (param_buff_level != 0)
						result.push(buff_icon_index(param_buff_level, i));
				}
				return result;
			}
		}

		internal virtual int buff_icon_index(int buff_level, int param_id)
		{
			if (buff_level > 0)
			{
				// Example: level 2 on parameter 2 gives 64 + (2-1)*8 + 2 = 74; level 1 on
				// parameter 0 gives 64.
				return ICON_BUFF_START + (buff_level - 1) * 8 + param_id;
			}
			else if (buff_level < 0)
			{
				// Debuff levels are negated first. Example: level -1 on parameter 6 gives 80 + 0*8
				// + 6 = 86. Level 0 falls through to 0.
				return ICON_DEBUFF_START + (-buff_level - 1) * 8 + param_id;
			}
			return 0;
		}

		//--------------------------------------------------------------------------
		// * Gain Feature Information
		//--------------------------------------------------------------------------
		internal virtual RList<BaseItem> feature_objects
		{
			get
			{
				// Only states supply features here; subclasses can override this to add equipment
				// or class objects, and every feature query picks them up.
				return states.Collect((State s) => { return (BaseItem)s; });
			}
		}

		internal virtual RList<BaseItem.Feature> all_features
		{
			get
			{
				// Concatenates the feature lists of every non-null object, keeping duplicates, so
				// two sources of the same feature count twice in the sums and products.
				RList<BaseItem.Feature> result = new RList<BaseItem.Feature>();
				foreach (BaseItem obj in feature_objects)
				{
					if (obj != null)
					{
						result.AddRange(obj.features);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Rebuilds all_features on every call, so each stat read rescans every feature object.
		/// </summary>
		internal virtual RList<BaseItem.Feature> features(int code)
		{
			RList<BaseItem.Feature> result = new RList<BaseItem.Feature>();
			foreach(BaseItem.Feature i in all_features)
			{
				if (i.code == code) result.Add(i);
			}
			return result;
		}

		internal virtual RList<BaseItem.Feature> features_with_id(int code, int id)
		{
			RList<BaseItem.Feature> result = new RList<BaseItem.Feature>();
			// Requires both code and data_id to match; for example, code FEATURE_PARAM with id 2
			// picks only the attack-rate features.
			foreach (BaseItem.Feature i in all_features)
			{
				if (i.code == code && i.data_id == id) result.Add(i);
			}
			return result;
		}

		internal virtual float features_pi(int code, int id)
		{
			// Starts at 1, the neutral product. Example: two features with value 1.5 and 0.8 give
			// 1.2; none gives 1.
			float result = 1;
			foreach (BaseItem.Feature i in features_with_id(code, id))
			{
				result *= i.value;
			}
			return result;
		}

		internal virtual float features_sum(int code, int id)
		{
			// Starts at 0, the neutral sum. Example: hit features of 0.95 and 0.05 give 1.0.
			float result = 0;
			foreach (BaseItem.Feature i in features_with_id(code, id))
			{
				result += i.value;
			}
			return result;
		}

		internal virtual float features_sum_all(int code)
		{
			// Sums every feature with this code, whatever its data_id.
			float result = 0;
			foreach (BaseItem.Feature i in features(code))
			{
				result += i.value;
			}
			return result;
		}

		internal virtual RList<int> features_set(int code)
		{
			// Collects distinct data_ids in first-seen order; membership tests on the result
			// answer the seal, resist and equip queries.
			RList<int> result = new RList<int>();
			foreach (BaseItem.Feature i in features(code))
			{
				if (!result.Contains(i.data_id))
				{
					result.Add(i.data_id);
				}
			}
			return result;
		}

		//--------------------------------------------------------------------------
		// * Get Parameters
		//--------------------------------------------------------------------------
		internal virtual int param(int param_id)
		{
			// Example for atk: base 100 + plus 10 = 110; param rate 1.5 and buff level 1 (1.25)
			// give 206.25, which is below max 999 and above min 1, and the int cast truncates it
			// to 206.
			float value = param_base(param_id) + param_plus(param_id);
			value *= param_rate(param_id) * param_buff_rate(param_id);
			return (int)Math.Max(Math.Min(value, param_max(param_id)), param_min(param_id));
		}

		internal virtual int param_base(int param_id)
		{
			// Returns 0 here, so only _param_plus contributes until a subclass supplies base
			// values.
			return 0;
		}

		internal virtual int param_plus(int param_id)
		{
			return _param_plus[param_id];
		}

		internal virtual int param_min(int param_id)
		{
			// Max MP alone may reach 0; every other parameter is floored at 1, which keeps mhp
			// nonzero for hp_rate.
			if (param_id == 1)
				return 0;
			else
			{
				return 1;
			}
		}

		internal virtual int param_max(int param_id)
		{
			// Caps are 999999 for max HP, 9999 for max MP and 999 for the rest.
			if (param_id == 0) // MHP
				return 999999;
			else if (param_id == 1) // MMP
				return 9999;
			else
			{
				return 999;
			}
		}

		internal virtual float param_rate(int param_id)
		{
			// Product of all FEATURE_PARAM values for this id; 1 when there are none.
			return features_pi(FEATURE_PARAM, param_id);
		}

		internal virtual float param_buff_rate(int param_id)
		{
			// Each level adds or removes 25%: level 2 gives 1.5, level -2 gives 0.5.
			return _buffs[param_id] * 0.25f + 1.0f;
		}

		//--------------------------------------------------------------------------
		// * Get Ex-Parameters
		//--------------------------------------------------------------------------
		internal virtual float xparam(int xparam_id)
		{
			// Additive: hit, evasion and the other rates are plain sums of the feature values for
			// this id.
			return features_sum(FEATURE_XPARAM, xparam_id);
		}

		//--------------------------------------------------------------------------
		// * Get Sp-Parameters
		//--------------------------------------------------------------------------
		internal virtual float sparam(int sparam_id)
		{
			// Multiplicative: sp-parameters compound, so two 0.5 MP-cost features give 0.25.
			return features_pi(FEATURE_SPARAM, sparam_id);
		}

		//--------------------------------------------------------------------------
		// * Get Element Correction Value
		//--------------------------------------------------------------------------
		internal virtual float element_rate(int element_id)
		{
			// Product of the element-rate features for this element; make_rate_popup takes a rate
			// like this and picks weakness, immunity, absorption or resistance.
			return features_pi(FEATURE_ELEMENT_RATE, element_id);
		}

		//--------------------------------------------------------------------------
		// * Get Debuff Rate
		//--------------------------------------------------------------------------
		internal virtual float debuff_rate(int param_id)
		{
			return features_pi(FEATURE_DEBUFF_RATE, param_id);
		}

		//--------------------------------------------------------------------------
		// * Get State Effectiveness
		//--------------------------------------------------------------------------
		internal virtual float state_rate(int state_id)
		{
			return features_pi(FEATURE_STATE_RATE, state_id);
		}

		//--------------------------------------------------------------------------
		// * Get State Nullification
		//--------------------------------------------------------------------------
		internal virtual RList<int> state_resist_set
		{
			get
			{
				// Rebuilt from the features on each read; refresh erases every id in this set.
				return features_set(FEATURE_STATE_RESIST);
			}
		}

		internal virtual bool state_resist(int state_id)
		{
			return state_resist_set.Contains(state_id);
		}

		//--------------------------------------------------------------------------
		// * Get Element Attack
		//--------------------------------------------------------------------------
		internal virtual RList<int> atk_elements
		{
			get
			{
				return features_set(FEATURE_ATK_ELEMENT);
			}
		}

		//--------------------------------------------------------------------------
		// * Get State Attack
		//--------------------------------------------------------------------------
		internal virtual RList<int> atk_states
		{
			get
			{
				// Lists the distinct state ids that attacks add; atk_states_rate gives the summed
				// chance for one id.
				RList<int> result = features_set(FEATURE_ATK_STATE);
				return result;
			}
		}

		internal virtual float atk_states_rate(int state_id)
		{
			// Sums the values of all attack-state features for this state id.
			return features_sum(FEATURE_ATK_STATE, state_id);
		}

		internal virtual float atk_speed
		{
			get
			{
				// Sum over every FEATURE_ATK_SPEED value, whatever the data_id.
				return features_sum_all(FEATURE_ATK_SPEED);
			}
		}

		internal virtual float atk_times_add
		{
			get
			{
				// Floored at 0, so negative attack-count features cannot lower the count below its
				// base.
				return Math.Max(features_sum_all(FEATURE_ATK_TIMES), 0);
			}
		}

		internal virtual RList<int> added_skill_types
		{
			get
			{
				return features_set(FEATURE_STYPE_ADD);
			}
		}

		internal virtual bool skill_type_sealed(int stype_id)
		{
			// True if any feature seals this skill type; skill_conditions_met uses it.
			return features_set(FEATURE_STYPE_SEAL).Contains(stype_id);
		}

		internal virtual RList<int> added_skills
		{
			get
			{
				return features_set(FEATURE_SKILL_ADD);
			}
		}

		internal virtual bool skill_sealed(int skill_id)
		{
			// True if any feature seals this skill id.
			return features_set(FEATURE_SKILL_SEAL).Contains(skill_id);
		}

		internal virtual bool equip_wtype_ok(int wtype_id)
		{
			// Weapon types are allowed only when some feature grants them; with no features
			// nothing is equippable.
			return features_set(FEATURE_EQUIP_WTYPE).Contains(wtype_id);
		}

		internal virtual bool equip_atype_ok(int atype_id)
		{
			// Armor types likewise need a granting feature.
			return features_set(FEATURE_EQUIP_ATYPE).Contains(atype_id);
		}

		internal virtual bool equip_type_fixed(int etype_id)
		{
			// A fixed equip type is one listed by any FEATURE_EQUIP_FIX feature.
			return features_set(FEATURE_EQUIP_FIX).Contains(etype_id);
		}

		internal virtual bool equip_type_sealed(int etype_id)
		{
			// equippable checks this before the weapon and armor type tests.
			return features_set(FEATURE_EQUIP_SEAL).Contains(etype_id);
		}

		internal virtual int slot_type
		{
			get
			{
				// The highest slot-type data_id among the features decides the slot layout.
				return features_set(FEATURE_SLOT_TYPE).max();
			}
		}

		internal virtual bool dual_wield
		{
			get
			{
				// Slot type 1 means dual wield.
				return slot_type == 1;
			}
		}

		internal virtual RList<float> action_plus_set
		{
			get
			{
				// The list holds one rate per extra-action feature, in feature order.
				RList<float> result = new RList<float>();
				// Each feature adds one entry holding its rate. Duplicates are kept, one per source.
				foreach (var fa in features(FEATURE_ACTION_PLUS))
				{
					result.Add(fa.value);
				}
				return result;
			}
		}

		internal virtual bool special_flag(int flag_id)
		{
			// Scans for any special-flag feature whose data_id equals flag_id and stops at the
			// first match.
			foreach(BaseItem.Feature fa in features(FEATURE_SPECIAL_FLAG))
			{
				if (fa.data_id == flag_id) return true;
			}
			return false;
		}

		internal virtual int collapse_type
		{
			get
			{
				// The highest collapse-type id among the features wins.
				return features_set(FEATURE_COLLAPSE_TYPE).max();
			}
		}

		internal virtual bool party_ability(int ability_id)
		{
			// Same scan as special_flag, over party-ability features.
			foreach (BaseItem.Feature fa in features(FEATURE_PARTY_ABILITY))
			{
				if (fa.data_id == ability_id) return true;
			}
			return false;
		}

		//--------------------------------------------------------------------------
		// * Determine Auto Battle (Added to Game_BattlerBase)
		//--------------------------------------------------------------------------
		[Alias("game_battlerbase_auto_battle_cab", "auto_battle_qm")]
		internal virtual bool auto_battle
		{
			get
			{
				// Three sources are checked in order: continuous auto battle, secondary auto
				// battle, then the battler's own auto-battle flag; any one of them makes this
				// true.
				if (continuous_autobattle_qm()) return true;
				if (secondary_auto_battle_qm()) return true;
				return game_battlerbase_auto_battle_cab;
			}
		}

		internal bool continuous_autobattle_qm()
		{
			// No game_temp during load
			if (!(this is Game_Actor)) return false;

			// The continuous setting lives in the shared game_temp, so it applies to every actor
			// at once.
			return Globals.game_temp.continous_autobattle;
		}

		internal bool secondary_auto_battle_qm()
		{
			// This is sketchy, as Game_Actor may change
			if (!(this is Game_Actor)) return false;
			// Currently, no way to determine secondary battle unit
			bool ENABLE_SECONDARY_AUTOBATTLE = false;
			// Requires both party index 0 and the local switch, which is set to false just above.
			return (this as Game_Battler).index == 0 && ENABLE_SECONDARY_AUTOBATTLE;
		}

		// Game_BattlerBase auto battle alias
		internal virtual bool game_battlerbase_auto_battle_cab
		{
			get
			{
				// Reads the auto-battle special flag from the battler's own features.
				return special_flag(FLAG_ID_AUTO_BATTLE);
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Guard
		//--------------------------------------------------------------------------
		internal virtual bool guard
		{
			get
			{
				// A guard flag counts only while the battler can move, so a restriction of 4 or
				// more or being hidden cancels it.
				return special_flag(FLAG_ID_GUARD) && movable;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Substitute
		//--------------------------------------------------------------------------
		internal virtual bool substitute
		{
			get
			{
				// Substitution likewise needs the battler to be movable.
				return special_flag(FLAG_ID_SUBSTITUTE) && movable;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Preservation of TP
		//--------------------------------------------------------------------------
		internal virtual bool preserve_tp
		{
			get
			{
				// Unlike guard and substitute, this flag does not depend on movability.
				return special_flag(FLAG_ID_PRESERVE_TP);
			}
		}

		#endregion

		//--------------------------------------------------------------------------
		// * Set Parameter Change Value
		//--------------------------------------------------------------------------
		internal virtual void add_param(int param_id, int value)
		{
			// Refresh follows the change so that a lowered max HP or MP pulls current HP and MP
			// down at once.
			_param_plus[param_id] += value;
			refresh();
		}

		//--------------------------------------------------------------------------
		// * Alter HP
		//--------------------------------------------------------------------------
		internal virtual int game_battlerbase_hpequals_ehpb
		{
			get
			{
				return _hp;
			}
			set
			{
				// Stores the raw value first; refresh then clamps it to 0..mhp and applies the
				// death-state hook.
				_hp = value;
				refresh();
			}
		}

		//--------------------------------------------------------------------------
		// * Alter MP
		//--------------------------------------------------------------------------
		internal virtual int mp
		{
			get
			{
				return _mp;
			}
			set
			{
				// Refresh clamps MP to 0..mmp, so a cost larger than the pool leaves 0, not a
				// negative value.
				_mp = value;
				refresh();
			}
		}

		//--------------------------------------------------------------------------
		// * Alter HP
		//    enable_death : Whether to allow death
		//--------------------------------------------------------------------------
		internal virtual void change_hp(int value, bool enable_death)
		{
			// When death is not allowed, any change that would bring HP to 0 or below leaves
			// exactly 1 HP, even if HP started higher. Setting HP refreshes, so 0 HP adds the
			// death state.
			if (!enable_death && _hp + value <= 0)
			{
				// Example: HP 30 and value -50 with death disabled set HP to 1; with death enabled
				// HP becomes -20, and refresh clamps it to 0.
				game_battlerbase_hpequals_ehpb = 1;
			}
			else
			{
				// Reads the current HP through the getter and writes the sum back through the
				// setter, so refresh runs once.
				game_battlerbase_hpequals_ehpb += value;
			}
		}

		//--------------------------------------------------------------------------
		// * Alter TP
		//--------------------------------------------------------------------------
		internal virtual float tp
		{
			get
			{
				return _tp;
			}
			set
			{
				// Clamped to 0..max_tp: setting 120 stores 100 and setting -5 stores 0. No refresh
				// is called.
				_tp = Math.Max(Math.Min(value, max_tp), 0);
			}
		}

		//--------------------------------------------------------------------------
		// * Get Maximum TP Value
		//--------------------------------------------------------------------------
		internal virtual int max_tp
		{
			get
			{
				// max_tp is overridable and caps the tp setter.
				return 100;
			}
		}

		// Game_BattlerBase EnoHPB's refresh alias
		internal virtual void game_battlerbase_refresh_ehpb()
		{
			// Erase resisted states
			foreach(int state_id in state_resist_set)
			{
				// Resisted states go first, because mhp and mmp below are derived from the states'
				// features and must not include states that are about to be removed.
				erase_state(state_id);
			}

			// Force HP, MP Values into Range
			_hp = Math.Max(Math.Min(_hp, mhp), 0);
			// Clamping uses the maxima recomputed after the erasures; with mmp 0, MP is forced to
			// 0.
			_mp = Math.Max(Math.Min(_mp, mmp), 0);

			// Add the Death State at 0 HP, Otherwise Remove It
			if (_hp == 0)
			{
				// HP 0 calls add_state with the death id and any other HP calls remove_state; both
				// are empty here, so the effect comes only from subclass overrides.
				add_state(death_state_id);
			}
			else
			{
				remove_state(death_state_id);
			}

		}

		//--------------------------------------------------------------------------
		// * Remove State (Placeholder)
		//    death_state_id : state ID
		// Removes the state and performs appended behaviors
		// determined by other mechanics (if any).
		//--------------------------------------------------------------------------
		internal virtual void remove_state(int death_state_id)
		{
		}

		//--------------------------------------------------------------------------
		// * Add State (Placeholder)
		//    death_state_id : state ID
		// Add a state and performs appended behaviors
		// determined by other mechanics (if any).
		//--------------------------------------------------------------------------
		internal virtual void add_state(int death_state_id)
		{
		}

		//--------------------------------------------------------------------------
		// * Recover All
		//--------------------------------------------------------------------------
		internal virtual void recover_all()
		{
			// States are cleared before reading mhp and mmp, so the restored values ignore state
			// features. refresh is not called.
			clear_states();
			_hp = mhp;
			_mp = mmp;
		}

		//--------------------------------------------------------------------------
		// * Get Rate of HP Change
		//--------------------------------------------------------------------------
		internal virtual float hp_rate
		{
			get
			{
				// mhp is floored at 1 by param_min, so this division has a nonzero divisor: HP 50
				// of 200 gives 0.25.
				return (float)_hp / mhp;
			}
		}

		//--------------------------------------------------------------------------
		// * Get Rate of MP Change
		//--------------------------------------------------------------------------
		internal virtual float mp_rate
		{
			get
			{
				// mmp may be 0, so the guard returns 0 instead of dividing by zero.
				if (mmp > 0)
				{
					return (float)_mp / mmp;
				}
				else
				{
					return 0;
				}
			}
		}

		//--------------------------------------------------------------------------
		// * Get Rate of TP Change
		//--------------------------------------------------------------------------
		internal virtual float tp_rate
		{
			get
			{
				// Divides by a constant 100: TP 50 gives 0.5.
				return _tp / 100.0f;
			}
		}

		//--------------------------------------------------------------------------
		// * Cause Battler to Hide
		//--------------------------------------------------------------------------
		internal virtual void hide()
		{
			// Hidden battlers fail exist, which in turn makes dead, alive, normal and movable all
			// false.
			_hidden = true;
		}

		//--------------------------------------------------------------------------
		// * Cause Battler to Appear
		//--------------------------------------------------------------------------
		internal virtual void appear()
		{
			_hidden = false;
		}

		//--------------------------------------------------------------------------
		// * Determine Hidden Battler
		//--------------------------------------------------------------------------
		internal virtual bool hidden
		{
			get
			{
				return _hidden;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Battler Presence
		//--------------------------------------------------------------------------
		internal virtual bool exist
		{
			get
			{
				return !hidden;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Dead Battler
		//--------------------------------------------------------------------------
		internal virtual bool dead
		{
			get
			{
				// Dead requires presence, so a hidden battler with the death state is neither dead
				// nor alive.
				return exist && death_state;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Living Battler
		//--------------------------------------------------------------------------
		internal virtual bool alive
		{
			get
			{
				return exist && !death_state;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Normal (Unimpaired) Battler
		//--------------------------------------------------------------------------
		internal virtual bool normal
		{
			get
			{
				// Normal means present with restriction 0, that is, no restricting state.
				return exist && restriction == 0;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Battler to Which Inputting Operations Can Occur
		//--------------------------------------------------------------------------
		internal virtual bool inputable
		{
			get
			{
				// Normal battlers still take no input while any auto-battle source is active.
				return normal && !auto_battle;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Ability to Move
		//--------------------------------------------------------------------------
		internal virtual bool movable
		{
			get
			{
				// Restriction 4 and above blocks movement; levels 1–3 still allow acting, but
				// confused.
				return exist && restriction < 4;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Confusion
		//--------------------------------------------------------------------------
		internal virtual bool confusion
		{
			get
			{
				// Restriction levels 1 through 3 count as confusion; confusion_level returns that
				// level, or 0 otherwise.
				return exist && restriction >= 1 && restriction <= 3;
			}
		}

		//--------------------------------------------------------------------------
		// * Get Confusion Level
		//--------------------------------------------------------------------------
		internal virtual int confusion_level
		{
			get
			{
				if (!confusion) return 0;
				return restriction;
			}
		}

		internal virtual Actor actor
		{
			get
			{
				// null here; subclasses that represent a database actor or enemy return it.
				return null;
			}
		}

		internal virtual Enemy enemy
		{
			get
			{
				return null;
			}
		}

		//--------------------------------------------------------------------------
		// * Sort State Array by Priority
		//--------------------------------------------------------------------------
		internal virtual void sort_states()
		{
			// Descending by priority. Callers that scan states in order see high priority first.
			_states.Sort((int a, int b) =>
			{
				// Compares b against a, which sorts by descending priority.
				return Globals.data_states[b].priority.CompareTo(Globals.data_states[a].priority);
			});
		}

		//--------------------------------------------------------------------------
		// * Get Restriction
		//--------------------------------------------------------------------------
		internal virtual int restriction
		{
			get
			{
				// Appending 0 gives max() at least one element, so a battler without states has
				// restriction 0.
				var result = states.Collect((State state) => { return state.restriction; });
				result.Add(0);
				return result.max();
			}
		}

		//--------------------------------------------------------------------------
		// * Get Message of Top Priority State
		//--------------------------------------------------------------------------
		internal virtual string most_important_state_text
		{
			get
			{
				// Returns the first state with a non-null message3, so the order left by
				// sort_states decides which text wins; with none it returns an empty string.
				foreach (State state in states)
				{
					if (state.message3 != null)
					{
						return state.message3;
					}
				}
				return "";
			}
		}

		//--------------------------------------------------------------------------
		// * Can Skills Be Used?
		//    skill : Skill
		//--------------------------------------------------------------------------
		internal virtual bool skill_wtype_ok(Skill skill)
		{
			// Always true here; subclasses can add weapon-type checks for skills.
			return true;
		}

		//--------------------------------------------------------------------------
		// * Calculate MP Consumption
		//    skill : Skill
		//--------------------------------------------------------------------------
		internal virtual int skill_mp_cost(Skill skill)
		{
			// mcr scales the cost and the cast truncates: cost 15 with mcr 0.5 gives 7.
			return (int)(skill.mp_cost * mcr);
		}

		//--------------------------------------------------------------------------
		// * Calculate TP Consumption
		//    skill : Skill
		//--------------------------------------------------------------------------
		internal virtual int skill_tp_cost(Skill skill)
		{
			return skill.tp_cost;
		}

		//--------------------------------------------------------------------------
		// * Determine Skill Exhaustion
		//    skill : Skill
		//--------------------------------------------------------------------------
		internal virtual bool skill_cost_payable(Skill skill)
		{
			// Both pools must cover their costs; tp is a float and is compared against an int
			// cost.
			return tp >= skill_tp_cost(skill) && mp >= skill_mp_cost(skill);
		}

		//--------------------------------------------------------------------------
		// * Pay Skill Cost
		//    skill : Skill
		//--------------------------------------------------------------------------
		internal virtual void pay_skill_cost(Skill skill)
		{
			// Both go through the setters, so MP triggers refresh and TP is clamped to 0..max_tp.
			mp -= skill_mp_cost(skill);
			tp -= skill_tp_cost(skill);
		}

		//--------------------------------------------------------------------------
		// * Determine Applicable Occasion
		//    item : skill or item
		//--------------------------------------------------------------------------
		internal virtual bool occasion_ok(UsableItem item)
		{
			// Battle and menu use are allowed separately, by the item's own flags, depending on
			// whether the party is in battle.
			if (Globals.game_party.in_battle)
			{
				return item.battle_ok;
			}
			else
			{
				return item.menu_ok;
			}
		}

		//--------------------------------------------------------------------------
		// * Determine Usable Item
		//    item : skill or item
		//--------------------------------------------------------------------------
		internal virtual bool usable_item_conditions_met(UsableItem item)
		{
			// Both skills and items need a movable battler and an allowed occasion.
			return movable && occasion_ok(item);
		}

		//--------------------------------------------------------------------------
		// * Determine Usable Skill Requirements Conditions Satisfied
		//    skill : Skill
		//--------------------------------------------------------------------------
		internal virtual bool skill_conditions_met(Skill skill)
		{
			// Checked in order: movability and occasion, weapon type, cost, then skill and
			// skill-type seals; the first false stops the rest.
			return usable_item_conditions_met(skill) &&
				skill_wtype_ok(skill) && skill_cost_payable(skill) &&
				!skill_sealed(skill.id) && !skill_type_sealed(skill.stype_id);
		}

		//--------------------------------------------------------------------------
		// * Determine Usable Item Requirement Conditions Satisfied
		//    item : Item
		//--------------------------------------------------------------------------
		internal virtual bool item_conditions_met(Item item)
		{
			// Items also require at least one in the party's inventory.
			return usable_item_conditions_met(item) &&
				Globals.game_party.has_item(item);
		}

		//--------------------------------------------------------------------------
		// * Determine Usable Items
		//    item : Skill or Item
		//--------------------------------------------------------------------------
		internal virtual bool usable(BaseItem item)
		{
			// Dispatches on the runtime type; anything that is neither a Skill nor an Item is
			// unusable.
			if (item is Skill)
			{
				return skill_conditions_met(item as Skill);
			}
			else if (item is Item)
			{
				return item_conditions_met(item as Item);
			}
			return false;
		}

		//--------------------------------------------------------------------------
		// * Determine Equippable Items
		//    item : RPG::EquipItem
		//--------------------------------------------------------------------------
		internal virtual bool equippable(BaseItem item)
		{
			// Non-equipment is rejected first, then sealed equip types, then weapon or armor type
			// permission; any other EquipItem subtype is rejected.
			if (!(item is EquipItem)) return false;
			if (equip_type_sealed((item as EquipItem).etype_id)) return false;
			if (item is Weapon)
			{
				return equip_wtype_ok((item as Weapon).wtype_id);
			}
			if (item is Armor)
			{
				return equip_atype_ok((item as Armor).atype_id);
			}
			return false;
		}

		internal virtual int attack_skill_id
		{
			get
			{
				// Skill 1 is the attack skill and skill 2 the guard skill; attack_usable and
				// guard_usable look them up in data_skills.
				return 1;
			}
		}

		internal virtual int guard_skill_id
		{
			get
			{
				return 2;
			}
		}

		internal virtual bool attack_usable
		{
			get
			{
				// Runs the full skill checks, so a sealed attack skill or the lack of MP or TP
				// makes it unusable.
				return usable(Globals.data_skills[attack_skill_id]);
			}
		}

		internal virtual bool guard_usable
		{
			get
			{
				return usable(Globals.data_skills[guard_skill_id]);
			}
		}

        #region Serialization
        public override void binary_write(BinaryWriter bw)
        {
            // The field order here must match binary_read exactly; reordering, adding or removing
            // a field breaks the loading of data written before.
            bw.Write(_hp);
            bw.Write(_mp);
            bw.Write(_tp);
            bw.Write(_hidden);
            bw.Write(_param_plus);
            bw.Write(_states);
            bw.Write(_state_turns);
            bw.Write(_state_steps);
            bw.Write(_buffs);
            bw.Write(_buff_turns);
        }

        public override void binary_read(BinaryReader br)
        {
            // Reads in the same order binary_write wrote, replacing the lists and maps whole.
            _hp = br.ReadInt32();
            _mp = br.ReadInt32();
            _tp = br.ReadSingle();
            _hidden = br.ReadBoolean();
            br.Read(ref _param_plus);
            br.Read(ref _states);
            br.Read(ref _state_turns);
            br.Read(ref _state_steps);
            br.Read(ref _buffs);
            br.Read(ref _buff_turns);
        }
        #endregion

        #region YEA

        // Game_BattlerBase EleP alias
        internal void game_battlerbase_create_popup_elepop(string value,
            string rules = "DEFAULT", Game_Popup.Popup_Flag flags = new Game_Popup.Popup_Flag())
		{
            // Popups are queued only during a battle scene and while the hide-popups switch is
            // off.
            if (!(SceneManager.scene is Scene_Battle)) return;
            if (Switch.hide_popups()) return;
            // Lazily creates the queue on first use.
            if (popups == null) popups = new RList<Game_Popup>();
            popups.push(new Game_Popup(value, rules, flags));
        }

        //  #--------------------------------------------------------------------------
        //  # new method: make_damage_popups
        //  #--------------------------------------------------------------------------
        internal void make_damage_popups(Game_Battler user)
        {
            string value;
            string rules = "";
            string setting = "";
            int number;
            //--
            if (result.hp_drain != 0)
            {
                // Drain popups go on the user, the battler that drained, not on this battler.
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":drained"];
                rules = "DRAIN";
                user.create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
                // For drains the sign is reversed: a negative drain shows as damage on the user, a
                // positive one as healing.
                if (result.hp_drain < 0) setting = ":hp_dmg";
                if (result.hp_drain > 0) setting = ":hp_heal";
                if (result.hp_drain < 0) rules = "HP_DMG";
                if (result.hp_drain > 0) rules = "HP_HEAL";
                // The magnitude is shown without its sign; the setting string gives the wording
                // and the rules give the style.
                number = result.hp_drain.abs();
                value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[setting], number.ToString());
                user.create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
            }
            if (result.mp_drain != 0)
            {
                // The MP drain popups follow the same pattern as HP drain and are placed on the
                // user.
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":drained"];
                rules = "DRAIN";
                user.create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
                if (result.mp_drain < 0) setting = ":mp_dmg";
                if (result.mp_drain > 0) setting = ":mp_heal";
                if (result.mp_drain < 0) rules = "HP_DMG";
                if (result.mp_drain > 0) rules = "HP_HEAL";
                number = result.mp_drain.abs();
                value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[setting], number.ToString());
                user.create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
            }
            Game_Popup.Popup_Flag flags;
            flags = new Game_Popup.Popup_Flag();
            // Critical
            if (result.critical) flags.text = "critical";
            // HP Damage or Heal
            if (result.hp_damage != 0)
            {
                // On the target a positive hp_damage is damage and a negative one is healing.
                // Example: -30 gives the heal setting with the number 30.
                if (result.hp_damage > 0) setting = ":hp_dmg";
                if (result.hp_damage < 0) setting = ":hp_heal";
                if (result.hp_damage > 0) rules = "HP_DMG";
                if (result.hp_damage < 0) rules = "HP_HEAL";
                number = result.hp_damage.abs();
                value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[setting], number.ToString());
                create_popup(value, rules, flags);
            }
            // MP Damage or Heal
            if (result.mp_damage != 0)
            {
                // MP damage and healing follow the same sign rule as HP.
                if (result.mp_damage > 0) setting = ":mp_dmg";
                if (result.mp_damage < 0) setting = ":mp_heal";
                if (result.mp_damage > 0) rules = "MP_DMG";
                if (result.mp_damage < 0) rules = "MP_HEAL";
                number = result.mp_damage.abs();
                value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[setting], number.ToString());
                create_popup(value, rules, flags);
            }
            // TP Damage or Heal
            if (result.tp_damage != 0)
            {
                // TP changes take the same sign rule but get no critical styling.
                if (result.tp_damage > 0) setting = ":tp_dmg";
                if (result.tp_damage < 0) setting = ":tp_heal";
                if (result.tp_damage > 0) rules = "TP_DMG";
                if (result.tp_damage < 0) rules = "TP_HEAL";
                number = result.tp_damage.abs();
                value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[setting], number.ToString());
                create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
            }
            // Store
            result.store_damage();
            result.clear_damage_values();
        }

        //  #--------------------------------------------------------------------------
        //  # alias method: erase_state
        //  #--------------------------------------------------------------------------
        
        [Alias("game_battlerbase_erase_state_abe", "erase_state")]
        internal void erase_state(int state_id)
		{
            // The membership test runs before the erase, so only states that were actually present
            // show a removal popup.
            if (_states.include_qm(state_id)) make_state_popup(state_id, ":rem_state");
            game_battlerbase_erase_state_abe(state_id);
        }

        //  #--------------------------------------------------------------------------
        //  # new method: make_during_state_popup
        //  #--------------------------------------------------------------------------

        internal void make_during_state_popup()
        {
            // 0 means no active state has message text, so no popup is made.
            int state_id = most_important_state_id();
            if (state_id == 0) return;
            make_state_popup(state_id, ":dur_state");
        }

        //  #--------------------------------------------------------------------------
        //  # new method: most_important_state_id
        //  #--------------------------------------------------------------------------
        internal int most_important_state_id()
        {
            // Returns the first state in _states order whose message3 is non-empty.
            foreach (State state in states)
            {
                if (state.message3.Length > 0) return state.id;
            }
            return 0;
        }

        //  #--------------------------------------------------------------------------
        //  # new method: make_state_popup
        //  #--------------------------------------------------------------------------
        internal void make_state_popup(int state_id, string type)
        {
            // Looks up the state in the database to get its icon, name and popup rules.
            State obj = Globals.data_states[state_id];
            // Return if the icon is 0.
            if (obj.icon_index == 0) return;
            // popup_rules is indexed by the same type key (such as ":rem_state" or ":dur_state")
            // that selects the text format.
            string rules = obj.popup_rules[type];
            // Return if the rules are nil
            if (rules == null) return;
            // Acquire the value.
            string value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[type], obj.name);
            Game_Popup.Popup_Flag flags = new Game_Popup.Popup_Flag("state", obj.icon_index);
            create_popup(value, rules, flags);
        }

        //  #--------------------------------------------------------------------------
        //  # new method: make_miss_popups
        //  #--------------------------------------------------------------------------
        internal void make_miss_popups(Game_Battler user, UsableItem item)
        {
            // Dead targets get no miss popups.
            if (dead) return;
            string value; string rules;
            // Missed
            if (result.missed)
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":missed"];
                rules = "DEFAULT";
                create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
            }
            // Evaded
            if (result.evaded)
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":evaded"];
                rules = "DEFAULT";
                create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
            }
            // Failed
            if (result.hit && !result.success)
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":failed"];
                rules = "DEFAULT";
                create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
            }
            // No Effect
            if (result.hit && item.damage.to_hp && result.hp_damage == 0 && result.hp_damage == 0)
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":nulled"];
                rules = "DEFAULT";
                create_popup(value, rules, Game_Popup.Popup_Flag.nullFlag);
            }
        }

        //  #--------------------------------------------------------------------------
        //  # new method: make_rate_popup
        //  #--------------------------------------------------------------------------
        internal void make_rate_popup(float rate)
        {
            // A rate of exactly 1.0 is neutral and shows no popup.
            if (rate == 1.0f) return;
            string value; string rules; Game_Popup.Popup_Flag flags = new Game_Popup.Popup_Flag();
            // Weakness/Immune/Absorbed/Resistant Popups
            flags = new Game_Popup.Popup_Flag();
            // Above 1 is a weakness, exactly 0 is immune, below 0 is absorbed, and anything
            // between 0 and 1 (for example 0.5) is resistant.
            if (rate > 1.0)
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":weakpoint"];
                rules = "WEAK_ELE";
                flags.text = "weakness";
            }
            else if (rate == 0.0f)
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":immune"];
                rules = "IMMU_ELE";
                flags.text = "immune";
            }
            else if (rate < 0.0f)
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":absorbed"];
                rules = "ABSB_ELE";
                flags.text = "absorbed";
            }
            else
            {
                value = (string)YEA.BATTLE.POPUP_SETTINGS[":resistant"];
                rules = "REST_ELE";
                flags.text = "resistant";
            }
            create_popup(value, rules, flags);
        }
        //  #--------------------------------------------------------------------------
        //  # new method: make_buff_popup
        //  #--------------------------------------------------------------------------
        internal void make_buff_popup(int param_id, bool positive = true)
        {
            // Buff popups appear only in battle and only on living battlers.
            if (!SceneManager.scene_is(typeof(Scene_Battle))) return;
            if (!alive) return;
            string param = Vocab.param(param_id);
            string value; string rules; int icon_index;
            if (positive)
            {
                value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[":add_buff"], param);
                rules = "BUFF";
                // Uses the level-1 icon for the parameter: parameter 2 gives icon 66 as a buff and
                // 82 as a debuff.
                icon_index = buff_icon_index(1, param_id);
            }
            else
            {
                value = GM.sprintf((string)YEA.BATTLE.POPUP_SETTINGS[":add_debuff"], param);
                rules = "DEBUFF";
                icon_index = buff_icon_index(-1, param_id);
            }
            Game_Popup.Popup_Flag flags = new Game_Popup.Popup_Flag("buff", icon_index);
            // If the queue already holds an equal popup, this one is skipped so repeated buffs in
            // one action do not stack.
            if (popups != null && popups.include_qm(new Game_Popup(value, rules, flags))) return;
            create_popup(value, rules, flags);
        }

        //  #--------------------------------------------------------------------------
        //  # alias method: create_popup
        //  #--------------------------------------------------------------------------
        [Alias("game_battlerbase_create_popup_elepop", "create_popup")]
        internal void create_popup(string value,
            string rules = "DEFAULT", Game_Popup.Popup_Flag flags = new Game_Popup.Popup_Flag())
        {
            // HP damage popups take on the battler's element popup tag when one is set, so element
            // styling replaces the plain damage style.
            if (rules == "HP_DMG" && (this as Game_Battler).element_popup_tag != null)
                rules = (this as Game_Battler).element_popup_tag;
            game_battlerbase_create_popup_elepop(value, rules, flags);
        }

        //  #--------------------------------------------------------------------------
        //  # alias method: refresh
        //  #--------------------------------------------------------------------------
        [Alias("game_battlerbase_refresh_ehpb", "refresh")]
        internal virtual void refresh()
		{
            // The base refresh runs first, so the gauge below reflects the clamped HP and MP.
            game_battlerbase_refresh_ehpb();
            if (!SceneManager.scene_is(typeof(Scene_Battle))) return;
            // Only non-actor battlers in battle have their gauge updated.
            if (this is Game_Actor) return;
            (this as Game_Battler).sprite.update_enemy_gauge_value();
        }

        //  #--------------------------------------------------------------------------
        //  # new method: show_info_param?
        //  #--------------------------------------------------------------------------
        internal virtual bool show_info_param_qm()
		{
            // With SHOW_DEBUG_ALL set, test and battle-test runs reveal everything; otherwise the
            // configured default applies.
            if (YEA.ENEMY_INFO.SHOW_DEBUG_ALL)
            {
                if (Globals.TEST || Globals.BTEST) return true;
            }
            return YEA.ENEMY_INFO.DEFAULT_SHOW_PARAMS;
        }

        //  #--------------------------------------------------------------------------
        //  # new method: show_info_element?
        //  #--------------------------------------------------------------------------
        internal virtual bool show_info_element_qm(int ele_id)
		{
            // Same debug override as show_info_param_qm; the default applies to every element.
            if (YEA.ENEMY_INFO.SHOW_DEBUG_ALL)
            {
                if (Globals.TEST || Globals.BTEST) return true;
            }
            return YEA.ENEMY_INFO.DEFAULT_SHOW_ELEMENTS;
        }

        //  #--------------------------------------------------------------------------
        //  # new method: show_info_state?
        //  #--------------------------------------------------------------------------
        internal virtual bool show_info_state_qm(int state_id)
		{
            // Same rule for states: the debug override first, then the default.
            if (YEA.ENEMY_INFO.SHOW_DEBUG_ALL)
            {
                if (Globals.TEST || Globals.BTEST) return true;
            }
            return YEA.ENEMY_INFO.DEFAULT_SHOW_STATES;
        }
        #endregion
    }
}
