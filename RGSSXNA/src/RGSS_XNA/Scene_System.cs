namespace RGSS_XNA
{
  /// <summary>
  /// Options menu behind the Game End command: BGM, BGS and SFX volume, auto-dash and battle
  /// animations as Game_System keeps them, then Scene_End's To Title, Shutdown and Cancel.
  /// Left and right change the line under the cursor; confirm steps or toggles it.
  /// </summary>
  class Scene_System : Scene_End
  {
    /// <summary>
    /// The option list; values are drawn right-aligned on each line.
    /// </summary>
    internal class Window_SystemOptions : Window_GameEnd
    {
      internal override int window_width { get { return 320; } }
      internal override void make_command_list()
      {
        add_command("BGM Volume", ":bgm");
        add_command("BGS Volume", ":bgs");
        add_command("SFX Volume", ":sfx");
        add_command("Auto-Dash", ":autodash");
        add_command("Battle Animations", ":animations");
        base.make_command_list();
      }
      internal override void draw_item(int index)
      {
        var rect = item_rect_for_text(index);
        change_color(normal_color, command_enabled(index));
        draw_text(rect, command_name(index));
        string value = value_text(list[index].symbol);
        if (value != null) draw_text(rect, value, 2);
      }
      internal string value_text(string symbol)
      {
        switch (symbol)
        {
          case ":bgm": case ":bgs": case ":sfx": return Globals.game_system.volume(symbol) + "%";
          case ":autodash": return Globals.game_system.autodash_qm() ? "ON" : "OFF";
          case ":animations": return Globals.game_system.animations_qm() ? "ON" : "OFF";
        }
        return null;
      }
      internal override void process_cursor_move()
      {
        base.process_cursor_move();
        if (!cursor_movable) return;
        if (Input.repeat(Command.RIGHT)) change_value(current_symbol, 10, false);
        else if (Input.repeat(Command.LEFT)) change_value(current_symbol, -10, false);
      }
      /// <summary>
      /// Volumes move by the step, clamped, or wrap round from 100 to 0 when confirm steps them;
      /// switches flip either way.
      /// </summary>
      internal void change_value(string symbol, int step, bool wrap)
      {
        var system = Globals.game_system;
        switch (symbol)
        {
          case ":bgm": case ":bgs": case ":sfx":
            if (wrap && system.volume(symbol) >= 100) step = -system.volume(symbol);
            system.volume_change(symbol, step);
            // Replaying the same track keeps its place and only takes the new volume.
            if (symbol == ":bgm") global::RPG.BGM.last.play(0);
            if (symbol == ":bgs" && global::RPG.BGS.last != null) global::RPG.BGS.last.play();
            break;
          case ":autodash": system.set_autodash(!system.autodash_qm()); break;
          case ":animations": system.set_animations(!system.animations_qm()); break;
          default: return;
        }
        Sound.play_cursor();
        redraw_current_item();
      }
    }

    public override void create_command_window()
    {
      var options = new Window_SystemOptions();
      command_window = options;
      foreach (var symbol in new[] { ":bgm", ":bgs", ":sfx", ":autodash", ":animations" })
      {
        var s = symbol;
        options.set_handler(s, () => { options.change_value(s, 10, true); options.activate(); });
      }
      options.set_handler(":to_title", command_to_title);
      options.set_handler(":shutdown", command_shutdown);
      options.set_handler(":cancel", return_scene);
    }
  }
}
