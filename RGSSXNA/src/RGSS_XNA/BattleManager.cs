/*
 * Runs one battle through static state that a battle scene drives step by step: setup resets
 * everything and loads the troop, on_encounter rolls first-strike flags, battle_start announces
 * the enemies, then each round goes through input_start with next_command and prior_command,
 * turn_start with next_subject and the forced-action queue, and turn_end. judge_win_loss is
 * checked between steps and sends control to the victory, defeat or abort path. Each of these
 * paths restores or changes the scene and then calls battle_end. battle_end clears phase and
 * reports a result code to the event callback. Every method shares the same static fields, so a
 * new battle must begin with setup or init_members.
 */
using System;
using System.Linq;
using RPG;
using GenericsPlus;


namespace RGSS_XNA
{
    internal static class BattleManager
    {
        /// <summary>
        /// Current stage as a string (":init", ":input", ":turn", ":turn_end", ":aborting"), set to
        /// null by battle_end so that judge_win_loss stops reporting an outcome after the battle
        /// has ended.
        /// </summary>
        private static string phase;
        private static bool _can_escape;
        private static bool can_lose;
        private static bool preemptive;
        private static bool surprise;
        /// <summary>
        /// Index into the party members of the actor entering commands; -1 means no one is
        /// selected, and actor then returns null.
        /// </summary>
        private static int actor_index;
        /// <summary>
        /// Battlers still due to act this turn, ordered fastest first and taken from the front by
        /// next_subject.
        /// </summary>
        private static GenericsPlus.RList<Game_Battler> action_battlers;
        /// <summary>
        /// Map music captured by save_bgm_and_bgs and resumed by replay_bgm_and_bgs when the battle
        /// ends.
        /// </summary>
        private static BGM map_bgm;
        private static BGS map_bgs;
        /// <summary>
        /// Compared against GM.rand() on each escape attempt and raised by 0.1 after every failure,
        /// so repeated tries get easier.
        /// </summary>
        private static float escape_ratio;
        private static Action _method_wait_for_message;
        private static Action<int> _event_proc;
        /// <summary>
        /// Queue of battlers made to act out of turn; null and an empty list both mean nothing is
        /// pending.
        /// </summary>
        private static RList<Game_Battler> _action_forced;
        /// <summary>
        /// Battlers already handed out by next_subject this turn, recreated in turn_start.
        /// </summary>
        private static RList<Game_Battler> performed_battlers;
        /// <summary>
        /// Battle system key checked by btype_qm; only ":dtb" makes make_action_orders build a turn
        /// order.
        /// </summary>
        private static string battle_type;

