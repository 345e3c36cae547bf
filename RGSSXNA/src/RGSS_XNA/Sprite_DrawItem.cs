/*
 * Holds a sprite's drawing state and keeps four textured quad vertices in step with its position,
 * origin, zoom, rotation and source rectangle. The x, y, ox, oy, zoom and angle setters recompute
 * corner positions through the TLX to BRY helpers. Source-rectangle changes go through
 * updateSourceRectangle, which sets the quad size and texture coordinates and applies any flip.
 * Colour, flash, opacity, tone and blend type together decide has_special_effect. Changes to z, y
 * or bitmap ask the viewport to re-sort, using the order z, then y, then bitmap, then
 * incremental_value that CompareTo and Compare define.
 */
using GenericsPlus;
namespace RGSS_XNA
{
		public class Sprite_DrawItem : SortableGraphicItem
		{
				public void resume()
        {}
        /// <summary>
        /// Any nonzero blend type marks the sprite as having a special effect.
        /// </summary>
        private int _blend_type = 0;
				public int blend_type
				{
						get
						{
								return _blend_type;
						}
						set
						{
								_blend_type = value;
								update_has_special_effect();
						}
				}
				protected byte _opacity = 255;
				/// <summary>
				/// Colour picked by refresh_color from either the steady colour or the flash
				/// colour, whichever is stronger.
				/// </summary>
				internal Microsoft.Xna.Framework.Color color_effect = Microsoft.Xna.Framework.Color.Transparent;
        private uint white_pv = Microsoft.Xna.Framework.Color.White.PackedValue;
        /// <summary>
        /// Packed value of fully transparent black, used to detect that no colour effect applies.
        /// </summary>
        private uint tblack_pv = Microsoft.Xna.Framework.Color.Transparent.PackedValue;

