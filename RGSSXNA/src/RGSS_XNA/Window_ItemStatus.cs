/*
 * Status panel beside the item list for the selected item: a 96 by 96 picture on the left and, to
 * its right, boxes each half the remaining width. Each update reads the list's current item and
 * redraws only when it has changed. Weapons and armor get eight parameter boxes, two per line.
 * Items get HP, MP and TP recovery, TP gain, and rows of applied and removed icons. When nothing
 * is selected, empty boxes are drawn.
 */
using System;

using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
  partial class Window_ItemStatus : Window_Base
  {
    BaseItem item;
    Window_ItemList item_window;
    internal Window_ItemStatus(int x, int y, Window_ItemList item_window) { initialize(x, y, item_window); }
    internal void initialize(int dx, int dy, Window_ItemList item_window)
    {
      // Width runs from dx to the right edge of the screen, and height fits four lines, which the
      // four-row grids below fill.
      initialize(dx, dy, Graphics.width - dx, fitting_height(4));
      this.item_window = item_window;
      item = null;
      refresh();
    }
    public override void update()
    {
      base.update();
      // Weapons and armor are taken as they are, so their stats can be shown.
      update_item(item_window.item);
    }
    internal void update_item(BaseItem item)
    {
      // Compares by reference, so a change to null also triggers a refresh, which then draws the
      // empty layout.
      if (this.item == item) { return; }
      this.item = item;
      refresh();
    }
    public override void refresh()
    {
      contents.clear();
      reset_font_settings();
      if (item == null) { draw_empty(); return; }
      // The configured font size is set after the reset, so only item content uses it and
      // draw_empty keeps the default.
      contents.font.size = YEA.ITEM.STATUS_FONT_SIZE;
      draw_item_image();
      draw_item_stats();
      draw_item_effects();
    }
    internal void draw_empty()
    {
      Color c3 = new Color(0f, 0f, 0f, (float)(translucent_alpha / 2));
      Rect r = new Rect(1, 1, 94, 94);
      contents.fill_rect(r, c3);
      // x toggles between the left column at 96 and the right column at 96 + width, and y moves
      // down one line after each right-hand box. With contents 416 wide, width is 160, so the
      // eight boxes fill four rows at x 96 and 256.
      int x = 96, y = 0, width = (contents.width - 96) / 2;
      for (int i = 0; i < 8; i++)
      {
        draw_background_box(x, y, width);
        x = x >= 96 + width ? 96 : 96 + width;
        if (x == 96) { y += line_height; }
      }
    }
    internal void draw_background_box(int dx, int dy, int dw)
    {
      Color c3 = new Color(0f, 0f, 0f, (float)(translucent_alpha / 2));
      // Each box is inset by one pixel on every side, so neighbouring boxes show a 2-pixel gap.
      Rect r = new Rect(dx + 1, dy + 1, dw - 2, line_height - 2);
      contents.fill_rect(r, c3);
    }
    internal void draw_item_image()
    {
      Color c3 = new Color(0f, 0f, 0f, (float)(translucent_alpha / 2));
      Rect r = new Rect(1, 1, 94, 94);
      contents.fill_rect(r, c3);
      if (item.image == null)
      {
        int icon_index = item.icon_index;
        Bitmap icon_bitmap = Cache.system("Iconset");
        // Iconset is a 16-column grid of 24-pixel icons. Icon 35, for example, is at column 3 and
        // row 2, so its source is (72, 48), and it is stretched to 96 by 96.
        r = new Rect(icon_index % 16 * 24, icon_index / 16 * 24, 24, 24);
        Rect dest_rect = new Rect(0, 0, 96, 96);
        contents.stretch_blt(dest_rect, icon_bitmap, r);
      }
      else
      {
        Bitmap bitmap = Cache.picture(item.image);
        // A custom picture is drawn at its own size from the top-left corner, with no scaling.
        contents.blt(0, 0, bitmap, bitmap.rect, 255);
      }
    }
    internal void draw_item_stats()
    {
      // Only weapons and armor carry parameters, so other items skip this.
      if (!(item is Weapon) && !(item is Armor)) { return; }
      int x = 96, y = 0, width = (contents.width - 96) / 2;
      for (int i = 0; i < 8; i++)
      {
        draw_equip_param(i, x, y, width);
        x = x >= 96 + width ? 96 : 96 + width;
        if (x == 96) { y += line_height; }
      }
    }
    internal void draw_equip_param(int param_id, int dx, int dy, int dw)
    {
      draw_background_box(dx, dy, dw);
      change_color(Window_Base.system_color);
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, Vocab.param(param_id)});
      // With the dynamic stats script imported, percentage values can appear alongside the flat
      // ones.
      if (Globals.imported["YEA-EquipDynamicStats"]) { draw_percentage_param(param_id, dx, dy, dw); return; }
      draw_set_param(param_id, dx,dy,dw);
    }
    internal void draw_percentage_param(int param_id, int dx, int dy, int dw)
    {
      EquipItem t = item as EquipItem;
      // With both a flat and a percent value, the flat text is drawn at the right and the box
      // narrows by its width, so the percent text ends just left of it. A lone percent is drawn by
      // itself; otherwise the flat value, zero included, is shown.
      if (t.per_params[param_id] != 0 && t.@params[param_id] != 0)
      {
        String text = draw_set_param(param_id, dx, dy, dw);
        dw -= text_size(text).width;
        draw_percent_param(param_id, dx, dy, dw);
      }
      else if (t.per_params[param_id] != 0 && t.@params[param_id] == 0) { draw_percent_param(param_id, dx, dy, dw); }
      else { draw_set_param(param_id, dx, dy, dw); }
    }
    internal string draw_set_param(int param_id, int dx, int dy, int dw)
    {
      int value = (item as EquipItem).@params[param_id];
      change_color(param_change_color(value));
      // Positive values get a plus sign, so 12 shows as +12. Zero and negative values print as
      // they are.
      string text = value > 0 ? "+" + value : value.ToString();
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
      return text;
    }
    internal string draw_percent_param(int param_id, int dx, int dy, int dw)
    {
      int value = (item as EquipItem).per_params[param_id];
      change_color(param_change_color(value));
      // The percent value is scaled by 100 and given a % sign, with a plus sign added when it is
      // positive.
      string text = (item as EquipItem).per_params[param_id]*100 + "%";
      if ((item as EquipItem).per_params[param_id] > 0) { text = "+" + text; }
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
      return text;
    }
    internal void draw_item_effects()
    {
      if (!(item is Item)) { return; }
      // The left column holds HP and MP recovery and the right column TP recovery and TP gain.
      // Applies and removes then span the full width on the third and fourth lines.
      int x = 96, y = 0, width = (contents.width - 96) / 2;
      draw_hp_recover(x, y, width);
      draw_mp_recover(x, y + line_height, width);
      draw_tp_recover(x + width, y, width);
      draw_tp_gain(x + width, y + line_height, width);
      width = contents.width - 96;
      draw_applies(x, y + line_height * 2, width);
      draw_removes(x, y + line_height * 3, width);
    }
    internal void draw_hp_recover(int dx, int dy, int dw)
    {
      draw_background_box(dx, dy, dw);
      change_color(Window_Base.system_color);
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, Vocab.item_status(":hp_recover")});

      int rate = 0;
      int flat = 0;
      foreach (var effect in (item as Item).effects)
      {
        // Code 11 effects are summed, with value1 turned into whole percent and value2 taken as a
        // flat amount. One effect with 0.3 and 100 gives rate 30 and flat 100.
        if (effect.code == 11) { rate += (int)((effect.value1 * 100)); flat += (int)(effect.value2); }
        
      }
      string text = "";
      if (rate != 0 && flat != 0)
      {
        // When both parts are set, flat is drawn at the right edge, the width shrinks by its text
        // width, and the rate is drawn right-aligned in the space left.
        change_color(param_change_color(flat));
        text = flat > 0 ? GM.sprintf("+{0}", flat.ToString()) : flat.ToString();
        draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
        dw -= text_size(text).width;
        change_color(param_change_color(rate));
        text = rate > 0 ? GM.sprintf("+{0}%%", rate.ToString()) : GM.sprintf("{0}%%", rate.ToString());
        draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
        return;
      }
      if (rate != 0)
      {
        change_color(param_change_color(rate));
        text = rate > 0 ? GM.sprintf("+{0}%%", rate.ToString()) : GM.sprintf("{0}%%", rate.ToString());
      }
      else if (flat != 0)
      {
        change_color(param_change_color(flat));
        text = flat > 0 ? GM.sprintf("+{0}", flat.ToString()) : flat.ToString();
      }
      else
      {
        // With nothing to show, the :empty vocabulary text is drawn in a dimmed normal colour.
        change_color(Window_Base.normal_color, false);
        text = Vocab.item_status(":empty");
      }
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
    }
    internal void draw_mp_recover(int dx, int dy, int dw)
    {
      // Same layout as draw_hp_recover, but it sums code 12 effects.
      draw_background_box(dx, dy, dw);
      change_color(Window_Base.system_color);
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, Vocab.item_status(":mp_recover")});

      int rate = 0;
      int flat = 0;
      foreach (var effect in (item as Item).effects)
      {
        if (effect.code == 12) { rate += (int)((effect.value1 * 100)); flat += (int)(effect.value2); }
      }
      string text = "";
      if (rate != 0 && flat != 0)
      {
        change_color(param_change_color(flat));
        text = flat > 0 ? GM.sprintf("+{0}", flat.ToString()) : flat.ToString();
        draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
        dw -= text_size(text).width;
        change_color(param_change_color(rate));
        text = rate > 0 ? GM.sprintf("+{0}%%", rate.ToString()) : GM.sprintf("{0}%%", rate.ToString());
        draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
        return;
      }
      if (rate != 0)
      {
        change_color(param_change_color(rate));
        text = rate > 0 ? GM.sprintf("+{0}%%", rate.ToString()) : GM.sprintf("{0}%%", rate.ToString());
      }
      else if (flat != 0)
      {
        change_color(param_change_color(flat));
        text = flat > 0 ? GM.sprintf("+{0}", flat.ToString()) : flat.ToString();
      }
      else
      {
        change_color(Window_Base.normal_color, false);
        text = Vocab.item_status(":empty");
      }
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
    }
    internal void draw_tp_recover(int dx, int dy, int dw)
    {
      draw_background_box(dx, dy, dw);
      change_color(Window_Base.system_color);
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, Vocab.item_status(":tp_recover")});

      int flat = 0;
      foreach (var effect in (item as Item).effects)
      {
        // TP recovery uses only value1 of code 13 effects, as a flat amount.
        if (effect.code == 13) { flat += (int)(effect.value1); }
      }
      string text = "";
      if (flat != 0)
      {
        change_color(param_change_color(flat));
        text = flat > 0 ? GM.sprintf("+{0}", flat.ToString()) : flat.ToString();
      }
      else
      {
        change_color(Window_Base.normal_color, false);
        text = Vocab.item_status(":empty");
      }
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
    }
    internal void draw_tp_gain(int dx, int dy, int dw)
    {
      draw_background_box(dx, dy, dw);
      change_color(Window_Base.system_color);
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, Vocab.item_status(":tp_gain")});
      // TP gain comes from the item's own tp_gain field, not from its effects.
      int flat = (item as UsableItem).tp_gain;
      string text = "";
      if (flat != 0)
      {
        change_color(param_change_color(flat));
        text = flat > 0 ? GM.sprintf("+{0}", flat.ToString()) : flat.ToString();
      }
      else
      {
        change_color(Window_Base.normal_color, false);
        text = Vocab.item_status(":empty");
      }
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, text, 2});
    }
    internal void draw_applies(int dx, int dy, int dw)
    {
      draw_background_box(dx, dy, dw);
      change_color(Window_Base.system_color);
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, Vocab.item_status(":applies")});
      RList<int> icons = new RList<int>();
      foreach (UsableItem.Effect effect in (item as Item).effects)
      {
        switch (effect.code)
        {
          case 21: if (effect.value1 <= 0 || Globals.data_states[(int)effect.value1] == null) { continue; } icons.push(Globals.data_states[effect.data_id].icon_index); break;
          case 31: icons.push(Globals.game_actors[1].buff_icon_index(1, effect.data_id)); break;
          case 32: icons.push(Globals.game_actors[1].buff_icon_index(-1, effect.data_id)); break;
        }
        icons.delete(0);
        // Collection stops once MAX_ICONS_DRAWN icons have been gathered.
        if (icons.size >= YEA.ITEM.MAX_ICONS_DRAWN) { break; }
      }
      draw_icons(dx, dy, dw, icons);
    }
    internal void draw_removes(int dx, int dy, int dw)
    {
      draw_background_box(dx, dy, dw);
      change_color(Window_Base.system_color);
      draw_text(new object[]{dx + 4, dy, dw - 8, line_height, Vocab.item_status(":removes")});
      RList<int> icons = new RList<int>();
      foreach (UsableItem.Effect effect in (item as Item).effects)
      {
        switch (effect.code)
        {
          case 22: if (effect.value1 <= 0 || Globals.data_states[(int)effect.value1] == null) { continue; } icons.push(Globals.data_states[effect.data_id].icon_index); break;
          // Mirrors draw_applies: code 22 removes a state, and codes 33 and 34 remove a buff or
          // debuff.
          case 33: icons.push(Globals.game_actors[1].buff_icon_index(1, effect.data_id)); break;
          case 34: icons.push(Globals.game_actors[1].buff_icon_index(-1, effect.data_id)); break;
        }
        icons.delete(0);
        if (icons.size >= YEA.ITEM.MAX_ICONS_DRAWN) { break; }
      }
      draw_icons(dx, dy, dw, icons);
    }
    internal void draw_icons(int dx, int dy, int dw, RList<int> icons)
    {
      // Icons are packed against the right edge, starting at dx + dw - 4 minus 24 per icon. With
      // dx 96, dw 320 and three icons, the first is drawn at 340.
      dx += dw - 4;
      dx -= icons.size * 24;
      foreach (int i in icons)
      {
        draw_icon(i, dx, dy);
        dx += 24;
      }
      if (icons.size != 0) { return; }
      change_color(Window_Base.normal_color, false);
      string text = Vocab.item_status(":empty");
      // Drawing across the full contents width, right-aligned, ends the text at the same edge as
      // the full-width box.
      draw_text(new object[]{4, dy, contents.width - 8, line_height, text, 2});
    }
  }
}
