using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RGSS_XNA
{
    /// <summary>
    /// Animated (COMPLICATED) implementation of RGSS2's Font class.
    /// Also has, private and public font scaling: In preparation if the 
    /// game will be played with rendering scales above 100% (extra pixels!)
    /// and to prepare for large public scaling values, do to the high resolutions
    /// in newer smartphones (retina, elite, nov)
    /// </summary>
    public class Font
    {
        /// <summary>
        /// The number of sprite font sizes per font name. It must match the length of
        /// default_spritefont_size and default_screen_sizes.
        /// </summary>
        private const int nsizes = 3;
        /// <summary>
        /// Quick font: Bold
        /// </summary>
        public static bool default_bold = false;
        /// <summary>
        /// Quick font: Italic
        /// </summary>
        public static bool default_italic = false;

        /// <summary>
        /// Font cache
        /// </summary>
        public static Dictionary<string, SpriteFont[]> fonts;
        /// <summary>
        /// Default SpriteFont: With font behavior setup
        /// </summary>
        public static SpriteFont default_spritefont;

        /// <summary>
        /// Animated spritefonts
        /// </summary>
        public SpriteFont[] fontSizes;
        /// <summary>
        /// Font size indes
        /// </summary>
        private int cf;

        /// <summary>
        /// Whether the font is bold or not.
        /// </summary>
        public bool bold;

        /// <summary>
        /// Whether the font is italic or not.
        /// </summary>
        public bool italic;

        /// <summary>
        /// Shadow enable/disable
        /// </summary>
        public bool shadow;

        /// <summary>
        /// Outline enable/disable
        /// </summary>
        public bool outline;

        /// <summary>
        /// Font color.
        /// </summary>
        public Color color;

        /// <summary>
        /// Outline font color.
        /// </summary>
        public Color out_color;

        /// <summary>
        /// Font instance name
        /// </summary>
        private string _name;
        /// <summary>
        /// Public font scaling
        /// </summary>
        private float _public_scale = 1.0f;
        /// <summary>
        /// Private font scaling
        /// </summary>
        private float _private_scale = 1.0f;
        /// <summary>
        /// Rendering font scaling based on the public and private fonts
        /// </summary>
        private float _render_scale = 1.0f;
        /// <summary>
        /// Default font name used for all instances
        /// </summary>
        public static string default_name = "VL Gothic";
        /// <summary>
        /// Default public font scaling
        /// </summary>
        public static int default_size = 14;
        /// <summary>
        /// Outline enable/disable that defines what the outline
        /// behavior would be by default in Font instances
        /// </summary>
        public static bool default_outline = true;
        /// <summary>
        /// Shadow enable/disable that defines what the shadow
        /// behavior would be by default in Font instances
        /// </summary>
        public static bool default_shadow = false;
        /// <summary>
        /// Default outline color used for all instances
        /// </summary>
        public static Color default_out_color = new Color(Microsoft.Xna.Framework.Color.White);
        /// <summary>
        /// Default color used for all instances
        /// </summary>
        public static Color default_color = new Color(Microsoft.Xna.Framework.Color.White);

        /// <summary>
        /// The point sizes of the loaded sprite font assets. Each index is one cache slot, and the
        /// size becomes part of the asset name, for example "VL Gothic_24".
        /// </summary>
        public static int[] default_spritefont_size = new int[] { 14, 24, 48 };
        /// <summary>
        /// The screen size each sprite font index is treated as at a private scale of 1. size
        /// divides by this value, not by the asset size.
        /// </summary>
        public static int[] default_screen_sizes = new int[] { 24, 38, 58 };

        /// <summary>
        /// Initalizer
        /// </summary>
        internal static void init()
        {
            fonts = new Dictionary<string, SpriteFont[]>();
            fonts[default_name] = new SpriteFont[nsizes];
            // Only slot 0 of the default font is loaded up front. The other slots load on demand
            // in check_font.
            default_spritefont = Cache.font(string.Format("{0}_{1}", default_name, default_spritefont_size[0]));
            fonts[default_name][0] = default_spritefont;
        }

        /// <summary>
        /// Resume from sleep/minimzied/lost focused
        /// </summary>
        public static void resume()
        {
            // All cached sprite fonts are dropped and reloaded because graphics resources can be
            // lost while the app is suspended. Font instances keep their old fontSizes arrays
            // until size or name is set again.
            fonts.Clear();
            init();
        }

        /// <summary>
        /// Font constructor
        /// </summary>
        public Font()
        {
            // name must be set before size, because size calls check_font, which looks up the
            // cache by name.
            this.name = Font.default_name;
            this.size = Font.default_size;
            this.bold = Font.default_bold;
            this.italic = Font.default_italic;
            this.outline = Font.default_outline;
            this.shadow = Font.default_shadow;

            // Each font gets its own copy, so editing an instance colour leaves the shared
            // defaults unchanged.
            this.out_color = Font.default_out_color.Clone;
            this.color = Font.default_color.Clone;
        }

        /// <summary>
        /// Animated spritefont readonly getter
        /// </summary>
        public SpriteFont spriteFont
        {
            get
            {
                return fontSizes[cf];
            }
        }

        /// <summary>
        /// Public font scaling
        /// </summary>
        public int size
        {
            get
            {
                // Example: cf 1 with a private scale of 0.8 gives 38*0.8 = 30.4, reported as 30.
                return (int)(cf_default_size * _private_scale);
            }
            set
            {
                // The index is chosen by comparing the request with the asset sizes, but the scale
                // below divides by the screen size at that index.
                cf = find_font(value);
                check_font();
                // Example: size 30 picks index 1 (24 < 30 <= 48), so the private scale is 30/38,
                // about 0.79.
                _private_scale = (float)value / (float)cf_default_size;
                render_scale = _public_scale * _private_scale;
            }
        }

        /// <summary>
        /// Check font cache
        /// </summary>
        private void check_font()
        {
            if (fonts.ContainsKey(this.name) == false)
            {
                // Create a starter font
                fonts[this.name] = new SpriteFont[nsizes];
            }
            // Reference
            this.fontSizes = fonts[this.name];
            // Slots are filled lazily and shared by every Font with the same name. Loading one
            // here makes it available to all of them.
            if (this.fontSizes[cf] == null)
            {
                fontSizes[cf] = Cache.font(string.Format("{0}_{1}", this.name, default_spritefont_size[cf]));
            }
        }

        /// <summary>
        /// Identify the font index that will be used based on my private font scale "value"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int find_font(int value)
        {
            // Only the thresholds below the largest size are checked. Any value above 24 maps to
            // the last index, and any value up to 14 maps to index 0.
            for (int i = nsizes - 2; i >= 0; i--)
            {
                if (default_spritefont_size[i] < value)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Public scale
        /// </summary>
        public float scale
        {
            get
            {
                return _public_scale;
            }
            set
            {
                _public_scale = value;
                render_scale = _public_scale * _private_scale;
            }
        }

        /// <summary>
        /// Default font size
        /// </summary>
        public int cf_default_size
        {
            get
            {
                return default_screen_sizes[cf];
            }
        }

        /// <summary>
        /// Render scale
        /// </summary>
        public float render_scale
        {
            get { return _render_scale; }
            private set
            {
                _render_scale = value;
            }
        }

        /// <summary>
        /// Private font instance name
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                // Setting the same name again skips the cache check. A name change keeps the
                // current index cf.
                if (_name != value)
                {
                    _name = value;
                    check_font();
                }
            }
        }
    }
}
