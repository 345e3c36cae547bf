/*
 * Keeps the party's state: an ordered list of actor ids, gold, steps, item counts per item kind,
 * the current menu and target actors, the ids of defeated enemies and an array of battle slots.
 * Member and item lists are not stored. Each read builds them again by looking the ids up in the
 * game actor and database tables. The constructor runs initialize, which resets the base unit, the
 * fields and the item containers, then sets the slot array to null so battle_members builds it
 * again from the front of actors. add_actor and remove_actor keep the slots and actors in line
 * through rearrange_actors. The save chain writes fields in a fixed order that the matching read
 * chain must follow.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
    /// <summary>
    /// The party class. Information like gold, and items
    /// should be stored here.
    /// </summary>
    public class Game_Party : Game_Unit, IBinarizable
    {
        // Ability
        const int ABILITY_ENCOUNTER_HALF = 0;
        const int ABILITY_ENCOUNTER_NONE = 1;
        const int ABILITY_CANCEL_SURPRISE = 2;
        const int ABILITY_RAISE_PREEMPTIVE = 3;
        const int ABILITY_GOLD_DOUBLE = 4;
        const int ABILITY_DROP_ITEM_DOUBLE = 5;
        /// <summary>
        /// Kept between 0 and max_gold by gain_gold; lose_gold goes through the same clamp.
        /// </summary>
        public int gold;
        public int steps;
        internal Game_BaseItem last_item;
        /// <summary>
        /// Maps a database id to a held count. gain_item removes a key once its count reaches 0, so
        /// a missing key means none are held.
        /// </summary>
        public SDictionary<int ,int> _items;
        public SDictionary<int ,int> _armors;
        public SDictionary<int ,int> _weapons;
        private int menu_actor_id;
        private int target_actor_id;
        /// <summary>
        /// Actor ids in party order. rearrange_actors reorders this list so that the slotted battle
        /// actors come first.
        /// </summary>
        public RList<int> actors;
        RList<int> _defeated_enemies;

        /// <summary>
        /// Battle member of array
        /// </summary>
        public RList<int> battle_members_array = null;
        /// <summary>
        /// The party's battle command and whether it clears at each turn end (YEA-CommandParty, not
        /// imported); neither is saved.
        /// </summary>
        internal bool command_auto_end;
        internal Game_Action partyCommandAction = new Game_Action();

        public Game_Party()
        {
			initialize();
		}
        /// <summary>
        /// Resets the base unit first, then this class's fields. init_all_items also creates a
        /// fresh defeated-enemy list.
        /// </summary>
        internal void game_party_initialize_ps()
        {
            base.initialize();
            gold = 0;
            steps = 0;
            last_item = new Game_BaseItem();
			menu_actor_id = 0;
			target_actor_id = 0;
            actors = new RList<int>();
			init_all_items();
		}
		public void game_party_init_all_items_ehpb()
        {
            _items = new SDictionary<int, int>();
            _weapons = new SDictionary<int, int>();
            _armors = new SDictionary<int, int>();
		}
        /// <summary>
        /// True when at least one actor id is in the party, whether or not that actor exists in
        /// battle.
        /// </summary>
        internal bool exists { get { return !(actors.Count == 0); } }
        internal override RList<Game_Battler> members
        {
            get
            {
                // in_battle comes from the base unit. During battle only slotted, existing actors
                // count; otherwise every party actor counts, in actors order.
                return in_battle? battle_members : all_members;
            }
        }
        internal RList<Game_Battler> all_members
        {
            get
            {
                // Built fresh on each read, so the result keeps no changes made to the returned
                // list.
                return actors.Collect<Game_Battler>(id => Globals.game_actors[id]);
            }
        }
        internal RList<Game_Battler> battle_members_overwritten
        {
            get
            {
                // Takes the leading entries of all_members, bounded by max_battle_members, and
                // filters them on exist. The battle_members property further down works from the
                // slot array instead.
                return all_members.From_To(0, max_battle_members).Select(actor => actor.exist);
            }
        }
        /// <summary>
        /// A fixed 4. The max_battle_members property further down reads Variable instead.
        /// </summary>
        internal int max_battle_members_overwritten { get { return 4; } }
        internal Game_Actor leader
        {
            get
            {
                // First battle member. name checks that battle_members is not empty before it
                // reads this.
                return (Game_Actor)battle_members[0];
            }
        }
        internal RList<BaseItem> items
        {
            get
            {
                // Keys are sorted before lookup, so the list follows database id order, not the
                // order in which items were gained.
                return _items.Keys.Sort().Collect<BaseItem>(id => Globals.data_items[id]);
            }
        }
        internal RList<EquipItem> weapons
        {
            get
            {
                return _weapons.Keys.Sort().Collect<EquipItem>(id => Globals.data_weapons[id]);
            }
        }
        internal RList<EquipItem> armors
        {
            get
            {
                return _armors.Keys.Sort().Collect<EquipItem>(id => Globals.data_armors[id]);
            }
        }
        internal RList<EquipItem> equip_items
        {
            get
            {
                // Weapons first, then armors, each in id order.
                return weapons.Concat(armors);
            }
        }
        internal RList<BaseItem> all_items
        {
            get
            {
                return items.Concat(equip_items.Collect<BaseItem>(item => item));
            }
        }
        /// <summary>
        /// Compares exact runtime types. A subclass of Item gets null, so item_number reports 0 for
        /// it and gain_item ignores it.
        /// </summary>
        internal Dictionary<int, int> item_container(Type item_class)
        {
            if (item_class == typeof(Item)) return _items;
            if (item_class == typeof(Weapon)) return _weapons;
            if (item_class == typeof(Armor)) return _armors;
            return null;
        }
        public void setup_starting_members_ps()
        {                       
            // Builds a new list from the database's starting member ids, replacing any current
            // party.
            actors = new RList<int>(Globals.data_system.party_members);
        }
        internal string name
        {
            get
            {
                // An empty party gives "", a lone member gives the leader's name, and a larger
                // party feeds the leader's name into the Vocab.PartyName format.
                if (battle_members.Count == 0)
                {
                    return "";
                }
                else if (battle_members.Count == 1)
                {
                    return leader.name;
                }
                else
                {
                    return String.Format(Vocab.PartyName, leader.name);
                }
            }
        }
        /// <summary>
        /// battle test
        /// </summary>
        public void setup_battle_test()
        {
            // Sets up the members first, then fills the inventory.
            setup_battle_test_members();
            setup_battle_test_items();  
        }
        public void setup_battle_test_members_ps()
        {
            // Each test battler gets its level, its equipment and a full recovery, then joins
            // through add_actor, so the battle slots are also updated.
            Globals.data_system.test_battlers.each(battler =>
            {
                var actor = Globals.game_actors[battler.actor_id];
                actor.change_level(battler.level, false);
                actor.init_equips(new RList<int>(battler.equips));
                actor.recover_all();
                add_actor(actor.id);
            });
        }
        public void setup_battle_test_items()
        {
            Globals.data_items.each(item =>
            {
                // Skips null and unnamed database entries, and fills each named item to its cap of
                // 99.
                if ( item != null && item.name.Length > 0 )
                    gain_item(item, max_item_number(item));
            });
        }
        internal int highest_level
        {
            get
            {
                // Uses members, so during battle only battle members are compared.
                return members.Collect<int>(actor => (actor as Game_Actor).level).max();
            }
        }
        public void game_party_add_actor_ps(int actor_id)
        {
            // A duplicate id is ignored, but the player and map refresh still run.
            if (!actors.Contains(actor_id))
            {
                actors.push(actor_id);
            }
            Globals.game_player.refresh();
            Globals.game_map.need_refresh = true;
        }
        public void game_party_remove_actor_ps(int actor_id)
        {
            actors.Remove(actor_id);
            Globals.game_player.refresh();
            Globals.game_map.need_refresh = true;
        }
        public void gain_gold(int amount)
        {
            // Adds, then clamps. Gold 50 with amount -80 gives max(-30, 0) = 0; gold 99999990 with
            // amount 20 is capped at 99999999.
            gold = Math.Min(Math.Max(gold + amount, 0), max_gold);
        }
        public void lose_gold(int amount)
        {
            gain_gold(-amount);
        }
        internal int max_gold
        {
            get
            {
                return 99999999;
            }
        }
        public void increase_steps()
        {
            steps += 1;
        }
        internal int item_number(BaseItem item)
        {
            if (item == null) return 0;
            Dictionary<int, int> container = item_container(item.GetType());
            // An unsupported type or an absent id both give 0.
            if (container == null || !container.ContainsKey(item.id)) return 0;
            return container[item.id];
        }
        internal int max_item_number(BaseItem item)
        {
            // The same cap of 99 for every item, whatever the argument.
            return 99;
        }
        internal bool item_max(BaseItem item)
        {
            return item_number(item) >= max_item_number(item);
        }
        internal bool has_item(BaseItem item)
        {
            return has_item(item, false);
        }
        internal bool has_item(BaseItem item, bool include_equip)
        {
            // Stock counts first; equipment is checked only when include_equip asks for it.
            if (item_number(item) > 0) return true;
            if (include_equip == false) return false;
            return members_equip_include(item);
        }
        internal bool members_equip_include(BaseItem item)
        {
            // Casts each member to Game_Actor and looks for the item in that actor's equips.
            return members.Any(actor => (actor as Game_Actor).equips.Contains(item as EquipItem));
        }
        public void gain_item(BaseItem item, int amount)
        {
            gain_item(item, amount, false);
        }
        public void gain_item(BaseItem item, int amount, bool include_equip)
        {
            if (item == null) return;
            Dictionary<int, int> container = item_container(item.GetType());
            if (container == null) return;
            // The unclamped new_number is kept so that any shortfall below zero can be taken from
            // equipment.
            int last_number = item_number(item);
            int new_number = last_number + amount;
            // Clamps to 0..99. Holding 0 and gaining 120 stores 99, and the surplus is dropped.
            container[item.id] = Math.Min(Math.Max(new_number, 0), max_item_number(item));
            // Holding 3 and losing 5 gives new_number -2, stored as 0 and then removed from the
            // container.
            if (container[item.id] == 0) container.Remove(item.id);
            if (include_equip && new_number < 0)
            {
                // In that example, with include_equip set, 2 equipped copies are taken from
                // members.
                discard_members_equip(item as EquipItem, -new_number);
            }
            // Set on every call that reaches here, even when the count did not change.
            Globals.game_map.need_refresh = true;
        }
        public void discard_members_equip(EquipItem item, int amount)
        {
            // n is shared across actors in member order. One actor loses copies until n runs out
            // or it has none equipped, then the next actor is tried.
            int n = amount;
            members.each(actor =>
            {
                while (n > 0 && (actor as Game_Actor).equips.Contains(item))
                {
                    (actor as Game_Actor).discard_equip(item);
                    n--;
                }
            });
        }
        public void lose_item(BaseItem item , int amount)
        {
            lose_item(item , amount , false);
        }
        public void lose_item(BaseItem item , int amount , bool include_equip )
        {
            gain_item(item , -amount , include_equip);
        }
        public void consume_item(BaseItem item)
        {
            // Only an Item flagged consumable loses one copy; weapons and armors are never
            // consumed here.
            if ((item is Item) && (item as Item).consumable)
            {
                lose_item(item, 1);
            }
        }
        internal bool usable(BaseItem item)
        {
            return members.Any(actor => (actor as Game_Actor).usable(item));
        }
        internal bool inputable
        {
            get
            {
                return members.Any(actor => actor.inputable);
            }
        }
        internal override bool all_dead
        {
            get
            {
                // Besides the base check, the party counts as wiped out only in battle or when it
                // has members. Outside battle an empty party is not all dead.
                return base.all_dead && ( Globals.game_party.in_battle || members.Count > 0);
            }
        }
        public void on_player_walk()
        {
            members.each(actor => (actor as Game_Actor).on_player_walk());
        }
        internal Game_Actor menu_actor
        {
            get
            {
                // When the stored id looks up to null, the first current member is used.
                if (Globals.game_actors[menu_actor_id] != null)
                    return Globals.game_actors[menu_actor_id];
                return (Game_Actor)members[0];
            }
            set
            {
				menu_actor_id = value.id;
			}
		}
        internal Game_Actor menu_actor_next()
        {
            // Looks the stored id up in actors and wraps the step by members.Count. With actors
            // [3,5,7], menu actor 7 and 3 members, (2+1)%3 = 0 gives the first member. An id that
            // is not found starts from -1, so the result is members[0].
            int index = -1;
            if (actors.Contains(menu_actor_id))
            {
                index = actors.FindIndex(menu_actor_id);
            }
            index = (index + 1) % members.Count;
            menu_actor = (Game_Actor)members[index];
            return menu_actor;
        }
        internal Game_Actor menu_actor_prev()
        {
            int index = 1;
            if (actors.Contains(menu_actor_id))
            {
                index = actors.FindIndex(menu_actor_id);
            }
            // Adding Count before the modulo keeps the index from going negative. From index 0
            // with 3 members, (0+3-1)%3 = 2 wraps to the last member.
            index = (index + members.Count - 1) % members.Count;
            menu_actor = (Game_Actor)members[index];
            return menu_actor;
        }
        internal Game_Actor target_actor
        {
            get
            {
                // Same fallback as menu_actor: a null lookup gives the first member.
                if (Globals.game_actors[target_actor_id] != null)
                    return Globals.game_actors[target_actor_id];
                return members[0] as Game_Actor;
            }
            set
            {
                target_actor_id = value.id;
            }
        }
        public void swap_order(int index1, int index2)
        {
            // Swaps positions in actors only; the battle slot array is left as it is.
            int id = actors[index1];
            actors[index1] = actors[index2];
            actors[index2] = id;
            Globals.game_player.refresh();
        }
        internal RList<SaveFile_Character> characters_for_savefile()
        {
            // One entry per battle member, holding that actor's character graphic name and index.
            return battle_members.Collect<SaveFile_Character>(actor => new SaveFile_Character((actor as Game_Actor).character_name, (actor as Game_Actor).character_index));
        }
        internal bool party_ability(int ability_id)
        {
            // A party ability is active when any battle member has it.
            return battle_members.Any(actor => (actor as Game_Actor).party_ability(ability_id));
        }
        internal bool encounter_half { get { return party_ability(ABILITY_ENCOUNTER_HALF); } }
        internal bool encounter_none { get { return party_ability(ABILITY_ENCOUNTER_NONE); } }
        internal bool cancel_surprise { get { return party_ability(ABILITY_CANCEL_SURPRISE); } }
        internal bool raise_preemptive { get { return party_ability(ABILITY_RAISE_PREEMPTIVE); } }
        internal bool gold_double { get { return party_ability(ABILITY_GOLD_DOUBLE); } }
        internal bool drop_item_double { get { return party_ability(ABILITY_DROP_ITEM_DOUBLE); } }
        internal float rate_preemptive(float troop_agi)
        {
            // The base is 0.05 when the party's agi is at least the troop's, 0.03 otherwise, and
            // it is multiplied by 4 with raise_preemptive, giving 0.2 or 0.12.
            return (agi >= troop_agi ? 0.05f : 0.03f) * (raise_preemptive ? 4 : 1);
        }
        internal float rate_surprise(float troop_agi)
        {
            // Zero under cancel_surprise. Otherwise the odds are reversed from preemptive: 0.03
            // when the party is at least as fast, 0.05 when slower.
            return cancel_surprise ? 0 : (agi >= troop_agi ? 0.03f : 0.05f);
        }
        public void binary_write_ehp( BinaryWriter bw )
        {
            // This order must match binary_read_ehp exactly. Note that armors are written before
            // weapons in both.
            bw.Write( this.gold );
            bw.Write( this.steps );
            bw.Write( last_item );
            bw.Write( this.actors );
            bw.Write( this._items );
            bw.Write( this._armors );
            bw.Write( this._weapons );
            bw.Write( menu_actor_id );
            bw.Write( target_actor_id );
        }
        public void binary_read_ehp( BinaryReader br )
        {
            this.gold = br.ReadInt32();
            this.steps = br.ReadInt32();
            br.Read(ref last_item);
            br.Read(ref this.actors);
            br.Read(ref _items);
            br.Read(ref _armors);
            br.Read(ref _weapons);
            menu_actor_id = br.ReadInt32();
            target_actor_id = br.ReadInt32();
        }
        internal bool s_any_qm(int state_id)
        {
            return members.Any(actor => actor.state(state_id));
        }

        #region YEA Particular(NewItemCategory)
		/// <summary>
		/// Reached from game_party_initialize_ps, so every initialize also clears the
		/// defeated-enemy list.
		/// </summary>
		[Alias( "game_party_init_all_items_ehpb" , "init_all_items" )]
        internal void init_all_items()
        {
            game_party_init_all_items_ehpb();
            _defeated_enemies = new RList<int>();
        }
		internal RList<int> defeated_enemies {
			get {
				// Created on demand so that callers never get null, even if the field was left
				// null.
				if ( _defeated_enemies == null )
					_defeated_enemies = new RList<int>();
				return _defeated_enemies;
			}
		}
		internal void add_defeated_enemy( int id )
		{
			if ( _defeated_enemies == null )
				_defeated_enemies = new RList<int>();
			// Each enemy id is recorded once; repeats are ignored.
			if ( !_defeated_enemies.include_qm( id ) )
				_defeated_enemies.push( id );
		}
        [Alias("binary_write_ehp", "binary_write")]
        public void binary_write_ps(BinaryWriter bw)
        {
            // The full save order is the base fields, then the defeated enemies, then the battle
            // slots written by binary_write. The read chain follows the same order.
            binary_write_ehp(bw);
            bw.Write(_defeated_enemies);
        }
        [Alias("binary_read_ehp", "binary_read")]
        public void binary_read_ps(BinaryReader br)
        {
            binary_read_ehp(br);
            br.Read(ref _defeated_enemies);
        }
        #endregion

        #region YEA Particular(Battle System)
        [Alias("binary_write_ps", "binary_write")]
        public void binary_write(BinaryWriter bw)
        {
            binary_write_ps(bw);
            bw.Write(battle_members_array);
        }
        [Alias("binary_read_ps", "binary_read")]
        public void binary_read(BinaryReader br)
        {
            // Reads the same layers in the same order as binary_write.
            binary_read_ps(br);
            br.Read(ref battle_members_array);
        }
		[Alias( "game_party_initialize_ps" , "initialize" )]
        internal void initialize()
        {
            // The slots are cleared after the base reset, so battle_members builds them again from
            // the new actors list.
            game_party_initialize_ps();
            battle_members_array = null;
        }

        [Overwrite]
        internal int max_battle_members
        {
            get
            {
                // The slot count comes from Variable, so changing it alters how many slots
                // initialize_battle_members_qm expects.
                return Variable.max_battle_members;
            }
        }
        [Alias("setup_starting_members_ps", "setup_starting_members")]
        internal void setup_starting_members()
        {
            // The slot array is built right after the starting actors load, so members[0] below is
            // the first slotted actor. That actor is locked only when the lock setting is on.
            setup_starting_members_ps();
            initialize_battle_members();
            if (!YEA.PARTY.LOCK_FIRST_ACTOR) return;
            if (members[0] == null) return;
            (members[0] as Game_Actor).locked = true;
        }
        [Alias("setup_battle_test_members_ps", "setup_battle_test_members")]
        internal void setup_battle_test_members()
        {
            setup_battle_test_members_ps();
            if (!YEA.PARTY.LOCK_FIRST_ACTOR) return;
            // Battle test members join through add_actor, so the slots already exist when
            // members[0] is read.
            if (members[0] == null) return;
            (members[0] as Game_Actor).locked = true;
        }
        [Overwrite]
        internal RList<Game_Battler> battle_members
        {
            get
            {
                // A null array or a slot count that differs from max_battle_members triggers a
                // rebuild from actors order, which drops the earlier slot arrangement.
                if (initialize_battle_members_qm) initialize_battle_members();
                RList<Game_Battler> result = new RList<Game_Battler>();
                // Keeps slot order and skips 0 slots, missing actors and actors whose exist is
                // false.
                foreach (int actor_id in battle_members_array)
                {
                    if (result.Count > max_battle_members) break;
                    if (Globals.game_actors[actor_id] != null && Globals.game_actors[actor_id].exist)
                    {
                        result.push(Globals.game_actors[actor_id]);
                    }
                }
                return result;
            }
        }
        internal bool initialize_battle_members_qm
        {
            get
            {
                return battle_members_array == null || battle_members_array.Count != max_battle_members;
            }
        }
        internal void initialize_battle_members()
        {
            battle_members_array = new RList<int>();
            // Fills each slot from the same position in actors.
            for (int i = 0; i < max_battle_members; i++)
            {
                battle_members_array.push(actors[i]);
            }
            Globals.game_player.refresh();
        }
        [Alias("game_party_add_actor_ps", "add_actor")]
        internal void add_actor(int actor_id)
        {
            game_party_add_actor_ps(actor_id);
            // An actor that is already slotted, or a full set of slots with no 0, leaves the slots
            // unchanged.
            if (battle_members_array.Contains(actor_id)) return;
            if (!battle_members_array.Contains(0)) return;
            // Uses the first empty slot: slots [1,0,0,0] plus actor 4 give [1,4,0,0].
            int index = battle_members_array.index(0);
            battle_members_array[index] = actor_id;
            Globals.game_player.refresh();
            Globals.game_map.need_refresh = true;
            rearrange_actors();
        }
        [Alias("game_party_remove_actor_ps", "remove_actor")]
        internal void remove_actor(int actor_id)
        {
            game_party_remove_actor_ps(actor_id);
            if (!battle_members_array.Contains(actor_id)) return;
            int index = battle_members_array.index(actor_id);
            // Blanks the slot instead of removing it, so the array keeps max_battle_members
            // entries and battle_members does not rebuild it.
            battle_members_array[index] = 0;
            Globals.game_player.refresh();
            Globals.game_map.need_refresh = true;
            rearrange_actors();
        }
        /// <summary>
        /// Pushes all remaining actors to the end of battle_members.
        /// </summary>
        internal void rearrange_actors()
        {
            // Slotted ids come first in slot order, then the unslotted party actors in their old
            // order. Slots [4,0,2,0] and actors [1,2,3,4] give actors [4,2,1,3].
            if (battle_members_array == null) initialize_battle_members();
            RList<int> result = new RList<int>();
            foreach (int member in battle_members_array)
            {
                // Empty slots and ids with no actor are dropped.
                if (member != 0 && Globals.game_actors[member] != null) result.push(member);
            }
            foreach (int actor in actors)
            {
                if (result.Contains(actor)) continue;
                // Ids with no actor are also dropped from the unslotted part.
                if (Globals.game_actors[actor] == null) continue;
                result.push(actor);
            }
            actors = result;
        }
        #endregion
    }
}
