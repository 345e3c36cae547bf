/*
 * Holds one battler's chosen move in battle and works out its targets, its turn speed and an AI
 * score for it. The set_ methods load a skill or item into the wrapped Game_BaseItem and return
 * the action, so calls can chain. prepare may swap the move for a plain attack when the subject is
 * confused. make_targets turns the item's scope and target_index into a list of battlers,
 * repeating a single target once per extra attack. evaluate scores the action by simulating damage
 * on each candidate through target.make_damage_value, keeping either the best single target or the
 * sum over all targets.
 */
using System;
using System.Linq;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
    internal class Game_Action : RubyObject
    {
        internal Game_Battler subject;
        /// <summary>
        /// When true, prepare and make_targets skip the confusion override, and valid accepts the
        /// action as long as an item is set.
        /// </summary>
        internal bool _forcing;
        internal Game_BaseItem _item;
        /// <summary>
        /// -1 means no chosen target: targets_for_opponents then picks a random opponent, while
        /// evaluate_item and decide_random_target overwrite it with a battler's index.
        /// </summary>
        internal int target_index;
        /// <summary>
        /// Score set by evaluate; it grows with the share of HP removed from opponents or restored
        /// to friends.
        /// </summary>
        internal float value;
        Game_Battler target;

        /// <summary>
        /// Leaves subject and _item unset and does not call clear, so item and the unit properties
        /// need those fields assigned before use.
        /// </summary>
        public Game_Action() { }
        internal Game_Action(Game_Battler subject, bool forcing)
        {
            this.subject = subject;
            _forcing = forcing;
            clear();
        }
        internal Game_Action(Game_Battler subject)
        {
            this.subject = subject; _forcing = false; clear();
        }

        /// <summary>
        /// Resets to an empty item with no target and a zero score, but keeps subject and _forcing.
        /// </summary>
        public void clear()
        {
            _item = new Game_BaseItem();
            target_index = -1;
            value = 0f;
        }
        internal Game_Unit friends_unit { get { return subject.friends_unit; } }
        internal Game_Unit opponents_unit { get { return subject.opponents_unit; } }
        public void set_enemy_action(RPG.Enemy.Action action)
        {
            if (action != null)
                set_skill(action.skill_id);
            else
                clear();
        }
        internal Game_Action set_attack() { set_skill(subject.attack_skill_id); return this; }
        internal Game_Action set_guard() { set_skill(subject.guard_skill_id); return this; }
        /// <summary>
        /// set_attack and set_guard route through here with the subject's own skill IDs, so each ID
        /// must index Globals.data_skills.
        /// </summary>
        internal Game_Action set_skill(int skill_id) { _item.@object = Globals.data_skills[skill_id]; return this; }
        internal Game_Action set_item(int item_id) { _item.@object = Globals.data_items[item_id]; return this; }
        internal RPG.UsableItem item { get { return (RPG.UsableItem)_item.@object; } }
        /// <summary>
        /// Reference comparison: true only when the loaded object is the very skill stored at the
        /// subject's attack_skill_id.
        /// </summary>
        internal bool attack { get { return item == Globals.data_skills[subject.attack_skill_id]; } }

        public void decide_random_target()
        {
            // Dead-friend items pick among dead allies, other friend items among living allies,
            // and everything else among opponents.
            if (item.for_dead_friend)
                target = friends_unit.random_dead_target;
            else if (item.for_friend)
                target = friends_unit.random_target;
            else
                target = opponents_unit.random_target;
            // When there is no battler to pick, the whole action is cleared instead of keeping a
            // stale target.
            if (target != null)
                target_index = target.index;
            else
                clear();
        }
        public void set_confusion() { set_attack(); }
        /// <summary>
        /// Forced actions keep their item even when the subject is confused.
        /// </summary>
        public void prepare() { if (subject.confusion && !_forcing) set_confusion(); }
        /// <summary>
        /// Parsed as (_forcing &amp;&amp; item != null) || subject.usable(item): a forced action
        /// only needs an item, while any other action must be usable by the subject.
        /// </summary>
        internal bool valid { get { return _forcing && item != null || subject.usable(item); } }
        internal float speed_overwritten_from_file_Yanfly_Battle_Engine
        {
            get
            {
                // Agility plus a random bonus from GM.rand(5 + agi / 4), so a higher agility also
                // widens the spread; the speed property below has no random term.
                float agi = subject.agi + GM.rand(5 + (subject.agi / 4));
                if (item != null) agi += item.speed;
                if (attack) agi += subject.atk_speed;
                return agi;
            }
        }
        internal RList<Game_Battler> make_targets()
        {
            // A confused subject with an unforced action hits one battler chosen by
            // confusion_target, whatever the item's scope.
            if (!_forcing && subject.confusion)
            {
                var targets = new RList<Game_Battler>();
                targets.Add(confusion_target);
                return new RList<Game_Battler>(targets);
            }
            else if (item.for_opponent)
                return targets_for_opponents;
            else if (item.for_friend)
                return targets_for_friends;
            else
                return new RList<Game_Battler>();
        }
        internal Game_Battler confusion_target
        {
            get
            {
                // Level 1 targets opponents, level 2 picks opponents or friends on GM.rand(2), and
                // any other level targets friends.
                switch (subject.confusion_level)
                {
                    case 1:
                        return opponents_unit.random_target;
                    case 2:
                        if (GM.rand(2) == 0)
                            return opponents_unit.random_target;
                        return friends_unit.random_target;
                    default:
                        return friends_unit.random_target;
                }
            }
        }
        internal RList<Game_Battler> targets_for_opponents
        {
            get
            {
                // Each pick is independent, so the same opponent can appear more than once in the
                // list.
                if (item.for_random)
                {
                    var targets = new RList<Game_Battler>(item.number_of_targets);
                    for (int i = 0; i < item.number_of_targets; i++)
                        targets.Add(opponents_unit.random_target);
                    return targets;
                }
                else if (item.for_one)
                {
                    // Extra hits apply only to the attack skill, and the cast drops any fractional
                    // part of atk_times_add. Example: atk_times_add 2 gives num 3, and the list
                    // then holds the same battler three times.
                    var num = 1 + (attack ? (int)subject.atk_times_add : 0);
                    if (target_index < 0)
                    {
                        var targets = new RList<Game_Battler>(num);
                        var target = opponents_unit.random_target;
                        for (int i = 0; i < num; i++)
                            targets.Add(target);
                        return targets;
                    }
                    else
                    {
                        var targets = new RList<Game_Battler>(num);
                        // smooth_target resolves the stored index to a battler of the opponent
                        // unit.
                        var target = opponents_unit.smooth_target(target_index);
                        for (int i = 0; i < num; i++)
                            targets.Add(target);
                        return targets;
                    }
                }
                else return opponents_unit.alive_members;
            }
        }
        internal RList<Game_Battler> targets_for_friends
        {
            get
            {
                // Order matters: user-only scope wins, then dead allies, then living allies; an
                // item matching none of these yields null, not an empty list.
                if (item.for_user)
                    return new RList<Game_Battler>().Concat(subject);
                else if (item.for_dead_friend)
                {
                    if (item.for_one)
                        return new RList<Game_Battler>().Concat(friends_unit.smooth_dead_target(target_index));
                    else
                        return friends_unit.dead_members;
                }
                else if (item.for_friend)
                {
                    if (item.for_one)
                        return new RList<Game_Battler>().Concat(friends_unit.smooth_target(target_index));
                    else
                        return friends_unit.alive_members;
                }
                return null;
            }
        }
        internal Game_Action evaluate()
        {
            // Starts from zero so that both the maximum and the sum in evaluate_item begin fresh.
            value = 0;
            if (valid) evaluate_item();
            // Only positive scores receive the GM.rand() addition, so an action that scores
            // nothing stays at zero.
            if (value > 0) value += GM.rand();
            return this;
        }
        public void evaluate_item()
        {
            // For all-target items the scores add up; otherwise the highest score wins and its
            // battler's index becomes target_index. Example: scores 0.2 then 0.5 leave value 0.5
            // and the second battler's index; if no score exceeds the current value, target_index
            // is left as it was.
            foreach (var target in item_target_candidates)
            {
                float target_value = evaluate_item_with_target(target);
                if (item.for_all)
                    value = value + target_value;
                else if (target_value > value)
                {
                    value = target_value;
                    target_index = target.index;
                }
            }
        }
        internal RList<Game_Battler> item_target_candidates
        {
            get
            {
                if (item.for_opponent)
                    return opponents_unit.alive_members;
                else if (item.for_user)
                    return new RList<Game_Battler>().Concat(subject);
                else if (item.for_dead_friend)
                    return friends_unit.dead_members;
                else
                    return friends_unit.alive_members;
            }
        }
        /// <summary>
        /// Scores one candidate by running the real damage calculation into target.result, which is
        /// cleared first and then left holding the simulated outcome.
        /// </summary>
        internal float evaluate_item_with_target_abe(Game_Battler target)
        {
            target.result.clear();
            target.make_damage_value(this.subject, item);
            // The opponent score is the share of remaining HP removed: 50 damage against 200 HP
            // gives 0.25, and Math.Max avoids dividing by zero for a target at 0 HP.
            if (item.for_opponent)
                return target.result.hp_damage / (float)Math.Max(target.hp, 1);
            else
            {
                // Healing counts only up to the missing HP, as a share of max HP: healing 300 on
                // 900 of 1000 HP gives min(300, 100) / 1000 = 0.1.
                var recover = Math.Min(-target.result.hp_damage, target.mhp - target.hp);
                return (float)recover / target.mhp;
            }
        }

        #region OVERWRITE
        [Overwrite]
        internal float speed
        {
            get
            {
                // Turn speed with no random term: agility, plus the item's speed modifier, plus
                // atk_speed when the action is the subject's attack skill.
                float agi = subject.agi;
                if (item != null)
                    agi += item.speed;
                if (attack)
                    agi += subject.atk_speed;
                return agi;
            }
        }
        [Alias("evaluate_item_with_target_abe", "evaluate_item_with_target")]
        internal float evaluate_item_with_target(Game_Battler target)
        {
            // Globals.game_temp.evaluating is true only for the duration of this trial damage
            // calculation and is reset right after it.
            Globals.game_temp.evaluating = true;
            var val = evaluate_item_with_target_abe(target);
            Globals.game_temp.evaluating = false;
            return val;
        }
        #endregion OVERWRITE
    }
}
