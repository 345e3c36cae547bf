using System;
using System.IO;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
    /// <summary>
    /// The enemy group of the current battle, with its battle event pages, its own screen and
    /// interpreter, and the turn counter.
    /// </summary>
    public class Game_Troop : Game_Unit, IBinarizable
    {
        public Game_Screen screen;
        public Game_Interpreter interpreter;
        public int turn_count;
        public int troop_id;
        internal RList<Game_Enemy> enemies;
        /// <summary>
        /// Pages already run; a page with span 1 (turn) is cleared at each new turn, span 2
        /// (moment) is never set.
        /// </summary>
        private RDictionary<Page, bool> event_flags;
        private RDictionary<string, int> names_count;

        public Game_Troop()
        {
            initialize();
        }

        internal override void initialize()
        {
            base.initialize();
            screen = new Game_Screen();
            interpreter = new Game_Interpreter();
            event_flags = new RDictionary<Page, bool>();
            clear();
        }

        internal void clear()
        {
            screen.clear();
            interpreter.clear();
            event_flags.Clear();
            enemies = new RList<Game_Enemy>();
            turn_count = 0;
            names_count = new RDictionary<string, int>();
        }

        internal override RList<Game_Battler> members
        {
            get { return enemies.Collect<Game_Battler>(enemy => enemy); }
        }

        internal Troop troop
        {
            get { return Globals.data_troops[troop_id]; }
        }

        /// <summary>
        /// Members whose enemy is missing from the database are skipped, so an index is the
        /// position among the enemies actually built.
        /// </summary>
        internal void setup(int troop_id)
        {
            clear();
            this.troop_id = troop_id;
            foreach (Member member in troop.members)
            {
                if (Globals.data_enemies[member.enemy_id] == null) continue;
                var enemy = new Game_Enemy(enemies.Count, member.enemy_id);
                if (member.hidden) enemy.hide();
                enemy.screen_x = member.x;
                enemy.screen_y = member.y;
                enemies.push(enemy);
            }
            // The battle starts with the tone of the map it came from.
            if (Globals.game_map != null)
                screen.start_tone_change(Globals.game_map.screen.tone, 0);
            make_unique_names();
        }

        /// <summary>
        /// Gives each living enemy without a letter the next letter of its name, e.g. two Slimes
        /// become "Slime A" and "Slime B"; a name shown once keeps no letter.
        /// </summary>
        internal void make_unique_names()
        {
            foreach (var enemy in enemies)
            {
                if (!enemy.alive || enemy.letter.Length > 0) continue;
                int n = names_count[enemy.original_name];
                enemy.letter = letter(n % 26);
                names_count[enemy.original_name] = n + 1;
            }
            foreach (var enemy in enemies)
            {
                if (names_count[enemy.original_name] >= 2)
                    enemy.plural = true;
            }
        }

        /// <summary>
        /// Half-width letters with a leading space, or full-width letters in Japanese.
        /// </summary>
        internal string letter(int n)
        {
            return Globals.game_system.japanese ? ((char)('Ａ' + n)).ToString() : " " + (char)('A' + n);
        }

        /// <summary>
        /// Each name of a living enemy, once.
        /// </summary>
        internal RList<string> enemy_names
        {
            get
            {
                var names = new RList<string>();
                foreach (var enemy in enemies)
                    if (enemy.alive && !names.Contains(enemy.original_name))
                        names.push(enemy.original_name);
                return names;
            }
        }

        /// <summary>
        /// A page with no condition set never runs, nor does a page already run. Every condition
        /// set must hold: the turn end, the turn (turn_a, then every turn_b turns), an enemy's or
        /// an actor's HP at or below the percentage, a switch on.
        /// </summary>
        internal bool conditions_met(Page page)
        {
            var c = page.condition;
            if (!c.turn_ending && !c.turn_valid && !c.enemy_valid && !c.actor_valid && !c.switch_valid)
                return false;
            if (event_flags[page]) return false;
            if (c.turn_ending && !BattleManager.is_turn_end) return false;
            if (c.turn_valid)
            {
                int n = turn_count, a = c.turn_a, b = c.turn_b;
                if (b == 0 && n != a) return false;
                if (b > 0 && (n < 1 || n < a || n % b != a % b)) return false;
            }
            if (c.enemy_valid)
            {
                var enemy = enemies[c.enemy_index];
                if (enemy == null || enemy.hp_rate * 100 > c.enemy_hp) return false;
            }
            if (c.actor_valid)
            {
                var actor = Globals.game_actors[c.actor_id];
                if (actor == null || actor.hp_rate * 100 > c.actor_hp) return false;
            }
            if (c.switch_valid && !Globals.game_switches[c.switch_id]) return false;
            return true;
        }

        /// <summary>
        /// Starts a reserved common event, or else the first page whose conditions hold, unless an
        /// event is already running. A page with span 0 (battle) or 1 (turn) is marked as run.
        /// </summary>
        internal void setup_battle_event()
        {
            if (interpreter.running) return;
            if (interpreter.setup_reserved_common_event()) return;
            foreach (Page page in troop.pages)
            {
                if (!conditions_met(page)) continue;
                interpreter.setup(page.list);
                if (page.span <= 1) event_flags[page] = true;
                return;
            }
        }

        internal void increase_turn()
        {
            foreach (Page page in troop.pages)
                if (page.span == 1) event_flags[page] = false;
            turn_count += 1;
        }

        internal void update()
        {
            screen.update();
        }

        internal int exp_total
        {
            get
            {
                int total = 0;
                foreach (Game_Enemy enemy in dead_members) total += enemy.exp;
                return total;
            }
        }

        internal int gold_total
        {
            get
            {
                int total = 0;
                foreach (Game_Enemy enemy in dead_members) total += enemy.gold;
                return total * (Globals.game_party.gold_double ? 2 : 1);
            }
        }

        internal RList<BaseItem> make_drop_items()
        {
            var items = new RList<BaseItem>();
            foreach (Game_Enemy enemy in dead_members) items.push(enemy.make_drop_items());
            return items;
        }

        /// <summary>
        /// The read order must match the write order: troop id, enemies, turn count, screen,
        /// interpreter.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(troop_id);
            bw.Write(enemies);
            bw.Write(turn_count);
            bw.Write(screen);
            bw.Write(interpreter);
        }

        public void binary_read(BinaryReader br)
        {
            troop_id = br.ReadInt32();
            br.Read(ref enemies);
            turn_count = br.ReadInt32();
            br.Read(ref screen);
            br.Read(ref interpreter);
        }
    }
}
