/*
 * Maps cursor names to icon indices in the system Iconset. Sprite_Mouse.set_bitmap looks names up
 * here, so a name that is not listed throws KeyNotFoundException.
 */
using System.Collections.Generic;
using GenericsPlus;
using RGSS_XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RGSS_XNA
{
	public static class PELLATRO_MOUSE
	{
		public static Dictionary<string, int> ICON = new Dictionary<string, int> {
			{DEFAULT_ICON, 386},
			{"talk", 4},
			{"look", 3},
			{"fight", 116},
			{"touch", 491},
			{"exit", 121}
		};
        public const string DEFAULT_ICON = "arrow";
	}
}
