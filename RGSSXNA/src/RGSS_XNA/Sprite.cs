/*
 * Sprite is a Sprite_DrawItem that starts out with Bitmap.Default and an optional viewport. It
 * adds a depth value derived from z, a set of wave parameters, and a mirror switch mapped onto the
 * XNA flip effect. Both constructors go through initialize and then basic_initialize, which
 * assigns the bitmap before the base class stores the viewport.
 */
using System.Threading.Tasks;
using l = System.Diagnostics.Debug;
using System;
using System.Diagnostics;
using lck = System.Threading.Tasks.TaskExtensions;
using GenericsPlus;
using System.Runtime;
using exc = System.Exception;
using Math = System.Math;
#pragma warning disable 108,114
namespace RGSS_XNA
{
		public class Sprite : Sprite_DrawItem
		{
				/// <summary>
				/// Scales z into a fractional depth, so z 256 gives 0.5 and z 512 gives 1.0.
				/// </summary>
				public float depth
				{
						get
						{
								return this.z / 512.0f;
						}
				}
				public int bush_depth;
				public int wave_amp;
				public int wave_length;
				public int wave_speed;
				public int wave_phase;
				/// <summary>
				/// True only when the effect is exactly FlipHorizontally. Setting false resets the
				/// effect to None, which also clears any vertical flip.
				/// </summary>
				public bool mirror
				{
						get
						{
								return this.effect == Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
						}
						set
						{
								if (value)
										this.effect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
								else
										this.effect = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
						}
				}
				public Sprite()
				{
						this.initialize();
				}
				public Sprite(Viewport viewport)
				{
						this.initialize(viewport);
				}
				protected void initialize()
				{
						basic_initialize(null);
				}
				protected void initialize(Viewport viewport)
				{
						basic_initialize(viewport);
				}
				/// <summary>
				/// The bitmap is assigned first, so the bitmap setter builds src_rect from
				/// Bitmap.Default before the viewport is stored.
				/// </summary>
				private void basic_initialize(Viewport viewport)
				{
						this.bitmap = Bitmap.Default;
						base.initialize(viewport);
				}
				public override void update()
				{
						base.update();
				}
				public void prepare()
				{}
				/// <summary>
				/// The bitmap's text_name is appended only when a bitmap is present.
				/// </summary>
				public override string ToString()
				{
						if (bitmap != null)
								return base.ToString() + string.Format(" x:{0} y:{1} z:{2} t:{3}", x, y, z, bitmap.text_name);
						else
								return base.ToString() + string.Format(" x:{0} y:{1} z:{2}", x, y, z);
				}
				/// <summary>
				/// When phase is omitted, the current wave_phase is kept and only amplitude, speed
				/// and length change.
				/// </summary>
				internal void start_wave(int amp, int speed, int length, int? phase = null)
				{
						wave_amp = amp;
						wave_speed = speed;
						wave_length = length;
						if (phase.HasValue)
								wave_phase = phase.Value;
				}
		}
}