        // API methods.
        internal static void setup(int troop_id) { setup(troop_id,true,false); }
        internal static void setup(int troop_id,bool escape) { setup(troop_id,escape,false); }
        /// <summary>
        /// Resets state before loading the troop, so the escape ratio is computed from the new
        /// troop's agility; the shorter overloads default to escapable and not losable.
        /// </summary>
        internal static void setup(int troop_id,bool escape,bool lose)
        {
            init_members();
            Globals.game_troop.setup(troop_id);
            _can_escape = escape;
            can_lose = lose;
            make_escape_ratio();
        }
        internal static void init_members()
        {
            phase = ":init";
            _can_escape = false;
            can_lose = false;
            _event_proc = null;
            preemptive = false;
            surprise = false;
            actor_index = -1;
            _action_forced = null;
            map_bgm = null;
            map_bgs = null;
            action_battlers = new RList<Game_Battler>();
            return;
        }
        internal static void on_encounter()
        {
            preemptive = (GM.rand() < rate_preemptive);
            // The "! preemptive" check keeps the two flags exclusive: a party that strikes first
            // can never also be surprised.
            surprise = (GM.rand() < rate_surprise && ! preemptive);
        }
        internal static float rate_preemptive
        {
            get
            {
                return Globals.game_party.rate_preemptive(Globals.game_troop.agi);
            }
        }
        internal static float rate_surprise
        {
            get
            {
                return Globals.game_party.rate_surprise(Globals.game_troop.agi);
            }
        }
        internal static void save_bgm_and_bgs()
        {
            map_bgm = BGM.last;
            map_bgs = BGS.last;
        }
        internal static void play_battle_bgm()
        {
            Globals.game_system.battle_bgm.play(0);
            BGS.stop();
        }
        internal static void play_battle_end_me()
        {
            Globals.game_system.battle_end_me.play();
        }
        internal static void replay_bgm_and_bgs()
        {
            // In battle test there is no map music to return to, so nothing is replayed.
            if(!Globals.BTEST && map_bgm != null) map_bgm.replay();
            if(!Globals.BTEST && map_bgs != null) map_bgs.replay();
        }
        internal static void make_escape_ratio()
        {
            // The 1.0f factor forces float division, e.g. troop agi 30 and party agi 60 give 1.5 -
            // 0.5 = 1.0, while troop 60 against party 40 gives 0.0 until failures add to it.
            escape_ratio = (float)((1.5f - 1.0f * Globals.game_troop.agi / Globals.game_party.agi));
        }
        internal static bool in_turn
        {
            get
            {
                return phase == ":turn";
            }
        }
        internal static bool is_turn_end
        {
            get
            {
                return phase == ":turn_end";
            }
        }
        internal static bool aborting
        {
            get
            {
                return phase == ":aborting";
            }
        }
        internal static bool can_escape
        {
            get
            {
                return _can_escape;
            }
        }
        internal static Game_Actor actor
        {
            get
            {
                // A negative index stands for "no actor selected" and yields null instead of
                // indexing the list.
                return actor_index < 0 ? null : Globals.game_party.members[actor_index] as Game_Actor;
            }
        }
        internal static void clear_actor()
        {
            actor_index = -1;
        }
        /// <summary>
        /// Stays on the current actor while it still has commands to enter, otherwise advances the
        /// index, skipping actors that cannot take input; returns false once it runs past the last
        /// member.
        /// </summary>
        internal static bool next_command()
        {
            do {
                if(actor == null || ! actor.next_command) {
                    actor_index += 1;
                    if(actor_index >= Globals.game_party.members.Count) return false;
                }
            } while(! actor.inputable);
            return true;
        }
        /// <summary>
        /// Mirror of next_command, backing up through earlier commands and actors; returns false
        /// with actor_index at -1 when it passes the first member.
        /// </summary>
        internal static bool prior_command()
        {
            do {
                if(actor == null || ! actor.prior_command) {
                    actor_index -= 1;
                    if(actor_index < 0) return false;
                }
            } while(! actor.inputable);
            return true;
        }
        internal static Action<int> event_proc {
            set { _event_proc = value; }
        }
        internal static Action method_wait_for_message {
            set { _method_wait_for_message = value; }
        }
        /// <summary>
        /// Does nothing until the scene has installed a callback through method_wait_for_message.
        /// </summary>
        internal static void wait_for_message()
        {
            if(_method_wait_for_message != null) _method_wait_for_message();
        }
        /// <summary>
        /// Counts the battle, lets both sides run their start-of-battle setup, and queues one
        /// appearance line per enemy name plus at most one preemptive or surprise line before
        /// waiting for the messages.
        /// </summary>
        [Overwrite]
        internal static void battle_start()
        {
            Globals.game_system.battle_count += 1;
            Globals.game_party.on_battle_start();
            Globals.game_troop.on_battle_start();
            Globals.game_troop.enemy_names.each((name)=>Globals.game_message.add(
                GM.sprintf(Vocab.Emerge, new object[] { name })
            ));
            if(preemptive) {
                Globals.game_message.add(GM.sprintf(Vocab.Preemptive, new object[] { Globals.game_party.name }));
            } else if(surprise) {
                Globals.game_message.add(GM.sprintf(Vocab.Surprise, new object[] { Globals.game_party.name }));
            }
            wait_for_message();
        }
        internal static void abort()
        {
            phase = ":aborting";
        }
        internal static bool judge_win_loss()
        {
            // Order matters: an empty party aborts, defeat is checked before victory so mutual
            // wipeout counts as a loss, and a requested abort only applies when neither side is
            // wiped out.
            if(phase != null) {
                if(Globals.game_party.members.Count == 0) {
                    return process_abort();
                } else if(Globals.game_party.all_dead) {
                    return process_defeat();
                } else if(Globals.game_troop.all_dead) {
                    return process_victory();
                } else if(aborting) {
                    return process_abort();
                }
            }
            return false;
        }
        /// <summary>
        /// Plays the end jingle, then resumes map music, shows rewards and grants gold, items and
        /// experience, then leaves the scene and ends with result code 0.
        /// </summary>
        internal static bool battlemanager_process_victory_cab()
        {
            play_battle_end_me();
            replay_bgm_and_bgs();
            Globals.game_message.add(string.Format(Vocab.Victory, Globals.game_party.name));
            display_exp();
            gain_gold();
            gain_drop_items();
            gain_exp();
            SceneManager.@return();
            battle_end(0);
            return true;
        }
        internal static bool process_escape()
        {
            Globals.game_message.add(string.Format(Vocab.EscapeStart, Globals.game_party.name));
            // A preemptive encounter makes escape certain; otherwise the ratio is the chance, so a
            // ratio of 1.0 or more cannot fail if GM.rand() stays below 1.
            bool success = (preemptive || GM.rand() < escape_ratio);
            Sound.play_escape();
            if(success) {
                process_abort();
            } else {
                // On failure the party's chosen actions are discarded so the turn goes on without
                // them.
                escape_ratio += 0.1f;
                Globals.game_message.add(@"\." + Vocab.EscapeFailure);
                Globals.game_party.clear_actions();
            }
            wait_for_message();
            return success;
        }
        /// <summary>
        /// Shared by a successful escape and a forced abort, both reported as result code 1.
        /// </summary>
        internal static bool battlemanager_process_abort_cab()
        {
            replay_bgm_and_bgs();
            SceneManager.@return();
            battle_end(1);
            return true;
        }
        internal static bool battlemanager_process_defeat_cab()
        {
            Globals.game_message.add(string.Format(Vocab.Defeat, Globals.game_party.name));
            wait_for_message();
            // Only a battle set up as losable returns to the previous scene; otherwise the game
            // goes to the game-over scene, and either way the result code is 2.
            if(can_lose) {
                replay_bgm_and_bgs();
                SceneManager.@return();
            } else {
                SceneManager.@goto(new Scene_Gameover());
            }
            battle_end(2);
            return true;
        }
        internal static void battle_end(int result)
        {
            // Phase is cleared before the callback so judge_win_loss no longer reports a result
            // during or after cleanup.
            phase = null;
            if(_event_proc != null) _event_proc(result);
            Globals.game_party.on_battle_end();
            Globals.game_troop.on_battle_end();
            if(Globals.BTEST) SceneManager.exit();
        }
        internal static bool input_start()
        {
            // Actions are built only on entering the input phase, so repeated calls within one
            // round keep the existing actions and selection.
            if(phase != ":input") {
                phase = ":input";
                Globals.game_party.make_actions();
                Globals.game_troop.make_actions();
                clear_actor();
            }
            // Returns whether the party gets a command phase; a surprise attack skips it.
            return ! surprise && Globals.game_party.inputable;
        }
        internal static void turn_end()
        {
            phase = ":turn_end";
            // First-strike flags are cleared here, so they affect only the opening turn.
            preemptive = false;
            surprise = false;
        }
        internal static void display_exp()
        {
            // Only announces experience; it is granted later in gain_exp.
            if(Globals.game_troop.exp_total > 0) {
                string text = string.Format(Vocab.ObtainExp, Globals.game_troop.exp_total);
                Globals.game_message.add(@"\." + text);
            }
        }
        internal static void gain_gold()
        {
            if(Globals.game_troop.gold_total > 0) {
                string text = string.Format(Vocab.ObtainGold,Globals.game_troop.gold_total);
                Globals.game_message.add(@"\." + text);
                Globals.game_party.gain_gold(Globals.game_troop.gold_total);
            }
            wait_for_message();
        }
        internal static void gain_drop_items()
        {
            // Each dropped item is added one at a time with its own message.
            Globals.game_troop.make_drop_items().each((item)=>{
                Globals.game_party.gain_item(item,1);
                Globals.game_message.add(string.Format(Vocab.ObtainItem,item.name));
            });
            wait_for_message();
        }
        internal static void gain_exp()
        {
            // Uses all_members, so every member in the list returned by all_members receives the
            // troop's full experience total, not a share.
            Globals.game_party.all_members.each((actor)=>
                (actor as Game_Actor).gain_exp(Globals.game_troop.exp_total));
            wait_for_message();
        }
        /// <summary>
        /// Builds a turn order only for the ":dtb" battle type; any other type leaves
        /// action_battlers as it was.
        /// </summary>
        [Overwrite]
        internal static void make_action_orders()
        {
            if(btype_qm(":dtb")) {
                make_dtb_action_orders();
            }
        }
        internal static void make_dtb_action_orders()
        {
            action_battlers = new RList<Game_Battler>();
            // A surprise attack leaves the party out of the first turn's order, and a preemptive
            // one leaves the troop out.
            if(!surprise) action_battlers.AddRange(Globals.game_party.members);
            if(!preemptive) action_battlers.AddRange(Globals.game_troop.members);
            action_battlers.each((battler)=>battler.make_speed());
            // Sorts by descending speed, e.g. speeds 10, 25 and 7 come out as 25, 10, 7.
            action_battlers.Sort((Game_Battler a,Game_Battler b)=>
                b.speed.CompareTo(a.speed));
        }
        internal static void init_battle_type()
        {
            set_btype(Globals.game_system.battle_system);
        }
        /// <summary>
        /// With no argument the type falls back to ":dtb".
        /// </summary>
        internal static void set_btype(string btype = ":dtb")
        {
            battle_type = btype;
        }
        internal static bool btype_qm(string btype)
        {
            return (battle_type == btype);
        }
        #region "Aliases"

