/*
 * Wraps an XNA colour for an RGSS-style API that takes and returns components on a 0-255 scale,
 * keeping two copies: a premultiplied colour used for rendering, casts and reads, and an original
 * straight-alpha colour from which red, green and blue are rebuilt whenever alpha is assigned. The
 * flag has_original_color says whether that original is meaningful; only the parameterless
 * constructor clears it, and every write through original_color sets it again. The three- and
 * four-float constructors, the Vector4 and XNA constructors and binary_read store the same value
 * in both slots, while set with four values scales red, green and blue by alpha. Persistence goes
 * through binary_read and binary_write as four floats in red, green, blue, alpha order.
 */
using GenericsPlus;
using Microsoft.Xna.Framework;
using System;
using System.IO;
using System.Linq;

namespace RGSS_XNA
{
    /// <summary>
    /// Color class. Does not acknowledge transparency components, only alpha.
    /// </summary>
    public class Color : IBinarizable, IEquatable<Color>
    {
        /// <summary>
        /// Internal
        /// </summary>
        internal Microsoft.Xna.Framework.Color xna_color
        {
            // Other assembly classes read the premultiplied colour here, as set(Color) does on its
            // source; only binary_read uses the private setter.
            get { return _premultiplied_color; }
            private set { _premultiplied_color = value; }
        }
        /// <summary>
        /// Every assignment through this setter also raises has_original_color, which turns on the
        /// alpha rescaling in the alpha setter.
        /// </summary>
        internal Microsoft.Xna.Framework.Color original_color
        {
            get { return _original_color; }
            private set
            {
                _original_color = value;
                has_original_color = true;
            }
        }
        /// <summary>
        /// Starting transparent means a colour from the parameterless constructor reads 0 on every
        /// component.
        /// </summary>
        private Microsoft.Xna.Framework.Color _premultiplied_color = Microsoft.Xna.Framework.Color.Transparent;
        private Microsoft.Xna.Framework.Color _original_color = Microsoft.Xna.Framework.Color.White;
        /// <summary>
        /// Starts true for field initialisation; every constructor except the parameterless one
        /// then writes original_color, which sets it to true again.
        /// </summary>
        private bool has_original_color = true;

        public Color()
        {
            // With no original, an alpha assignment changes only A and leaves red, green and blue
            // as they are, and equality compares only the premultiplied colour.
            has_original_color = false;
        }

        /// <summary>
        /// Create a color.
        /// </summary>
        /// <param name="red">Color's red component (0-255)</param>
        /// <param name="green">Color's green component (0-255)</param>
        /// <param name="blue">Color's blue component (0-255)</param>
        public Color(float red, float green, float blue)
        {
            // XNA's float constructor expects 0-1 components, hence the division: (255, 128, 0)
            // becomes 1.0, about 0.502 and 0, with alpha fixed at full so both slots hold the same
            // value.
            _premultiplied_color = new Microsoft.Xna.Framework.Color(red / 255.0f, green / 255.0f, blue / 255.0f, 1.0f);
            original_color = _premultiplied_color;
        }

        /// <summary>
        /// Create a color.
        /// </summary>
        /// <param name="red">Color's red component (0-255)</param>
        /// <param name="green">Color's green component (0-255)</param>
        /// <param name="blue">Color's blue component (0-255)</param>
        /// <param name="alpha">Color's alpha component (0-255)</param>
        public Color(float red, float green, float blue, float alpha)
        {
            // Red, green and blue are not multiplied by alpha here, so new Color(200, 100, 0, 51)
            // reads back red 200 with alpha 51, whereas set with the same values reads red 40.
            _premultiplied_color = new Microsoft.Xna.Framework.Color(red / 255.0f, green / 255.0f, blue / 255.0f, alpha / 255.0f);
            original_color = _premultiplied_color;
        }

        /// <summary>
        /// Create a color.
        /// </summary>
        /// <param name="color">XNA color</param>
        public Color(Microsoft.Xna.Framework.Vector4 color)
        {
            // Vector4 components are taken on the 0-1 scale and are not premultiplied.
            _premultiplied_color = new Microsoft.Xna.Framework.Color(color);
            original_color = _premultiplied_color;
        }

        /// <summary>
        /// Create a color.
        /// </summary>
        /// <param name="color">XNA color</param>
        public Color(Microsoft.Xna.Framework.Color color)
        {
            // XNA Color is a struct, so this and the next assignment store copies.
            _premultiplied_color = color;
            original_color = _premultiplied_color;
        }

