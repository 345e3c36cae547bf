/*
 * A save-slot list, 128 pixels wide, running from its y position to the bottom of the screen, with
 * one row for each save file up to DataManager.savefile_max. Each row loads its slot's header to
 * choose between the filled and empty icon and to set the enabled colour.
 */
using System;

using RGSS_XNA;

namespace RGSS_XNA
{
  class Window_FileList : Window_Selectable
  {
    internal Window_FileList(int dx, int dy) { initialize(dx, dy); }
    internal void initialize(int dx, int dy)
    {
      initialize(dx, dy, 128, Graphics.height - dy);
      refresh();
      activate();
      // The starting row comes from the current scene's first_savefile_index, so this window must
      // be built while a Scene_File is the active scene.
      select((SceneManager.scene as Scene_File).first_savefile_index);
    }

    internal override int item_max { get { return DataManager.savefile_max; } }

    internal bool current_item_enabled_qm()
    {
      GameHeader header = DataManager.load_header(index);
      // An empty slot can't be chosen in Scene_Load but stays choosable in other file scenes.
      if (header == null && SceneManager.scene_is(typeof(Scene_Load))) { return false; }
      return true;
    }
    public override void refresh()
    {
      create_contents();
      draw_all_items();
    }
    internal override void draw_item(int index)
    {
      GameHeader header = DataManager.load_header(index);
      bool enabled = header != null;
      Rect rect = item_rect(index);
      rect.width -= 4;
      draw_icon(save_icon_qm(header), rect.x, rect.y, enabled);
      change_color(normal_color, enabled);
      String text = GM.sprintf("File {0}", (index + 1).ToString());
      draw_text(new object[]{rect.x + 24, rect.y, rect.width - 24, line_height, text});
    }
    internal int save_icon_qm(object header) { return header == null ? Icon.empty_icon : Icon.save_icon; }
  }
}
