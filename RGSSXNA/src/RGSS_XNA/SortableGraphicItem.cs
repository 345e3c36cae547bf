using System;
using System.Collections.Generic;
using System.Linq;

namespace RGSS_XNA
{
    /// <summary>
    /// Parent class for graphical items, that can be sorted via their Z value. Can also be installed in a viewport.
    /// </summary>
    public class SortableGraphicItem : IComparable<SortableGraphicItem>
    {
        /// <summary>
        /// Incremental "out of order" item priority
        /// </summary>
        protected static int max_priority = 0;

        /// <summary>
        /// Item order, in case of Z values being in conflict.
        /// </summary>
        protected int incremental_value;
        /// <summary>
        /// The depth used for ordering. Lower values sort first, and incremental_value breaks ties.
        /// </summary>
        protected int _z;
        /// <summary>
        /// The viewport the item is inserted to.
        /// </summary>
        protected Viewport _viewport;

        /// <summary>
        /// Constructor
        /// </summary>
        public SortableGraphicItem()
        {
            // Every new item gets the next number, so items with equal z keep their creation
            // order.
            incremental_value = max_priority++;
        }

        /// <summary>
        /// Sorting id. A return value of 100 is for the screen, 200 for the windows, 5000 for the mouse
        /// </summary>
        public virtual int z
        {
            get
            {
                return _z;
            }
            set
            {
                _z = value;
            }
        }

        /// <summary>
        /// The z value sorter algorithm
        /// </summary>
        /// <param name="obj">The object that should be compared with</param>
        /// <returns></returns>
        public virtual int CompareTo(SortableGraphicItem obj)
        {
            var item = (obj as SortableGraphicItem);
            // obj must not be null; a null comparison throws here.
            if (item.z != z) return z.CompareTo(item.z);
            return incremental_value.CompareTo(item.incremental_value);
        }

        /// <summary>
        /// The viewport
        /// </summary>
        public Viewport viewport
        {
            get
            {
                return _viewport;
            }
            set
            {
                // The item is always detached from its current owner first, either the viewport or
                // the global Graphics list, so it is never held by both.
                if (_viewport != null)
                {
                    // Remove from viewport
                    _viewport.Remove(this);
                }
                else
                {
                    // Remove from result list
                    Graphics.removeItem(this);
                }
                _viewport = value;
                if (_viewport != null)
                {
                    // Add to viewport
                    _viewport.Add(this);
                }
                else
                {
                    Graphics.addItem(this);
                }
            }
        }

        /// <summary>
        /// Disposed status
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Dispose of a SortableGraphicItem
        /// </summary>
        public virtual void dispose()
        {
            _disposed = true;
            // The item is detached from whichever owner holds it. When the viewport is itself
            // being disposed, the item is left alone so the viewport can handle its own list.
            if (viewport == null)
            {
                // This item does not belong to a viewport
                Graphics.removeItem(this);
            }
            else
            {
                if (viewport.disposing == false)
                {
                    // Remove this item from the viewport
                    viewport.Remove(this);
                    // If the viewport is empty,
                    if (viewport.empty)
                    {
                        // Get rid of the viewport
                        viewport.dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Whether the item was disposed or not.
        /// </summary>
        public bool disposed
        {
            get { return _disposed; }
        }
    }
}