        /// <summary>
        /// Set all components.
        /// </summary>
        /// <param name="red">Red component (0-255)</param>
        /// <param name="green">Green component (0-255)</param>
        /// <param name="blue">Blue component (0-255)</param>
        /// <param name="alpha">Alpha component (0-255)</param>
        public void set(float red, float green, float blue, float alpha)
        {
            // Alpha as a 0-1 fraction; set(200, 100, 0, 51) gives a = 0.2, so the premultiplied
            // red is 0.2 * 200 / 255, stored as byte 40.
            float a = alpha / 255.0f;
            _premultiplied_color = new Microsoft.Xna.Framework.Color(a * red / 255.0f, a * green / 255.0f, a * blue / 255.0f, a);
            // The unscaled components are kept so a later alpha assignment can rescale from them;
            // in the example above the original red stays 200.
            original_color = new Microsoft.Xna.Framework.Color(red / 255.0f, green / 255.0f, blue / 255.0f, a);
        }

        /// <summary>
        /// Alternate constructor, for GenericsPlus BinaryIO.
        /// </summary>
        /// <param name="br"></param>
        public Color(BinaryReader br)
        {
            // Field initialisers run first, then binary_read replaces both slots and sets
            // has_original_color.
            binary_read(br);
        }

        /// <summary>
        /// Set red, green and blue.
        /// </summary>
        /// <param name="red">Red component (0-255)</param>
        /// <param name="green">Green component (0-255)</param>
        /// <param name="blue">Blue component (0-255)</param>
        public void set(float red, float green, float blue)
        {
            // Each assignment goes through a property that clamps and writes straight into the
            // premultiplied bytes, without alpha scaling and without touching the original, so a
            // later alpha assignment rebuilds red, green and blue from the original and replaces
            // these values.
            this.red = red;
            this.green = green;
            this.blue = blue;
        }

        /// <summary>
        /// Set the color components from a Color object.
        /// </summary>
        /// <param name="color">Correct color</param>
        public void set(Color color)
        {
            // Both colours are structs and are copied, so later changes to the source do not reach
            // this instance; a null argument throws NullReferenceException.
            _premultiplied_color = color.xna_color;
            // Writing through the property raises has_original_color even if the source came from
            // the parameterless constructor, whose original is then the default White; a later
            // alpha of 51 would make red, green and blue 51 each.
            original_color = color.original_color;
        }

        /// <summary>
        /// Red component
        /// </summary>
        public float red
        {
            get
            {
                // Returns the premultiplied byte, so after set(200, 100, 0, 51) this reads 40, not
                // 200.
                return _premultiplied_color.R;
            }
            set
            {
                // Clamping keeps the byte cast in range, and the cast truncates: 300 gives 255, -5
                // gives 0 and 12.9 gives 12.
                _premultiplied_color.R = (byte)MathHelper.Clamp(value, 0.0f, 255.0f);
            }
        }

        /// <summary>
        /// Green component
        /// </summary>
        public float green
        {
            get
            {
                return _premultiplied_color.G;
            }
            set
            {
                // Same clamping and truncation as red.
                _premultiplied_color.G = (byte)MathHelper.Clamp(value, 0.0f, 255.0f);
            }
        }

        /// <summary>
        /// Blue component
        /// </summary>
        public float blue
        {
            get
            {
                return _premultiplied_color.B;
            }
            set
            {
                // Same clamping and truncation as red.
                _premultiplied_color.B = (byte)MathHelper.Clamp(value, 0.0f, 255.0f);
            }
        }

        /// <summary>
        /// Alpha component
        /// </summary>
        public float alpha
        {
            get
            {
                return _premultiplied_color.A;
            }
            set
            {
                // The clamped value serves both as the new A byte and as the scale factor below.
                value = MathHelper.Clamp(value, 0.0f, 255.0f);
                _premultiplied_color.A = (byte)value;
                // Without an original only A changes; with one, the premultiplied components are
                // recomputed from the original each time, so repeated alpha changes do not
                // compound rounding.
                if (has_original_color)
                {
                    // Original red 200 with alpha 51 gives 200 * 51 / 255 = 40; original 100 with
                    // alpha 128 gives 50.19, truncated to 50; alpha 0 gives 0.
                    _premultiplied_color.R = (byte)(_original_color.R * value / 255.0f);
                    _premultiplied_color.G = (byte)(_original_color.G * value / 255.0f);
                    _premultiplied_color.B = (byte)(_original_color.B * value / 255.0f);
                }
            }
        }

