/*
 * Drives the merchant's shop through the on-screen pads and checks gold and item counts after each
 * purchase or sale. Each test starts a new game, adds gold and potions, stands the player below
 * the merchant and presses C until the shop's commands take input. Every later step presses a pad
 * until a named window of the running scene is active and visible, then reads party state on the
 * game's UI thread through GameSession.On.
 */
using System.Linq;
using System.Reflection;
using RGSS_XNA;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    [Collection("Game")]
    public class ShopTests
    {
        readonly GameSession game;
        public ShopTests(GameSession game) { this.game = game; }

        /// <summary>
        /// Window returns null when the running scene has no member of that name, so this is false
        /// outside the shop as well as while the window is hidden or inactive.
        /// </summary>
        static bool Active(string name) { var w = Window<Window>(name); return w != null && w.active && w.visible; }
        static int Potions { get { return Globals.game_party.item_number(Globals.data_items[1]); } }

        /// <summary>A new game with this gold and these potions, at the merchant (18,4); C until the shop opens.</summary>
        void OpenShop(int gold, int potions)
        {
            game.NewGame();
            // The asserted totals count on a new game starting with no gold and no potions: 100
            // gold less one potion at 50 gives (50, 1).
            game.On(() => { Globals.game_party.gain_gold(gold); Globals.game_party.gain_item(Globals.data_items[1], potions); });
            game.Teleport(18, 5, 8);
            game.PressUntil("C", () => Active("command_window"));
        }

        [Fact]
        public void The_merchant_sells_a_potion_for_its_price()
        {
            OpenShop(100, 0);
            game.PressUntil("C", () => Active("buy_window"));
            game.PressUntil("C", () => Active("number_window"));
            // Focus returns to the buy list once the quantity is confirmed, so the payment has
            // been applied before the check.
            game.PressUntil("C", () => Active("buy_window"));
            Assert.Equal((50, 1), game.On(() => (Globals.game_party.gold, Potions)));
            game.PressUntil("B", () => Active("command_window"));
            game.PressUntil("B", () => SceneManager.scene is Scene_Map);
        }

        [Fact]
        public void The_quantity_stops_at_what_the_gold_pays_for_and_nothing_is_sold_on_credit()
        {
            OpenShop(120, 0);
            game.PressUntil("C", () => Active("buy_window"));
            game.PressUntil("C", () => Active("number_window"));
            // Up adds ten; 120 gold pays for two potions at 50.
            game.Press("UP");
            game.Press("RIGHT");
            // From the starting quantity of 1, UP then RIGHT would give 12 without a cap; it stays
            // at 2 because 120 gold at 50 each pays for two, leaving 20.
            Assert.Equal(2, game.On(() => Window<Window_ShopNumber>("number_window").number));
            game.PressUntil("C", () => Active("buy_window"));
            Assert.Equal((20, 2), game.On(() => (Globals.game_party.gold, Potions)));
            // With 20 gold left the potion is refused: C buzzes and no quantity is asked.
            game.Press("C");
            game.Press("C");
            Assert.True(game.On(() => Active("buy_window") && !Active("number_window")));
            Assert.Equal((20, 2), game.On(() => (Globals.game_party.gold, Potions)));
        }

        [Fact]
        public void Sell_lists_the_bag_by_category_and_pays_half_the_price()
        {
            OpenShop(0, 3);
            // Item 2 is the key listed as Old Key; it must still be 1 at the end.
            game.On(() => Globals.game_party.gain_item(Globals.data_items[2], 1));
            game.PressUntil("RIGHT", () => Window<Window_ShopCommand>("command_window").current_symbol == ":sell");
            game.PressUntil("C", () => Active("category_window"));
            // The item tab lists the potions only; the key tab lists the key, which has no price.
            Assert.Equal(new[] { "Potion" }, game.On(() => Names(Window<Window_ShopSell>("sell_window"))));
            game.PressUntil("C", () => Active("sell_window"));
            game.PressUntil("C", () => Active("number_window"));
            game.PressUntil("C", () => Active("sell_window"));
            // Half the 50 price: 0 + 25 gold, and 3 potions become 2.
            Assert.Equal((25, 2), game.On(() => (Globals.game_party.gold, Potions)));

            game.PressUntil("B", () => Active("category_window"));
            game.PressUntil("RIGHT", () => Window<Window_ItemCategory>("category_window").current_symbol == ":key_item");
            // Polled, as the list follows the category cursor and may refill on a later frame.
            game.WaitFor(() => string.Join(",", Names(Window<Window_ShopSell>("sell_window"))) == "Old Key");
            game.PressUntil("C", () => Active("sell_window"));
            game.Press("C");
            game.Press("C");
            Assert.True(game.On(() => Active("sell_window") && !Active("number_window")));
            Assert.Equal((25, 1), game.On(() => (Globals.game_party.gold, Globals.game_party.item_number(Globals.data_items[2]))));
        }

        /// <summary>What the sell list shows: its protected data.</summary>
        static string[] Names(Window_ShopSell window)
        {
            // data is declared on Window_ItemList, so the field is looked up there and read from
            // the sell window; null entries are dropped.
            var data = (GenericsPlus.RList<RPG.BaseItem>)typeof(Window_ItemList).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            return data.Where(item => item != null).Select(item => item.name).ToArray();
        }
    }
}
