using System;
using System.Threading;
using RGSS_XNA;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    [Collection("Game")]
    public class BattleTests : IDisposable
    {
        readonly GameSession game;
        public BattleTests(GameSession game) { this.game = game; }

        // A battle left running (a test that stops mid-battle) is won, so the next scene change
        // does not pull the party and troop from under it.
        public void Dispose()
        {
            if (!game.On(() => SceneManager.scene is Scene_Battle)) return;
            game.On(() => { foreach (var e in Globals.game_troop.members) e.hp = 0; });
            game.PressUntil("C", () => !(SceneManager.scene is Scene_Battle), 60);
        }

        Scene_Battle Battle { get { return SceneManager.scene as Scene_Battle; } }
        Game_Actor Actor(int i) { return (Game_Actor)Globals.game_party.members[i]; }

        /// <summary>A new game, then a battle started from the map as event command 301 starts one;
        /// returns once the party command waits for input.</summary>
        void StartBattle(int troop_id, bool can_escape, bool can_lose)
        {
            game.NewGame();
            game.On(() =>
            {
                BattleManager.setup(troop_id, can_escape, can_lose);
                Globals.game_player.make_encounter_count();
                SceneManager.call(new Scene_Battle());
            });
            game.PressUntil("C", () => Ready(Battle?.party_command_window), 60);
        }

        // Under load a frame can outlast a short touch.
        void Press(string button) { game.Press(button, 250); }

        /// <summary>A window takes input once it is active and fully open.</summary>
        bool Ready(Window_Selectable w) { return w != null && w.active && w.is_open && w.visible; }

        /// <summary>Moves the cursor of a command window with the pad until it is on the command.</summary>
        void Choose(Func<Window_Command> window, string symbol)
        {
            game.WaitFor(() => Ready(window()));
            string dir = "DOWN";
            for (int i = 0; i < 10 && game.On(() => window().current_symbol != symbol); i++)
            {
                int last = game.On(() => window().index);
                Press(dir);
                if (game.On(() => window().index == last && last == window().item_max - 1)) dir = "UP";   // the list does not wrap
            }
            Assert.Equal(symbol, game.On(() => window().current_symbol));
            Press("C");
        }

        [Fact]
        public void Fighting_wins_exp_gold_and_the_drop_and_levels_both_heroes_up()
        {
            StartBattle(1, true, false);
            int gold = game.On(() => Globals.game_party.gold);
            // C alone: Fight, Attack, the first living enemy for each hero, then every message.
            game.PressUntil("C", () => SceneManager.scene is Scene_Map, 120);
            Assert.Equal(gold + 45, game.On(() => Globals.game_party.gold));
            Assert.Equal(1, game.On(() => Globals.game_party.item_number(Globals.data_items[1])));
            Assert.Equal((2, 2), game.On(() => (Actor(0).level, Actor(1).level)));
            // Level 3 takes 30 * 2^1.02 * 3 * 4 / (6 + 3^2 / 50 / 30) + 2 * 20 exp in all (exp_params 30, 20, 30, 30).
            Assert.Equal(162, game.On(() => Actor(0).next_level_exp));
            Assert.True(game.On(() => Actor(1).skill_learn(Globals.data_skills[3])), "Mia learns Fire at level 2");
        }

        [Fact]
        public void Losing_to_the_demon_leads_to_game_over()
        {
            StartBattle(2, false, false);
            Assert.False(game.On(() => Battle.party_command_window.command_enabled(1)), "no escape from the demon");
            game.PressUntil("C", () => SceneManager.scene is Scene_Gameover, 120);
            Assert.True(game.On(() => Globals.game_party.all_dead));
        }

        [Fact]
        public void Escape_returns_to_the_map_without_rewards()
        {
            StartBattle(1, true, false);
            int gold = game.On(() => Globals.game_party.gold);
            var end = DateTime.Now.AddSeconds(120);
            while (!game.On(() => SceneManager.scene is Scene_Map))
            {
                Assert.True(DateTime.Now < end, "timed out escaping");
                if (game.On(() => Ready(Battle?.party_command_window))) Choose(() => Battle.party_command_window, ":escape");
                else if (game.On(() => Globals.game_message.visible)) Press("C");
                else Thread.Sleep(100);
            }
            Assert.Equal(gold, game.On(() => Globals.game_party.gold));
            Assert.Equal(0, game.On(() => Actor(0).exp - Actor(0).exp_for_level(1)));
            Assert.False(game.On(() => Globals.game_troop.all_dead));
        }

        [Fact]
        public void Item_skill_and_guard_commands_target_and_act()
        {
            StartBattle(1, true, false);
            var potion = game.On(() => Globals.data_items[1]);
            // The enemies' actions for this turn are made already; without them nothing else
            // changes the heroes' HP.
            game.On(() =>
            {
                Globals.game_party.gain_item(potion, 1);
                Actor(0).hp = 10; Actor(1).hp = 10;
                foreach (var e in Globals.game_troop.members) e.clear_actions();
            });
            Choose(() => Battle.party_command_window, ":fight");
            // Alex: Item, Potion, on Mia (Window_BattleActor, one step right).
            Choose(() => Battle.actor_command_window, ":item");
            game.WaitFor(() => Ready(Window<Window_Selectable>("item_window")));
            Press("C");
            game.WaitFor(() => Window<Window_Selectable>("actor_window").active);
            Press("RIGHT");
            Assert.Equal(1, game.On(() => Window<Window_Selectable>("actor_window").index));
            Press("C");
            // Mia: Magic, Heal, on Alex; then the turn starts.
            game.WaitFor(() => Ready(Battle.actor_command_window) && BattleManager.actor == Actor(1));
            Choose(() => Battle.actor_command_window, ":skill");
            game.WaitFor(() => Ready(Window<Window_Selectable>("skill_window")));
            Press("C");
            game.WaitFor(() => Window<Window_Selectable>("actor_window").active);
            Assert.Equal(0, game.On(() => Window<Window_Selectable>("actor_window").index));
            Press("C");
            game.WaitFor(() => BattleManager.in_turn);
            game.WaitFor(() => Ready(Battle?.party_command_window), 60);
            Assert.Equal(0, game.On(() => Globals.game_party.item_number(potion)));
            Assert.Equal(game.On(() => Actor(1).mmp - 5), game.On(() => Actor(1).mp));
            // Potion: + 200; Heal: 250 + the caster's magic attack, no variance.
            Assert.Equal(10 + 200, game.On(() => Actor(1).hp));
            Assert.Equal(game.On(() => 10 + 250 + Actor(1).mat), game.On(() => Actor(0).hp));
            // Next turn Alex guards: his action is the guard skill.
            Choose(() => Battle.party_command_window, ":fight");
            Choose(() => Battle.actor_command_window, ":guard");
            game.WaitFor(() => BattleManager.actor == Actor(1));
            Assert.Equal(2, game.On(() => Actor(0).current_action.item.id));
        }

        [Fact]
        public void Auto_chooses_for_one_hero_or_for_the_whole_party()
        {
            StartBattle(1, true, false);
            Choose(() => Battle.party_command_window, ":fight");
            Choose(() => Battle.actor_command_window, ":autobattle");
            game.WaitFor(() => Ready(Battle.actor_command_window) && BattleManager.actor == Actor(1));
            Assert.True(game.On(() => Actor(0).current_action.item != null));
            game.PressUntil("B", () => Ready(Battle?.party_command_window));
            Choose(() => Battle.party_command_window, ":autobattle");
            game.WaitFor(() => BattleManager.in_turn);
            // The party's Auto goes on for the turns after, until cancel is held.
            Assert.True(game.On(() => Globals.game_temp.continous_autobattle && Actor(0).auto_battle));
            Assert.True(game.On(() => Actor(0).current_action?.item != null || Actor(1).current_action?.item != null));
        }

        [Fact]
        public void Damage_formulas_are_looked_up_by_name_and_attack_elements_tag_the_popup()
        {
            game.NewGame();
            game.On(() =>
            {
                Globals.game_troop.setup(1);
                var slime = (Game_Enemy)Globals.game_troop.members[0];
                Game_Actor alex = Actor(0), mia = Actor(1);
                RPG.Skill attack = Globals.data_skills[1], fire = Globals.data_skills[3], heal = Globals.data_skills[4];
                Assert.Equal(alex.atk * 4 - slime.def * 2, attack.damage.eval(alex, slime, Globals.game_variables, typeof(Globals)));
                Assert.Equal(mia.mat * 5 - slime.mdf, fire.damage.eval(mia, slime, Globals.game_variables, typeof(Globals)));
                Assert.Equal(-(250 + mia.mat), heal.damage.eval(mia, alex, Globals.game_variables, typeof(Globals)));
                // A normal attack takes the attacker's attack element (the sword's Physical); Fire its own.
                Assert.Equal("ELEMENT_1", slime.element_popup_tag_qm(alex, attack));
                Assert.Equal("ELEMENT_2", slime.element_popup_tag_qm(mia, fire));
                // Allies are not opposites, so luck and counters apply only between the sides.
                Assert.False(alex.opposite(mia));
                Assert.True(alex.opposite(slime));
            });
        }

        [Fact]
        public void Guard_adds_the_guard_state_which_halves_damage_until_the_battle_ends()
        {
            game.NewGame();
            game.On(() =>
            {
                Globals.game_troop.setup(1);
                var bat = (Game_Enemy)Globals.game_troop.members[1];
                var alex = Actor(0);
                RPG.Skill attack = Globals.data_skills[1];
                alex.item_apply(alex, Globals.data_skills[2]);
                Assert.True(alex.state(3) && alex.guard);
                // States are kept highest priority first: Poison (50) before Guard (0).
                alex.add_state(2);
                Assert.Equal(2, alex.states[0].id);
                float raw = attack.damage.eval(bat, alex, Globals.game_variables, typeof(Globals)) * alex.pdr;
                alex.result.clear();
                alex.make_damage_value(bat, attack);
                Assert.InRange(alex.result.hp_damage, (int)(raw * 0.8f / 2) - 1, (int)(raw * 1.2f / 2) + 1);
                alex.on_battle_end();
                Assert.False(alex.state(3));
            });
        }

        [Fact]
        public void Difficulty_scales_enemy_parameters()
        {
            game.NewGame();
            Assert.Equal(1, game.On(() => Globals.game_system.norvetro_difficulty));
            var (normal, easy, hard) = game.On(() =>
            {
                Globals.game_troop.setup(2);
                var demon = (Game_Enemy)Globals.game_troop.members[0];
                int n = demon.atk;
                Globals.game_system.norvetro_difficulty = 0;
                int e = demon.atk;
                Globals.game_system.norvetro_difficulty = 3;
                int h = demon.atk;
                Globals.game_system.norvetro_difficulty = 1;
                return (n, e, h);
            });
            Assert.Equal((250, 187, 375), (normal, easy, hard));
        }
    }
}
