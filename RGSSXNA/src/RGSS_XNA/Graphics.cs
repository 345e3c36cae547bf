/*
 * Keeps one shared graphics state for the program and draws the whole scene into an off-screen
 * prescaling buffer at the game's resolution, then scales and centers that buffer onto the back
 * buffer, using brightness as the tint. Registered items are sorted and grouped into viewports
 * before each frame is drawn. Fades and transitions advance by one step per update(), so fadeout,
 * fadein and wait simply loop over update. init must run before finalize_init, which sizes the
 * buffer and creates the 1x1 textures that the fill and clear helpers use as brushes. The bitmap
 * helpers draw into render targets, many of them inside Threading.BlockOnUIThread, and they pair
 * SetRenderTarget with restoreRenderTarget.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using GenericsPlus;
using Rpgmxc_lib;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace RGSS_XNA
{
    public static class Graphics 
	{
        /// <summary>
        /// Every registered item, viewports and loose sprites alike; addItem and removeItem raise
        /// allSpritesChanged so prepareViewports re-sorts and regroups this list only when it has
        /// changed.
        /// </summary>
        private static GenericsPlus.RList<SortableGraphicItem> allSprites = new GenericsPlus.RList<SortableGraphicItem>();

        public static GraphicsDevice Device = null;
        public static GraphicsDeviceManager Manager = null;
        public static SpriteBatch SpriteBatch = null;
        public static Effect WaveEffect = null;
        public static BasicEffect TransitionEffect = null;

        /// <summary>
        /// Copy of the prescaling buffer made by freeze; Draw shows it under the live buffer while
        /// a fade or transition runs, and update returns it to the pool when the transition ends.
        /// </summary>
        public static RenderTarget2D frozen_screen = null;
        /// <summary>
        /// currentRt and oldRt form a one-level stack: SetRenderTarget moves the current target
        /// into oldRt and restoreRenderTarget moves it back, so a second SetRenderTarget before a
        /// restore overwrites the saved target.
        /// </summary>
        private static RenderTarget2D currentRt = null;
        private static RenderTarget2D oldRt = null;
        public static Texture2D mono, mono_t;
        private static Texture2D h_gradient, v_gradient;

        public static long frame_count = 0;
        public static int frame_rate = 50;

        private static bool fadingIn = false, fadingOut = false;
        public static bool transitioning = false;

        /// <summary>
        /// Frames counted by a fade: down from the length to 0 for a fade-out, up from 0 to the
        /// length for a fade-in, with brightness set to fadeTimer / fadeLenght each step.
        /// </summary>
        private static int fadeTimer = 1, fadeLenght = 1;
        /// <summary>
        /// Total width of the side bars, twice the screen offset; with an 800 px back buffer and a
        /// 640 px game width the offset is 80, the border is 160, and width gives back 640.
        /// </summary>
        private static int black_border_w { get { return (int)Graphics._screen_offset.X * 2; } set { Graphics._screen_offset.X = value / 2; } } //float to i32 conversion may loose data
        private static int black_border_h { get { return (int)Graphics._screen_offset.Y * 2; } set { Graphics._screen_offset.Y = value / 2; } } //float to i32 conversion may loose data
        public static Vector2 _screen_offset = Vector2.Zero;

        /// <summary>
        /// Size of every pooled buffer: the requested resolution clipped to the back buffer size.
        /// </summary>
        private static int buffer_res_x, buffer_res_y;
        /// <summary>
        /// Last resolution passed to resize_screen, so the resize can skip repeated calls and
        /// resume can rebuild at the same size.
        /// </summary>
        private static int saved_issued_size_x, saved_issued_size_y;

        public static Bitmap transitionEffectTexture = null;
        private static RenderTarget2D last_snapped_screen = null;

        /// <summary>
        /// Back buffer size minus the bars, which comes back to the requested resolution to within
        /// a pixel of rounding.
        /// </summary>
        public static int width { get { return Graphics.Device.PresentationParameters.BackBufferWidth - Graphics.black_border_w; } }
        public static int height { get { return Graphics.Device.PresentationParameters.BackBufferHeight - Graphics.black_border_h; } }

        private static RenderTarget2D prescalingBuffer = null;
        /// <summary>
        /// Freed render targets held only by weak references, so the collector may reclaim one
        /// before get_buffer takes it again.
        /// </summary>
        private static Queue<WeakReference> buffer_pool = new Queue<WeakReference>();
        /// <summary>
        /// Maps buffer pixels to back buffer pixels (scale, then center); the inverse maps screen
        /// points back into game coordinates.
        /// </summary>
        private static Matrix bufferTransformMatrix, bufferTransformMatrix_Inverted;

        /// <summary>
        /// Viewports in draw order, rebuilt by prepareViewports from the sorted allSprites.
        /// </summary>
        private static List<Viewport> allViewports = new List<Viewport>();
        private static bool allSpritesChanged = false;
        #region Core
        /// <summary>
        /// Only stores the device and manager; SpriteBatch and the effects are not set here.
        /// </summary>
        public static void init(GraphicsDevice device, GraphicsDeviceManager manager)
        {
            Graphics.Device = device;
            Graphics.Manager = manager;
        }

        /// <summary>
        /// Needs Device from init, because the forced resize reads the back buffer size and the
        /// standard textures are created on the device.
        /// </summary>
        public static void finalize_init(int res_x, int res_y)
        {
            Graphics.resize_screen(res_x, res_y, true);
            Graphics.CreateStandardTextures();
        }

        /// <summary>
        /// Picks the largest uniform scale that fits the game resolution into the back buffer and
        /// centers the result. For 640x480 on 1280x720 the scale is min(2, 1.5) = 1.5, the scaled
        /// size is 960x720 and the origin is (160, 0). The work is skipped unless forced, no buffer
        /// exists yet, or the size has changed.
        /// </summary>
        public static void resize_screen(int res_x, int res_y, bool forced)
        {
            if (forced || Graphics.prescalingBuffer == null || Graphics.saved_issued_size_x != res_x || Graphics.saved_issued_size_y != res_y)
            {
                saved_issued_size_x = res_x;
                saved_issued_size_y = res_y;
                int d_res_x = Graphics.Device.PresentationParameters.BackBufferWidth, d_res_y = Graphics.Device.PresentationParameters.BackBufferHeight;
                buffer_res_x = Math.Min(res_x, d_res_x);
                buffer_res_y = Math.Min(res_y, d_res_y);
                // The old buffer goes back to the pool before the new one is taken, so if the size
                // has not changed get_buffer can hand the same target back, and if it has, the old
                // one is disposed there.
                Graphics.free_buffer(prescalingBuffer);
                prescalingBuffer = Graphics.get_buffer();
                float scale_factor = Math.Min((float)d_res_x / res_x, (float)d_res_y / res_y);
                // Integer division keeps the origin on whole pixels so the scaled image is not
                // sampled at half-pixel offsets.
                Vector3 new_origin = new Vector3((d_res_x - (int)(scale_factor * res_x)) / 2, (d_res_y - (int)(scale_factor * res_y)) / 2, 0);
                bufferTransformMatrix = Matrix.CreateScale(scale_factor, scale_factor, 1.0f) * Matrix.CreateTranslation(new_origin);
                // The inverse is cached here because transformToBufferSpace may be called many
                // times per frame.
                bufferTransformMatrix_Inverted = Matrix.Invert(bufferTransformMatrix);
                //16:9 d res is really 1.77..., so screen_offset and scift_factor may have a rounding error within 1 pixel.
                Graphics._screen_offset = new Vector2(d_res_x - res_x, d_res_y - res_y) / 2;
            }
        }

        /// <summary>
        /// Advances one frame of the active effect. A fade takes priority and pauses a pending
        /// transition. A transition sets brightness to transitionTimer / transitionDuration: with a
        /// duration of 20 it is 0 at step 0, 0.5 at step 10 and 1 at step 20, and it ends on the
        /// next call once the timer is past the duration.
        /// </summary>
        public static void update()
        {
            if (fadingIn || fadingOut)
            {
                if (fadingOut)
                {
                    Graphics.fadeTimer--;
                    if (Graphics.fadeTimer == 0)
                        Graphics.fadingOut = false;
                    // Fade-out of length 30: the first call lowers the timer to 29 and the
                    // brightness to 29/30, and the fade stops when the timer reaches 0.
                    Graphics.brightness_f = MathHelper.Lerp(0.0f, 1.0f, (float)fadeTimer / fadeLenght);
                }
                else if (fadingIn)
                {
                    Graphics.fadeTimer++;
                    if (Graphics.fadeTimer == Graphics.fadeLenght)
                        Graphics.fadingIn = false;
                    Graphics.brightness_f = MathHelper.Lerp(0.0f, 1.0f, (float)fadeTimer / fadeLenght);
                }
            }
            else if (transitioning)
            {
                // Ending the transition restores full brightness, drops the transition picture and
                // returns the frozen screen to the pool.
                if (Graphics.transitionTimer > Graphics.transitionDuration)
                {
                    Graphics.transitioning = false;
                    Graphics.brightness_f = 1;
                    Graphics.transitionEffectTexture = null;
                    free_buffer(frozen_screen);
                    Graphics.frozen_screen = null;
                }
                else
                {
                    Graphics.brightness_f = 1.0f - (float)(transitionDuration-transitionTimer) / (float)transitionDuration;
                    transitionTimer++;
                }
            }
            // Runs on every path, even when nothing is animating, so each update call yields once.
            Fiber.yield();
        }

        /// <summary>
        /// Does nothing before the first buffer exists. Otherwise it returns the previous frozen
        /// copy to the pool and copies the current frame into a fresh buffer on the UI thread.
        /// </summary>
        public static void freeze()
        {
            if (prescalingBuffer == null)
                return;
            Threading.BlockOnUIThread(() =>
                {
                    free_buffer(frozen_screen);
                    Graphics.frozen_screen = Graphics.get_buffer();
                    prescalingBuffer.CopyTo(frozen_screen);
                });
        }

        /// <summary>
        /// The copy is made on the UI thread, and the call waits for it before wrapping the result.
        /// </summary>
        public static Bitmap snap_to_bitmap()
        {
            Threading.BlockOnUIThread(() =>
                {
                    Graphics.last_snapped_screen = Graphics.get_buffer();
                    prescalingBuffer.CopyTo(last_snapped_screen);
                });
            // The returned Bitmap keeps the buffer as its own: it is not freed back to the pool, so
            // a later snap takes another one.
            return new Bitmap(last_snapped_screen);
        }

        /// <summary>
        /// Drains the pool until it finds a living target of the current buffer size. Living
        /// targets of another size are disposed and dead references are dropped. PreserveContents
        /// keeps a target's pixels when other targets are bound in between, which the frozen and
        /// snapped copies rely on.
        /// </summary>
        private static RenderTarget2D get_buffer()
        {
            while (buffer_pool.Count > 0)
            {
                WeakReference weakReference = buffer_pool.Dequeue();
                if (weakReference.IsAlive)
                {
                    RenderTarget2D result = (RenderTarget2D)weakReference.Target;
                    if (result.Width == buffer_res_x && result.Height == buffer_res_y)
                        return result;
                    result.Dispose();
                }
            }
            RenderTarget2D buffer = new RenderTarget2D(Device, buffer_res_x, buffer_res_y,
                false, SurfaceFormat.Color, DepthFormat.None,
                0, RenderTargetUsage.PreserveContents);
            return buffer;
        }

        /// <summary>
        /// A null buffer is ignored, so callers may pass a field that was never filled.
        /// </summary>
        private static void free_buffer(RenderTarget2D buffer)
        {
            if (buffer != null)
                buffer_pool.Enqueue(new WeakReference(buffer));
        }
        #endregion
        /// <summary>
        /// Draws the scene into the prescaling buffer, binds the back buffer, lays down either the
        /// frozen screen or black, and then draws the live buffer with every channel set to
        /// brightness. At brightness 128 the live frame is drawn at about half strength over the
        /// frozen one; at 0 only the frozen screen or black shows.
        /// </summary>
        public static void Draw() 
		{
            frame_count++;
            allViewports.FindIndex((v) => v.Contains(Globals.mouse));
            if (prescalingBuffer == null)
                prescalingBuffer = get_buffer();
            Draw_internal(prescalingBuffer);
            SetRenderTarget(null);
            // The frozen screen is shown only while an effect runs and a copy exists; otherwise
            // the black clear fills the bars around the scaled image.
            if ((transitioning || fadingIn || fadingOut) && Graphics.frozen_screen != null)
            {
                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, bufferTransformMatrix);
                Graphics.SpriteBatch.Draw(frozen_screen, Vector2.Zero, XnaColor.White);
                Graphics.SpriteBatch.End();
            }
            else
                Graphics.Device.Clear(XnaColor.Black);
            Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, bufferTransformMatrix);
            Graphics.SpriteBatch.Draw(prescalingBuffer, Vector2.Zero,
                new Color(Graphics.brightness, Graphics.brightness, Graphics.brightness, Graphics.brightness));
            Graphics.SpriteBatch.End();
            // Input is drawn after the batch ends, with no buffer transform, so it is placed in
            // back buffer coordinates.
            Input.draw(Graphics.SpriteBatch);
        }

        /// <summary>
        /// Viewports are prepared before the target is bound and cleared, and then draw in list
        /// order, so later viewports cover earlier ones.
        /// </summary>
        static void Draw_internal(RenderTarget2D rt)
        {
            prepareViewports();
            Graphics.ClearAndSetRenderTarget(rt, XnaColor.Black);
            foreach (Viewport viewport in allViewports)
            {
                viewport.draw_to_screen();
            }
        }

        /// <summary>
        /// Runs of loose items between viewports are wrapped in unnamed viewports that take the z
        /// of the run's first item. The sorted list [sprite z1, sprite z2, viewport z3, sprite z4]
        /// becomes [unnamed(z1), viewport z3, unnamed(z4)]. Regrouping happens only after a change;
        /// prepare runs on every viewport each frame.
        /// </summary>
        private static void prepareViewports()
        {
            if (allSpritesChanged)
            {
                allSprites.Sort();
                allViewports.Clear();
                Viewport currentViewport = null;
                foreach (SortableGraphicItem item in allSprites)
                {
                    if (item is Viewport)
                    {
                        if (currentViewport != null)
                        {
                            allViewports.Add(currentViewport);
                            currentViewport = null;
                        }
                        allViewports.Add(item as Viewport);
                    }
                    else
                    {
                        if (currentViewport == null)
                        {
                            //It automatically adds itself, but we don't want to be double-counted in prepare
                            Viewport.autoAdd = false;
                            currentViewport = new Viewport("");
                            Viewport.autoAdd = true;
                            // The unnamed viewport takes the z of the first item in its run, so
                            // the run keeps its place among the real viewports.
                            currentViewport.z = item.z;
                        }
                        currentViewport.Add(item);
                    }
                }
                if (currentViewport != null)
                {
                    allViewports.Add(currentViewport);
                    currentViewport = null;
                }
                allSpritesChanged = false;
            }
            foreach (Viewport viewport in allViewports)
            {
                viewport.prepare();
            }
        }

        /// <summary>
        /// Integer 0..255 view of brightness_f; 0.5 reads back as 127 because the cast truncates.
        /// </summary>
        public static int brightness { get { return (int)(brightness_f * 255); } set { brightness_f = value / 255.0f; } }//float to i32 conversion may loose data
        /// <summary>
        /// Starts at 0, so the live buffer is invisible until a fade-in, a transition or a
        /// brightness assignment raises it.
        /// </summary>
        private static float brightness_f = 0.0f;
        /// <summary>
        /// Blocks for p update calls, for example 20 frames for p = 20, until brightness reaches 0.
        /// </summary>
        public static void fadeout(int p)
		{
			fadeTimer = p;
			fadeLenght = p;
            fadingOut = true;
            fadingIn = false;
            while (brightness_f > 0.0f)
                update();
		}
		
		/// <summary>
		/// Blocks while the timer climbs from 0 to p, until brightness reaches 1.
		/// </summary>
		public static void fadein(int p)
		{
			fadeTimer = 0;
			fadeLenght = p;
            fadingOut = false;
            fadingIn = true;
            while (brightness_f < 1.0f)
                update();
		}
		
		/// <summary>
		/// Calls update once per frame; a duration of zero or less returns at once.
		/// </summary>
		public static void wait(int duration)
		{
			while (duration > 0) 
			{
				duration--;
                update();
			}
		}
		public static int transitionTimer = 0, transitionDuration = 1;
        public static void transition(int time) {
            transition(time, null, 0);
        }
        public static void transition(int time, string picture) {
            transition(time, picture, 0);
        }
        /// <summary>
        /// Does not block: it only starts the effect, which update then advances. A time of zero or
        /// less does nothing. Brightness drops to 0 so the frozen screen shows first, and the
        /// picture, if any, is loaded from the system cache.
        /// </summary>
        public static void transition(int time, string picture, int vague)
        {
            if (time > 0)
            {
                Graphics.transitioning = true;
                transitionTimer = 0;
                transitionDuration = time;
                Graphics.brightness_f = 0.0f;
                if (picture != null)
                    Graphics.transitionEffectTexture = Cache.system(picture);
                else
                    Graphics.transitionEffectTexture = null;
            }
        }

        /// <summary>
        /// Returns a new render target the size of target, cleared to black. The caller owns the
        /// result, and each call allocates a new target.
        /// </summary>
        public static Texture2D stretch_blt(this Texture2D source, Rect target, Rect source_rect) 
		{
            RenderTarget2D rtd = new RenderTarget2D(Device, target.width, target.height);
            ClearAndSetRenderTarget(rtd, XnaColor.Black);
            Graphics.SpriteBatch.Begin();
            Graphics.SpriteBatch.Draw(source, target, source_rect, Color.White);
            Graphics.SpriteBatch.End();
            restoreRenderTarget();
            return rtd;
        }
        /// <summary>
        /// Overlays copies of the texture rotated about its center. For rad1 = 10 and rad2 = 5 the
        /// step is 2, so the copies sit at -5, -3, -1, 1, 3 and 5 degrees, each at alpha 255/5 =
        /// 51.
        /// </summary>
        public static Texture2D radial_blur(this Texture2D value, int rad1, int rad2)
        {
            int rad_i;
            RenderTarget2D rtd = new RenderTarget2D(Device, value.Width, value.Height);
            Vector2 center = new Vector2(value.Width, value.Height) / 2.0f;
            ClearAndSetRenderTarget(rtd, XnaColor.Black);
            Graphics.SpriteBatch.Begin();
            rad_i = 0;
            for (int p = -rad1 / 2; p <= rad1 / 2; p += Math.Max(1, rad1 / rad2))
            {
                rad_i++;
                Graphics.SpriteBatch.Draw(value, center, null, Color.PreMultipliedWhite((byte)(255 / rad2)),
                    MathHelper.ToRadians((float)p), center, 1f,//divide by zero on rad2=0
                    SpriteEffects.None, rad_i / 100.0f);//3 significant decimal exclusive
            }
            Graphics.SpriteBatch.End();
            restoreRenderTarget();
            return rtd;
        }

        public static Rect rect(this Texture2D value) 
		{
            return new Rect(0, 0, value.Width, value.Height);
        }

        /// <summary>
        /// mono is a white pixel that the fill helpers stretch and tint into any color, and mono_t
        /// is a transparent pixel for clearing. The gradients ramp alpha from 0 to 1 over 25 steps,
        /// and the float color constructor clamps 255f to full white.
        /// </summary>
        static void CreateStandardTextures()
        {
            Graphics.mono = new Texture2D(Device, 1, 1);
            Graphics.mono.SetData<XnaColor>(new XnaColor[] { XnaColor.White });
            Graphics.mono_t = new Texture2D(Device, 1, 1);
            Graphics.mono_t.SetData<XnaColor>(new XnaColor[] { XnaColor.Transparent });
            Graphics.h_gradient = new Texture2D(Device, 25, 1);
            Graphics.v_gradient = new Texture2D(Device, 1, 25);
            XnaColor[] grad = new XnaColor[25];
            for (byte p = 0; p < 25; p++)
                grad[p] = new XnaColor(255f, 255f, 255f, (p / 24.0f));
            Graphics.h_gradient.SetData<XnaColor>(grad);
            Graphics.v_gradient.SetData<XnaColor>(grad);
        }

        /// <summary>
        /// Builds a 128-texel strip that runs from gc1 to gc2 and stretches it over rect. tex is
        /// captured by the lambda, so if prepare_draw_over replaces it with a render target, the
        /// return value is that new target.
        /// </summary>
        public static Texture2D gradient_fill_rect(Texture2D tex, Rect rect, Color gc1, Color gc2, bool vertical)
        {
            Threading.BlockOnUIThread(() =>
            {
                prepare_draw_over(ref tex);
                Texture2D overlay_source;
                if (vertical)
                    overlay_source = new Texture2D(Graphics.Device, 1, 128);
                else
                    overlay_source = new Texture2D(Graphics.Device, 128, 1);
                XnaColor[] grad = new XnaColor[128];
                for (int p = 0; p < 128; p++)
                    grad[p] = new XnaColor(Vector4.Lerp((Vector4)gc1, (Vector4)gc2, p / 127.0f));
                overlay_source.SetData<XnaColor>(grad);
                Graphics.SpriteBatch.Draw(overlay_source, rect, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.510f);
                end_draw_over();
            });
            return tex;
        }

        /// <summary>
        /// mono is stretched over rect and tinted gc1 under alpha blending, so a translucent color
        /// blends with the pixels already there rather than replacing them.
        /// </summary>
        public static Texture2D fill_rect(Texture2D tex, Rect rect, Color gc1, float layer)
        {
            Threading.BlockOnUIThread(() =>
                {
                    prepare_draw_over(ref tex);
                    Graphics.SpriteBatch.Draw(mono, rect, null, gc1, 0, Vector2.Zero, SpriteEffects.None, layer);
                    end_draw_over();
                });
            return tex;
        }

        /// <summary>
        /// Works in three passes on a new target: it copies the source region, draws the add color
        /// across it with the tintAdd blend state, then draws the subtract color with tintSubtract.
        /// The target is created before the UI-thread block and returned to the caller.
        /// </summary>
        public static Texture2D tint(Texture2D original, Rectangle source, Tone Tone)
		{
            RenderTarget2D rtd = new RenderTarget2D(Device, source.Width, source.Height);
            Threading.BlockOnUIThread(() =>
            {
                XnaColor color_add, color_subract;
                Tone.toColors(out color_add, out color_subract);
                
                ClearAndSetRenderTarget(rtd, XnaColor.Transparent);
                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                {//draw original
                    Graphics.SpriteBatch.Draw(original, Vector2.Zero, source, Color.White);
                }
                Graphics.SpriteBatch.End();

                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.tintAdd);
                {//add
                    Graphics.SpriteBatch.Draw(mono, new Rectangle(0, 0, source.Width, source.Height), color_add);
                }
                Graphics.SpriteBatch.End();

                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.tintSubtract);
                {//subtract
                    Graphics.SpriteBatch.Draw(mono, new Rectangle(0, 0, source.Width, source.Height), color_subract);
                }
                Graphics.SpriteBatch.End();
                restoreRenderTarget();
            });
            return rtd;
		}

		/// <summary>
		/// Render targets here carry no depth buffer, so only the color target is cleared; the back
		/// buffer gets a full clear.
		/// </summary>
		public static void ClearAndSetRenderTarget(RenderTarget2D rtd, XnaColor color)
		{
			Graphics.SetRenderTarget (rtd);
			if (rtd != null) 
				Graphics.Device.Clear (ClearOptions.Target, color, 0, 0);
			else
				Graphics.Device.Clear (color);
		}

		public static void SetRenderTarget(RenderTarget2D rtd)
		{
			Graphics.oldRt = Graphics.currentRt;
			Graphics.currentRt = rtd;
			Graphics.Device.SetRenderTarget (rtd);
		}

        public static void restoreRenderTarget()
        {
            Graphics.currentRt = Graphics.oldRt;
            Graphics.oldRt = null;
            Device.SetRenderTarget(Graphics.currentRt);
        }

        public static void frame_reset() { }//do nothing
        /// <summary>
        /// MonoGame's desktop build has no video playback, so the movie is skipped and the event
        /// goes on.
        /// </summary>
        internal static void play_movie(string filename) { }

        /// <summary>
        /// Leaves rt bound; the caller must call restoreRenderTarget afterwards.
        /// </summary>
        public static void clear_rect(RenderTarget2D rt, Rect rectangle)
        {
            Graphics.SetRenderTarget(rt);
            Graphics.clear_rect((Rectangle)rectangle);
        }
        /// <summary>
        /// The opaque blend writes the transparent texel as it is, so the area becomes fully
        /// transparent instead of staying unchanged.
        /// </summary>
        public static void clear_rect(Rectangle rectangle)
        {
            Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            Graphics.SpriteBatch.Draw(mono_t, rectangle, XnaColor.Transparent);
            Graphics.SpriteBatch.End();
        }

        /// <summary>
        /// Opens an immediate, alpha-blended batch on tex and must be closed by end_draw_over. When
        /// tex had to be copied, the old contents are drawn first so the caller's drawing lands on
        /// top of them.
        /// </summary>
        private static void prepare_draw_over(ref Texture2D tex)
        {
            Texture2D ov = null;
            // A plain texture cannot be drawn into. It is copied into a new render target of the
            // same size, which replaces tex, so the following draws and the caller keep that copy.
            if (!(tex is RenderTarget2D))
            {
                ov = tex;
                tex = new RenderTarget2D(Device, tex.Width, tex.Height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            }
            Graphics.SetRenderTarget(tex as RenderTarget2D);
            Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            if (ov != null)
            {
                Graphics.SpriteBatch.Draw(ov, tex.Bounds, Color.White);
            }
        }

        private static void end_draw_over()
        {
            Graphics.SpriteBatch.End();
            restoreRenderTarget();
        }

        /// <summary>
        /// A bitmap without a texture is skipped and tex is returned unchanged; alpha becomes a
        /// premultiplied white tint.
        /// </summary>
        public static Texture2D blt(Texture2D tex, int x, int y, Bitmap bitmap, Rect rect, byte alpha)
        {
            if(bitmap.has_texture)
            Threading.BlockOnUIThread(() =>
            {
                prepare_draw_over(ref tex);
                Graphics.SpriteBatch.Draw(bitmap, new Vector2(x, y), rect, Color.PreMultipliedWhite(alpha));
                end_draw_over();
            });
            return tex;
        }

        /// <summary>
        /// An outline is drawn as four copies shifted one pixel left, right, up and down, and it
        /// takes precedence over the shadow. The shadow is one black copy at (+1, +1) using the
        /// font's alpha. The main text is drawn last, so in immediate mode it covers both.
        /// </summary>
        public static Texture2D DrawText(Texture2D tex, Font font, String p, Vector2 text_pos, Vector2 scale)
        {
            Threading.BlockOnUIThread(() =>
            {
                XnaColor drawing_color = Color.Black;
                drawing_color.A = (byte)font.color.alpha;
                prepare_draw_over(ref tex);
                if (font.outline)
                {
                    XnaColor out_color = font.out_color;
                    Graphics.SpriteBatch.DrawString(font.spriteFont, p, text_pos + Vector2.UnitX, out_color, 0, Vector2.Zero, font.render_scale * scale, SpriteEffects.None, 0.5f);
                    Graphics.SpriteBatch.DrawString(font.spriteFont, p, text_pos + Vector2.UnitY, out_color, 0, Vector2.Zero, font.render_scale * scale, SpriteEffects.None, 0.5f);
                    Graphics.SpriteBatch.DrawString(font.spriteFont, p, text_pos - Vector2.UnitX, out_color, 0, Vector2.Zero, font.render_scale * scale, SpriteEffects.None, 0.5f);
                    Graphics.SpriteBatch.DrawString(font.spriteFont, p, text_pos - Vector2.UnitY, out_color, 0, Vector2.Zero, font.render_scale * scale, SpriteEffects.None, 0.5f);
                }
                else if (font.shadow)
                {
                    Graphics.SpriteBatch.DrawString(font.spriteFont, p, text_pos + Vector2.UnitX + Vector2.UnitY, drawing_color, 0, Vector2.Zero, font.render_scale * scale, SpriteEffects.None, 0.5f);
                }
                Graphics.SpriteBatch.DrawString(font.spriteFont, p, text_pos, font.color, 0, Vector2.Zero, font.render_scale * scale, SpriteEffects.None, 0.6f);
                end_draw_over();
            });
            return tex;
        }

        /// <summary>
        /// Needs a batch already begun by the caller and uses the default font, white, at scale 1.
        /// </summary>
        public static void DrawText(string p, Vector2 text_pos)
        {
            Graphics.SpriteBatch.DrawString(Font.default_spritefont, p, text_pos, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.6f);
        }

        /// <summary>
        /// Centers the window vertically in backTex. With a texture height of 100 and a window
        /// height of 80, y_off is 10 and the back area is (4, 14, width-8, 72). The tint and lines
        /// layers are inset 4 px, and the lines reuse dst_rect as their source under LinearWrap so
        /// they tile. An 8 px frame is drawn on top.
        /// </summary>
        public static void window_back(ref RenderTarget2D backTex, int width, int height, Rectangle back_lines_source, Rectangle back_border_source, byte back_opacity)
        {
            int y_off = (backTex.Height - height) / 2;
            Rectangle dst_rect = new Rectangle(4, y_off + 4, width - 8, height - 8);
            ClearAndSetRenderTarget(backTex, XnaColor.Transparent);
            Graphics.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearWrap, null, null);
            Graphics.SpriteBatch.Draw(Window.windowskin_tint, dst_rect, null, Color.PreMultipliedWhite(back_opacity), 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            Graphics.SpriteBatch.Draw(Window.windowskin_lines, dst_rect, dst_rect, Color.PreMultipliedWhite(back_opacity), 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            DrawWithBorder(Window.windowskin, 8, width, height, y_off, back_border_source, false);
            Graphics.SpriteBatch.End();
            restoreRenderTarget();
        }

        /// <summary>
        /// With a scale of 1.5 and origin (160, 0), the screen point (400, 300) maps to
        /// ((400-160)/1.5, 300/1.5) = (160, 200).
        /// </summary>
        public static Vector2 transformToBufferSpace(Vector2 vectorInScreenSpace)
        {
            return Vector2.Transform(vectorInScreenSpace, bufferTransformMatrix_Inverted);
        }

        /// <summary>
        /// Nine-slice drawing: eight pieces go clockwise from the top-left, with corners drawn at
        /// border size and edges stretched. The center is drawn only when stretch_center is set.
        /// The caller must have begun the batch; dst_rect and src_rect pair up by index.
        /// </summary>
        public static void DrawWithBorder(Texture2D tex, int border, int width, int height, int yoff, Rectangle source, bool stretch_center)
        {
            RList<Rectangle> dst_rect = new RList<Rectangle> {
                new Rectangle(0, yoff, border, border),//TL
                new Rectangle(border, yoff, width - 2 * border, border),//T
                new Rectangle(width - border, yoff, border, border),//TR
                new Rectangle(width - border, yoff + border, border, height - 2 * border),//R
                new Rectangle(width - border, yoff + height - border, border, border),//BR
                new Rectangle(border, yoff + height - border, width - 2 * border, border),//B
                new Rectangle(0, yoff + height - border, border, border),//Bl
                new Rectangle(0, yoff + border, border, height - 2 * border)//L
                };
            RList<Rectangle> src_rect = new RList<Rectangle> {
                new Rectangle(source.Left, source.Top, border, border),
                new Rectangle(source.Left + border, source.Top, source.Width - 2 * border, border),
                new Rectangle(source.Right - border, source.Top, border, border),
                new Rectangle(source.Right - border, source.Top + border, border, source.Height - 2 * border),
                new Rectangle(source.Right - border, source.Bottom - border, border, border),
                new Rectangle(source.Left + border, source.Bottom - border, source.Width - 2 * border, border),
                new Rectangle(source.Left, source.Bottom - border, border, border),
                new Rectangle(source.Left, source.Top + border, border, source.Height - 2 * border)
                };
            if (stretch_center)
            {
                dst_rect.Add(new Rectangle(border, border, width - 2 * border, height - 2 * border));
                src_rect.Add(new Rectangle(source.Left + border, source.Top + border, source.Width - 2 * border, source.Height - 2 * border));
            }
            for (int p = 0; p < src_rect.Count; p++)
            {
                Graphics.SpriteBatch.Draw(tex, dst_rect[p], src_rect[p], Color.White);
            }
        }

        /// <summary>
        /// Nine-slices the 32x32 windowskin region at (64, 64) with a 3 px border and a stretched
        /// center, into a new transparent target the size of cursor_rect.
        /// </summary>
        public static RenderTarget2D cursor(Bitmap windowskin, Rect cursor_rect)
        {
            Rectangle dst = (Rectangle)cursor_rect;
            RenderTarget2D rtd = new RenderTarget2D(Graphics.Device, dst.Width, dst.Height);
            ClearAndSetRenderTarget(rtd, Color.Transparent);
            {
                Graphics.SpriteBatch.Begin();
                Rectangle source = new Rectangle(64, 64, 32, 32);
                DrawWithBorder(windowskin, 3, dst.Width, dst.Height, 0, source, true);
                Graphics.SpriteBatch.End();
            }
            restoreRenderTarget();
            return rtd;
        }

        /// <summary>
        /// Copies one region of the windowskin into a new transparent target of that region's size.
        /// </summary>
        public static Texture2D clip(Bitmap windowskin, Rectangle rectangle)
        {
            RenderTarget2D rt = new RenderTarget2D(Graphics.Device, rectangle.Width, rectangle.Height);
            Threading.BlockOnUIThread(() =>
                {
                    ClearAndSetRenderTarget(rt, XnaColor.Transparent);
                    Graphics.SpriteBatch.Begin();
                    Graphics.SpriteBatch.Draw(windowskin, Vector2.Zero, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height), Color.White);
                    Graphics.SpriteBatch.End();
                    restoreRenderTarget();
                });
            return rt;
        }

        /// <summary>
        /// Draws four copies shifted diagonally by amount, each at half alpha and quarter color,
        /// into a new transparent target the size of the source.
        /// </summary>
        public static Texture2D blur(Texture2D texture2D, int amount)
        {
            RenderTarget2D rt32 = new RenderTarget2D(Graphics.Device, texture2D.Width, texture2D.Height);
            ClearAndSetRenderTarget(rt32, XnaColor.Transparent);
            {
                Color sub_c = new Color(64, 64, 64, 128);
                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                Graphics.SpriteBatch.Draw(texture2D, new Vector2(-amount, -amount), sub_c);
                Graphics.SpriteBatch.Draw(texture2D, new Vector2(amount, -amount), sub_c);
                Graphics.SpriteBatch.Draw(texture2D, new Vector2(-amount, amount), sub_c);
                Graphics.SpriteBatch.Draw(texture2D, new Vector2(amount, amount), sub_c);
                Graphics.SpriteBatch.End();
            }
            restoreRenderTarget();
            return rt32;
        }

        internal static void addItem(SortableGraphicItem item)
        {
            allSprites.Add(item);
            allSpritesChanged = true;
        }

        /// <summary>
        /// The change flag is raised only when the item was actually present, so removing an absent
        /// item does not force a regroup.
        /// </summary>
        internal static void removeItem(SortableGraphicItem item)
        {
            allSpritesChanged |= allSprites.Remove(item);
        }

        /// <summary>
        /// Trims the scissor to the right and bottom edges of the bound target, or of the back
        /// buffer when none is bound. For a 640x480 target, (600, 0, 100, 50) becomes width
        /// min(100, 40) = 40. An empty rectangle, or one covering the whole target, returns the
        /// default rasterizer with no scissor test.
        /// </summary>
        internal static RasterizerState setScissorRectangle(Rectangle newScissors)
        {
            Rectangle currentRect;
            if (currentRt != null)
                currentRect = currentRt.Bounds;
            else
                currentRect = new Rectangle(0, 0, Device.PresentationParameters.BackBufferWidth, Device.PresentationParameters.BackBufferHeight);

            if (!newScissors.IsEmpty)
            {
                newScissors.Width = Math.Min(newScissors.Width, currentRect.Width - newScissors.X);
                newScissors.Height = Math.Min(newScissors.Height, currentRect.Height - newScissors.Y);
                
                if (Device.ScissorRectangle != newScissors)
                    Device.ScissorRectangle = newScissors;

                if (newScissors != currentRect)
                {
                    return GraphicStates.ScissorTestRasterizer;
                }
            }
            return RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// Disposes the frozen, snapped and prescaling buffers and every living pooled target, then
        /// rebuilds the buffer at the last requested size. It also disposes the windowskin textures
        /// and clears each viewport before emptying the list.
        /// </summary>
        public static void resume()
        {
            if (Graphics.frozen_screen != null)
                Graphics.frozen_screen.Dispose();
            Graphics.frozen_screen = null;
            if (Graphics.last_snapped_screen != null)
                Graphics.last_snapped_screen.Dispose();
            Graphics.last_snapped_screen = null;
            if (Graphics.prescalingBuffer != null)
                Graphics.prescalingBuffer.Dispose();
            Graphics.prescalingBuffer = null;
            foreach (var item in Graphics.buffer_pool)
            {
                if (item.IsAlive)
                    (item.Target as RenderTarget2D).Dispose();
            }
            Graphics.buffer_pool.Clear();
            Graphics.resize_screen(saved_issued_size_x, saved_issued_size_y, true);
            if (Window.windowskin != null)
            {
                Window.windowskin.dispose();
                Window.windowskin_lines.Dispose();
                Window.windowskin_tint.Dispose();
            }
            foreach (var item in allViewports)
            {
                item.clear();
            }
            allViewports.Clear();
        }
	}
}
