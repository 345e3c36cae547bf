using System;
using Microsoft.Xna.Framework.Graphics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace RGSS_XNA
{
	internal static class ImageTools
	{
		/// <summary>
		/// A copy of tex with every pixel's hue turned by hue_delta degrees: a rotation about the
		/// grey axis, so greys and alpha stay as they are. Colours are premultiplied, so each
		/// channel is kept within its pixel's alpha. Must run on the UI thread.
		/// </summary>
		internal static Texture2D ModifyHue(int hue_delta, Texture2D tex)
		{
			double angle = hue_delta * Math.PI / 180;
			float c = (float)Math.Cos(angle), k = (1 - c) / 3, s = (float)(Math.Sin(angle) / Math.Sqrt(3));
			float same = c + k, next = k - s, prev = k + s;
			var pixels = new XnaColor[tex.Width * tex.Height];
			tex.GetData(pixels);
			for (int i = 0; i < pixels.Length; i++)
			{
				XnaColor p = pixels[i];
				if (p.A == 0) continue;
				float r = p.R, g = p.G, b = p.B;
				p.R = (byte)Math.Clamp(same * r + next * g + prev * b + 0.5f, 0, p.A);
				p.G = (byte)Math.Clamp(prev * r + same * g + next * b + 0.5f, 0, p.A);
				p.B = (byte)Math.Clamp(next * r + prev * g + same * b + 0.5f, 0, p.A);
				pixels[i] = p;
			}
			var result = new Texture2D(tex.GraphicsDevice, tex.Width, tex.Height);
			result.SetData(pixels);
			return result;
		}
	}
}
