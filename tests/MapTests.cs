/*
 * Map tests for walking, dashing, blocking, transfer and encounters, run against the one game the
 * Game collection shares. Each test calls NewGame, or ToField which calls it, so it starts from a
 * fresh map whatever the previous test left behind. It then moves the player by Teleport or
 * reserve_transfer and presses the pads, with the mouse or an injected touch. All game state is
 * read through game.On, between frames on the UI thread, and WaitFor or PressUntil poll until a
 * condition holds.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using RGSS_XNA;
using Xunit;

namespace Tests
{
    /// <summary>Walking on the map with the touch pads: steps, dashing, blocking, transfer, encounters.</summary>
    [Collection("Game")]
    public class MapTests
    {
        /// <summary>
        /// Shared by every test in the collection, so the tests run one after another on the same
        /// game.
        /// </summary>
        readonly GameSession game;
        public MapTests(GameSession game) { this.game = game; }

        (int, int) Pos() { return game.On(() => (Globals.game_player.x, Globals.game_player.y)); }

        /// <summary>A second finger on the right pad's A quadrant (dash) while the mouse walks.</summary>
        void HoldA(bool down)
        {
            // MonoGame's non-public TouchPanel.AddEvent, found by its exact parameter list (id,
            // state, position, bool).
            var add = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null,
                new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);
            var pads = (Rectangle[])typeof(Input).GetField("DPadDests", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // Index 6 is the pad rectangle that Press uses for A.
            var at = new Vector2(pads[6].Center.X, pads[6].Center.Y);
            // Touch id 7 is a second touch next to the mouse's, added on the UI thread.
            game.On(() => add.Invoke(null, new object[] { 7, down ? TouchLocationState.Pressed : TouchLocationState.Released, at, false }));
        }

        /// <summary>Walks with the direction held and returns the fastest move speed seen while moving.</summary>
        int WalkSpeed(string dir)
        {
            int speed = 0;
            var walk = Task.Run(() => game.Press(dir, 500));
            // While the player is not moving the poll reads 0, so the maximum keeps only speeds
            // seen during a step.
            while (!walk.IsCompleted) { speed = Math.Max(speed, game.On(() => Globals.game_player.moving ? Globals.game_player.real_move_speed : 0)); }
            walk.Wait();
            // Waits until the step ends, so the next walk starts from a standing player.
            game.WaitFor(() => !Globals.game_player.moving);
            return speed;
        }

        [Fact]
        public void Holding_a_direction_walks_the_player()
        {
            game.NewGame();
            game.Teleport(14, 9, 2);
            game.PressUntil("RIGHT", () => Globals.game_player.x > 14);
            game.WaitFor(() => !Globals.game_player.moving);
            Assert.Equal(9, Pos().Item2);
            Assert.Equal(6, game.On(() => Globals.game_player.direction));
        }

        [Fact]
        public void Holding_A_while_walking_dashes()
        {
            game.NewGame();
            game.Teleport(8, 8, 6);
            Assert.Equal(4, WalkSpeed("RIGHT"));
            HoldA(true);
            try
            {
                // A must register as pressed before the walk, or the walk would run at normal
                // speed.
                game.WaitFor(() => Input.press(Command.A));
                Assert.Equal(5, WalkSpeed("LEFT"));
            }
            finally { HoldA(false); }
            game.WaitFor(() => !Input.press(Command.A));
        }

        [Fact]
        public void A_rock_blocks_the_player_who_only_turns()
        {
            game.NewGame();
            game.Teleport(4, 9, 2);        // rock at (3, 9)
            // The first press may only turn the player; the 300 ms press after it is the one that
            // would move.
            game.PressUntil("LEFT", () => Globals.game_player.direction == 4);
            game.Press("LEFT", 300);
            Assert.Equal((4, 9), Pos());
            Assert.Equal(4, game.On(() => Globals.game_player.direction));
        }

        [Fact]
        public void Water_blocks_the_player()
        {
            game.NewGame();
            game.Teleport(18, 12, 2);      // water from (19, 12)
            game.PressUntil("RIGHT", () => Globals.game_player.direction == 6);
            game.Press("RIGHT", 300);
            Assert.Equal((18, 12), Pos());
        }

        [Fact]
        public void A_person_blocks_the_player()
        {
            game.NewGame();
            game.Teleport(6, 5, 2);        // the Guide stands at (6, 4)
            game.PressUntil("UP", () => Globals.game_player.direction == 8);
            game.Press("UP", 300);
            Assert.Equal((6, 5), Pos());
            // Bumping into the person must not start its event.
            Assert.False(game.On(() => Globals.game_map.interpreter.running));
        }

        [Fact]
        public void Stepping_on_the_east_edge_transfers_to_the_field()
        {
            game.NewGame();
            game.Teleport(27, 9, 6);
            game.PressUntil("RIGHT", () => Globals.game_map.map_id == 2);
            game.WaitFor(() => Globals.game_map.map_id == 2 && !Globals.game_player.transfer);
            Assert.Equal((2, 9), Pos());
            Assert.Equal(6, game.On(() => Globals.game_player.direction));
        }

        void ToField(int x, int y)
        {
            game.NewGame();
            // Goes straight to map 2 at (x, y), facing right, without walking there.
            game.On(() => Globals.game_player.reserve_transfer(2, x, y, 6));
            game.WaitFor(() => Globals.game_map.map_id == 2 && !Globals.game_player.transfer);
        }

        [Fact]
        public void Walking_in_region_1_of_the_field_meets_troop_1()
        {
            ToField(20, 9);
            var end = DateTime.Now.AddSeconds(60);
            // Alternating left and right keeps the player near (20, 9), inside region 1, until a
            // battle starts or 60 s pass.
            for (int i = 0; !game.On(() => SceneManager.scene is Scene_Battle); i++)
            {
                Assert.True(DateTime.Now < end, "no encounter");
                game.Press(i % 2 == 0 ? "LEFT" : "RIGHT", 600);
            }
            Assert.Equal(1, game.On(() => Globals.game_troop.troop.id));
        }

        [Fact]
        public void Outside_region_1_a_spent_count_meets_nothing()
        {
            ToField(5, 9);
            // A count of 0 is spent, so the encounter check runs at (5, 9), outside region 1.
            game.On(() => Globals.game_player.encounter_count = 0);
            game.WaitFor(() => Globals.game_player.encounter_count > 0);    // the check ran and counts anew
            Assert.IsType<Scene_Map>(game.On(() => SceneManager.scene));
        }

        [Fact]
        public void A_region_whose_note_has_only_a_face_event_queues_just_that_event()
        {
            ToField(20, 9);
            var queued = game.On(() =>
            {
                // Replacing the note means setup_region_events builds this one rule only.
                Globals.game_map.map.note = "regevt: 1 face 7";
                Globals.game_map.setup_region_events();
                Globals.game_map.check_region_event(20, 9, 4);    // on region 1, facing region 1
                // The queue is private, so it is read by reflection on the UI thread.
                var req = (GenericsPlus.RList<int>)typeof(Game_Map).GetField("req", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Globals.game_map);
                var ids = req.ToArray();
                // Emptied after copying, so nothing this test queued stays on the shared map.
                req.Clear();
                return ids;
            });
            Assert.Equal(new[] { 7 }, queued);
        }
    }
}
