/*
 * Draws a light sprite tied to a map event or to the player and configures it from that
 * character's light_cache data. setup applies the bitmap, zoom, colour, blend, offset, wave and
 * fade-in settings. update re-runs setup whenever the character's light_cache object changes,
 * places the sprite over the character, advances any fade, and applies flicker only when no fade
 * is active. fade2nil starts a fade-out whose end raises the flag that to_nil_qm reports.
 */
using System;
using GenericsPlus;
using RPGX.Undef_Scripts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RGSS_XNA
{
    //Sprites
    class Sprite_FFXLight : Sprite_Base
    {
        /// <summary>
        /// An integer value is an event id in Globals.game_map.events, and the string "player"
        /// selects the player; get_char throws for anything else.
        /// </summary>
        public sDynamic charID;
        public Game_Character @char;
        public FyxLFX_data cache;
        public int[] offset;
        public int[] flicker;
        /// <summary>
        /// go2nil marks a fade-out started by fade2nil, and to_nil is set once that fade-out
        /// finishes.
        /// </summary>
        bool to_nil, go2nil;
        /// <summary>
        /// fadein and fadeout each clear the other flag, so at most one of these is true at a time.
        /// </summary>
        bool fadein_qm, fadeout_qm;

        public Sprite_FFXLight (Viewport viewport, sDynamic charID)
		{
            initialize(viewport, charID);
		}

        internal void initialize(Viewport viewport, sDynamic charID)
        {
            // charID must be stored before set_char runs, and set_xyz needs both @char and the
            // zeroed offset.
            initialize(viewport);
            this.charID = charID;
            @char = null;
            cache = new FyxLFX_data();
            offset = new int[2];
            flicker = null;
            go2nil = to_nil = false;
            set_char();
            set_xyz();
        }

        internal void setup(FyxLFX_data cache)
        {
            if (cache == null)
            {
                // Null data only resets cache to an empty FyxLFX_data; the bitmap and the other
                // settings stay as they were.
                this.cache = new FyxLFX_data();
                return;
            }
            try
            {
                this.bitmap = Cache.lights(cache.filename);
            }
            catch
            {
                // A failed load is rethrown with the path expected under Graphics/Lights.
                var path = "Graphics/Lights/" + cache.filename + ".png";
                throw new Exception("File does not exist: " + path);
            }
            if (cache.flicker != null) { this.flicker = cache.flicker; }
            if (cache.zx.HasValue) { this.zoom_x = cache.zx.Value; }
            if (cache.zy.HasValue) { this.zoom_y = cache.zy.Value; }
            if (cache.color != null)
            {
                this.color = new Color(cache.color[0], cache.color[1], cache.color[2]);
                // A -1 channel is replaced after the Color is built, so each such channel gets its
                // own GM.rand(256) value.
                if (cache.color[0] == -1) { this.color.red = GM.rand(256); }
                if (cache.color[1] == -1) { this.color.green = GM.rand(256); }
                if (cache.color[2] == -1) { this.color.blue = GM.rand(256); }
            }
            if (cache.blend.HasValue) { blend_type = cache.blend.Value; }
            if (cache.offset != null) { this.offset = cache.offset; }
            // wave holds amplitude, length, speed and an optional phase, and the phase is passed
            // as null when only three values are given.
            if (cache.wave != null) { start_wave(cache.wave[0], cache.wave[1], cache.wave[2], cache.wave.Length > 3 ? cache.wave[3] : (int?)null); }
            if (cache.fadein.HasValue && cache.fadein.Value)
            {
                this.opacity = 0;
                this.fadein();
                // For the player, the fadein flag is cleared in the player's stored data, so a
                // later setup from that data does not fade in again.
                if (this.get_char() is Game_Player)
                {
                    (this.get_char()).light_cache.fadein = false;
                }
            }
            else
            {
                this.opacity = this.max_opacity;
            }
            if (!cache.@switch.HasValue)
            {
                // A missing @switch defaults to true in the passed data object, which ties the
                // light to the On_Off_Switch.
                cache.@switch = true;
            }
            // The data is stored after the defaults are applied, so update's reference comparison
            // with get_cache() matches until the character's light_cache is replaced.
            this.cache = cache;
            set_char();
        }

        internal int max_opacity
        {
            get
            {
                // Peak opacity is 170 unless the data sets one, and it drops to 0 while the global
                // switch is off for lights that use it.
                int max = 170;
                if (cache.opacity.HasValue) { max = cache.opacity.Value; }
                if (!Globals.game_switches[FFXLFX.On_Off_Switch] && cache.@switch.HasValue && cache.@switch.Value) { max = 0; }
                return max;
            }
        }

        internal void update()
        {
            base.update();
            // This is a reference comparison, so only assigning a different light_cache object,
            // not editing the existing one, triggers a new setup.
            if (cache != get_cache())
            {
                set_char();
                cache = get_cache();
                if (cache == null) { fadeout(); }
                this.setup(@char.light_cache);
            }
            set_xyz();
            update_fadeinout();
            if (!fading())
            {
                update_flicker();
            }
        }

        internal void update_fadeinout()
        {
            int step = FFXLFX.Fade_Time;
            if (fadein_qm)
            {
                // Opacity rises by Fade_Time per frame up to max_opacity. With a step of 3 and a
                // peak of 170, the fade-in takes 57 frames.
                opacity = MathHelper.Clamp(opacity + step, 0, max_opacity);
                if (opacity >= max_opacity)
                {
                    opacity = max_opacity;
                    fadein_qm = false;
                }
            }
            else if (fadeout_qm)
            {
                opacity -= step;
                if (opacity == 0)
                {
                    if (go2nil) { to_nil = true; }
                    fadeout_qm = false;
                }
            }
        }

        internal void update_flicker()
        {
            if (flicker != null)
            {
                // The light is hidden on a frame only when GM.rand(flicker[0]) returns flicker[0]
                // - 1. For example, the Lantern preset hides it when GM.rand(500) gives 499.
                visible = GM.rand(flicker[0]) != flicker[0] - 1;
                // Opacity is 255 minus a roll of GM.rand(flicker[1]) and is capped at max_opacity
                // just below.
                opacity = (255 - GM.rand(flicker[1]));
                if (opacity > max_opacity)
                {
                    opacity = max_opacity;
                }
            }
            else
            {
                // Without flicker the light stays visible at its peak opacity.
                visible = true;
                opacity = max_opacity;
            }
        }

        internal void set_cache()
        {
            this.cache = get_cache();
            this.setup(cache);
        }

        internal FyxLFX_data get_cache()
        {
            return @char.light_cache;
        }

        internal void fadein()
        {
            fadeout_qm = false;
            fadein_qm = true;
        }

        internal void fadeout()
        {
            fadein_qm = false;
            fadeout_qm = true;
        }

        internal void set_char()
        {
            @char = get_char();
        }

        internal Game_Character get_char()
        {
            if (charID.is_int) { return Globals.game_map.events[(int)charID]; }
            if ((string)charID == "player") { return Globals.game_player; }
            throw new Exception();
        }

		internal void set_xyz()
		{
			float x = @char.screen_x;
			float y = @char.screen_y;
			// This centres the zoomed bitmap on the character's 32x32 cell, anchored 16 px left of
			// and 32 px above screen_x and screen_y. For example, a 32-wide bitmap at zoom 2 gives
			// x = screen_x - 16 - 16 = screen_x - 32, and the width checks below then add nothing.
			x -= 16f + (zoom_x - 1f) * width / 2f;
			y -= 32f + (zoom_y - 1f) * height / 2f;
			int temp;
			if (width > 32) 
            {
				temp = (width - 32) / 2;
				x -= temp;
			} 
            else if (width < 32) 
            {
				temp = (32 - width) / 2;
				x += temp;
			}
			if (height > 32) 
            {
				temp = (height - 32) / 2;
				y -= temp;
			} 
            else if (height < 32) 
            {
				temp = (32 - height) / 2;
				y += temp;
			}
			x += offset [0];
			y += offset [1];
			this.x = (int)x;
			this.y = (int)y;
			int z = @char.screen_z;
			// A z value of true puts the light one below the character's screen_z; otherwise it
			// goes one above.
			if (cache.z.HasValue && cache.z.Value) {
				z -= 1;
			} else {
				z += 1;
			}
			this.z = z;
		}

        internal bool to_nil_qm()
        {
            return to_nil;
        }

        internal void fade2nil()
        {
            go2nil = true;
            fadeout();
        }

        internal bool fading()
        {
            // go2nil is never cleared here, so after fade2nil this keeps returning true and
            // update_flicker stays skipped.
            return fadein_qm || fadeout_qm || go2nil;
        }
    }
}
