using System;
using System.Linq;
using RGSS_XNA;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameSession game;
        public MenuTests(GameSession game) { this.game = game; }

        /// <summary>A new game on the first map with a Potion and the Long Sword, and the menu open on the command given.</summary>
        void OpenMenu(string symbol = null)
        {
            game.NewGame();
            game.On(() =>
            {
                Globals.game_party.gain_item(Globals.data_items[1], 1);
                Globals.game_party.gain_item(Globals.data_weapons[2], 1);
            });
            game.PressUntil("B", () => SceneManager.scene is Scene_Menu);
            if (symbol == null) return;
            game.WaitFor(() => Active("command_window") && CommandWindow().is_open);
            game.On(() => CommandWindow().select_symbol(symbol));
            game.Press("C");
        }

        static Window_MenuCommand CommandWindow() => W<Window_MenuCommand>("command_window");

        /// <summary>A window of the running scene, null while the scene has not made it.</summary>
        static T W<T>(string name) where T : class => SceneManager.scene == null ? null : Field<T>(SceneManager.scene, name);

        /// <summary>Whether the running scene's window of that name is there and takes input.</summary>
        static bool Active(string name) => W<Window>(name)?.active == true;

        static T Field<T>(object o, string name) where T : class
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
                var p = t.GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (p != null) return (T)p.GetValue(o);
            }
            return null;
        }

        [Fact]
        public void Item_a_potion_on_an_actor_heals_and_is_used_up()
        {
            OpenMenu(":item");
            game.WaitFor(() => SceneManager.scene is Scene_Item);
            game.On(() => Globals.game_party.members[0].hp = 10);
            game.Screenshot("menu-item-1");
            game.PressUntil("C", () => Active("item_window"));
            game.Screenshot("menu-item-2");
            game.PressUntil("C", () => Active("actor_window"));
            game.Screenshot("menu-item-3");
            game.Press("C");
            game.Screenshot("menu-item-4");
            Assert.Equal(210, game.On(() => Globals.game_party.members[0].hp));
            Assert.Equal(0, game.On(() => Globals.game_party.item_number(Globals.data_items[1])));
        }
    }
}