        /// <summary>
        /// Quick color: White
        /// </summary>
        public static Microsoft.Xna.Framework.Color White
        {
            // These return XNA colours, not wrapper instances.
            get { return Microsoft.Xna.Framework.Color.White; }
        }
        /// <summary>
        /// Quick color: Black
        /// </summary>
        public static Microsoft.Xna.Framework.Color Black
        {
            get { return Microsoft.Xna.Framework.Color.Black; }
        }
        /// <summary>
        /// Quick color: Transparent
        /// </summary>
        public static Microsoft.Xna.Framework.Color Transparent
        {
            get { return Microsoft.Xna.Framework.Color.Transparent; }
        }

        /// <summary>
        /// Implicit cast to XNA Color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static implicit operator Microsoft.Xna.Framework.Color(Color color)
        {
            // Hands out the premultiplied colour by value; a null wrapper throws
            // NullReferenceException.
            return color._premultiplied_color;
        }
        /// <summary>
        /// Implicit cast to XNA Vector4
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static implicit operator Microsoft.Xna.Framework.Vector4(Color color)
        {
            // Components come out on the 0-1 scale, so a premultiplied red of 40 becomes about
            // 0.157.
            return color._premultiplied_color.ToVector4();
        }

        /// <summary>
        /// Quick color generation
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static Microsoft.Xna.Framework.Color PreMultipliedWhite(byte p)
        {
            // Every channel equals p, so 128 yields (128, 128, 128, 128), white at about half
            // alpha in premultiplied form.
            return new Microsoft.Xna.Framework.Color(p, p, p, p);
        }

        /// <summary>
        /// GenericsPlus binary read method
        /// </summary>
        /// <param name="br">Binary reader</param>
        public void binary_read(BinaryReader br)
        {
            // Four 32-bit floats in the same order binary_write produces them; a stream that ends
            // early makes BinaryReader throw EndOfStreamException.
            float red = br.ReadSingle();
            float green = br.ReadSingle();
            float blue = br.ReadSingle();
            float alpha = br.ReadSingle();
            // The values are taken as the original colour and copied unscaled into the
            // premultiplied slot, setting has_original_color through the property.
            original_color = new Microsoft.Xna.Framework.Color(red / 255.0f, green / 255.0f, blue / 255.0f, alpha / 255.0f);
            xna_color = original_color;
        }

        /// <summary>
        /// Clone the color.
        /// </summary>
        public Color Clone
        {
            get
            {
                // Both the premultiplied and the original colour are copied, so a later alpha
                // change on the clone scales from the same original as the source.
                return (Color)MemberwiseClone();
            }
        }

        /// <summary>
        /// GenericsPlus binary write method
        /// </summary>
        /// <param name="bw">Binary writer</param>
        public void binary_write(BinaryWriter bw)
        {
            // Writes the premultiplied bytes as floats: after set(200, 100, 0, 51) this writes 40,
            // 20, 0 and 51, and binary_read then takes 40 as the original red.
            bw.Write(red);
            bw.Write(green);
            bw.Write(blue);
            bw.Write(alpha);
        }

