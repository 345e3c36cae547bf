/*
 * Holds one popup request: the display text, the name of the rule set that styles it, and a flag
 * carrying a text tag and an icon index. Sprite_Popup's constructor takes these same three values.
 */
using System;
using GenericsPlus;

namespace RGSS_XNA
{
struct Game_Popup {
	//=======
	// Flags
	//=======
	internal struct Popup_Flag
	{
		//=======
		// Flags
		//=======
		internal string text;
		/// <summary>
		/// Icon index into the iconset; Sprite_Popup reads it as 16 icons per row of 24-pixel
		/// cells.
		/// </summary>
		internal int icon;

		//============
		// * Initialize
		//============
		public Popup_Flag(string text, int icon) {
			this.text = text;
			this.icon = icon;
		}
	
		//==========
		// * Flag: Null
		//==========
		internal static Popup_Flag nullFlag;
	};


	//=========================================================================
	//  ** Game_Popup - Publicly Accessible
	//=========================================================================
	internal string value;
	/// <summary>
	/// Key into YEA.BATTLE.POPUP_RULES; Sprite_Popup replaces names it cannot find with "DEFAULT".
	/// </summary>
	internal string rules;
	internal Popup_Flag flags;

	//==========
	// * Initialize
	//==========
	public Game_Popup(string value, string rules, Popup_Flag flags) {
		this.value = value;
		this.rules = rules;
		this.flags = flags;
	}

}
}
