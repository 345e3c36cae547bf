using RGSS_XNA;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    [Collection("Game")]
    public class NameTests
    {
        readonly GameSession game;
        public NameTests(GameSession game) { this.game = game; }

        static Window_NameEdit Edit { get { return Window<Window_NameEdit>("edit_window"); } }
        static Window_NameInput Table { get { return Window<Window_NameInput>("input_window"); } }

        /// <summary>A new game at the scribe (22,4); C until the name table takes input, B until the name is empty.</summary>
        void OpenNameInput()
        {
            game.NewGame();
            game.Teleport(22, 5, 8);
            game.PressUntil("C", () => Table != null && Table.active && Table.is_open);
            game.PressUntil("B", () => Edit.name == "");
        }

        /// <summary>Moves the cursor to a cell of the table (the first page: "B" is 1, "o" 29) and adds it.</summary>
        void Type(int cell, string name_after)
        {
            game.PressUntil("DOWN", () => Table.index / 10 == cell / 10);
            game.PressUntil("RIGHT", () => Table.index == cell);
            game.PressUntil("C", () => Edit.name == name_after);
        }

        [Fact]
        public void The_scribe_renames_the_hero()
        {
            OpenNameInput();
            Type(1, "B");
            Type(29, "Bo");
            // A jumps to OK; C there ends the input.
            game.PressUntil("A", () => Table.index == 89);
            game.PressUntil("C", () => SceneManager.scene is Scene_Map);
            Assert.Equal("Bo", game.On(() => Globals.game_actors[1].name));
        }

        [Fact]
        public void A_name_takes_no_more_than_its_length_and_an_empty_one_falls_back_to_the_old()
        {
            OpenNameInput();
            Assert.Equal(8, game.On(() => Edit.max_char));
            game.PressUntil("C", () => Edit.name == "AAAAAAAA");
            game.Press("C");
            Assert.Equal("AAAAAAAA", game.On(() => Edit.name));

            game.PressUntil("B", () => Edit.name == "");
            game.PressUntil("A", () => Table.index == 89);
            game.PressUntil("C", () => Edit.name == "Alex");
            Assert.True(game.On(() => SceneManager.scene is Scene_Name));
            game.PressUntil("C", () => SceneManager.scene is Scene_Map);
            Assert.Equal("Alex", game.On(() => Globals.game_actors[1].name));
        }
    }
}
