/*
 * Two-column item list whose contents follow a category string, with two filtering modes. Without
 * a linked Window_ItemType it uses the plain item, weapon, armor and key item filters. With one,
 * it filters by that window's current symbol and ext value. Setting a category rebuilds data from
 * the party's items through include, redraws the rows and scrolls back to the top. Each row shows
 * the item name and a right-aligned count, and the help window receives the selected item.
 */
using System;
using System.Linq;

using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
  class Window_ItemList : Window_Selectable
  {
    string name;
    object ext;
    protected RList<BaseItem> data;
    string _category;
    #region 1.1
    /// <summary>
    /// Null rows stay blank. The name is narrowed by 24 pixels so it leaves room for the count,
    /// which is drawn right-aligned across the same rect.
    /// </summary>
    [Overwrite]
    internal override void draw_item(int index)
    {
      BaseItem item = data[index];
      if (item == null) { return; }
      Rect rect = item_rect(index);
      rect.width -= 4;
      draw_item_name(item, rect.x, rect.y, enable(item), rect.width - 24);
      draw_item_number(rect, item);
    }
    #endregion 1.1
    #region 2.1
    [Alias("window_itemlist_initialize_aim", "initialize")]
    internal void initialize(int dx, int dy, int dw, int dh)
    {
      // Base setup sets _category to "none" and creates an empty data list. ext and name then get
      // starting values so the first comparison in update_types_qm has something to compare.
      window_itemlist_initialize_aim(dx, dy, dw, dh);
      ext = ":none"; name = "";
    }

    #endregion 2.1
    #region 3.1
    [Alias("window_itemlist_category_aim", "category")]
    internal string category
    {
      get
      {
        return _category;
      }
      set
      {
        // Without a types window, the plain setter applies and ignores repeats. With one, the list
        // refreshes only when update_types_qm reports a change. name and ext are copied only while
        // the type window is active, so a category set from the command window keeps the last
        // sub-type.
        if (_types_window == null)
        {
          window_itemlist_category_aim = value; return;
        }
        if (!update_types_qm(value)) { return; }
        _category = value;
        if (_types_window.active) { name = _types_window.current_data.name; ext = _types_window.current_ext; }
        refresh();
        oy = 0;
      }
    }
    /// <summary>
    /// Returns true for a new category. For the same category it reports a change only while the
    /// type window is active, comparing the stored name (for :category and :category2) or the
    /// stored ext with the current entry. For example, moving between two :w_type entries changes
    /// ext from 1 to 2 and triggers a refresh.
    /// </summary>
    internal bool update_types_qm(string category)
    {
      if (_category != category) { return true; }
      if (!_types_window.active) { return false; }
      if (_category == ":category" || _category == ":category2") { return name != _types_window.current_data.name; }
      return ext != _types_window.current_ext;

    }
    #endregion 3.1
    #region 4.1
    internal Window_ItemType types_window { set { _types_window = value; } }
    #endregion 4.1

    #region 5.1
    [Alias("window_itemlist_include_aim", "include_qm")]
    internal virtual bool include(BaseItem item)
    {
      if (_types_window == null) { return window_itemlist_include_aim(item); }
      return ace_item_menu_include_qm(item);
    }
    /// <summary>
    /// Works in two passes. The first switch rejects items of the wrong class, fully decides :all,
    /// and sends unknown categories to the plain filter. The second tests the matching property
    /// against ext. :category and :category2 end in the last line, which matches the item's own
    /// category list against the upper-cased name of the selected type entry.
    /// </summary>
    internal bool ace_item_menu_include_qm(BaseItem item)
    {
      switch (_category)
      {
        case ":field": if (!(item is Item)) { return false; } break;
        case ":battle": if (!(item is Item)) { return false; } break;
        case ":w_type": if (!(item is Weapon)) { return false; } break;
        case ":a_type": if (!(item is Armor)) { return false; } break;
        case ":e_type": if (!(item is Armor)) { return false; } break;
        case ":all":
          // For :all, ext holds the revealed type string, so any value other than :item or :weapon
          // keeps armor.
          switch (_types_window.current_ext as string)
          {
            case ":item": return item is Item;
            case ":weapon": return item is Weapon;
            default: return item is Armor;
          }
        case ":category":
        case ":category2":
          switch (_types_window.current_ext as string)
          {
            case ":item": if (!(item is Item)) { return false; } break;
            case ":weapon": if (!(item is Weapon))
              {
                return false;
              }
              break;
          }
          break;
        default: return window_itemlist_include_aim(item);
      }
      //Default Cases...
      switch (_category)
      {
        case ":field": return (item as Item).menu_ok;
        case ":battle": return (item as Item).battle_ok;
        // For these three categories, ext is the numeric type id that Window_ItemType assigns from
        // its loop index.
        case ":w_type": return (item as Weapon).wtype_id == (int)_types_window.current_ext;
        case ":a_type": return (item as Armor).atype_id == (int)_types_window.current_ext;
        case ":e_type": return (item as Armor).etype_id == (int)_types_window.current_ext;
      }
      return item != null && item.category.include_qm(_types_window.current_data.name.upcase());
    }
    #endregion 5.1
    #region 6.1

    [Overwrite]
    internal override int spacing
    {
      get
      {
        // In battle the columns sit 8 pixels apart; elsewhere the base spacing applies.
        return Globals.game_party.in_battle ? 8 : base.spacing;
      }
    }
    #endregion 6.1
    #region 7.1
    [Overwrite]
    internal void draw_item_overwritten_from_file_Yanfly_Ace_Item_Menu(int index)
    {
      BaseItem item = data[index];
      if (item == null) { return; }
      Rect rect = item_rect(index);
      rect.width -= 4;
      draw_item_name(item, rect.x, rect.y, enable(item), rect.width - 24);
      draw_item_number(rect, item);
    }
    #endregion 7.1
    #region 8.1
    [Overwrite]
    internal void draw_item_number(Rect rect, BaseItem item)
    {
      string text = "×{0}";
      // The count is drawn right-aligned (alignment 2) across the whole row rect with a
      // multiplication-sign prefix, for example ×3.
      draw_text(new object[] { rect, GM.sprintf(text, new object[] { Globals.game_party.item_number(item).ToString() }), 2 });
    }
    #endregion 8.1
    #region 9.1
    internal Window_ItemList() { }
    internal Window_ItemList(int x, int y, int width, int height) { initialize(x, y, width, height); }
    #endregion 9.1
    #region 10.1
    /// <summary>
    /// The category "none" matches no filter case, so nothing is included until a real category is
    /// set.
    /// </summary>
    internal void window_itemlist_initialize_aim(int x, int y, int width,int height) { base.initialize(x, y, width, height); _category = "none"; data = new RList<BaseItem>(); }
    #endregion 10.1
    #region 11.1
    internal string window_itemlist_category_aim
    {
      set
      {
        // A repeated value is ignored, so the per-frame push from Window_ItemCommand rebuilds the
        // list only when the category actually changes.
        if (_category == value) { return; }
        _category = value;
        refresh();
        oy = 0;
      }
    }
    #endregion 11.1
    #region 12.1
    internal override int col_max { get { return 2; } }
    #endregion 12.1
    #region 13.1
    /// <summary>
    /// Reports 1 while data is null, as in a list built by the parameterless constructor.
    /// </summary>
    internal override int item_max { get { return data != null ? data.Count : 1; } }
    #endregion 13.1
    #region 14.1
    /// <summary>
    /// Null when no row is selected (index below 0) or when data is unset.
    /// </summary>
    internal override BaseItem item { get { return data == null || index < 0 ? null : data[index];  } }
    #endregion 14.1
    #region 15.1
    internal override bool current_item_enabled { get { return enable(data[index]);} }
    #endregion 15.1
    #region 16.1
    /// <summary>
    /// Plain filter: :item keeps items that are not key items, :key_item keeps only key items, and
    /// any other category keeps nothing.
    /// </summary>
    internal virtual bool window_itemlist_include_aim(BaseItem item)
    {
      switch (_category)
      {
        case ":item": return !(item is Item) ? false : !(item as Item).key_item;
        case ":weapon": return item is Weapon;
        case ":armor": return item is Armor;
        case ":key_item": return item is Item ? (item as Item).key_item : false ;
        default: return false;
      } 
    }
    internal virtual bool enable(BaseItem item) { return Globals.game_party.usable(item); }
    #endregion 16.1
    #region 17.1

    public void make_item_list()
    {
      // Every party item goes through include. A trailing null entry is added when the current
      // filter accepts null, and draw_item leaves that row blank.
      data = Globals.game_party.all_items.Select(new Func<BaseItem, bool>((item) => { return include(item); }));
      if (include(null)) { data.Add(null); }
    }
    #endregion 17.1
    #region 18.1
    internal override void select_last() { select(data.FindIndex(Globals.game_party.last_item.@object).Or(0)); }
    #endregion 18.1
    #region 19.1
    internal void draw_item_overwritten_from_file_Yanfly_s_Core_Engine(int index)
    {
      RPG.BaseItem item = data[index];
      if (item != null)
      {
        Rect rect = item_rect(index);
        rect.width -= 4;
        draw_item_name(item, rect.x, rect.y, enable(item));
        draw_item_number(rect, item);
      }
    }
    public void draw_item_number_overwritten_from_file_Yanfly_s_Core_Engine(Rect rect, BaseItem item)
    {
      // The placeholder "{00}" is index 0, so a count of 5 prints as ":5".
      draw_text(new object[] { rect, string.Format(":{00}", Globals.game_party.item_number(item)), 2 });
    }
    #endregion 19.1
    #region v.1.0.7
    internal override void update_help() { _help_window.set_item(item); }
    /// <summary>
    /// data is rebuilt first because item_max, which drives the row drawing, reads its count.
    /// </summary>
    public override void refresh() { make_item_list(); create_contents(); draw_all_items(); }
    #endregion v.1.0.7
  }
}
