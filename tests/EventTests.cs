/*
 * Each test starts a new game, puts the player in front of a person, and presses C until that
 * person's event runs. It then checks what the event changed: the message's face, text and
 * choices, gold, items, switches, variables or the scene it called. Talk starts the event, and
 * Finish presses through whatever is left of it. Reaches goes between them for events that open a
 * scene, leaving that scene in code. Game state is read and written only inside game.On.
 */
using System;
using System.Reflection;
using RGSS_XNA;
using Xunit;

namespace Tests
{
    /// <summary>The village's and the field's people, run by Game_Interpreter when talked to with C.</summary>
    [Collection("Game")]
    public class EventTests
    {
        readonly GameSession game;
        public EventTests(GameSession game) { this.game = game; }

        /// <summary>Stands at (x, y) facing d and presses C until the event in front starts.</summary>
        void Talk(int x, int y, int d)
        {
            game.Teleport(x, y, d);
            // C is pressed only until the interpreter is running, so no press is spent once the
            // event has begun.
            game.PressUntil("C", () => Globals.game_map.interpreter.running);
        }

        /// <summary>Lets the event end, pressing C through its last messages; a press after it has
        /// ended would talk to the person again.</summary>
        void Finish()
        {
            // Both checks are needed: the interpreter can stop while its last message is still
            // busy on screen.
            Func<bool> done = () => !Globals.game_map.interpreter.running && !Globals.game_message.busy;
            // Waits up to 20 checks 50 ms apart, about one second, for the event to end on its own
            // before any C is pressed.
            for (int i = 0; i < 20 && !game.On(done); i++) System.Threading.Thread.Sleep(50);
            game.PressUntil("C", done);
        }

        /// <summary>Talks to the person until the scene the event calls runs, then goes back to the map.</summary>
        void Reaches<T>(int x, int y, int d) where T : Scene_Base
        {
            Talk(x, y, d);
            game.PressUntil("C", () => SceneManager.scene is T);
            // Leaves the called scene in code instead of by input, then waits for the map so
            // Finish sees the event's remaining steps.
            game.On(() => SceneManager.@return());
            game.WaitFor(() => SceneManager.scene is Scene_Map);
            Finish();
        }

        [Fact]
        public void Guide_shows_a_face_and_a_choice_and_Yes_gives_gold_items_and_a_switch()
        {
            game.NewGame();
            Talk(6, 5, 8);
            game.WaitFor(() => Globals.game_message.choice);
            Assert.Equal(("Actor1", 2), game.On(() => (Globals.game_message.face_name, Globals.game_message.face_index)));
            Assert.Equal(new[] { "Yes", "No" }, game.On(() => Globals.game_message.choices.ToArray()));
            Finish();    // C picks the first choice
            Assert.Equal(100, game.On(() => Globals.game_party.gold));
            Assert.Equal((2, 1), game.On(() => (Globals.game_party.item_number(Globals.data_items[1]), Globals.game_party.item_number(Globals.data_items[2]))));
            Assert.True(game.On(() => Globals.game_switches[1]));
        }

        [Fact]
        public void Guide_branches_on_switch_1()
        {
            game.NewGame();
            // With switch 1 already on, the guide takes its other branch: a single message, no
            // choice, and gold stays at 0.
            game.On(() => Globals.game_switches[1] = true);
            Talk(6, 5, 8);
            game.WaitFor(() => Globals.game_message.has_text);
            Assert.Equal("Good luck out in the field!", game.On(() => Globals.game_message.texts[0]));
            Assert.False(game.On(() => Globals.game_message.choice));
            Finish();
            Assert.Equal(0, game.On(() => Globals.game_party.gold));
        }

        int InputNumber()
        {
            return game.On(() =>
            {
                // Reads private fields by reflection: number_window on the map's message window,
                // then that window's number. The cast throws if the current scene is not
                // Scene_Map.
                var window = typeof(Window_Message).GetField("number_window", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(((Scene_Map)SceneManager.scene).message_window);
                return (int)window.GetType().GetField("number", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            });
        }

        [Fact]
        public void Counter_takes_a_number_into_variable_1_and_branches_on_it()
        {
            game.NewGame();
            Talk(10, 5, 8);
            game.PressUntil("C", () => Globals.game_message.num_input);
            game.PressUntil("UP", () => InputNumber() == 70);    // the tens digit goes up
            game.PressUntil("C", () => Globals.game_message.has_text && Globals.game_message.texts[0].EndsWith("big number."));
            Assert.Equal((70, 1), game.On(() => (Globals.game_variables[1], Globals.game_variables[2])));
            Finish();
        }

        [Fact]
        public void Healer_calls_the_common_event_that_recovers_the_party()
        {
            game.NewGame();
            // HP is dropped to 1 first so the recovery is visible against mhp.
            game.On(() => Globals.game_party.members[0].hp = 1);
            Talk(14, 5, 8);
            game.PressUntil("C", () => Globals.game_message.has_text && Globals.game_message.texts[0].StartsWith("You rest"));
            Finish();
            Assert.True(game.On(() => Globals.game_party.members[0].hp == Globals.game_party.members[0].mhp));
        }

        [Fact] public void Merchant_opens_the_shop() { game.NewGame(); Reaches<Scene_Shop>(18, 5, 8); }

        [Fact] public void Scribe_opens_name_input() { game.NewGame(); Reaches<Scene_Name>(22, 5, 8); }

        [Fact] public void Sage_script_opens_the_difficulty_screen() { game.NewGame(); Reaches<Scene_Difficulty>(6, 13, 2); }

        [Fact] public void Crystal_opens_the_save_screen() { game.NewGame(); Reaches<Scene_Save>(10, 13, 2); }

        [Fact] public void Butler_opens_the_menu() { game.NewGame(); Reaches<Scene_Menu>(14, 13, 2); }

        [Fact]
        public void Demon_starts_the_battle_with_troop_2_without_escape()
        {
            game.NewGame();
            // Moves to map 2 at (7, 5) facing 8 and waits until the transfer has finished, so
            // Talk's teleport acts on the demon's map.
            game.On(() => Globals.game_player.reserve_transfer(2, 7, 5, 8));
            game.WaitFor(() => Globals.game_map.map_id == 2 && !Globals.game_player.transfer);
            Talk(7, 5, 8);
            game.PressUntil("C", () => SceneManager.scene is Scene_Battle);
            Assert.Equal(2, game.On(() => Globals.game_troop.troop.id));
            Assert.False(game.On(() => BattleManager.can_escape));
        }
    }
}
