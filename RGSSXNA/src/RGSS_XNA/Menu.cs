/*
 * Static accessors that forward menu layout settings from YEA.MENU, so callers read alignment and
 * help-window location in one place.
 */
using RGSS_XNA;

namespace RGSS_XNA
{
  public static class Menu
  {
    internal static int help_window_location() { return YEA.MENU.HELP_WINDOW_LOCATION; }
    internal static int command_window_align() { return YEA.MENU.COMMAND_WINDOW_ALIGN; }
    internal static int main_menu_align() { return YEA.MENU.MAIN_MENU_ALIGN; }
    internal static bool main_menu_right() { return YEA.MENU.MAIN_MENU_RIGHT; }
  }
}