        /// <summary>
        /// Each of these entry points closes the battle scene's autobattle toggle window before
        /// running the shared victory, abort or defeat step.
        /// </summary>
        [Alias("battlemanager_process_victory_cab","process_victory")]
        internal static bool process_victory()
        {
            SceneManager.battle_scene.close_disable_autobattle_window();
            return battlemanager_process_victory_cab();
        }
        [Alias("battlemanager_process_abort_cab","process_abort")]
        internal static bool process_abort()
        {
            SceneManager.battle_scene.close_disable_autobattle_window();
            return battlemanager_process_abort_cab();
        }
        [Alias("battlemanager_process_defeat_cab","process_defeat")]
        internal static bool process_defeat()
        {
            SceneManager.battle_scene.close_disable_autobattle_window();
            return battlemanager_process_defeat_cab();
        }

        #endregion

        #region "Overwrites"
        
        /// <summary>
        /// Starts a turn by clearing the selected actor, advancing the troop's turn count, emptying
        /// the performed list and building the new turn order.
        /// </summary>
        [Overwrite]
        internal static void turn_start()
        {
            phase = ":turn";
            clear_actor();
            Globals.game_troop.increase_turn();
            performed_battlers = new RList<Game_Battler>();
            make_action_orders();
        }
        /// <summary>
        /// Pops battlers from the front until it finds one that is alive and has an index other
        /// than -1, records it as performed and returns it; returns null when the order runs out.
        /// </summary>
        [Overwrite]
        internal static Game_Battler next_subject()
        {
            if(performed_battlers == null) performed_battlers = new RList<Game_Battler>();
            Game_Battler script_delete;
            while(true) {
                action_battlers.Remove(performed_battlers);
                Game_Battler script_temp = action_battlers.shift();
                if(script_temp == null) return null;
                else {
                    script_delete = script_temp;
                }
                if(script_delete.index != -1 && script_delete.alive) break;
            }
            performed_battlers.push(script_delete);
            return script_delete;
        }
        /// <summary>
        /// Appends to the forced queue; when Switch.forced_action_remove() is false the battler
        /// also keeps its normal place in this turn's order.
        /// </summary>
        [Overwrite]
        internal static void force_action(Game_Battler battler)
        {
            if(_action_forced == null) _action_forced = new RList<Game_Battler>();
            _action_forced.push(battler);
            if(! Switch.forced_action_remove()) return;
            action_battlers.delete(battler);
        }
        /// <summary>
        /// True only while at least one forced battler is waiting.
        /// </summary>
        [Overwrite]
        internal static bool action_forced_qm()
        {
            return _action_forced != null && _action_forced.Count > 0;
        }
        /// <summary>
        /// Takes forced battlers first-in, first-out, removing each from the queue.
        /// </summary>
        [Overwrite]
        internal static Game_Battler action_forced_battler
        {
            get
            {
                return _action_forced.shift();
            }
        }
        /// <summary>
        /// Drops the queue only once it is empty, so battlers still waiting to act are kept.
        /// </summary>
        [Overwrite]
        internal static void clear_action_force()
        {
            if(_action_forced == null) return;
            if(_action_forced.Count == 0) _action_forced = null;
        }

