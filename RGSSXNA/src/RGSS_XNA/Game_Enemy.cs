/*
 * Models one enemy in battle, built from a database entry chosen by enemy_id. Most of its values
 * are read again from that entry through the enemy property whenever they are needed. Base stats
 * are scaled by the game difficulty. Actions are picked by checking each database action's
 * condition, keeping only ratings close to the best one, and choosing among those at random by
 * weight. The class also works out item drops, collapse effects and which info may be shown, and
 * saves its own fields after the base battler's.
 */
using IO = System.IO;
using GenericsPlus;
using System;
using System.Linq;

namespace RGSS_XNA
{
  internal class Game_Enemy : Game_Battler, IBinarizable
  {
    /// <summary>
    /// Index into Globals.data_enemies. transform changes it, and enemy, exp, gold and the stats
    /// all follow it.
    /// </summary>
    internal int    enemy_id;
    /// <summary>
    /// original_name, letter and plural build the display name. For example, "Slime" with letter
    /// "A" and plural set displays as "SlimeA".
    /// </summary>
    internal string original_name;
    internal string letter;
    internal bool   plural;
    private  int    _index;

    /// <summary>
    /// Has no body, so binary_read can fill in the fields.
    /// </summary>
    public Game_Enemy() {}

    internal override int        index { get { return _index; } }

    /// <summary>
    /// enemy_id is set before hp and mp, because mhp and mmp are worked out through param_base,
    /// which reads the enemy entry.
    /// </summary>
    internal Game_Enemy(int index, int enemy_id)
    {
      _index             = index;
      this.enemy_id      = enemy_id;
      var enemy          = Globals.data_enemies[enemy_id];
      original_name      = enemy.name;
      letter             = "";
      plural             = false;
      screen_x           = 0;
      screen_y           = 0;
      battler_name       = enemy.battler_name;
      battler_hue        = enemy.battler_hue;
      hp                 = mhp;
      mp                 = mmp;
    }

    internal override Game_Unit friends_unit {
      get { return Globals.game_troop; }
    }

    internal override Game_Unit opponents_unit {
      get { return Globals.game_party; }
    }

    internal override RPG.Enemy enemy {
      get { return Globals.data_enemies[enemy_id]; }
    }

    internal override RList<RPG.BaseItem> feature_objects {
      get { return base.feature_objects.push(enemy); }
    }

    internal override string name {
      get {
        return plural ? original_name + letter : original_name;
      }
    }

    internal int todd_difficulty_gmen_param_base(int param_id)
    {
      return enemy.@params[param_id];
    }
    internal int exp {
      get { return enemy.exp; }
    }

    internal int gold {
      get { return enemy.gold; }
    }

    internal int drop_item_rate {
      get {
        return Globals.game_party.drop_item_double ? 2 : 1;
      }
    }

    /// <summary>
    /// Drop entries with kind 0 are skipped. With rate 1 and denominator 4, an entry drops when
    /// GM.rand() * 4 is below 1. drop_item_double raises the rate to 2, which widens that to below
    /// 2.
    /// </summary>
    internal RList<RPG.BaseItem> make_drop_items()
    {
      var ret = new RList<RPG.BaseItem>();
      foreach (var di in enemy.drop_items) {
        if (di.kind > 0 && GM.rand() * di.denominator < drop_item_rate)
          ret.Add(item_object(di.kind, di.data_id));
      }
      return ret;
    }

    /// <summary>
    /// Kinds 1, 2 and 3 select items, weapons and armors. Any other kind gives null.
    /// </summary>
    internal RPG.BaseItem item_object(int kind, int data_id)
    {
      if (kind == 1) return Globals.data_items[data_id];
      if (kind == 2) return Globals.data_weapons[data_id];
      if (kind == 3) return Globals.data_armors[data_id];
      return null;
    }

    internal override bool use_sprite {
      get {
        return true;
      }
    }

    internal override int screen_z {
      get {
        return 100;
      }
    }

    internal void perform_damage_effect_overwritten_from_file_Yanfly_Battle_Engine()
    {
      sprite_effect_type = SpriteEffectType.blink;
      Sound.play_enemy_damage();
    }

