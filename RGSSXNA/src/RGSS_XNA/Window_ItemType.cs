/*
 * Second-level command window that lists sub-filters for the item list. It starts inactive with no
 * commands. reveal builds the list for a type, activates the window and selects the first entry.
 * While active, each update sets the linked list's category to the highlighted symbol, so the list
 * filters by this window's current ext.
 */
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
  class Window_ItemType : Window_Command
  {
    internal Window_ItemList _item_window;
    string type;
    internal Window_ItemType(int x, int y) { initialize(x, y); }
    internal void initialize(int x, int y) 
    {
      base.initialize(x, y);
      deactivate();
      type = null;
    }
    internal override int window_width { get{return 160;} }
    internal override int visible_line_number { get { return 4; } }
    internal void reveal(string type)
    {
      // Refresh must come before select so that row 0 exists in the newly built list.
      this.type = type; refresh(); activate(); select(0);
    }
    /// <summary>
    /// The revealed category's list: all of it first (ext names the item class), then its kinds.
    /// </summary>
    internal override void make_command_list()
    {
      if (type == null) { return; }
      add_command(type == ":item" ? Vocab.item : type == ":weapon" ? Vocab.weapon : Vocab.armor, ":all", true, type);
      var s = Globals.data_system;
      // Type ids start at 1, skipping entry 0 of these database arrays. Each loop index becomes
      // the command's ext, which the item list compares with the item's type id.
      if (type == ":item") { add_command("Field", ":field"); add_command("Battle", ":battle"); }
      else if (type == ":weapon") { for (int i = 1; i < s.weapon_types.Length; i++) add_command(s.weapon_types[i], ":w_type", true, i); }
      else
      {
        for (int i = 1; i < s.armor_types.Length; i++) add_command(s.armor_types[i], ":a_type", true, i);
        for (int i = 1; i < s.terms.etypes.Length; i++) add_command(s.terms.etypes[i], ":e_type", true, i);
      }
    }
    public override void update()
    {
      base.update();
      if (!active || _item_window == null) { return; }
      _item_window.category = current_symbol;
    }
    internal Window_ItemList item_window { set { _item_window = value; update(); } }
  }
}