        /// <summary>
        /// A public static field that is not readonly, so any code can replace entries; the
        /// elements are XNA struct copies, so editing one does not change the named XNA colours.
        /// </summary>
        public static Microsoft.Xna.Framework.Color[] All = new Microsoft.Xna.Framework.Color[]{
            White,
            new Microsoft.Xna.Framework.Color(64, 127, 192, 255),
            new Microsoft.Xna.Framework.Color(0, 1, 128, 255),
            Black,
            Microsoft.Xna.Framework.Color.AliceBlue,
            Microsoft.Xna.Framework.Color.AntiqueWhite,
            Microsoft.Xna.Framework.Color.Aqua,
            Microsoft.Xna.Framework.Color.Aquamarine,
            Microsoft.Xna.Framework.Color.Azure,
            Microsoft.Xna.Framework.Color.Beige,
            Microsoft.Xna.Framework.Color.Bisque,
            Microsoft.Xna.Framework.Color.BlanchedAlmond,
            Microsoft.Xna.Framework.Color.Blue,
            Microsoft.Xna.Framework.Color.BlueViolet,
            Microsoft.Xna.Framework.Color.Brown,
            Microsoft.Xna.Framework.Color.BurlyWood,
            Microsoft.Xna.Framework.Color.CadetBlue,
            Microsoft.Xna.Framework.Color.Chartreuse,
            Microsoft.Xna.Framework.Color.Chocolate,
            Microsoft.Xna.Framework.Color.Coral,
            Microsoft.Xna.Framework.Color.CornflowerBlue,
            Microsoft.Xna.Framework.Color.Cornsilk,
            Microsoft.Xna.Framework.Color.Crimson,
            Microsoft.Xna.Framework.Color.Cyan,
            Microsoft.Xna.Framework.Color.DarkBlue,
            Microsoft.Xna.Framework.Color.DarkCyan,
            Microsoft.Xna.Framework.Color.DarkGoldenrod,
            Microsoft.Xna.Framework.Color.DarkGray,
            Microsoft.Xna.Framework.Color.DarkGreen,
            Microsoft.Xna.Framework.Color.DarkKhaki,
            Microsoft.Xna.Framework.Color.DarkMagenta,
            Microsoft.Xna.Framework.Color.DarkOliveGreen,
            Microsoft.Xna.Framework.Color.DarkOrange,
            Microsoft.Xna.Framework.Color.DarkOrchid,
            Microsoft.Xna.Framework.Color.DarkRed,
            Microsoft.Xna.Framework.Color.DarkSalmon,
            Microsoft.Xna.Framework.Color.DarkSeaGreen,
            Microsoft.Xna.Framework.Color.DarkSlateBlue,
            Microsoft.Xna.Framework.Color.DarkSlateGray,
            Microsoft.Xna.Framework.Color.DarkTurquoise,
            Microsoft.Xna.Framework.Color.DarkViolet,
            Microsoft.Xna.Framework.Color.DeepPink,
            Microsoft.Xna.Framework.Color.DeepSkyBlue,
            Microsoft.Xna.Framework.Color.DimGray,
            Microsoft.Xna.Framework.Color.DodgerBlue,
            Microsoft.Xna.Framework.Color.Firebrick,
            Microsoft.Xna.Framework.Color.FloralWhite,
            Microsoft.Xna.Framework.Color.ForestGreen,
            Microsoft.Xna.Framework.Color.Fuchsia,
            Microsoft.Xna.Framework.Color.Gainsboro,
            Microsoft.Xna.Framework.Color.GhostWhite,
            Microsoft.Xna.Framework.Color.Gold,
            Microsoft.Xna.Framework.Color.Goldenrod,
            Microsoft.Xna.Framework.Color.Gray,
            Microsoft.Xna.Framework.Color.Green,
            Microsoft.Xna.Framework.Color.GreenYellow,
            Microsoft.Xna.Framework.Color.Honeydew,
            Microsoft.Xna.Framework.Color.HotPink,
            Microsoft.Xna.Framework.Color.IndianRed,
            Microsoft.Xna.Framework.Color.Indigo,
            Microsoft.Xna.Framework.Color.Ivory,
            Microsoft.Xna.Framework.Color.Khaki,
            Microsoft.Xna.Framework.Color.Lavender,
            Microsoft.Xna.Framework.Color.LavenderBlush,
            Microsoft.Xna.Framework.Color.LawnGreen,
            Microsoft.Xna.Framework.Color.LemonChiffon,
            Microsoft.Xna.Framework.Color.LightBlue,
            Microsoft.Xna.Framework.Color.LightCoral,
            Microsoft.Xna.Framework.Color.LightCyan,
            Microsoft.Xna.Framework.Color.LightGoldenrodYellow,
            Microsoft.Xna.Framework.Color.LightGray,
            Microsoft.Xna.Framework.Color.LightGreen,
            Microsoft.Xna.Framework.Color.LightPink,
            Microsoft.Xna.Framework.Color.LightSalmon,
            Microsoft.Xna.Framework.Color.LightSeaGreen,
            Microsoft.Xna.Framework.Color.LightSkyBlue,
            Microsoft.Xna.Framework.Color.LightSlateGray,
            Microsoft.Xna.Framework.Color.LightSteelBlue,
            Microsoft.Xna.Framework.Color.LightYellow,
            Microsoft.Xna.Framework.Color.Lime,
            Microsoft.Xna.Framework.Color.LimeGreen,
            Microsoft.Xna.Framework.Color.Linen,
            Microsoft.Xna.Framework.Color.Magenta,
            Microsoft.Xna.Framework.Color.Maroon,
            Microsoft.Xna.Framework.Color.MediumAquamarine,
            Microsoft.Xna.Framework.Color.MediumBlue,
            Microsoft.Xna.Framework.Color.MediumOrchid,
            Microsoft.Xna.Framework.Color.MediumPurple,
            Microsoft.Xna.Framework.Color.MediumSeaGreen,
            Microsoft.Xna.Framework.Color.MediumSlateBlue,
            Microsoft.Xna.Framework.Color.MediumSpringGreen,
            Microsoft.Xna.Framework.Color.MediumTurquoise,
            Microsoft.Xna.Framework.Color.MediumVioletRed,
            Microsoft.Xna.Framework.Color.MidnightBlue,
            Microsoft.Xna.Framework.Color.MintCream,
            Microsoft.Xna.Framework.Color.MistyRose,
            Microsoft.Xna.Framework.Color.Moccasin,
            Microsoft.Xna.Framework.Color.NavajoWhite,
            Microsoft.Xna.Framework.Color.Navy,
            Microsoft.Xna.Framework.Color.OldLace,
            Microsoft.Xna.Framework.Color.Olive,
            Microsoft.Xna.Framework.Color.OliveDrab,
            Microsoft.Xna.Framework.Color.Orange,
            Microsoft.Xna.Framework.Color.OrangeRed,
            Microsoft.Xna.Framework.Color.Orchid,
            Microsoft.Xna.Framework.Color.PaleGoldenrod,
            Microsoft.Xna.Framework.Color.PaleGreen,
            Microsoft.Xna.Framework.Color.PaleTurquoise,
            Microsoft.Xna.Framework.Color.PaleVioletRed,
            Microsoft.Xna.Framework.Color.PapayaWhip,
            Microsoft.Xna.Framework.Color.PeachPuff,
            Microsoft.Xna.Framework.Color.Peru,
            Microsoft.Xna.Framework.Color.Pink,
            Microsoft.Xna.Framework.Color.Plum,
            Microsoft.Xna.Framework.Color.PowderBlue,
            Microsoft.Xna.Framework.Color.Purple,
            Microsoft.Xna.Framework.Color.Red,
            Microsoft.Xna.Framework.Color.RosyBrown,
            Microsoft.Xna.Framework.Color.RoyalBlue,
            Microsoft.Xna.Framework.Color.SaddleBrown,
            Microsoft.Xna.Framework.Color.Salmon,
            Microsoft.Xna.Framework.Color.SandyBrown,
            Microsoft.Xna.Framework.Color.SeaGreen,
            Microsoft.Xna.Framework.Color.SeaShell,
            Microsoft.Xna.Framework.Color.Sienna,
            Microsoft.Xna.Framework.Color.Silver,
            Microsoft.Xna.Framework.Color.SkyBlue,
            Microsoft.Xna.Framework.Color.SlateBlue,
            Microsoft.Xna.Framework.Color.SlateGray,
            Microsoft.Xna.Framework.Color.Snow,
            Microsoft.Xna.Framework.Color.SpringGreen,
            Microsoft.Xna.Framework.Color.SteelBlue,
            Microsoft.Xna.Framework.Color.Tan,
            Microsoft.Xna.Framework.Color.Teal,
            Microsoft.Xna.Framework.Color.Thistle,
            Microsoft.Xna.Framework.Color.Tomato,
            Microsoft.Xna.Framework.Color.Transparent,
            Microsoft.Xna.Framework.Color.Turquoise,
            Microsoft.Xna.Framework.Color.Violet,
            Microsoft.Xna.Framework.Color.Wheat,
            Microsoft.Xna.Framework.Color.White,
            Microsoft.Xna.Framework.Color.WhiteSmoke,
            Microsoft.Xna.Framework.Color.Yellow,
            Microsoft.Xna.Framework.Color.YellowGreen,
            Microsoft.Xna.Framework.Color.YellowGreen
        };
        /// <summary>
        /// As an explicit interface implementation this runs only through an
        /// IEquatable&lt;Color&gt; reference; == and object.Equals on Color are not overridden here
        /// and stay reference comparisons. A null argument throws NullReferenceException.
        /// </summary>
        bool IEquatable<Color>.Equals(Color other)
        {
            if (has_original_color)
            {
                // Both sides must carry an original, and both the original and the premultiplied
                // colours must match.
                return other.has_original_color && _original_color == other._original_color && _premultiplied_color == other._premultiplied_color;
            }
            else
            {
                // Only the premultiplied bytes count here, so a colour without an original equals
                // a constructed colour with the same bytes, while the reverse call returns false
                // because this branch is not taken.
                return _premultiplied_color == other._premultiplied_color;
            }
        }
    }
}
