/*
 * Holds one party member's state: it is built from a database actor and then carries per-class
 * experience, learned skills, equipment slots, battle input and map-walking effects. Setup fills
 * these from the database in dependency order, and refresh runs after any equipment change to drop
 * invalid items before stats are recomputed. Experience is stored per class id, and level is
 * recalculated from it whenever it changes. Equipment lives in _equips, with one entry per slot,
 * and items move between the actor and the party inventory. binary_write and binary_read save and
 * restore all of this in a fixed field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;               //浣跨敤Linq璇彞
using System.Runtime.InteropServices;//浼犻€掞紙create_data涓級鍘婚櫎妗嗘灦鎱㈤€熷垎姝ョ紪璇戜細鐢ㄥ埌鐨勫懡鍚嶇┖闂?
using System.IO;              //鏂囦欢璇诲啓
using System.Text;               //瀛楃杞爜
using GenericsPlus;        //浣跨敤娉涘瀷+璇彞
using RPG;                       //鏂板鍛藉悕绌洪棿
namespace RGSS_XNA {
	internal class Game_Actor :Game_Battler ,IBinarizable {

		public string nickname;
		public string character_name;
		public int character_index;
		public string face_name;
		public int face_index;
		public int class_id;
		public int level;
		public int action_input_index;
		public Game_BaseItem last_skill;
		public int actor_id;			//绉佹湁鍙橀噺鐢变簬access甯﹂棶棰橈紝鍒嗘垚鍏挳
		public RList<Game_BaseItem> _equips;
		public RDictionary<int ,int> _exp;		//绉佹湁鍙橀噺鐢变簬access甯﹂棶棰橈紝鍒嗘垚鍏挳
		public RList<int> _skills;
		public bool locked;
		public bool required;
		/// <summary>
		/// Leaves every field at its default until setup or binary_read fills it.
		/// </summary>
		public Game_Actor() {
		}
		internal Game_Actor(int actor_id) {
			setup(actor_id);
			last_skill =new Game_BaseItem();
		}
		/// <summary>
		/// The order matters: actor_id must be set before the actor property is read, and class_id
		/// and level must be set before init_exp looks up the level's experience threshold. The
		/// _exp and _equips containers must exist before the init calls write into them.
		/// </summary>
		public void game_actor_setup_ps(int actor_id) {
			this.actor_id = actor_id;
			_name =actor.name;
			nickname =actor.nickname;

			init_graphics();
			class_id =actor.class_id;
			level =actor.initial_level;
			_exp =new RDictionary<int,int>();
			_equips =new RList<Game_BaseItem>();
			init_exp();
			init_skills();
			init_equips(actor.equips);
			clear_param_plus(); 
			recover_all();
		}
		internal override Actor actor {
			get {
				return Globals.data_actors[actor_id];
			}
		}
		public void init_graphics() {
			//鐣岄潰琛ㄧ幇
			character_name =actor.character_name;
			character_index =actor.character_index;
			face_name =actor.face_name;
			face_index =actor.face_index;
		}
		/// <summary>
		/// Reads the threshold from the current class's curve, so the same level can need different
		/// experience after a class change.
		/// </summary>
		internal int exp_for_level(int level) {
			return this.@class.exp_for_level(level);
		}
		public void init_exp() {
			// Starts the actor at exactly the threshold of its initial level in its current class.
			_exp[class_id] =current_level_exp;
		}
		internal int exp {		//鏃犳硶鎺掑簭?锛庯紙鍚庢潵瑙ｅ喅浜嗭紝瑙備箣锛?
			get {
				return _exp[class_id];
			}
		}
		internal int current_level_exp {
			get {
				return exp_for_level(level);
			}
		}
		internal int next_level_exp {
			get {
				return exp_for_level(level +1);
			}
		}
		internal int max_level {
			get {
				return actor.max_level;
			}
		}
		internal bool is_max_level {
			get {
				return level >=this.max_level;
			}
		}
		public void init_skills() {
			_skills =new RList<int>();
			// Learns every skill the class grants at or below the starting level, so an actor that
			// starts at level 10 knows all skills for levels 1 to 10.
			@class.learnings.each((learning)=>{ 
				if(learning.level <=this.level) learn_skill(learning.skill_id);
			});
		}
		/// <summary>
		/// Gives each slot an empty holder first, then places each database item id through its
		/// list index. With dual wield, index 1 maps to weapon type 0, so the second id fills the
		/// second weapon slot.
		/// </summary>
		public void init_equips(RList<int> equips) {
			_equips =GM.From_To(0,equip_slots.Count).Collect(
				(i)=>{ return new Game_BaseItem(); }
			);
			equips.Each_with_index((item_id,i)=>{ 
				int etype_id =index_to_etype_id(i);
				int? n =empty_slot(etype_id);
				if(n!=null) {
					_equips[(int)n].set_equip(etype_id==0,item_id);
				}
			});
			refresh();
		}
		internal int index_to_etype_id(int index) {
			// Index 1 is the shield slot unless dual wield turns it into a second weapon slot.
			return (index ==1 && this.dual_wield)?0:index;
		}
		/// <summary>
		/// Returns the slot positions whose equip type matches. Under dual wield, type 0 gives
		/// [0,1].
		/// </summary>
		internal RList<int> slot_list(int etype_id) {
			RList<int> result =new RList<int>();
			equip_slots.Each_with_index((e,i)=>{
				if(e ==etype_id) result.push(i);
			});
			return result;
		}
		internal int? empty_slot(int etype_id) {
			RList<int> slots =this.slot_list(etype_id);
			int index =slots.Find((i)=>{ return _equips[i]==null || _equips[i].is_nil; });
			if(index==0) return slots[0];	//绗竴涓綅缃簩鍒€锛堟垨鍏朵粬LET RB菙ю ）鏄釜鍧戯紝闄や簡琚楠戙€佹敾鍑诲杞殑锛屾槸涓嶈兘瑁勭殑锛岃繖浼氬鑷存棤娉曢€夋嫨绗竴涓綅缃紝鎵€浠ユ槸0鐨勬椂鍊欙紝杩斿洖鐨勬槸涓嶈兘鑵?
			return index;
		}
		/// <summary>
		/// Each slot position maps to an equip type: 0 is weapon, 1 is shield, and 2 to 4 are the
		/// other armor types.
		/// </summary>
		internal RList<int> equip_slots {
			get {
				return this.dual_wield?new RList<int>(){0,0,2,3,4}://0,0 weapon,weapon
										new RList<int>(){0,1,2,3,4};//0,1 weapon,sheild鍙屽
			}
		}
		internal RList<Weapon> weapons {
			get {
				return _equips.Select(
					(item)=>{ return item.is_weapon;}
				).Collect(
					(item)=>{return (Weapon)item.@object;}
				);
			}
		}
		internal RList<Armor> armors {
			get {
				return _equips.Select(
					(item)=>{ return item.is_armor;}
				).Collect(
					(item)=>{return (Armor)item.@object;}
				);
			}
		}
		/// <summary>
		/// Casts every slot's object, so empty slots appear as null entries and the list keeps one
		/// entry per slot.
		/// </summary>
		internal RList<EquipItem> equips {
			get {
				return _equips.Collect(
					(item)=>{return (EquipItem)item.@object;}
				);
			}
		}
		internal bool equip_change_ok(int slot_id) {
			if(equip_type_fixed(equip_slots[slot_id])) return false;
			if(equip_type_sealed(equip_slots[slot_id])) return false;
			return true;
		}
		/// <summary>
		/// The party inventory is checked and swapped before the slot changes. If the party lacks
		/// the new item, nothing changes. A null item skips the inventory check and only returns
		/// the old item.
		/// </summary>
		public void change_equip(int slot_id, EquipItem item) {
			if(!trade_item_with_party(item, equips[slot_id])) return;
			if(item!=null && this.equip_slots[slot_id] != item.etype_id) return;
			_equips[slot_id].@object =item;
			refresh();
		}
		/// <summary>
		/// Unlike change_equip, this skips the party trade, and any item that becomes invalid is
		/// dropped rather than returned to the inventory.
		/// </summary>
		public void force_change_equip(int slot_id, EquipItem item) {
			_equips[slot_id].@object =item;
			release_unequippable_items(false);
			refresh();
		}
		internal bool trade_item_with_party(BaseItem new_item , BaseItem old_item) {
			if(new_item!=null && !Globals.game_party.has_item(new_item)) return false;
			Globals.game_party.gain_item(old_item,1);
			Globals.game_party.lose_item(new_item,1);
			return true;
		}
		public void change_equip_by_id(int slot_id, int item_id) {
			if(equip_slots[slot_id]==0)
				change_equip(slot_id,Globals.data_weapons[item_id]);
			else
				change_equip(slot_id,Globals.data_armors[item_id]);
		}
		public void discard_equip(EquipItem item) {
			int item_index =equips.IndexOf(item);
			if(item_index !=-1 ) _equips[item_index].@object =null;
		}
		public void release_unequippable_items() {
			release_unequippable_items(true);
		}
		/// <summary>
		/// Clears each slot whose item the actor cannot equip or whose equip type no longer matches
		/// the slot. This covers the case where dual wield turns on and slot 1 still holds a
		/// shield.
		/// </summary>
		public void release_unequippable_items(bool item_gain) {
			_equips.Each_with_index((item,i)=>{ 
				if(!equippable(item.@object) || (item.@object as EquipItem).etype_id != equip_slots[i]) {
					if(item_gain) trade_item_with_party(null,item.@object);
					item.@object =null;
				}
			});
		}
		public void clear_equipments() {
			equip_slots.Count.Times((i)=>{
				if(equip_change_ok(i)) change_equip(i,null);
			});
		}
		/// <summary>
		/// For each changeable slot, picks the party item of that slot's type with the highest
		/// performance, skipping items with negative performance.
		/// </summary>
		public void optimize_equipments() {
			clear_equipments();
			equip_slots.Count.Times(
				(i)=>{ 
					if(!equip_change_ok(i)) return;
					RList<EquipItem> items =Globals.game_party.equip_items.Select(
						(item)=>{ return item.etype_id == equip_slots[i] && equippable(item) && !(item.performance < 0); }
					);
					change_equip(i,items.Max_by((item)=>{ return item.performance; }));
				}
			);
		}
		/// <summary>
		/// A skill with both requirements at 0 needs no weapon. Otherwise either listed weapon type
		/// being equipped is enough.
		/// </summary>
		internal override bool skill_wtype_ok(Skill skill) {
			int id1 =skill.required_wtype_id1;
			int id2 =skill.required_wtype_id2;
			if(id1==0 && id2==0) return true;
			if(id1>0 && wtype_equipped(id1)) return true;
			if(id2>0 && wtype_equipped(id2)) return true;
			return false;
		}
		internal bool wtype_equipped(int wtype_id) {
			return weapons.Any((weapon)=>{ return weapon.wtype_id==wtype_id; });
		}
		/// <summary>
		/// Invalid equipment is released before the base refresh, so recalculated stats never
		/// include items that were just removed.
		/// </summary>
		internal override void refresh() {
			release_unequippable_items();
			base.refresh();
		}
		internal override Game_Unit friends_unit {
			get {
				return Globals.game_party;
			}
		}
		internal override Game_Unit opponents_unit {
			get {
				return Globals.game_troop;
			}
		}
		internal int id {
			get {
				return actor_id;
			}
		}
		internal override int index {
			get {
				return Globals.game_party.members.IndexOf(this);
			}
		}
		internal bool battle_member {
			get {
				return Globals.game_party.battle_members.Contains(this);
			}
		}
		internal Class @class {
			get {
				return Globals.data_classes[class_id];
			}
		}
		/// <summary>
		/// Merges learned and added skill ids, sorts them, and maps them to database skills.
		/// </summary>
		internal RList<Skill> skills {
			get {
				return _skills.Union(added_skills).SortOut().Collect(
					(id)=>{return Globals.data_skills[id]; }
				);
			}
		}
		internal RList<Skill> usable_skills {
			get {
				return this.skills.Select(
					(skill)=>{return this.usable(skill); }
				);
			}
		}
		internal override RList<BaseItem> feature_objects {
			get {
				return base.feature_objects.Concat(actor).Concat(@class).Concat(this.equips.Collect<BaseItem>((e)=>{ return e; }));
			}
		}
		internal override RList<int> atk_elements {
			get {
				RList<int> result =base.atk_elements;
				// An actor with no weapons still gets element 1 on its attacks.
				if(weapons.Count==0 && !result.Contains(1)) result.Add(1);	//濡傛灉娌℃湁姝﹀櫒锛屽姞鍏ョ墿鐞嗘敾鍑?
				return result;
			}
		}
		internal override int param_max(int param_id) {
			// Parameter 0 has its own cap of 9999. All other parameters use the base cap.
			if(param_id==0) return 9999;
			return base.param_max(param_id);
		}
		internal override int param_base(int param_id) {
			// Looks up the class's parameter table by parameter id and current level.
			return this.@class.@params[param_id,level];
		}
		internal override int param_plus(int param_id) {
			// Adds each equipped item's bonus to the base bonus, and an empty slot adds 0. For
			// example, a base of 5 plus a weapon at +10 and armor at +3 gives 18.
			return equips.Inject(base.param_plus(param_id),(int r, EquipItem item)=>{
				return r+(item==null?0:item.@params[param_id]);
			});
		}
		internal int atk_animation_id1 {
			get {
				// Under dual wield, the first weapon's animation is used if present. If both
				// weapons are missing, it falls back to animation 1.
				if(this.dual_wield) {
					if(this.weapons[0]!=null) return this.weapons[0].animation_id;
					if(this.weapons[1]==null) return 1;
					return 0;
				} else {
					if(this.weapons[0]==null) return 1;
					return this.weapons[0].animation_id;
				}
			}
		}
		internal int atk_animation_id2 {
			get {
				if(this.dual_wield) {
					if(this.weapons[1]==null) return 0;
					return this.weapons[1].animation_id;
				} else {
					return 0;
				}
			}
		}
		/// <summary>
		/// Experience is clamped at 0. The level then climbs while it reaches the next threshold
		/// and drops while it is below the current one. With thresholds of 300 for level 6 and 450
		/// for level 7, setting 460 at level 5 ends at level 7. Only skills that are new compared
		/// with the list taken before the change are announced.
		/// </summary>
		public void change_exp(int lexp , bool show) {
			_exp[class_id] =Math.Max(lexp , 0);
			int last_level =level;
			RList<Skill> last_skills =skills;
			
			 while(!is_max_level && exp >= next_level_exp) level_up();
			 while(exp <current_level_exp) level_down();
			if(show && level > last_level) display_level_up(skills.RemoveAll_Ch((s)=>{ return last_skills.Contains(s); }));
			refresh();
		}
		public void level_up() {
			level++;
			// Grants only skills tied to the exact new level. The change_exp loop calls this once
			// per level gained, so no level is skipped. level_down forgets nothing.
			@class.learnings.each((learning)=>{ 
				if(learning.level == level) learn_skill(learning.skill_id);
			});
		}
		public void level_down() {
			level--;
		}
		public void display_level_up(RList<Skill> new_skills) {
			Globals.game_message.new_page();
			Globals.game_message.add(string.Format(Vocab.LevelUp,name,Vocab.level,level));
			new_skills.each((skill)=>{ Globals.game_message.add(string.Format(Vocab.ObtainSkill,skill.name)); });
		}
		public void gain_exp(int lexp) {
			// The scaled gain is truncated toward zero, so 15 experience at a rate of 0.5 gives 7.
			change_exp(this.exp+(int)(lexp*this.final_exp_rate),true);
		}
		internal float final_exp_rate {
			get {
				// Battle members get the full exr, and reserve members are scaled by the reserve
				// rate.
				return exr * (battle_member?1f:this.reserve_members_exp_rate);
			}
		}
		internal int reserve_members_exp_rate_overwritten {
			get {
				return (!Globals.data_system.opt_extra_exp?0:1);
			}
		}
		public void change_level(int level, bool show) {
			// The level is clamped to the range 1 to max_level, so 120 with a maximum of 99
			// becomes 99. Experience is then set to that level's threshold.
			level =Math.Max(Math.Min(level,max_level),1);
			change_exp(exp_for_level(level),show);
		}
		/// <summary>
		/// Skill ids already known are ignored, so _skills stays sorted with no duplicates.
		/// </summary>
		internal override void learn_skill(int skill_id) {
			if(!skill_learn(Globals.data_skills[skill_id])) {
				_skills.push(skill_id);
				_skills.Sort();
			}
		}
		public void forget_skill(int skill_id) {
			_skills.Remove(skill_id);
		}
		internal override bool skill_learn(Skill skill) {
			return (skill!=null && _skills.Contains(skill.id));
		}
		internal string description {
			get{
				return actor.description; 
			}
		}
		public void change_class(int class_id) {
			change_class(class_id,false);
		}
		public void change_class(int class_id, bool keep_exp) {
			// With keep_exp, the current total is copied under the new class id before switching.
			// The level is then recomputed against the new class's curve.
			if(keep_exp) _exp[class_id] =exp;
			this.class_id =class_id;
			change_exp(_exp[this.class_id],false);
			refresh();
		}
		public void set_graphic(string character_name,int character_index,string face_name,int face_index) {
			this.character_name =character_name;
			this.character_index =character_index;
			this.face_name =face_name;
			this.face_index =face_index;
		}
		internal bool use_sprite_overwritten_from_file_Yanfly_Battle_Engine {
			get {
				return false;
			}
		}		
		internal void perform_damage_effect_overwritten_from_file_Yanfly_Battle_Engine()
		{
			Globals.game_troop.screen.start_shake(5,5,10);
			@sprite_effect_type =SpriteEffectType.blink;
			Sound.play_actor_damage();
		}
		/// <summary>
		/// Outside battle, a collapse produces no sprite effect or sound.
		/// </summary>
		internal override void perform_collapse_effect() {
			if(Globals.game_party.in_battle) {
				@sprite_effect_type =SpriteEffectType.collapse;
				Sound.play_actor_collapse();
			}
		}
		internal RList<Game_Action> make_action_list_overwritten() {
			RList<Game_Action> list =new RList<Game_Action>();
			list.push(new Game_Action(this).set_attack().evaluate());
			usable_skills.each((skill)=>{ list.push(new Game_Action(this).set_skill(skill.id).evaluate()); });
			return list;
		}
		/// <summary>
		/// Each action slot gets the highest-valued candidate from make_action_list, which offers
		/// only a plain attack.
		/// </summary>
		public void make_auto_battle_actions() {
			actions.Count.Times(
				(i)=>{ 
					actions[i] =make_action_list().Max_by((action)=>{return action.value; }); 
				}
			);
		}
		public void make_confusion_actions() {
			actions.Count.Times(
				(i)=>{ 
					actions[i].set_confusion();
				}
			);
		}
		internal override void make_actions() { 
			base.make_actions();
			// Auto battle takes precedence over confusion.
			if(this.auto_battle)this.make_auto_battle_actions();
			else if(this.confusion) this.make_confusion_actions();
		}
		/// <summary>
		/// Floor damage is checked on every step, but turn-end effects, state step counts and state
		/// messages are handled only on a normal walk.
		/// </summary>
		public void on_player_walk() {
			result.clear();
			check_floor_effect();
			if(Globals.game_player.normal_walk) {
				turn_end_on_map();
				this.states.each((state)=>{ update_state_steps(state); });
				show_added_states();
				show_removed_states();
			}
		}
		public void update_state_steps(State state) {
			if(state.remove_by_walking) {
				// Counts down without going below 0, and removes the state once the count reaches
				// 0.
				if(this._state_steps[state.id] >0) this._state_steps[state.id] =this._state_steps[state.id]-1;
				if(this._state_steps[state.id]==0) remove_state(state.id);
			}
		}
		public void show_added_states() {
			// Each state's message text is appended directly after the actor's name.
			result.added_state_objects.each((state)=>{ if(state.message1.Length>0) Globals.game_message.add(this.name+state.message1); });
		}
		public void show_removed_states() {
			result.removed_state_objects.each((state)=>{ if(state.message4.Length>0) Globals.game_message.add(this.name+state.message4); });
		}
		internal int steps_for_turn {
			get {
				return 20;
			}
		}
		public void turn_end_on_map_overwritten() {
			// Runs a map turn end when the party step count is a multiple of steps_for_turn, so at
			// 40 and 60 steps but not at 41.
			if(Globals.game_party.steps % steps_for_turn ==0) {
				on_turn_end();
				if(result.hp_damage>0) perform_map_damage_effect();
			}
		}
		public void check_floor_effect() {
			if(Globals.game_player.on_damage_floor) execute_floor_damage();
		}
		public void execute_floor_damage() {
			// Damage is 10 times fdr, truncated, and then capped. With 7 HP and fdr 1, the raw 10
			// is capped at 6, leaving 1 HP unless opt_floor_death allows the full current HP. The
			// flash depends on the uncapped damage.
			int damage =(int)(this.basic_floor_damage*fdr);
			hp -=Math.Min(damage,max_floor_damage);
			if(damage >0) perform_map_damage_effect();
		}
		internal int basic_floor_damage {
			get {
				return 10;
			}
		}
		internal int max_floor_damage {
			get {
				return (Globals.data_system.opt_floor_death?hp:Math.Max(hp - 1, 0));
			}
		}
		internal override void perform_map_damage_effect() {
			Globals.game_map.screen.start_flash_for_damage() ;
		}
		internal override void clear_actions() {
			base.clear_actions();
			// Input starts again from the first action whenever actions are cleared.
			action_input_index =0;
		}
		internal Game_Action game_actor_input_abe {
			get {
				return actions[action_input_index];
			}
		}
		/// <summary>
		/// Reading this property moves the input cursor forward by one. It returns false at the
		/// last action and leaves the cursor there.
		/// </summary>
		internal bool next_command {
			get {
				if(action_input_index >=actions.Count -1) return false;
				action_input_index++;
				return true;
			}
		}
		/// <summary>
		/// Reading this property moves the cursor back by one. It returns false at the first
		/// action.
		/// </summary>
		internal bool prior_command {
			get {
				if(action_input_index <=0) return false;
				action_input_index--;
				return true;
			}
		}
		/// <summary>
		/// MemberwiseClone is shallow, so only _equips gets per-item copies. _exp, _skills and
		/// last_skill stay shared with the original.
		/// </summary>
		internal Game_Actor Clone() {
			Game_Actor this_clone =(Game_Actor)MemberwiseClone();
			this_clone._equips =this._equips.Collect(
				(gbi)=>{ return gbi.Clone();}
			);
			return this_clone;
		}
		/// <summary>
		/// The base battler data is written first, and binary_read_ps must read the fields back in
		/// exactly this order.
		/// </summary>
		public void binary_write_ps(BinaryWriter bw) {
			base.binary_write(bw);
			bw.Write(nickname);
			bw.Write(character_name);
			bw.Write(character_index);
			bw.Write(face_name);
			bw.Write(face_index);
			bw.Write(class_id);
			bw.Write(level);
			bw.Write(action_input_index);
			bw.Write(last_skill);
			bw.Write(actor_id);
			bw.Write(_equips);
			bw.Write(_exp);
			bw.Write(_skills);
		}
		public void binary_read_ps(BinaryReader br) {
			base.binary_read(br);
			nickname=br.ReadString();
			character_name=br.ReadString();
			character_index=br.ReadInt32();
			face_name=br.ReadString();
			face_index=br.ReadInt32();
			class_id=br.ReadInt32();
			level=br.ReadInt32();
			action_input_index=br.ReadInt32();
			br.Read(ref last_skill);
			actor_id=br.ReadInt32();
			br.Read(ref _equips);
			br.Read(ref _exp);
			br.Read(ref _skills);
		}
		internal RList<Game_Action> make_action_list() {
			RList<Game_Action> list =new RList<Game_Action>();
			list.push(new Game_Action(this).set_attack().evaluate());
			return list;
		}
		internal void turn_end_on_map() {
			// The same 20-step timing as turn_end_on_map_overwritten, but the flash depends on the
			// party-level check instead of this actor's damage.
			if(Globals.game_party.steps % steps_for_turn ==0) {
				on_turn_end();
				if(Globals.game_party.s_any_qm(2)) perform_map_damage_effect();
			}
		}
		internal override bool draw_mp_qm() {
			// MP is always shown when TP is hidden. Otherwise it is shown only if some skill of an
			// added skill type costs MP.
			if(!draw_tp_qm()) return true;
			foreach (Skill skill in skills) {
				if(added_skill_types.include_qm(skill.stype_id) && skill.mp_cost >0) return true;
			}
			return false;
		}
		internal override bool draw_tp_qm() {
			// TP is shown only when the system option is on and some skill of an added skill type
			// costs TP.
			if(!Globals.data_system.opt_display_tp) return false;
			foreach (Skill skill in skills) {
				if(added_skill_types.include_qm(skill.stype_id) && skill.tp_cost >0) return true;
			}
			return false;
		}
		/// <summary>
		/// Plays only the damage sound, with no screen shake or blink.
		/// </summary>
		[Overwrite]
		internal override void perform_damage_effect() {
			Sound.play_actor_damage();
		}
		[Overwrite]
		internal override bool use_sprite {
			get {
				return true;
			}
		}
		/// <summary>
		/// Returns 0 outside battle or before the status window exists. Otherwise it returns 140,
		/// plus the actor's status cell x, plus half a column, minus the viewport scroll. A
		/// 424-wide window with 4 members gives a stride of (424-24)/4 = 100.
		/// </summary>
		internal override int screen_x {
			get {
				if(!SceneManager.scene_is(typeof(Scene_Battle))) return 0;
				Window_BattleStatus status_window =(SceneManager.scene as Scene_Battle).status_window;
				if(status_window==null) return 0;	//鍘熻剼鏈鐜板湪鐢ㄦ潵闃叉钀介亾鑾?
				int stride =(status_window.width-24)/ Globals.game_party.max_battle_members;
				int viewport_ox =(SceneManager.scene as Scene_Battle).info_viewport.ox;
				Rect rect =status_window.item_rect(index);
				int n =140;
				return n +rect.x+stride/2-viewport_ox;
			}
		}
		/// <summary>
		/// In battle, the actor is placed 7/8 of the status window's height above the screen
		/// bottom: a 416-high screen with a 120-high window gives 311. Elsewhere, it is placed 120
		/// above the bottom.
		/// </summary>
		internal override int screen_y {
			get {
				// 浜ず鎵€
				if(!SceneManager.scene_is(typeof(Scene_Battle)))
					return Graphics.height-120;
				if((  SceneManager.scene as Scene_Battle).status_window==null)
					return Graphics.height-120;
				return Graphics.height-( SceneManager.scene as Scene_Battle).status_window.height*7/8;		//椤跺潗鏍囷紙绐楀彛浼氭妸瀹冭寖鍥村嚭鍘伙級
			}
		}
		internal override int screen_z {
			get {
				return 100;
			}
		}
		internal override Sprite_Battler sprite {
			get {
				// Sprites are indexed by position among battle members, not among all party
				// members.
				int n =Globals.game_party.battle_members.index(this);
				return SceneManager.battle_scene.spriteset.actor_sprites[n];
			}
		}
		internal bool draw_mp_qm_overwritten() {
			if(!draw_tp_qm()) return true;
			foreach (Skill skill in skills) {
				if(added_skill_types.include_qm(skill.stype_id) && skill.mp_cost > 0) return true;
			}
			return false;
		}
		internal bool draw_tp_qm_overwritten() {
			if(!Globals.data_system.opt_display_tp) return false;
			foreach (Skill skill in skills) {
				if(added_skill_types.include_qm(skill.stype_id) && skill.tp_cost > 0) return true;
			}
			return false;
		}
		/// <summary>
		/// Creates the action list on first use, and fills an empty slot at the cursor with a fresh
		/// Game_Action before returning it.
		/// </summary>
		[Alias("game_actor_input_abe","input")]
		internal Game_Action input {		//娉ㄦ剰璇硶鎻掍欢渚濊禆bug
			get {
				if(actions==null){
					make_actions();
					action_input_index =0;
				}
				if(actions[action_input_index]==null){
					actions[action_input_index] =new Game_Action(this);
				}
				return game_actor_input_abe;
			}
		}
		internal override bool show_info_param_qm() {
			return true;	//鎴栬€呭彉閲忥紙Window_infomation)
		}

		internal override bool show_info_element_qm(int ele_id) {
			return true;
		}

		internal override bool show_info_state_qm(int state_id) {
			return true;
		}
		/// <summary>
		/// Runs the database setup, then clears the locked and required flags.
		/// </summary>
		[Alias("game_actor_setup_ps","setup")]
		internal void setup(int actor_id) {
			this.game_actor_setup_ps(actor_id);
			this.locked =false;
			this.required =false;
		}
		/// <summary>
		/// With split experience in battle, the rate is divided by the battle member count, and the
		/// list with 1 keeps the divisor at least 1. With 4 members, a rate of 1 becomes 0.25.
		/// </summary>
		[Overwrite]
		internal float final_exp_rate_overwritten_from_file_Yanfly_Party_System() {
			float result =exr * (battle_member?1f:reserve_members_exp_rate);
			if(Globals.game_party.in_battle && YEA.PARTY.SPLIT_EXP){
				result /=(new int[]{Globals.game_party.battle_members.Count,1}).max();
			}
			return result;
		}
		/// <summary>
		/// Reserve members earn nothing unless the system's extra-experience option is on.
		/// </summary>
		[Overwrite]
		internal float reserve_members_exp_rate {
			get {
				if(!Globals.data_system.opt_extra_exp)
					return 0f;
				else
					return YEA.PARTY.RESERVE_EXP_RATE;
			}
		}
		/// <summary>
		/// The locked and required flags are appended after all other fields, so binary_read must
		/// read them last.
		/// </summary>
		[Alias("binary_write_ps","binary_write")]
		public override void binary_write(BinaryWriter bw) {
			binary_write_ps(bw);
			bw.Write(this.locked);
			bw.Write(this.required);
		}
		[Alias("binary_read_ps","binary_read")]
		public override void binary_read(BinaryReader br) {
			binary_read_ps(br);
			this.locked =br.ReadBoolean();
			this.required =br.ReadBoolean();
		}
	}//Game_Actor
}//namespace RGSS_XNA
