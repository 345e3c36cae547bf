using GenericsPlus;

namespace RGSS_XNA
{
	//==============================================================================
	// ** Switch
	//------------------------------------------------------------------------------
	//  This module determines whether certain ui features are hidden.
	//==============================================================================
	public static class Switch {

	//==========
	// * HidePopups
	//==========
	internal static bool hide_popups() {
		// Always false, so popups are never hidden here.
		return false;
	}

	//===========
	// * ForceActionRemove
	//===========
	public static bool forced_action_remove() {
		return false;
	}

}

}