    internal override void perform_collapse_effect()
    {
      switch(collapse_type) {
        case 0:
          sprite_effect_type = SpriteEffectType.collapse;
          Sound.play_enemy_collapse();
          break;
        case 1:
          sprite_effect_type = SpriteEffectType.boss_collapse;
          Sound.play_boss_collapse1();
          break;
        case 2:
          sprite_effect_type = SpriteEffectType.instant_collapse;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// The letter and plural flag are only reset when the new form has a different name. Actions
    /// are rebuilt only if some were already queued.
    /// </summary>
    public void transform(int enemy_id)
    {
      this.enemy_id = enemy_id;
      if (enemy.name != original_name) {
        original_name = enemy.name;
        letter        = "";
        plural        = false;
      }
      battler_name = enemy.battler_name;
      battler_hue  = enemy.battler_hue;
      refresh();
      if (!actions.empty)
        make_actions();
    }

    internal bool conditions_met(RPG.Enemy.Action action)
    {
      switch(action.condition_type) {
        case 1:
          return conditions_met_turns(action.condition_param1,
                                      action.condition_param2);
        case 2:
          return condition_met_hp(action);
        case 3:
          return condition_met_mp(action);
        case 4:
          return condition_met_state(action);
        case 5:
          return condition_met_party_level(action);
        case 6:
          return condition_met_switch(action);
        default:
          return true;
      }
    }

    /// <summary>
    /// When param2 is 0, only turn param1 matches. Otherwise, with param1 2 and param2 3, turns 2,
    /// 5, 8 and so on match, and turn 0 never does.
    /// </summary>
    private static bool conditions_met_turns(float       param1,
                                             float       param2)
    {
      int n = Globals.game_troop.turn_count;
      if (param2 == 0f)
        return n == param1;
      else
        return n > 0 && n >= param1 && (n % param2) == (param1 % param2);
    }

    private static bool condition_met_switch(RPG.Enemy.Action action)
    {
      int switch_id = (int)action.condition_param1;
      if (!Globals.game_switches[switch_id])
        return false;
      return true;
    }

    private static bool condition_met_party_level(RPG.Enemy.Action action)
    {
      return true;
    }

    private bool condition_met_state(RPG.Enemy.Action action)
    {
      if (!state((int)action.condition_param1))
        return false;
      return true;
    }

    /// <summary>
    /// The bounds are percentages: with mp 30 and mmp 120 the rate is 25, which passes for bounds
    /// of 0 to 50. Both ends are included.
    /// </summary>
    private bool condition_met_mp(RPG.Enemy.Action action)
    {
      double mp_rate = mp * 100f / mmp;
      if (mp_rate < action.condition_param1)
        return false;
      if (mp_rate > action.condition_param2)
        return false;
      return true;
    }

    /// <summary>
    /// Works like condition_met_mp, but uses hp and mhp. Both ends are included.
    /// </summary>
    private bool condition_met_hp(RPG.Enemy.Action action)
    {
      double hp_rate = hp * 100f / mhp;
      if (hp_rate < action.condition_param1)
        return false;
      if (hp_rate > action.condition_param2)
        return false;
      return true;
    }

    internal bool action_valid(RPG.Enemy.Action action)
    {
      return conditions_met(action) && usable(Globals.data_skills[action.skill_id]);
    }

    /// <summary>
    /// Each action is weighted by its rating minus rating_zero. With ratings 9, 8 and 7 and
    /// rating_zero 6, the weights are 3, 2 and 1. A draw of 4 passes the first action (4 is not
    /// below 3), drops to 1 and returns the second. If the total is 0 or less, the result is null.
    /// </summary>
    internal RPG.Enemy.Action select_enemy_action(RList<RPG.Enemy.Action> action_list, int rating_zero)
    {
      int n = 0;
      foreach (var action in action_list)
        n += (int)(action.rating - rating_zero);
      if (n <= 0)
        return null;
      float value = GM.rand(n);
      foreach (var action in action_list) {
        if (value < action.rating - rating_zero)
          return action;
        value -= action.rating - rating_zero;
      }
      return null;
    }

    /// <summary>
    /// The candidates come from enemy.actions through action_valid. rating_zero is three below the
    /// highest rating, and removing ratings at or below it keeps only actions within three of the
    /// best. Every action slot then gets its own weighted pick from that list.
    /// </summary>
    internal override void make_actions()
    {
      base.make_actions();
      if (actions.empty)
        return;
      var action_list = enemy.actions.Select(a => action_valid(a));
      if (action_list.empty)
        return;
      int rating_max = (int)action_list.ConvertAll(a => a.rating).max();
      int rating_zero = rating_max - 3;
      action_list.RemoveAll(a => a.rating <= rating_zero);
      foreach(var action in actions)
        action.set_enemy_action(select_enemy_action(action_list, rating_zero));
    }

    public override void binary_read(IO.BinaryReader br)
    {
      base.binary_read(br);
      enemy_id                 = br.ReadInt32();
      original_name            = br.ReadString();
      letter                   = br.ReadString();
      plural                   = br.ReadBoolean();
      _index                   = br.ReadInt32();
    }

    public override void binary_write(IO.BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(enemy_id);
      bw.Write(original_name);
      bw.Write(letter);
      bw.Write(plural);
      bw.Write(_index);
    }

    /// <summary>
    /// Scales the database stat by the difficulty multiplier. Difficulty 1 keeps it as it is. A
    /// difficulty outside 0 to 3 leaves mult at 0, so the result is 0. The cast to int truncates
    /// the fraction.
    /// </summary>
    [Alias("todd_difficulty_gmen_param_base", "param_base")]
    internal override int param_base(int param_id)
    {
      var pb = todd_difficulty_gmen_param_base(param_id);
      float mult = 0.0f;
      switch (Globals.game_system.norvetro_difficulty) {
        case 0:
          mult = TODDDIFFICULTY.EASYM;  break;
        case 1:
          mult = 1.0f;                  break;
        case 2:
          mult = TODDDIFFICULTY.HEROICM;break;
        case 3:
          mult = TODDDIFFICULTY.HARDM;  break;
      }
      return (int)(pb * mult);
    }

    [Overwrite]
    internal override void perform_damage_effect()
    {
      Sound.play_enemy_damage();
    }

    internal int atk_animation_id1 {
      get { return enemy.atk_animation_id1; }
    }

    internal int atk_animation_id2 {
      get { return enemy.atk_animation_id2; }
    }

    /// <summary>
    /// Looks up this enemy's index in the reversed list of enemy sprites.
    /// </summary>
    internal override Sprite_Battler sprite {
      get {return SceneManager.battle_scene.spriteset.enemy_sprites.reverse[index];
      }
    }

    /// <summary>
    /// Hidden flags are checked before shown ones, and a specific key before ":all". After those
    /// come the system's list of enemies with revealed parameters, then the base rule.
    /// </summary>
    internal override bool show_info_param_qm()
    {
      if (enemy.hide_info.include_qm(":param")) return false;
      if (enemy.hide_info.include_qm(":all"))   return false;
      if (enemy.show_info.include_qm(":param")) return true;
      if (enemy.show_info.include_qm(":all"))   return true;
      if (Globals.game_system.info_param_enemies()
          .include_qm(enemy_id)) return true;
      return base.show_info_param_qm();
    }

    /// <summary>
    /// Uses the same order as show_info_param_qm, with the ":ele" key and the system's list for
    /// this element.
    /// </summary>
    internal override bool show_info_element_qm(int ele_id)
    {
      if (enemy.hide_info.include_qm(":ele")) return false;
      if (enemy.hide_info.include_qm(":all")) return false;
      if (enemy.show_info.include_qm(":ele")) return true;
      if (enemy.show_info.include_qm(":all")) return true;
      if (Globals.game_system.info_ele_enemies(ele_id)
          .include_qm(enemy_id)) return true;
      return base.show_info_element_qm(ele_id);
    }

    /// <summary>
    /// Uses the same order as show_info_param_qm, with the ":state" key and the system's list for
    /// this state.
    /// </summary>
    internal override bool show_info_state_qm(int state_id)
    {
      if (enemy.hide_info.include_qm(":state")) return false;
      if (enemy.hide_info.include_qm(":all"))   return false;
      if (enemy.show_info.include_qm(":state")) return true;
      if (enemy.show_info.include_qm(":all"))   return true;
      if (Globals.game_system.info_state_enemies(state_id)
          .include_qm(enemy_id)) return true;
      return base.show_info_state_qm(state_id);
    }
  }
}
