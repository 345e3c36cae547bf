/*
 * A Tile is a Sprite anchored at a fixed map pixel position (ax, ay). Each update subtracts the
 * scroll offset from that anchor. Animated tiles pick a frame by moving the source rectangle's x
 * by animation_off.X times the pattern. The looping variants wrap a tile that has scrolled fully
 * off the left or top edge by adding the map width or height once.
 */
using Microsoft.Xna.Framework.Graphics;
using xna = Microsoft.Xna.Framework;
namespace RGSS_XNA
{
    public class Tile : Sprite {

        public bool animated;
        public xna.Point animation_off;
        public int shadow;
        public bool disposable;
        public int ax, ay;

				/// <summary>
				/// A given texture is wrapped in a new Bitmap; otherwise the base class's
				/// Bitmap.Default stays. The source rectangle is set after the bitmap, so texture
				/// coordinates use the tile's own bitmap. The tile counts as animated whenever
				/// animation_off is nonzero.
				/// </summary>
				public Tile (Microsoft.Xna.Framework.Graphics.Texture2D texture2D, int ax, int ay, int z, xna.Rectangle source, xna.Point animation_off, int shadow, bool disposable, Viewport viewport) : base(viewport)
		{
						if (texture2D != null)
								this.bitmap = new Bitmap(texture2D);
            this.ax = ax;
            this.ay = ay;
            this.x = ax;
            this.y = ay;
            this.z = z;
            src_rect_set(source);
            this.animation_off = animation_off;
            animated = animation_off != xna.Point.Zero;
            this.shadow = shadow;
            this.disposable = disposable;
				}
				/// <summary>
				/// The bitmap is disposed only when the tile was created with disposable set.
				/// </summary>
				public void dispose(Bitmap[] forbiddenTextures)
				{
						base.dispose(disposable);
				}

        #region Update
        // for unlooped map
        public void update_noloop(int ox, int oy, int pattern)
        {
            this.x = ax - ox;
            this.y = ay - oy;
            // Example: animation_off.X 32 and pattern 2 give source x 64. Only the X offset is
            // used.
            if (animated)
                src_rect_x = animation_off.X * pattern;
        }

        // for horizontally looped map
        public void update_loop_x(int ox, int oy, int mapw, int pattern)
        {
            this.x = ax - ox;
            // A tile is wrapped only once it is entirely left of the edge. Example: with width 32,
            // x -40 becomes -40 + mapw, while x -20 stays.
            if (x < -src_rect_width)
                this.x += mapw;
            this.y = ay - oy;
            if (animated)
                src_rect_x = animation_off.X * pattern;
        }

        // for vertically looped map
        public void update_loop_y(int ox, int oy, int maph, int pattern)
        {
            this.x = ax - ox;
            this.y = ay - oy;
            // The same one-step wrap applies vertically, using the source height and maph.
            if (y < -src_rect_height)
                this.y += maph;
            if (animated)
                src_rect_x = animation_off.X * pattern;
        }

        // loop vertically and horizontally
        public void update_loop_xy(int ox, int oy, int mapw, int maph, int pattern)
        {
            this.x = ax - ox;
            if (x < -src_rect_width)
                this.x += mapw;
            this.y = ay - oy;
            if (y < -src_rect_height)
                this.y += maph;
            if (animated)
                src_rect_x = animation_off.X * pattern;
        }
        #endregion
    }
}
