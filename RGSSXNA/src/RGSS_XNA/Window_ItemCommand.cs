/*
 * Top-level item category window, 160 wide with four visible rows, whose commands follow the order
 * in YEA.ITEM.COMMANDS. While it is active, each update pushes the highlighted symbol into the
 * linked item list's category. On confirm it stores the index and scroll offset in game_temp
 * before the base handler runs.
 */
using GenericsPlus;

namespace RGSS_XNA
{
  class Window_ItemCommand : Window_Command
  {
    Window_ItemList _item_window;
    public Window_ItemCommand(int x, int y) { initialize(x, y); }

    internal void initialize(int x, int y) { base.initialize(x, y); }
    internal override int window_width { get { return 160; } }
    internal override int visible_line_number { get{return 4;} }
    internal override void process_ok()
    {
      Globals.game_temp.scene_item_index = index;
      Globals.game_temp.scene_item_oy = oy;
      base.process_ok();
    }
    internal override void make_command_list()
    {
      foreach (string s in YEA.ITEM.COMMANDS)
      {
        switch (s)
        {
          case ":item": add_command(Vocab.item, ":item"); break;
          case ":weapon": add_command(Vocab.weapon, ":weapon"); break;
          case ":armor": add_command(Vocab.armor, ":armor"); break;
          case ":key_item": add_command(Vocab.key_item, ":key_item"); break;
          // The alchemy command is listed only when that script is flagged as imported. When it
          // is, it goes through the custom-command lookup like any unknown symbol.
          case ":gogototori": if (!Globals.imported["KRX-AlchemicSynthesis"]) { break; } process_custom_command(s); break;
          default: process_custom_command(s); break;
        }
      }
    }
    internal void process_custom_command(string command)
    {
      // A custom command needs an entry in CUSTOM_ITEM_COMMANDS. Slot 2 holds a show switch and
      // slot 1 an enable switch, and an id of 0 or below means always shown or always enabled.
      if (!YEA.ITEM.CUSTOM_ITEM_COMMANDS.include_qm(command)) { return; }
      bool s = (int)YEA.ITEM.CUSTOM_ITEM_COMMANDS[command][2] <= 0 || Globals.game_switches[(int)YEA.ITEM.CUSTOM_ITEM_COMMANDS[command][2]];
      if (!s) { return; }
      string name = (string)YEA.ITEM.CUSTOM_ITEM_COMMANDS[command][0];
      sDynamic ss = YEA.ITEM.CUSTOM_ITEM_COMMANDS[command][1];
      bool enabled = (int)ss <= 0 || Globals.game_switches[(int)ss];
      add_command(name, command, enabled);
    }
    public override void update()
    {
      base.update();
      if (!active || _item_window == null) { return; }
      _item_window.category = current_symbol;
    }
    /// <summary>
    /// Setting the list runs update at once, so the list gets the current category without waiting
    /// a frame.
    /// </summary>
    internal Window_ItemList item_window { set { _item_window = value; update();} }
  }
}
