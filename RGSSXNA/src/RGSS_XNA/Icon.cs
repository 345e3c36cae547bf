/*
 * Static accessors that pass the window code the icon indexes set in the YEA settings. element
 * returns 0 for an element id that has no configured icon, and no_action returns a fixed 185.
 */
using GenericsPlus;

using RGSS_XNA;

namespace RGSS_XNA
{
  public static class Icon
  {
    internal static int save_icon { get { return YEA.SAVE.SAVE_ICON; } }
    internal static int empty_icon { get { return YEA.SAVE.EMPTY_ICON; } }
    internal static int no_action() { return 185; }
    internal static int element(int id) { return YEA.ENEMY_INFO.ELEMENT_ICONS.include_qm(id) ? YEA.ENEMY_INFO.ELEMENT_ICONS[id] : 0; }

    internal static int locked_party { get { return YEA.PARTY.LOCKED_ICON; }  }
    internal static int required_party { get { return YEA.PARTY.REQUIRED_ICON; }  }
    internal static int remove_party { get { return YEA.PARTY.REMOVE_ICON; }  }

  }
}
