using RGSS_XNA;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class TitleTests
    {
        readonly GameSession game;
        public TitleTests(GameSession game) { this.game = game; }

        [Fact]
        public void New_game_reaches_the_first_map_with_the_player_at_the_start()
        {
            game.WaitFor(() => SceneManager.scene is Scene_Title);
            game.PressUntil("C", () => SceneManager.scene is Scene_Map);
            Assert.Equal(1, game.On(() => Globals.game_map.map_id));
            Assert.Equal((Globals.data_system.start_x, Globals.data_system.start_y), game.On(() => (Globals.game_player.x, Globals.game_player.y)));
        }
    }
}
