/*
 * Draws the mouse cursor as a sprite that follows Mouse.pos and shows an Iconset icon, optionally
 * with text beside it. update moves the sprite and resets it to the default arrow when the scene
 * type changes or the left button triggers. update_event_cursors shows the icon and text of the
 * first event on the tile under the mouse. Setting enabled to false hides the sprite and makes
 * update return at once.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GenericsPlus;

namespace RGSS_XNA
{
	class Sprite_Mouse : Sprite
	{
		bool _enabled;
		Bitmap dummy;
		internal bool ignored;

        object cursor;
        string scene;
        string text;

		public Sprite_Mouse ()
		{
            initialize();
		}
		protected void initialize()
		{
			base.initialize ();
			// A z of 10100 draws the cursor above sprites that have a lower z.
			z = 10100;
			ox = 4;
			update ();
			// dummy is used only to measure text width and read the font size.
			dummy = new Bitmap (32, 32);
			bitmap = new Bitmap(32, 32);
			enabled = true;
			ignored = false;
		}
        
        /// <summary>
		/// Update the Mouse's position and check for scene changes.
		/// </summary>
		internal void update ()
		{
            if (!enabled) { return; }
            base.update();
            if (SceneManager.scene != null)
            {
                if (Mouse.pos != null)
                {
                    int x = Mouse.pos.Value.X;
                    int y = Mouse.pos.Value.Y;
                    if ((string)cursor == "arrow") { this.x = x; }
                    else { this.x = new int[]{ x, Graphics.width - bitmap.width }.min(); }
                    this.y = y;
                }
                // Scenes are compared by type name, so switching to another instance of the same
                // scene class does not reset the cursor.
                if (scene != SceneManager.scene.GetType().ToString() || Mouse.trigger())
                {
                    scene = SceneManager.scene.GetType().ToString();
                    set_bitmap();
                }
            }
        }
		
        /// <summary>
        /// Changes the cursor to match the name used.
        /// </summary>
        /// <param name="cursor">Name of the cursor to look for.</param>
        /// <param name="text">Put here to add text.</param>
        internal void set_bitmap(string cursor="arrow", string text = null)
        {
            // While ignored is set, every request is turned into the plain arrow with no text.
            if (ignored) { cursor = "arrow"; text = null; }
            // The bitmap is rebuilt only when the cursor name or the text changes.
            if ((string)this.cursor != cursor || this.text != text)
            {
                this.cursor = cursor;
                this.text = text;
                int icon_index = PELLATRO_MOUSE.ICON[cursor];
                // The Iconset holds 16 icons of 24 px per row. For example, index 386 gives column
                // 2 and row 24, so the rect is (48, 576, 24, 24).
                Rect rect = new Rect(icon_index%16 * 24, icon_index/16 * 24, 24, 24);
                if (this.text == null)
                {
                    bitmap = new Bitmap(24, 32);
                    bitmap.blt(0, 0, Cache.system("Iconset"), rect);
                }
                else
                {
                    int text_width, fontsize;
                    TextSize text_size = dummy.text_size(this.text);
                    text_width = text_size.width;
                    fontsize = dummy.font.size;
                    // The bitmap is 26 px plus the text width wide, and its height is the larger
                    // of 32 and the font size plus 2.
                    bitmap = new Bitmap(26 + text_width, new int[] { 32, fontsize + 2 }.Max());
                    bitmap.font.size = dummy.font.size;
                    bitmap.font.shadow = true;
                    // When the text would pass the right edge, it is drawn first with the icon to
                    // its right; otherwise the icon comes first and the text starts at x 26.
                    if (x + 26 + text_width > Graphics.width)
                    {
                        bitmap.draw_text(new Rect(0, 0, text_width, fontsize), this.text);
                        bitmap.blt(text_width, 0, Cache.system("Iconset"), rect);
                    }
                    else
                    {
                        bitmap.blt(0, 0, Cache.system("Iconset"), rect);
                        bitmap.draw_text(new Rect(26, 0, text_width, fontsize), this.text);
                    }
                    base.bitmap = bitmap;
                }
            }
        }
		/// <summary>
        /// Update the cursor during event_owned scenes, if they exist.
		/// </summary>
		internal void update_event_cursors ()
		{
            // Off the map, Mouse.grid is null and the cursor falls back to the arrow.
            if (Mouse.grid == null) { set_bitmap(); return; }
			int x = Mouse.grid[0];
			int y = Mouse.grid[1];
			RList<Game_Event> fl = Globals.game_map.events_xy (x, y);
			// Only the first event on the tile is considered.
			Game_Event fevent = fl.size > 0 ? fl [0] : null;
			if (fevent != null && y < 310 + 100) {
				if (fevent.mouse_icon != null || fevent.mouse_text != null) {
					set_bitmap (fevent.mouse_icon, fevent.mouse_text);
					return;
				}
			} 
			//Default
            set_bitmap();
		}
		
		internal bool enabled {
			get {
				return _enabled;
			}
			set {
				_enabled = value;
				visible = value;
			}
		}
	}
}
