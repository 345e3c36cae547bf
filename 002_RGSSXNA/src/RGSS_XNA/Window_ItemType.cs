using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
  /// <summary>
  /// Secondary type list; starts inactive and only drives the item list after reveal.
  /// </summary>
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
      // Activation comes after the refresh so update pushes a symbol from the rebuilt list,
      // starting on the first row.
      this.type = type; refresh(); activate(); select(0);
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
