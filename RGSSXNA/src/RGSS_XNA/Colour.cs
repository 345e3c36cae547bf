using Microsoft.Xna.Framework;
using GenericsPlus;

namespace RGSS_XNA
{
	//==============================================================================
	// ** Colour
	//------------------------------------------------------------------------------
	//  This module grabs colours from the RTP windowskin. Use it in case you wish
	// to replace the RTP windowskin's colour palette so you don't need to replace
	// all the colour values manually.
	//==============================================================================
	public static class Colour {

	//--------------------//
	// Text Color indexes //
	//--------------------//
	// Use colour indexes to grab proper colours based on the index on the 
	// default Window set.
	//
	// text_colour() - Use a colour index to grab the appropriate colour.

	// * Grabs Text Colour by index, allows you to use a different windowskin that
	// uses a different colour pallete.
	internal static Color text_colour(int index) {
		var bitmap = Cache.system("Window");
		// The text palette is an 8-wide grid of 8 pixel cells starting at (64, 96) in the window
		// skin; index 10, for example, reads the pixel at (80, 104).
		var x = 64 + (index % 8) * 8;
		var y = 96 + (index / 8) * 8;
		return bitmap.get_pixel(x, y);
	}
}

}
