/*
 * Wraps an XNA Texture2D as a drawable bitmap. Drawing, filling, blitting, blurring and hue
 * changes hand the current texture to a Graphics or ImageTools helper and store what it returns,
 * so tex can be a different object after any of these calls. Bitmaps created with a positive area
 * own a RenderTarget2D that keeps its contents between draws and starts cleared to transparent;
 * clear and stretch_blt accept only such render targets. Several operations route their device
 * work through Threading.BlockOnUIThread. Every bitmap gets a rising uniq number used for
 * ordering.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RGSS_XNA;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace RGSS_XNA
{
    public struct TextSize
    {
        public Vector2 Size;

        /// <summary>
        /// Truncates the measured width toward zero, so 40.7 becomes 40.
        /// </summary>
        public int width { get { return (int)Size.X; } }

        public TextSize(Vector2 size)
        {
            Size = size;
        }
    }

    public class Bitmap
    {
        /// <summary>
        /// Shared counter. The pre-increment gives the first bitmap uniq 1 and each later one the
        /// next number.
        /// </summary>
        static int maxUniq = 0;

        /// <summary>
        /// Unique Key
        /// </summary>
        public int uniq;
        public Font font = null;
        Texture2D tex = null;
        /// <summary>
        /// For transition.
        /// </summary>
        public Texture2D mask = null;
        static Bitmap _default = null;

        /// <summary>
        /// Builds one shared empty bitmap, with no texture, on first access.
        /// </summary>
        public static Bitmap Default
        {
            get
            {
                if (_default == null)
                    _default = new Bitmap();
                return _default;
            }
        }

        public string text_name
        {
            get
            {
                if (tex == null)
                    return "null";

                return tex.Name;
            }
        }

        /// <summary>
        /// Reads the texture size, so it throws on a bitmap without a texture, such as one created
        /// with zero area.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, tex.Width, tex.Height); } }

        public Bitmap()
        {
            this.uniq = ++Bitmap.maxUniq;

            this.width = 0;
            this.height = 0;
            this.font = new Font();
        }

        public Bitmap(int width, int height) {
            this.uniq = ++Bitmap.maxUniq;

            this.width = width;
            this.height = height;
            this.font = new Font();
            
            // Only a positive area allocates a texture. With width or height 0, tex stays null
            // while width and height still hold the requested values.
            if (width * height > 0)
            {
                tex = new RenderTarget2D(
                    Graphics.Device,
                    width, height,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.None,
                    0,
                    RenderTargetUsage.PreserveContents);
                clear();
            }
        }

        /// <summary>
        /// Keeps uniq and font. A positive area swaps in a new transparent render target; otherwise
        /// the old texture stays while width and height change.
        /// </summary>
        public void resize(int width, int height)
        {
            this.width = width;
            this.height = height;

            if (width * height > 0)
            {
                tex = new RenderTarget2D(
                    Graphics.Device,
                    width, height,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.None,
                    0,
                    RenderTargetUsage.PreserveContents);
                clear();
            }
        }

        /// <summary>
        /// Create Bitmap from existing Texture2D.
        /// </summary>
        public Bitmap(Texture2D texture2D)
        {
            this.uniq = ++Bitmap.maxUniq;
            this.tex = texture2D;
            this.width = texture2D.Width;
            this.height = texture2D.Height;
            this.font = new Font();
        }

        /// <summary>
        /// Lets a Bitmap be passed where a Texture2D is expected; yields null when there is no
        /// texture.
        /// </summary>
        public static implicit operator Texture2D(Bitmap op1)
        {
            return op1.tex;
        }

        public void dispose()
        {
        }

        private void draw_text(int x, int y, int width, int height,
            string text, int padding)
        {
            // Test if text can fit in rectangle
            Vector2 text_rect = this.text_size(text).Size;
            Vector2 vec = Vector2.Zero;
            // When the text fits, the spare space is halved and floored, and the horizontal half
            // is multiplied by padding: 0 aligns left, 1 centers, 2 aligns right. For width 100
            // and text 40 wide the half is 30, giving x offsets of 0, 30 or 60. The text is always
            // centered vertically.
            if (text_rect.X < width)
            {
                vec = ((new Vector2(width, height))
                    - text_size(text).Size) / 2;
                vec = Extensions.Floor(vec);
                vec.X = (int)vec.X * padding;
                vec.X += x;
                vec.Y += y;
                tex = Graphics.DrawText(tex, font, text, vec, Vector2.One);
            }
            else
            {
                // Text that is too wide is squeezed horizontally by width over text width and
                // drawn at x, y without vertical centering. For example, 200 pixels into 100 gives
                // a scale of 0.5.
                Vector2 stretch = new Vector2(width/text_rect.X, 1);
                tex = Graphics.DrawText(tex, font, text, new Vector2(x, y), stretch);
            }
        }

        public void draw_text(Rect rect, string text, int padding = 0)
        {
            // Test if text can fit in rectangle
            Vector2 text_rect = this.text_size(text).Size;
            Vector2 vec = Vector2.Zero;
            // Same placement rules as the private overload, using the rectangle's size and
            // position.
            if (text_rect.X < rect.width)
            {
                vec = (rect.Size
                    - text_size(text).Size) / 2;
                vec = Extensions.Floor(vec);
                vec.X = (int)vec.X * padding;
                vec = rect.Pos + vec;
                tex = Graphics.DrawText(tex, font, text, vec, Vector2.One);
            }
            else
            {
                Vector2 stretch = new Vector2(rect.width / text_rect.X, 1);
                tex = Graphics.DrawText(tex, font, text, rect.Pos, stretch);
            }
        }

        public void draw_text(object[] args)
        {
            // Dispatches on argument count. 2 or 3 means a Rect, text and optional padding; 5 or 6
            // means x, y, width, height, text and optional padding. Any other count draws nothing,
            // and wrongly typed arguments fail at the casts.
            switch (args.Length)
            {
                case 2: this.draw_text((Rect)args[0], this.to_string(args[1]), 0); break;
                case 3: this.draw_text((Rect)args[0], this.to_string(args[1]), (int)args[2]); break;
                case 5: this.draw_text((int)args[0], (int)args[1], (int)args[2], (int)args[3],
                            this.to_string(args[4]), 0); break;
                case 6: this.draw_text((int)args[0], (int)args[1], (int)args[2], (int)args[3],
                            args[4].ToString(), (int)args[5]); break;
            }
        }

        private string to_string(object p)
        {
            if (p is string)
                return (string)p;
            return p.ToString();
        }

        public TextSize text_size(string str)
        {
            // Measures with the font's SpriteFont and scales the result by render_scale.
            TextSize text_size = new TextSize(font.spriteFont.MeasureString(str) * font.render_scale);
            return text_size;
        }

        /// <summary>
        /// Static, so every bitmap shares this one pixel cache.
        /// </summary>
        static Microsoft.Xna.Framework.Color[] color_data;

        public void get_pixel_data()
        {
            color_data = new Microsoft.Xna.Framework.Color[this.tex.Width*this.tex.Height];
            this.tex.GetData(color_data, 0, color_data.Length);
        }

        public RGSS_XNA.Color get_pixel(int x, int y)
        {
            // The cache is filled only when empty, so pixels come from whichever bitmap last
            // called get_pixel_data. Call it on this bitmap first if another bitmap was sampled or
            // the texture changed. The index is x plus y times the texture width.
            if (Bitmap.color_data == null) this.get_pixel_data();
            return new RGSS_XNA.Color(color_data[x + y*this.tex.Width]);
        }

        public int width { get; set; }
        public int height { get; set; }

        /// <summary>
        /// Draws a linear gradient to the Texture2D.
        /// </summary>
        public void gradient_fill_rect(Rect rect, Color color1, Color color2, bool vertical)
        {
            this.tex = Graphics.gradient_fill_rect(this.tex, rect, color1, color2, vertical);
        }

        public void gradient_fill_rect(Rect rect, Color color1, Color color2)
        {
            // Passes vertical as false.
            gradient_fill_rect(rect, color1, color2, false);
        }

        public void fill_rect(Rect rect, Color color1)
        {
            tex = Graphics.fill_rect(tex, rect, color1, 0.5f);
        }

        public void gradient_fill_rect(int x, int y, int width, int height, Color color1, Color color2)
        {
            gradient_fill_rect(new Rect(x, y, width, height), color1, color2);
        }

        public void fill_rect(int x, int y, int width, int height, Color gauge_back_color)
        {
            fill_rect(new Rect(x, y, width, height), gauge_back_color);
        }



        public void blt(int x, int y, Bitmap bitmap, Rect rect, byte alpha)
        {
            tex = Graphics.blt(tex, x, y, bitmap, rect, alpha);
        }

        public void blt(int x, int y, Bitmap bitmap, Rect rect)
        {
            // Alpha 255 is full opacity in the byte range 0 to 255.
            tex = Graphics.blt(tex, x, y, bitmap, rect, 255);
        }

        public void blur()
        {
            // The helper runs through BlockOnUIThread, and its result replaces tex.
            Threading.BlockOnUIThread(() =>
            {
                this.tex = Graphics.blur(this.tex, 1);
            });
        }

        /// <summary>As blur: swaps tex for a radially blurred copy (angle in degrees, division copies).</summary>
        public void radial_blur(int angle, int division)
        {
            Threading.BlockOnUIThread(() => { this.tex = Graphics.radial_blur(this.tex, angle, division); });
        }

        public void clear()
        {
            // Only render targets can be cleared; a bitmap wrapping a loaded Texture2D throws
            // here.
            if (this.tex is RenderTarget2D)
            {
                Threading.BlockOnUIThread(() =>
                {
                    RenderTarget2D rt = this.tex as RenderTarget2D;
                    Graphics.ClearAndSetRenderTarget(rt, Microsoft.Xna.Framework.Color.Transparent);
                });
            }
            else
                throw new Exception("Cannot clear a non rendertarget Bitmap");
        }

        public void clear(RGSS_XNA.Color color)
        {
            if (this.tex is RenderTarget2D)
            {
                RenderTarget2D rt = this.tex as RenderTarget2D;
                Graphics.ClearAndSetRenderTarget(rt, (Microsoft.Xna.Framework.Color)color);
            }
            else
                throw new Exception("Cannot clear a non rendertarget Bitmap");
        }

        public void clear_rect(Rect rectangle)
        {
            Threading.BlockOnUIThread(() =>
            {
                Graphics.clear_rect(this.tex as RenderTarget2D, rectangle); 
            });
        }

        public void change_hue(int hue_delta)
        {
            Threading.BlockOnUIThread(() =>
            {
                // A zero delta leaves the texture untouched; otherwise the result of ModifyHue
                // replaces it.
                if(hue_delta!=0)
                this.tex = ImageTools.ModifyHue(hue_delta, this.tex);
            });
        }

        public bool has_texture { get { return this.tex != null; } }

        public void stretch_blt(Rect rect, Bitmap source, Rect rect_2)
        {
            if (this.tex is RenderTarget2D)
            {
                Threading.BlockOnUIThread(() =>
                {
                    RenderTarget2D rt = this.tex as RenderTarget2D;
                    Graphics.SetRenderTarget(rt);
                    // Opaque blending with point sampling copies rect_2 of source into rect
                    // without smoothing, replacing destination pixels including alpha. The render
                    // target is reset to null afterwards.
                    Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate,
                        BlendState.Opaque,
                        SamplerState.PointClamp, null, null);
                    Graphics.SpriteBatch.Draw(source.tex,
                        (Microsoft.Xna.Framework.Rectangle)rect,
                        (Microsoft.Xna.Framework.Rectangle)rect_2,
                        Microsoft.Xna.Framework.Color.White);
                    Graphics.SpriteBatch.End();
                    Graphics.SetRenderTarget(null);
                });
            }
            else
                throw new Exception("Cannot clear a non rendertarget Bitmap");
        }

        public void save(string p)
        {
            // Writes the texture to path p through the SavePngShort extension.
            tex.SavePngShort(p);
        }

        public override string ToString()
        {
            // Uses the texture's name when there is a texture, otherwise the default type name.
            if (this.tex != null)
                return this.tex.Name;
            return base.ToString();
        }

        public void change_name(string p)
        {
            this.tex.Name = p;
        }

        internal int CompareTo(Bitmap bitmap)
        {
            // Orders by uniq, which follows creation order because resize keeps uniq unchanged.
            return this.uniq.CompareTo(bitmap.uniq);
        }

        internal int hue_change { get; set; }
    }
}
