/*
 * Runs a shop where the party buys from a prepared goods list and sells its own items; prepare
 * must run before start. start builds the windows in a fixed order because each later window is
 * placed from earlier ones. Help, gold and command come first, then a dummy area whose band the
 * number, status, buy, category and sell windows share. Buying goes buy list → number window →
 * do_buy; selling goes category → sell list → number window → do_sell. The chosen item is kept in
 * the item field, and every price and limit property reads it.
 */
using System;
using GenericsPlus;

namespace RGSS_XNA {
    internal class Scene_Shop : Scene_MenuBase {
        RList<int[]> goods;
        bool purchase_only;
        Window_Gold gold_window;
        Window_ShopCommand command_window;
        Window_Base dummy_window;
        Window_ShopNumber number_window;
        Window_ShopStatus status_window;
        Window_ShopBuy buy_window;
        Window_ItemCategory category_window;
        Window_ShopSell sell_window;
        RPG.BaseItem item;

        public void prepare(RList<int[]> goods, bool purchase_only) {
            this.goods = goods;
            this.purchase_only = purchase_only;
        }
        internal override void start() {
            base.start();
            this.create_help_window();
            this.create_gold_window();
            this.create_command_window();
            this.create_dummy_window();
            this.create_number_window();
            this.create_status_window();
            this.create_buy_window();
            this.create_category_window();
            this.create_sell_window();
        }
        public void create_gold_window() {
            this.gold_window = new Window_Gold();
            this.gold_window.viewport = this.viewport;
            this.gold_window.x = Graphics.width - this.gold_window.width;
            // Gold goes at the top right, under the help window.
            this.gold_window.y = this.help_window.height;
        }
        public void create_command_window() {
            // Its width is gold_window.x, so it fills the space left of the gold window;
            // purchase_only is passed on to it.
            this.command_window = new Window_ShopCommand(this.gold_window.x, this.purchase_only);
            this.command_window.viewport = this.viewport;
            this.command_window.y = this.help_window.height;
            this.command_window.set_handler(":buy", this.command_buy);
            this.command_window.set_handler(":sell", this.command_sell);
            this.command_window.set_handler(":cancel", this.return_scene);
        }
        public void create_dummy_window() {
            // The dummy window fills everything below the commands and is visible whenever no list
            // is in use.
            int wy = this.command_window.y + this.command_window.height;
            int wh = Graphics.height - wy;
            this.dummy_window = new Window_Base(0, wy, Graphics.width, wh);
            this.dummy_window.viewport = this.viewport;
        }
        public void create_number_window() {
            int wy = this.dummy_window.y;
            int wh = this.dummy_window.height;
            this.number_window = new Window_ShopNumber(0, wy, wh);
            this.number_window.viewport = this.viewport;
            this.number_window.hide();
            this.number_window.set_handler(":ok", this.on_number_ok);
            this.number_window.set_handler(":cancel", this.on_number_cancel);
        }
        public void create_status_window() {
            // Status fills the width right of the number window, in the same band.
            int wx = this.number_window.width;
            int wy = this.dummy_window.y;
            int ww = Graphics.width - wx;
            int wh = this.dummy_window.height;
            this.status_window = new Window_ShopStatus(wx, wy, ww, wh);
            this.status_window.viewport = this.viewport;
            this.status_window.hide();
        }
        public void create_buy_window() {
            int wy = this.dummy_window.y;
            int wh = this.dummy_window.height;
            this.buy_window = new Window_ShopBuy(0, wy, wh, this.goods);
            this.buy_window.viewport = this.viewport;
            // Sharing the help and status windows lets the buy list's selection update both.
            this.buy_window.help_window = this.help_window;
            this.buy_window.status_window = this.status_window;
            this.buy_window.hide();
            this.buy_window.set_handler(":ok", this.on_buy_ok);
            this.buy_window.set_handler(":cancel", this.on_buy_cancel);
        }
        public void create_category_window() {
            this.category_window = new Window_ItemCategory();
            this.category_window.viewport = this.viewport;
            this.category_window.help_window = this.help_window;
            this.category_window.y = this.dummy_window.y;
            // Stays hidden and inactive until Sell is chosen.
            this.category_window.hide().deactivate();
            this.category_window.set_handler(":ok", this.on_category_ok);
            this.category_window.set_handler(":cancel", this.on_category_cancel);
        }
        public void create_sell_window() {
            int wy = this.category_window.y + this.category_window.height;
            int wh = Graphics.height - wy;
            this.sell_window = new Window_ShopSell(0, wy, Graphics.width, wh);
            this.sell_window.viewport = this.viewport;
            this.sell_window.help_window = this.help_window;
            this.sell_window.hide();
            this.sell_window.set_handler(":ok", this.on_sell_ok);
            this.sell_window.set_handler(":cancel", this.on_sell_cancel);
            // Linking the sell list as the category's item_window lets the category choice drive
            // it.
            this.category_window.item_window = this.sell_window;
        }
        public void activate_buy_window() {
            // The buy window gets the current gold each time it is shown.
            this.buy_window.money = this.money;
            this.buy_window.show().activate();
            this.status_window.show();
        }
        public void activate_sell_window() {
            this.category_window.show();
            this.sell_window.refresh();
            this.sell_window.show().activate();
            this.status_window.hide();
        }
        public void command_buy() {
            this.dummy_window.hide();
            this.activate_buy_window();
        }
        public void command_sell() {
            this.dummy_window.hide();
            // Category takes input; the sell list is visible but unselected until a category is
            // confirmed.
            this.category_window.show().activate();
            this.sell_window.show();
            this.sell_window.unselect();
            this.sell_window.refresh();
        }
        public void on_buy_ok() {
            this.item = this.buy_window.item;
            this.buy_window.hide();
            // The number window gets the item, the most the party can buy, the unit price and the
            // currency.
            this.number_window.set(this.item, this.max_buy, this.buying_price, this.currency_unit);
            this.number_window.show().activate();
        }
        public void on_buy_cancel() {
            this.command_window.activate();
            this.dummy_window.show();
            this.buy_window.hide();
            this.status_window.hide();
            // Item info and help text are cleared when control goes back to the commands.
            this.status_window.item = null;
            this.help_window.clear();
        }
        public void on_category_ok() {
            this.activate_sell_window();
            this.sell_window.select(0);
        }
        public void on_category_cancel() {
            this.command_window.activate();
            this.dummy_window.show();
            this.category_window.hide();
            this.sell_window.hide();
        }
        public void on_sell_ok() {
            this.item = this.sell_window.item;
            // The status window shows the item being sold while the count is chosen.
            this.status_window.item = this.item;
            this.category_window.hide();
            this.sell_window.hide();
            this.number_window.set(this.item, this.max_sell, this.selling_price, this.currency_unit);
            this.number_window.show().activate();
            this.status_window.show();
        }
        public void on_sell_cancel() {
            this.sell_window.unselect();
            this.category_window.activate();
            this.status_window.item = null;
            this.help_window.clear();
        }
        public void on_number_ok() {
            Sound.play_shop();
            // The command's current symbol decides buy or sell. Afterwards the matching list
            // returns, and gold and status redraw.
            switch (this.command_window.current_symbol) {
                case ":buy":
                    this.do_buy(this.number_window.number);
                    break;
                case ":sell":
                    this.do_sell(this.number_window.number);
                    break;
            }
            this.end_number_input();
            this.gold_window.refresh();
            this.status_window.refresh();
        }
        public void on_number_cancel() {
            Sound.play_cancel();
            this.end_number_input();
        }
        public void do_buy(int number) {
            // Cost is count × unit price: 3 items at 40 cost 120.
            Globals.game_party.lose_gold(number * this.buying_price);
            Globals.game_party.gain_item(this.item, number);
        }
        public void do_sell(int number) {
            Globals.game_party.gain_gold(number * this.selling_price);
            Globals.game_party.lose_item(this.item, number);
        }
        public void end_number_input() {
            this.number_window.hide();
            switch (this.command_window.current_symbol) {
                case ":buy":
                    this.activate_buy_window();
                    break;
                case ":sell":
                    this.activate_sell_window();
                    break;
            }
        }
        internal int max_buy {
            get {
                // Room left under the carry limit, also capped by what the gold can pay for unless
                // the price is 0. With a limit of 99, 10 owned, price 50 and 1000 gold: min(89,
                // 20) = 20.
                int max = Globals.game_party.max_item_number(this.item) - Globals.game_party.item_number(this.item);
                return this.buying_price == 0 ? max : Math.Min(max, this.money / this.buying_price);
            }
        }
        internal int max_sell { get { return Globals.game_party.item_number(this.item);} }
        internal int money { get { return this.gold_window.value; } }
        internal string currency_unit { get { return this.gold_window.currency_unit; } }
        internal int buying_price { get { return this.buy_window.price(this.item); } }
        /// <summary>
        /// Half the item's price, using integer division, so 75 sells for 37. The item must be an
        /// RPG.EquipItem or an RPG.Item.
        /// </summary>
        internal int selling_price { get { return (this.item is RPG.EquipItem ? (this.item as RPG.EquipItem).price : (this.item as RPG.Item).price) / 2; } }
    }
}