        #endregion

        #region "Script Modifications"
        /// <summary>
        /// Alternate forms of the turn and forced-action steps, kept beside the versions above;
        /// this turn start does not reset the performed list.
        /// </summary>
        internal static void turn_start_overwritten_from_file_Yanfly_s_Core_Engine() {
            phase = ":turn";
            clear_actor();
            Globals.game_troop.increase_turn();
            make_action_orders();
        }
        /// <summary>
        /// Same skipping rule as next_subject but without recording performed battlers.
        /// </summary>
        internal static Game_Battler next_subject_overwritten_from_file_Yanfly_s_Core_Engine() {
            Game_Battler script_delete;
            while(true) {
                Game_Battler script_1 = action_battlers.shift();
                if(script_1 == null) return null;
                else {
                    script_delete = script_1;
                }
                if(!(script_delete.index == -1 || !script_delete.alive)) break;
            }
            return script_delete;
        }
        /// <summary>
        /// Replaces the whole forced queue with just this battler and always removes it from the
        /// turn order.
        /// </summary>
        internal static void force_action_overwritten_from_file_Yanfly_s_Core_Engine(Game_Battler battler) {
            RList<Game_Battler> script_2 = new RList<Game_Battler>();
            script_2.Add(battler);
            _action_forced = script_2;
            action_battlers.Remove(battler);
        }
        internal static RList<Game_Battler> action_forced
        {
            get
            {
                return _action_forced;
            }
        }
        /// <summary>
        /// Reads the first forced battler without removing it from the queue.
        /// </summary>
        internal static Game_Battler action_forced_battler_overwritten
        {
            get
            {
                return _action_forced[0];
            }
        }
        /// <summary>
        /// Drops the forced queue whether or not it still holds battlers.
        /// </summary>
        internal static void clear_action_force_overwritten_from_file_Yanfly_s_Core_Engine() {
            _action_forced = null;
        }

