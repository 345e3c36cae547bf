using GenericsPlus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace RGSS_XNA
{
    /// <summary>
    /// RGSS2's Rect class implementation as a wrapper of Microsoft.Xna.Framework.Rectangle
    /// </summary>
    public class Rect : RubyObject, IEquatable<Rect>
    {
        /// <summary>
        /// The calling rectangle wrapper instance XNA Rectangle. All its operations are ported to XNA Rectangle.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle _xna_rectangle = new Microsoft.Xna.Framework.Rectangle();
        /// <summary>
        /// Create a rect.
        /// </summary>
        public Rect()
        {
            _xna_rectangle = new Microsoft.Xna.Framework.Rectangle(0, 0, 0, 0);
        }
        /// <summary>
        /// Create a rect at the specified position with a specified width and height.
        /// </summary>
        /// <param name="x">The x position of the rectangle.</param>
        /// <param name="y">The y position of the rectangle.</param>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        public Rect(int x, int y, int width, int height)
        {
            _xna_rectangle = new Microsoft.Xna.Framework.Rectangle(x, y, width, height);
        }
        /// <summary>
        /// Create a rect from an existing rect.
        /// </summary>
        /// <param name="rect">Source rectangle.</param>
        public Rect(Rect rect)
        {
            // Rectangle is a struct, so this copies the values. Later changes to either Rect do
            // not affect the other.
            _xna_rectangle = rect._xna_rectangle;
        }
        /// <summary>
        /// Empty the rect.
        /// </summary>
        public void empty()
        {
            _xna_rectangle.X = 0;
            _xna_rectangle.Y = 0;
            _xna_rectangle.Width = 0;
            _xna_rectangle.Height = 0;
        }
        /// <summary>
        /// Sets the specified location and size.
        /// </summary>
        /// <param name="x">The x position of the rectangle.</param>
        /// <param name="y">The y position of the rectangle.</param>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        public void set(int x, int y, int width, int height)
        {
            _xna_rectangle.X = x;
            _xna_rectangle.Y = y;
            _xna_rectangle.Width = width;
            _xna_rectangle.Height = height;
        }
        /// <summary>
        /// Copy the content from another rect
        /// </summary>
        /// <param name="rect">Source rectangle.</param>
        public void set(Rect rect)
        {
            // The values are copied, not shared. The source Rect can change afterwards without
            // affecting this one.
            _xna_rectangle = rect._xna_rectangle;
        }
        /// <summary>
        /// Copy the content from another XNA rect
        /// </summary>
        /// <param name="source">Source rectangle.</param>
        public void set(Microsoft.Xna.Framework.Rectangle source)
        {
            _xna_rectangle = source;
        }

        /// <summary>
        /// A complete property for width
        /// </summary>
        public int width
        {
            get
            {
                return _xna_rectangle.Width;
            }
            set
            {
                _xna_rectangle.Width = value;
            }
        }
        /// <summary>
        /// A complete property for height
        /// </summary>
        public int height
        {
            get
            {
                return _xna_rectangle.Height;
            }
            set
            {
                _xna_rectangle.Height = value;
            }
        }
        /// <summary>
        /// A complete property for x
        /// </summary>
        public int x
        {
            get
            {
                return _xna_rectangle.X;
            }
            set
            {
                _xna_rectangle.X = value;
            }
        }
        /// <summary>
        /// A complete property for y
        /// </summary>
        public int y
        {
            get
            {
                return _xna_rectangle.Y;
            }
            set
            {
                _xna_rectangle.Y = value;
            }
        }

        /// <summary>
        /// Offset this rect instance's xna rect.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Offset(int x, int y)
        {
            // This shifts only the position. Width and height stay the same.
            _xna_rectangle.Offset(x, y);
        }

        /// <summary>
        /// Fetch the xna position.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 Pos
        {
            get { return new Vector2(_xna_rectangle.X, _xna_rectangle.Y); }
        }
        /// <summary>
        /// Fetch the xna size.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 Size
        {
            get
            {
                return new Vector2(_xna_rectangle.Width, _xna_rectangle.Height);
            }
        }

        /// <summary>
        /// Implicit cast function: From wrapper to XNA Rectangle
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static implicit operator Microsoft.Xna.Framework.Rectangle(Rect rect)
        {
            // This returns a copy, so changing the result does not change this Rect.
            return rect._xna_rectangle;
        }

        /// <summary>
        /// Calculate the area of the rectangle.
        /// </summary>
        public int area
        {
            get
            {
                // The multiplication is in int. A negative width or height gives a negative area,
                // and very large sizes can overflow.
                return _xna_rectangle.Width * _xna_rectangle.Height;
            }
        }

        /// <summary>
        /// Check if the rectangle is empty... Which means having zero area
        /// </summary>
        public bool is_Empty
        {
            get
            {
                // A rect counts as empty only when a side is exactly 0. A negative size is not
                // empty.
                return _xna_rectangle.Width == 0 || _xna_rectangle.Height == 0;
            }
        }

        /// <summary>
        /// This compares all four fields. other must not be null.
        /// </summary>
        public bool Equals(Rect other)
        {
            return _xna_rectangle == other._xna_rectangle;
        }
    }
}
