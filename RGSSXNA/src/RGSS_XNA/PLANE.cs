/*
 * Holds a plane's drawing state (bitmap, source rectangle, opacity, tone, blend type, zoom) for
 * other rendering code to read; it draws nothing itself. The constructor registers the item
 * through the base viewport setter, and ox and oy alias the source rectangle's position, which
 * starts at screen size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.CompilerServices;

namespace RGSS_XNA
{
    public class Plane : SortableGraphicItem
    {
        /// <summary>
        /// Nothing special for resume
        /// </summary>
        public void resume()
        {

        }
        /// <summary>
        /// Plane tone
        /// </summary>
        public Tone tone;

        /// <summary>
        /// Visibility
        /// </summary>
        private bool _visible = true;
        private bool _disposed = false;
        public float opacity = 255.0f;
        public Bitmap bitmap;
        public Rect src_rect;
        public int blend_type = 0;
        public Plane(Viewport viewport)
        {
            this.viewport = viewport;
            src_rect = new Rect(0, 0, Graphics.width, Graphics.height);
        }

        /// <summary>
        /// This hides rather than overrides the base dispose: on a Plane reference it only sets
        /// this flag and leaves the item registered; through a base reference the base version runs
        /// instead.
        /// </summary>
        public void dispose()
        {
            _disposed = true;
        }

        public bool disposed
        {
            get { return _disposed; }
        }

        public int ox
        {
            get
            {
                return src_rect.x;
            }
            set
            {
                src_rect.x = value;
            }
        }
        public int oy
        {
            get
            {
                return src_rect.y;
            }
            set
            {
                src_rect.y = value;
            }
        }

        public bool visible
        {
            // Reads false until a bitmap with a texture is assigned, whatever _visible holds.
            get { return bitmap != null && bitmap.has_texture && _visible; }
            set
            {
                _visible = value;
            }
        }
        public float zoom_x;
        public float zoom_y;
    }
}