        /// <summary>
        /// Same sequence as battle_start, formatting messages with string.Format instead of
        /// GM.sprintf.
        /// </summary>
        internal static void battle_start_overwritten_from_file_Yanfly_Battle_Engine() {
            Globals.game_system.battle_count += 1;
            Globals.game_party.on_battle_start();
            Globals.game_troop.on_battle_start();
            Globals.game_troop.enemy_names.each((name)=>Globals.game_message.add(string.Format(Vocab.Emerge, (object)name)));
            if(preemptive) {
                Globals.game_message.add(string.Format(Vocab.Preemptive, (object)Globals.game_party.name));
            } else if(surprise) {
                Globals.game_message.add(string.Format(Vocab.Surprise, (object)Globals.game_party.name));
            }
            wait_for_message();
        }
        internal static void make_action_orders_overwritten_from_file_Yanfly_Battle_Engine() {
            action_battlers = new RList<Game_Battler>();
            if(!surprise) action_battlers.AddRange(Globals.game_party.members);
            if(!preemptive) action_battlers.AddRange(Globals.game_troop.members);
            action_battlers.each((battler)=>battler.make_speed());
            action_battlers.Sort((Game_Battler a,Game_Battler b)=>b.speed.CompareTo(a.speed));
        }
        [Overwrite]
        internal static void turn_start_overwritten_from_file_Yanfly_Battle_Engine() {
            phase = ":turn";
            clear_actor();
            Globals.game_troop.increase_turn();
            performed_battlers = new RList<Game_Battler>();
            make_action_orders();
        }
        /// <summary>
        /// Like next_subject, but only checks that the battler is alive, not its index.
        /// </summary>
        [Overwrite]
        internal static Game_Battler next_subject_overwritten_from_file_Yanfly_Battle_Engine() {
            if(performed_battlers == null) performed_battlers = new RList<Game_Battler>();
            Game_Battler script_delete;
            while(true) {
                action_battlers.Remove(performed_battlers);
                Game_Battler script_temp = action_battlers.shift();
                if(script_temp == null) return null;
                else {
                    script_delete = script_temp;
                }
                if(script_delete.alive) break;
            }
            performed_battlers.push(script_delete);
            return script_delete;
        }
        [Overwrite]
        internal static void force_action_overwritten_from_file_Yanfly_Battle_Engine(Game_Battler battler) {
            if(_action_forced == null) _action_forced = new RList<Game_Battler>();
            _action_forced.push(battler);
            if(! Switch.forced_action_remove()) return;
            action_battlers.delete(battler);
        }
        /// <summary>
        /// True for any non-null queue, including an empty one.
        /// </summary>
        [Overwrite]
        internal static bool action_forced_qm_overwritten_from_file_Yanfly_Battle_engine() {
            return action_forced != null;
        }
        [Overwrite]
        internal static Game_Battler action_forced_battler_overwritten_from_file_Yanfly_s_Core_Engine() {
            return _action_forced.shift();
        }
        /// <summary>
        /// Nulls the queue only when it holds no battlers.
        /// </summary>
        [Overwrite]
        internal static void clear_action_force_overwritten_from_file_Yanfly_Battle_Engine() {
            if(action_forced.Count == 0) _action_forced = null;
        }

        #endregion
    }
}