        public int opacity
        {
            get { return _opacity; }
            set
            {
                // The value is compared before clamping, then limited to 0..255. For example, 300
                // is stored as 255 and -5 as 0.
                if (_opacity != value)
                {
                    _opacity = (byte)Microsoft.Xna.Framework.MathHelper.Clamp(value, 0, 255);
                    update_has_special_effect();
                }
            }
        }
        private Color _flash_color = null;
        private Color flash_color_start = null;    // used for fading
        private int flash_duration = 0;
        private int flash_timer = 0;
        private bool flash_hide = false;
        /// <summary>
        /// A null colour hides the sprite for the duration, through flash_hide in visible. A colour
        /// is cloned twice: one copy fades, and the other keeps the starting alpha. The timer
        /// restarts at the full duration.
        /// </summary>
        public void flash(Color color, int duration)
        {
            if (color == null)
                flash_hide = true;
            else
            {
                _flash_color = color.Clone;
                flash_color_start = color.Clone;
            }
            this.flash_duration = duration;
            this.flash_timer = duration;
            refresh_color();
        }
        private Color _color = null;
        public Color color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    refresh_color();
                }
            }
        }
        /// <summary>
        /// Each call takes one frame off the flash timer and fades the flash alpha linearly. For
        /// example, with duration 10 and start alpha 255, the first update leaves timer 9 and alpha
        /// 229.5. At zero, hiding ends and the flash alpha is forced to 0.
        /// </summary>
        public virtual void update()
        {
            if (flash_timer > 0)
            {
                flash_timer--;
                if (!flash_hide)
                    _flash_color.alpha = flash_color_start.alpha * ((float)this.flash_timer / (float)this.flash_duration);
                if (flash_timer == 0)
                {
                    flash_hide = false;
                    if (_flash_color != null)
                        _flash_color.alpha = 0.0f;
                }
                refresh_color();
            }
        }
				internal bool has_special_effect;
        /// <summary>
        /// Whichever colour has the higher alpha wins, and a tie goes to the flash. This relies on
        /// _color being non-null, which the constructor ensures.
        /// </summary>
        internal void refresh_color()
        {
            if (_flash_color == null || _color.alpha > _flash_color.alpha)
                color_effect = ( Microsoft.Xna.Framework.Color)_color;
            else
                color_effect = ( Microsoft.Xna.Framework.Color)_flash_color;
            update_has_special_effect();
        }
        /// <summary>
        /// True if opacity is below 255, the tone is not default, a colour effect is present, or
        /// the blend type is nonzero.
        /// </summary>
        private void update_has_special_effect()
        {
            has_special_effect = _opacity != 255 ||
                                     !tone.isDefault || color_effect.PackedValue != tblack_pv ||
                                     _blend_type != 0;
        }
        private Tone _tone = new Tone();
        public Tone tone
        {
            get { return _tone; }
            set
            {
                _tone = value;
                update_has_special_effect();
            }
        }
				private bool _visible = true;
				public bool visible
				{
						// Effective visibility: the flag set by callers, further gated by opacity,
						// a flash-hide, and a bitmap that has a texture.
						get { return _visible && opacity > 0 && !flash_hide && bitmap != null && bitmap.has_texture; }
						set { _visible = value; }
				}
				private Bitmap _bitmap = null;
				public Bitmap bitmap
				{
						get { return _bitmap; }
						// A null bitmap is replaced by Bitmap.Default and the source rectangle is
						// emptied without re-sorting. Otherwise the source rectangle is reset to
						// the whole bitmap, and the viewport re-sorts because bitmap is a sort
						// key.
						set
						{
								_bitmap = value;
								if (_bitmap == null)
								{
										_bitmap = Bitmap.Default;
										src_rect.empty();
								}
								else
								{
										src_rect = new Rect(0, 0, _bitmap.width, _bitmap.height);
										if (viewport != null)
										{
												viewport.sort_sprites(this);
										}
								}
						}
				}
				/// <summary>
				/// Only the setter is overridden, so the sprite is re-sorted when z, the primary
				/// sort key, changes.
				/// </summary>
				public override int z
				{
						set
						{
								if (_z != value)
								{
										_z = value;
										if (viewport != null)
										{
												viewport.sort_sprites(this);
										}
								}
						}
				}
				/// <summary>
				/// The four corners of the textured quad. Their positions and texture coordinates
				/// are kept current by the setters below.
				/// </summary>
				public Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertexTL;
				public Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertexTR;
				public Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertexBL;
				public Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertexBR;
				private Microsoft.Xna.Framework.Graphics.SpriteEffects _effect;
				private int _x = 0;
				private int _y = 0;
				/// <summary>
				/// The origin is stored negated, so the corner formulas add _ox and _oy directly.
				/// </summary>
				private int _ox = 0;
				private int _oy = 0;
				/// <summary>
				/// Quad size in pixels, taken from the source rectangle width and height.
				/// </summary>
				private float _w = 0.0f;
				private float _h = 0.0f;
				private float _sx = 1.0f;
				private float _sy = 1.0f;
				public Microsoft.Xna.Framework.Vector2 zoom = Microsoft.Xna.Framework.Vector2.One;
				/// <summary>
				/// Cached sine and cosine of angle, so corner updates need no trigonometry calls.
				/// </summary>
				private float sin = 0.0f;
				private float cos = 1.0f;
				private float _angle = 0.0f;
				/// <summary>
				/// The colour starts as transparent black so refresh_color always has a non-null
				/// _color. Vertex colours start white.
				/// </summary>
				public Sprite_DrawItem()
				{
						vertexTL = new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture();
						vertexTR = new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture();
						vertexBL = new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture();
						vertexBR = new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture();
						this.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
						vertexTL.Color = Microsoft.Xna.Framework.Color.White;
						vertexTR.Color = Microsoft.Xna.Framework.Color.White;
						vertexBL.Color = Microsoft.Xna.Framework.Color.White;
						vertexBR.Color = Microsoft.Xna.Framework.Color.White;
				}
				/// <summary>
				/// Changing the effect does not touch texture coordinates, so a new flip shows only
				/// after the next updateSourceRectangle.
				/// </summary>
				protected Microsoft.Xna.Framework.Graphics.SpriteEffects effect
				{
						get
						{
								return _effect;
						}
						set
						{
								if (_effect != value)
								{
										_effect = value;
								}
						}
				}
				/// <summary>
				/// Each texture edge is shared by two vertices. The setter writes both, and the
				/// getter reads one of them.
				/// </summary>
				private float texCoordL
				{
						get
						{
								return vertexTL.TextureCoordinate.X;
						}
						set
						{
								vertexTL.TextureCoordinate.X = value;
								vertexBL.TextureCoordinate.X = value;
						}
				}
				private float texCoordT
				{
						get
						{
								return vertexTL.TextureCoordinate.Y;
						}
						set
						{
								vertexTL.TextureCoordinate.Y = value;
								vertexTR.TextureCoordinate.Y = value;
						}
				}
				private float texCoordR
				{
						get
						{
								return vertexBR.TextureCoordinate.X;
						}
						set
						{
								vertexTR.TextureCoordinate.X = value;
								vertexBR.TextureCoordinate.X = value;
						}
				}
				private float texCoordB
				{
						get
						{
								return vertexBR.TextureCoordinate.Y;
						}
						set
						{
								vertexBL.TextureCoordinate.Y = value;
								vertexBR.TextureCoordinate.Y = value;
						}
				}
				public int height
				{
						get
						{
								return (src_rect.height);
						}
				}
				public int width
				{
						get
						{
								return (src_rect.width);
						}
				}
				public int x
				{
						get
						{
								return _x;
						}
						// x only adds to X coordinates, so just the four X positions are
						// recomputed.
						set
						{
								if (_x != value) {
										_x = value;
										vertexTL.Position.X = TLX ();
										vertexTR.Position.X = TRX ();
										vertexBL.Position.X = BLX ();
										vertexBR.Position.X = BRX ();
								}
						}
				}
				public int y
				{
						get
						{
								return _y;
						}
						// Besides the Y positions, y is the secondary sort key, so the viewport
						// re-sorts.
						set
						{
								if (_y != value) {
										_y = value;
										vertexTL.Position.Y = TLY ();
										vertexTR.Position.Y = TRY ();
										vertexBL.Position.Y = BLY ();
										vertexBR.Position.Y = BRY ();
										if (this.viewport != null)
												this.viewport.sort_sprites (this);
								}
						}
				}
				public int ox
				{
						get
						{
								return -_ox;
						}
						// Example: ox 16 stores _ox -16, so at angle 0 and zoom 1, TLX becomes x -
						// 16.
						set
						{
								if (-_ox == value)
										return;
								_ox = -value;
								Refresh();
						}
				}
				public int oy
				{
						get
						{
								return -_oy;
						}
						set
						{
								if (-_oy == value)
										return;
								_oy = -value;
								Refresh ();
						}
				}
				/// <summary>
				/// Only the right-hand corners depend on the width, so only they are moved.
				/// </summary>
				private float w
				{
						set
						{
								if (_w == value)
										return;
								_w = value;
								vertexTR.Position.X = TRX ();
								vertexTR.Position.Y = TRY ();
								vertexBR.Position.X = BRX ();
								vertexBR.Position.Y = BRY ();
						}
				}
				/// <summary>
				/// Only the bottom corners depend on the height.
				/// </summary>
				private float h
				{
						set
						{
								if (_h == value)
										return;
								_h = value;
								vertexBL.Position.X = BLX ();
								vertexBL.Position.Y = BLY ();
								vertexBR.Position.X = BRX ();
								vertexBR.Position.Y = BRY ();
						}
				}
				private void Refresh()
				{
						vertexTL.Position.X = TLX ();
						vertexTL.Position.Y = TLY ();
						vertexTR.Position.X = TRX ();
						vertexTR.Position.Y = TRY ();
						vertexBL.Position.X = BLX ();
						vertexBL.Position.Y = BLY ();
						vertexBR.Position.X = BRX ();
						vertexBR.Position.Y = BRY ();
				}
				/// <summary>
				/// Each corner is (x, y) plus its offset from the origin, scaled by zoom and
				/// rotated by angle. Example: at angle 90 (sin 1, cos 0), TLX = x - _oy*sy and TLY
				/// = y + _ox*sx.
				/// </summary>
				private float TLX()
				{
						return _x + _ox * cos * _sx - _oy * sin * _sy;
				}
				private float TLY()
				{
						return _y + _ox * sin * _sx + _oy * cos * _sy;
				}
				private float TRX()
				{
						return _x + (_ox + _w) * cos * _sx - _oy * sin * _sy;
				}
				private float TRY()
				{
						return _y + (_ox + _w) * sin * _sx + _oy * cos * _sy;
				}
				private float BLX()
				{
						return _x + _ox * cos * _sx - (_oy + _h) * sin * _sy;
				}
				private float BLY()
				{
						return _y + _ox * sin * _sx + (_oy + _h) * cos * _sy;
				}
				private float BRX()
				{
						return _x + (_ox + _w) * cos * _sx - (_oy + _h) * sin * _sy;
				}
				private float BRY()
				{
						return _y + (_ox + _w) * sin * _sx + (_oy + _h) * cos * _sy;
				}
				public float zoom_x
				{
						get
						{
								return _sx;
						}
						set
						{
								if (_sx == value)
										return;
								_sx = value;
								Refresh ();
						}
				}
				public float zoom_y
				{
						get
						{
								return _sy;
						}
						set
						{
								if (_sy == value)
										return;
								_sy = value;
								Refresh ();
						}
				}
				/// <summary>
				/// Angle is in degrees and is converted to radians before sine and cosine are
				/// cached.
				/// </summary>
				public float angle
				{
						get
						{
								return _angle;
						}
						set
						{
								if (angle == value)
										return;
								_angle = value;
								sin = (float)System.Math.Sin (angle / 180.0f * (float)System.Math.PI);
								cos = (float)System.Math.Cos (angle / 180.0f * (float)System.Math.PI);
								Refresh ();
						}
				}
				public void Set(float _x, float _y, float _ox, float _oy, float _w, float _h, float sin, float cos, Microsoft.Xna.Framework.Color _color,
				                Microsoft.Xna.Framework.Vector2 texCoordTL, Microsoft.Xna.Framework.Vector2 texCoordBR)
				{
				}
				internal void initialize(Viewport viewport)
				{
						this.viewport = viewport;
				}
				public override void dispose()
				{
						this.dispose(true);
				}
				/// <summary>
				/// The base item is disposed first. The bitmap is disposed only when the flag is
				/// set, and dispose() passes true.
				/// </summary>
				public void dispose(bool bitmap_disposable)
				{
						base.dispose();
						if (bitmap_disposable && this.bitmap != null)
								this.bitmap.dispose();
				}
				/// <summary>
				/// Orders by z, then y, then bitmap, and finally by incremental_value so that
				/// otherwise equal sprites still get a definite order.
				/// </summary>
				public int CompareTo(Sprite_DrawItem S2)
				{
						if (this.z != S2.z)
								return this.z.CompareTo(S2.z);
						if (this.y != S2.y)
								return this.y.CompareTo(S2.y);
						if (bitmap != S2.bitmap)
								return bitmap.CompareTo(S2.bitmap);
						return this.incremental_value.CompareTo(S2.incremental_value);
				}
				public static int Compare(Sprite_DrawItem S1, Sprite_DrawItem S2)
				{
						if (S1.z != S2.z)
								return S1.z.CompareTo(S2.z);
						if (S1.y != S2.y)
								return S1.y.CompareTo(S2.y);
						if (S1.bitmap != S2.bitmap)
								return S1.bitmap.CompareTo(S2.bitmap);
						return S1.incremental_value.CompareTo(S2.incremental_value);
				}
				private Rect _src_rect = new Rect(0,0,0,0);
				public Rect src_rect
				{
						get
						{
								return _src_rect;
						}
						internal set
						{
								if (_src_rect != value)
								{
										_src_rect = value;
										updateSourceRectangle();
								}
						}
				}
				/// <summary>
				/// The existing Rect is changed in place, and the quad is refreshed only when the
				/// rectangle actually differs.
				/// </summary>
				public void src_rect_set(Microsoft.Xna.Framework.Rectangle source)
				{
						if (_src_rect == source)
								return;
						_src_rect.set(source);
						updateSourceRectangle();
				}
				public void src_rect_set(int x, int y, int w, int h)
				{
						if (_src_rect == new Microsoft.Xna.Framework.Rectangle(x, y, w, h))
								return;
						_src_rect.set(x, y, w, h);
						updateSourceRectangle();
				}
				/// <summary>
				/// Each single-field setter edits the rectangle in place and then rebuilds size and
				/// texture coordinates.
				/// </summary>
				public int src_rect_x
				{
						get
						{
								return _src_rect.x;
						}
						set
						{
								if (_src_rect.x == value)
										return;
								_src_rect.x = value;
								updateSourceRectangle();
						}
				}
				public int src_rect_y
				{
						get
						{
								return _src_rect.y;
						}
						set
						{
								if (_src_rect.y == value)
										return;
								_src_rect.y = value;
								updateSourceRectangle();
						}
				}
				public int src_rect_width
				{
						get
						{
								return _src_rect.width;
						}
						set
						{
								if (_src_rect.width == value)
										return;
								_src_rect.width = value;
								updateSourceRectangle();
						}
				}
				public int src_rect_height
				{
						get
						{
								return _src_rect.height;
						}
						set
						{
								if (_src_rect.height == value)
										return;
								_src_rect.height = value;
								updateSourceRectangle();
						}
				}
				/// <summary>
				/// Texture coordinates are the source rectangle divided by the bitmap size.
				/// Example: for a 128x64 bitmap and source (32,0,32,32), left is 0.25, top is 0,
				/// right is 0.5 and bottom is 0.5. The left and top divisors are kept at least 1.
				/// </summary>
				internal void updateSourceRectangle()
				{
						Microsoft.Xna.Framework.Rectangle sCR;
						if (_src_rect != null)
								sCR = _src_rect;
						else
								sCR = new Microsoft.Xna.Framework.Rectangle(0, 0, bitmap.width, bitmap.height);
						w = sCR.Width;
						h = sCR.Height;
						texCoordL = (float)sCR.X / System.Math.Max(1.0f, (float)bitmap.width);
						texCoordT = (float)sCR.Y / System.Math.Max(1.0f, (float)bitmap.height);
						texCoordR = (float)(sCR.X + sCR.Width) / (float)bitmap.width;
						texCoordB = (float)(sCR.Y + sCR.Height) / (float)bitmap.height;
						// Flips swap texture coordinates instead of vertex positions, so the
						// quad's placement stays the same.
						if ((effect & Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically) != 0)
						{
								float temp = texCoordB;
								texCoordB = texCoordT;
								texCoordT = temp;
						}
						if ((effect & Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally) != 0)
						{
								float temp = texCoordR;
								texCoordR = texCoordL;
								texCoordL = temp;
						}
				}
		}
}
