/*
 * Gathers small extension helpers: ASCII case changes, vector and rectangle conversions, number
 * helpers, loop and array helpers, fallbacks for null or -1, and angle arithmetic in radians. It
 * also covers colour-string parsing and Texture2D crop, fill, save and copy routines. The angle
 * helpers share one step: they reduce an angle into [0, 2π) with % and add 2π when the result is
 * negative. The texture save and copy routines switch render targets through the Graphics class,
 * and sample draws its index from GM.rand.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GenericsPlus;

namespace RGSS_XNA
{
    public static class Extensions
    {
    
        /// <summary>
        /// Only ASCII letters change case; any other char, including accented letters, is returned
        /// as is.
        /// </summary>
        public static char swap_case(this char i)
        {
            if (i >= 'A' && i <= 'Z')
                return i.lowcalse();
            else if (i >= 'a' && i <= 'z')
                return i.upcase();
            return i;
        }

        public static char lowcalse(this char i)
        {
            if (i >= 'A' && i <= 'Z')
                return (char)(i - 'A' + 'a');
            return i;
        }
        public static char upcase(this char i)
        {
            if (i >= 'a' && i <= 'z')
                return (char)(i - 'a' + 'A');
            return i;
        }
        
        #region Game_VectorsExtensions
        /// <summary>
        /// The int casts truncate toward zero, so (-1.5, 2.7) becomes (-1, 2), not (-2, 2).
        /// </summary>
        public static Vector2 Floor(this Vector2 vec)
        {
            return new Vector2((int)vec.X, (int)vec.Y);
        }
        public static Vector2 Pos(this Rectangle rect)
        {
            return new Vector2(rect.X,rect.Y);
        }
        public static Vector2 Size(this Rectangle rect)
        {
            return new Vector2(rect.Width, rect.Height);
        }
        #endregion
        #region Integer
        public static int abs(this int value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// Both bounds are exclusive: 3.between(1, 5) is true, and 5.between(1, 5) is false.
        /// </summary>
        public static bool between(this int value, int min, int max)
        {
            return value > min && value < max;
        }

        #endregion
        #region Float
        public static float abs(this float value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// Math.Round uses banker's rounding by default, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int round(this double value)
        {
            return (int)Math.Round(value);
        }
        #endregion

        #region Arrays
        public static bool Contains(this int[] values, int value)
        {
            foreach (int i in values)
                if (i == value)
                    return true;
            return false;
        }

        /// <summary>
        /// The index comes from GM.rand, whose fixed seed makes picks repeat across runs. An empty
        /// array gets index 0 from Random.Next(0) and throws IndexOutOfRangeException.
        /// </summary>
        public static T sample<T>(this T[] array)
        {
            int rand = GM.rand(array.Length);
            return array[rand];
        }

        public static void Times(this int max, Action action)
        {
            if (max > 0)
                for (int i = 0; i < max; i++)
                    action();
        }
        /// <summary>
        /// Calls action with 0 through max - 1; zero or negative max makes no calls.
        /// </summary>
        public static void Times(this int max, Action<int> action)
        {
            for (int i = 0; i < max; i++)
                action(i);
        }

        /// <summary>
        /// Copies the keys into an int array so SortOut can produce the sorted list.
        /// </summary>
        public static RList<int> Sort(this Dictionary<int, int>.KeyCollection coll)
        {
            int[] arr = new int[coll.Count];
            coll.CopyTo(arr, 0);
            return arr.SortOut();
        }

        /// <summary>
        /// Returns 0 through max - 1 as a list, so 3.Times() gives 0, 1, 2.
        /// </summary>
        public static RList<int> Times(this int max)
        {
            RList<int> r = new RList<int>();
            for (int i = 0; i < max; i++)
                r.Add(i);
            return r;
        }
        #endregion

        /// <summary>
        /// Returns other only when one is null. For a value-type T1, one is never null, so one is
        /// returned.
        /// </summary>
        public static T1 Or<T1>(this T1 one, T1 other)
        {
            return one != null ? one : other;
        }

        /// <summary>
        /// -1 stands for a missing value: 5.Or(9) is 5, and (-1).Or(9) is 9.
        /// </summary>
        public static int Or(this int one, int other)
        {
            return one != (-1) ? one : other;
        }

        public static bool empty(this string s)
        {
            return s == null || s.Length == 0;
        }

        #region Angles
        /// <summary>
        /// Throws when minAngle &gt;= maxAngle as passed, before any wrapping, and then reduces all
        /// three angles into [0, 2π). If min stays below max, the test is exclusive. If wrapping
        /// puts min past max, the range crosses 0 and a value passes when it is at most max or at
        /// least min. Example: min 5.5 and max 7.0 give max 0.717, so 6.0 and 0.3 pass but 3.0 does
        /// not.
        /// </summary>
        public static bool IsBetween(this float value, float minAngle, float maxAngle)
        {
            if (minAngle >= maxAngle)
                throw new Exception();

            value %= MathHelper.TwoPi;
            if (value < 0)
                value += MathHelper.TwoPi;

            minAngle %= MathHelper.TwoPi;
            if (minAngle < 0)
                minAngle += MathHelper.TwoPi;

            maxAngle %= MathHelper.TwoPi;
            if (maxAngle < 0)
                maxAngle += MathHelper.TwoPi;

            if (minAngle < maxAngle)
                return value < maxAngle && value > minAngle;
            return !(value > maxAngle) || !(value < minAngle);
        }

        /// <summary>
        /// Returns value minus angle as the shorter signed turn in [-π, π]. Example: value 0.1 and
        /// angle 6.2 give -6.1, which is below -π, so 2π is added for about 0.183.
        /// </summary>
        public static float SubtractAngle(this float value, float angle)
        {
            value %= MathHelper.TwoPi;
            if (value < 0)
                value += MathHelper.TwoPi;

            angle %= MathHelper.TwoPi;
            if (angle < 0)
                angle += MathHelper.TwoPi;

            float difference = value - angle;
            if (difference > MathHelper.Pi)
                difference -= MathHelper.TwoPi;
            if (difference < -MathHelper.Pi)
                difference += MathHelper.TwoPi;
            return difference;
        }

        /// <summary>
        /// % keeps the input's sign, and one 2π step toward zero brings the result into [-π, π].
        /// Example: 4.0 becomes about -2.283, and -4.0 becomes about 2.283.
        /// </summary>
        public static float WrapAngle(this float angle)
        {
            angle %= MathHelper.TwoPi;
            if (Math.Abs(angle) > MathHelper.Pi)
                angle -= Math.Sign(angle) * 2 * MathHelper.Pi;
            return angle;
        }
        #endregion

        #region Color
        /// <summary>
        /// Expects four comma-separated bytes, with one leading character such as { before the
        /// first and a } after the last. byte.Parse accepts surrounding spaces. A value above 255
        /// throws, and so does having fewer than four parts.
        /// </summary>
        public static Color Parse(this Color color, string value)
        {
            string[] parts = value.Split(',');
            color.red = byte.Parse(parts[0].Remove(0, 1));
            color.green = byte.Parse(parts[1]);
            color.blue = byte.Parse(parts[2]);
            color.alpha = byte.Parse(parts[3].Replace("}", ""));
            return color;
        }
        #endregion

        #region Textures
        /// <summary>
        /// left, top, right and bottom are margins trimmed from each edge. Example: a 100x80 source
        /// with left 10, right 20, top 5 and bottom 5 gives a 70x70 texture copied from (10, 5).
        /// </summary>
        public static Texture2D Crop(this Texture2D source,
             GraphicsDevice device, int left, int top, int right, int bottom)
        {
            Texture2D crop = new Texture2D(device, source.Width - left - right,
                 source.Height - top - bottom);

            Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[crop.Width * crop.Height];
            source.GetData(0, new Rectangle(left, top, crop.Width, crop.Height), data, 0, data.Length);

            crop.SetData(data);
            return crop;
        }

        /// <summary>
        /// Fills a block of width * height copies of the converted colour and writes it into that
        /// rectangle of mip level 0; the rest of the texture is kept.
        /// </summary>
        public static void fill_rect(this Texture2D tex, int x, int y, int width, int height, Color color)
        {
            int size = width * height;
            Rectangle rect = new Rectangle(x, y, width, height);
            Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[size];
            for (int i = 0; i < data.Length; i++)
                data[i] = (Microsoft.Xna.Framework.Color)color;
            tex.SetData(0, rect, data, 0, size);
        }

        /// <summary>
        /// Writes red.png, green.png, blue.png and alpha.png relative to the current working
        /// directory.
        /// </summary>
        public static void SaveChannels(this Texture2D source)
        {
            source.SaveChannelPng(0, "red");
            source.SaveChannelPng(1, "green");
            source.SaveChannelPng(2, "blue");
            source.SaveChannelPng(3, "alpha");
        }

        /// <summary>
        /// Channels 0 to 3 pick R, G, B or A and copy that byte into R, G and B with alpha 255,
        /// giving an opaque greyscale image. Channel 4 skips the loop and saves an unchanged copy.
        /// The name gets .png appended.
        /// </summary>
        public static void SaveChannelPng(this Texture2D source, short channel, string filename)
        {
            if (channel < 0 || channel > 4)
                throw new ArgumentOutOfRangeException("channel");

            Texture2D result = new Texture2D(source.GraphicsDevice, source.Width, source.Height, false, SurfaceFormat.Color);
            Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[source.Width * source.Height];
            source.GetData(data);

            if (channel != 4)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    byte value;
                    switch (channel)
                    {
                        case 0:
                            value = data[i].R;
                            break;
                        case 1:
                            value = data[i].G;
                            break;
                        case 2:
                            value = data[i].B;
                            break;
                        default:
                            value = data[i].A;
                            break;
                    }
                    data[i].R = value;
                    data[i].G = value;
                    data[i].B = value;
                    data[i].A = 255;
                }
            }

            result.SetData(data);
            FileStream stream = new FileStream(filename + ".png", FileMode.OpenOrCreate);
            result.SaveAsPng(stream, result.Width, result.Height);
            stream.Close();
        }

        /// <summary>
        /// A null texture writes nothing. If the first SaveAsPng throws, it is retried once with no
        /// render target set, and Graphics.restoreRenderTarget is called afterward. A second
        /// failure propagates.
        /// </summary>
        public static void SavePngShort(this Texture2D source, string filename)
        {
            if (source == null)
                return;

            FileStream stream = new FileStream(filename + ".png", FileMode.OpenOrCreate);
            try
            {
                source.SaveAsPng(stream, source.Width, source.Height);
            }
            catch
            {
                Graphics.SetRenderTarget(null);
                source.SaveAsPng(stream, source.Width, source.Height);
                Graphics.restoreRenderTarget();
            }
            stream.Close();
        }

        /// <summary>
        /// Clears rt to black, draws tex at the origin with a white tint, which leaves its colours
        /// as they are, and then restores the earlier target through Graphics. Any part of rt that
        /// tex does not cover stays black.
        /// </summary>
        public static void CopyTo(this Texture2D tex, RenderTarget2D rt)
        {
            Graphics.ClearAndSetRenderTarget(rt, Microsoft.Xna.Framework.Color.Black);
            Graphics.SpriteBatch.Begin();
            Graphics.SpriteBatch.Draw(tex, Vector2.Zero, Microsoft.Xna.Framework.Color.White);
            Graphics.SpriteBatch.End();
            Graphics.restoreRenderTarget();
        }
        #endregion

    }
}
