/*
 * Shop side panel that shows how many of the selected item the party owns and, for equipment, each
 * party member's change in one parameter and the item currently in the matching slot. Assigning
 * item redraws the panel. Members appear four per page, and update moves to the next page when A
 * is triggered while the window is visible.
 */
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
	internal class Window_ShopStatus : Window_Base
	{
		
		/// <summary>
		/// Zero-based page of party members; update_page wraps it back to 0 after the last page.
		/// </summary>
		int page_index;
		
		BaseItem _item;
		
		internal Window_ShopStatus ()
		{
		}


        internal Window_ShopStatus(int x, int y, int width, int height)
        {
            initialize(x, y, width, height);
        }
        internal void initialize(int x, int y, int width, int height)
		{
			base.initialize(x, y, width, height);
			_item = null;
			page_index = 0;
            refresh();
		}
		
		public override void refresh()
		{
			contents.clear();
			draw_possession(4, 0);
			// Only EquipItem gets per-actor details, and the casts in draw_actor_equip_info and
			// draw_actor_param_change rely on this check.
			if (_item is EquipItem)
			{
				draw_equip_info(4, line_height * 2);
			}
		}
	
		internal BaseItem item{set{
				_item = value;
				refresh();
			}}


		public void draw_possession(int x, int y)
		{
            Rect rect = new Rect (x, y, contents.width - 4 - x, line_height);
			change_color(system_color);
			draw_text(rect, Vocab.Possession);
			change_color(normal_color);
            draw_text(rect, Globals.game_party.item_number(_item).ToString(), 2);
		}
		
		public void draw_equip_info(int x, int y)
		{
            status_members.Each_with_index((Game_Battler actor, int i) =>
			{
                // Each actor takes 2.4 lines; with line_height 24 and y 48, actor 1 is drawn at 48
                // + 57.6, truncated to 105.
                draw_actor_equip_info(x, (int)(y + line_height * (i * 2.4f)), (Game_Actor)actor);
				
			});
		}

		internal GenericsPlus.RList<Game_Battler> status_members{
            get
            {
                return Globals.game_party.members.From_To(page_index * page_size, page_size);
            }

        }
		
		internal int page_size{
            get
            {
                return 4;
            }

        }
		
		internal int page_max{
            get
            {
                // Ceiling division: 5 members give (5 + 3) / 4 = 2 pages, 4 give 1 page and 0 give
                // 0 pages.
                return (Globals.game_party.members.Count + page_size - 1) / page_size;
            }

        }
		
		public void draw_actor_equip_info(int x, int y, Game_Actor actor)
		{
            bool enabled = actor.equippable(_item);
            change_color(normal_color, enabled);
            draw_text(new object[] { x, y, 112, line_height, actor.name });
            EquipItem item1 = current_equipped_item(actor, ((EquipItem)_item).etype_id);
			if (enabled)
			{
				draw_actor_param_change(x, y, actor, item1);
			}
			draw_item_name (item1, x, y + line_height, enabled);
		}
		
		public void draw_actor_param_change(int x, int y, Game_Actor actor, EquipItem item1)
		{
            Rect rect = new Rect(x, y, contents.width - 4 - x, line_height);
            // The new item's parameter minus the equipped item's, with an empty slot counting as
            // 0; the format shows +5, -3 or 0.
            int change = ((EquipItem)_item).@params[param_id] - (item1 != null ? item1.@params[param_id] : 0);
			change_color(param_change_color(change));
			draw_text(rect, string.Format("{0:+#;-#;0}", change), 2);
		}
		
		internal int param_id{
            get
            {
                return _item is Weapon ? 2 : 3;
            }

        }
		
		internal EquipItem current_equipped_item(Game_Actor actor, int etype_id)
		{
			RList<EquipItem> list = new RList<EquipItem>();
            actor.equip_slots.Each_with_index((int slot_etype_id, int i) =>
			{
				if (slot_etype_id == etype_id)
				list.push(actor.equips[i]);
				
			});
            // When an actor has several slots of this type, the comparison uses the item with the
            // lowest parameter, and an empty slot counts as 0.
            return list.Min_by((EquipItem _item)=> (_item!=null?_item.@params[param_id]:0));
		}
		
		public override void update()
		{
            base.update();
            update_page();
		}
		
		public void update_page()
		{
            // Pages turn only when there is more than one, and they wrap, so the second of two
            // pages goes back to the first.
            if (visible && Input.trigger(Command.A) && page_max > 1)
            {
                page_index = (page_index + 1) % page_max;
                refresh();
            }
		}
	}
}
