using System;
using Microsoft.Xna.Framework.Graphics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace RGSS_XNA
{
	internal static class ImageTools
	{
		/// <summary>
		/// A copy of tex with every pixel's hue (HSV) turned by hue_delta degrees; saturation,
		/// value and alpha stay, and greys are left alone. Scaling a colour keeps its hue, so
		/// premultiplied pixels are turned as they are. Must run on the UI thread.
		/// </summary>
		internal static Texture2D ModifyHue(int hue_delta, Texture2D tex)
		{
			float shift = hue_delta / 60f;
			var pixels = new XnaColor[tex.Width * tex.Height];
			tex.GetData(pixels);
			for (int i = 0; i < pixels.Length; i++)
			{
				XnaColor p = pixels[i];
				float r = p.R, g = p.G, b = p.B;
				float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), chroma = max - min;
				if (chroma == 0) continue;
				// Hue in sixths of a turn: 0 red, 2 green, 4 blue.
				float h = max == r ? (g - b) / chroma : max == g ? 2 + (b - r) / chroma : 4 + (r - g) / chroma;
				h = ((h + shift) % 6 + 6) % 6;
				float x = chroma * (1 - Math.Abs(h % 2 - 1));
				switch ((int)h)
				{
					case 0: r = chroma; g = x; b = 0; break;
					case 1: r = x; g = chroma; b = 0; break;
					case 2: r = 0; g = chroma; b = x; break;
					case 3: r = 0; g = x; b = chroma; break;
					case 4: r = x; g = 0; b = chroma; break;
					default: r = chroma; g = 0; b = x; break;
				}
				pixels[i] = new XnaColor((int)(r + min + 0.5f), (int)(g + min + 0.5f), (int)(b + min + 0.5f), p.A);
			}
			var result = new Texture2D(tex.GraphicsDevice, tex.Width, tex.Height);
			result.SetData(pixels);
			return result;
		}
	}
}
