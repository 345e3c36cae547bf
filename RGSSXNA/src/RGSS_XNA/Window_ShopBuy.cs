/*
 * Lists the goods a shop sells with their prices, marks the ones the party cannot buy as disabled,
 * and passes the selected item to the help and status windows. make_item_list builds the item list
 * and price table from shop_goods, refresh redraws from them, and setting money rebuilds both.
 * enable checks an item's price against money and the party's item limit.
 */
using System.Collections.Generic;
using GenericsPlus;
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RGSS_XNA
{
	class Window_ShopBuy : Window_Selectable
	{
        internal Window_ShopStatus _status_window;
		int _money;

        RList<int[]> shop_goods;
        RList<BaseItem> data;
        Dictionary<BaseItem, int> _price;
        
        internal int window_width {get{ return 304; }}
        /// <summary>
        /// Reports 1 while data is still null, before the first item list is built.
        /// </summary>
        internal override int item_max { get { return data == null ? 1 : data.Count; } }

        [Overwrite]
        internal override void draw_item(int index)
        {
            BaseItem item = data[index];
            Rect rect = item_rect(index);
            draw_item_name(item, rect.x, rect.y, enable(item));
            rect.width -= 4;
            // The price is drawn right-aligned inside a rect made 4 px narrower.
            draw_text(rect, price(item).ToString(), 2);
        }
        internal override BaseItem item { get { return data[index]; } }

		internal Window_ShopBuy ()
		{

		}
		internal Window_ShopBuy (int x, int y, int height, RList<int[]> shop_goods)
        {
            initialize(x, y, height, shop_goods);
        }

        public void initialize(int x, int y, int height, RList<int[]> shop_goods)
        {
            base.initialize(x, y, window_width, height);
            this.shop_goods = shop_goods;
            // The money setter calls refresh, so shop_goods must already be stored here, and
            // refresh then runs a second time on the next line.
            money = 0;
            refresh();
            select(0);
        }

		internal int money {
			set {
				_money = value;
				refresh ();
			}
		}
		
        internal override bool current_item_enabled 
        {
            get {
                return enable(data[index]);
            }
        }

		internal int price (BaseItem item)
		{
			// Looks prices up by item, so an item that is not in the current list throws
			// KeyNotFoundException.
			return _price [item];
		}
		
		internal bool enable (BaseItem item)
		{
			// An item is enabled only when it is non-null, costs no more than the current money
			// and the party is not at its limit for it.
			return item != null && price (item) <= _money && !Globals.game_party.item_max (item);
		}
		
		public override void refresh ()
		{
			make_item_list ();
			create_contents ();
			draw_all_items ();
		}
		
		public void make_item_list ()
		{
			data = new RList < BaseItem > ();
			_price = new Dictionary<BaseItem,int>();
            // Each entry is {kind, id, price mode, price}, with kinds 0 for item, 1 for weapon and
            // 2 for armor; any other kind is skipped. For example, {1, 5, 1, 300} lists weapon 5
            // at 300, while {0, 2, 0, 0} lists item 2 at its database price.
            shop_goods.each((int[] goods) =>
            {
				BaseItem item = null;
                int value = 0;
				switch (goods[0])
                {
				case 0:
                    item = Globals.data_items[goods[1]];
                    value = (item as Item).price;
					break;
				case 1:
                    item = Globals.data_weapons[goods[1]];
                    value = (item as Weapon).price;
					break;
				case 2:
                    item = Globals.data_armors[goods[1]];
                    value = (item as Armor).price;
					break;
				}
				if (item != null) {
                    data.push(item);
					// An item listed twice appears twice, and the later entry's price replaces the
					// earlier one for both.
					_price [item] = goods [2] == 0 ? value : goods [3];
				}
			});
		}
        //Yanfly Core Engine
        internal void draw_item_overwritten_from_file_Yanfly_s_Core_Engine(int index)
        {
            BaseItem item = data[index];
            Rect rect = item_rect(index);
            draw_item_name(item, rect.x, rect.y, enable(item));
            rect.width -= 4;
            draw_text(rect, price(item), 2);
        }

        /// <summary>
        /// Calling call_update_help on assignment makes the new status window show the currently
        /// selected item right away.
        /// </summary>
        internal Window_ShopStatus status_window { set { _status_window = value; call_update_help(); } }
        internal override void update_help()
        {
            if (_help_window != null){
                // Each window is updated only if it has been set.
                _help_window.set_item(item);
            }
            if (_status_window != null) {
                _status_window.item = item;
            }
        }
	}
}
