/*
 * Models a framed window inside a viewport. It has a frame rectangle, an openness that shrinks the
 * drawn height around the vertical middle, a scrollable contents bitmap and a pulsing cursor. The
 * setters for position, size, padding, scroll and openness keep pos, contents_pos,
 * current_rectangle and contents_source consistent with each other. They also mark the back
 * texture stale when size or opacity changes. prepare, called through the viewport each frame,
 * rebuilds the back and cursor render targets from the shared windowskin parts, and resume and
 * dispose release them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GenericsPlus;
namespace RGSS_XNA
{
  public class Window : SortableGraphicItem
  { 
    public bool IsDisposed;
    public static Rectangle back_fill_source = new Rectangle(0, 0, 64, 64);
    public static Rectangle back_lines_source = new Rectangle(0, 64, 64, 64);
    public static Rectangle back_border_source = new Rectangle(64, 0, 64, 64);
    public static Texture2D windowskin_tint;
    public static Texture2D windowskin_lines;
    public static Microsoft.Xna.Framework.Color borderColor = Microsoft.Xna.Framework.Color.White;
    private static Microsoft.Xna.Framework.Color _fontColor = Microsoft.Xna.Framework.Color.White;
    private static Bitmap _windowskin;
    public Bitmap contents;
    private bool _active ;
    private int _padding = 12;
    private int _padding_bottom = 12;
    private bool _visible_override;
    private bool _cached_visibility;
    public bool pause;
    /// <summary>
    /// Changes left, top and bottom padding together. With width 200 and padding 12,
    /// contents_source.Width becomes 176.
    /// </summary>
    public int padding {
      get { return _padding; }
      set {
        _padding = value;
        _contents_pos.X = value + _pos.X;
        _contents_pos.Y = value + _pos.Y;
        _padding_bottom = value;
        contents_source.Width = Math.Max(0, current_rectangle.Width - 2 * _padding);
      }
    }
    /// <summary>
    /// Don't know what this is used for cause there is no property for padding bottom individually
    /// </summary>
    protected int padding_bottom {
      get { return _padding_bottom; }
      set {
        _padding_bottom = value;
        contents_source.Height = Math.Max(0, current_rectangle.Height - _padding - _padding_bottom);
      }
    }
    /// <summary>
    /// The skin parts are static and shared by all windows. They are rebuilt only when a different
    /// bitmap is assigned.
    /// </summary>
    public static Bitmap windowskin{
      get{return _windowskin;}
      set{
        if (_windowskin != value) { 
          _windowskin = value;
          create_skin_parts();
        }
      }
    }
    public bool arrows_visible = true;
    public virtual bool active
    {
      get{return _active;}
      set{
        _active = value;
      }
    }
    public Rectangle rectangle;
    public Rectangle current_rectangle;
    public bool visible
    {
      get { return _cached_visibility; }
      set { _visible_override = value;
      update_visibility();
      }
    }
    /// <summary>
    /// The window counts as visible only if visibility was requested and both openness and opened
    /// height exceed 16. So openness 16, or a frame 16 pixels high, hides it.
    /// </summary>
    private void update_visibility() { 
      _cached_visibility= _visible_override && openness > 16 && current_rectangle.Height > 16;
    }
    /// <summary>
    /// The tone is stored in RPG.System. Setting it rebuilds the shared tinted skin.
    /// </summary>
    public static Tone tone {
      get { return RPG.System._window_tone; }
      set { RPG.System._window_tone = value;//switch window tone.
      create_skin_parts();
      }
    }

    public RenderTarget2D backTex;
    public RenderTarget2D cursTex;

    private bool back_changed;

    /// <summary>
    /// Represents the x coordinate of the frame
    /// </summary>
    public virtual int x { 
      get { return rectangle.X; }
      // rectangle, _pos and _contents_pos move together, with the contents sitting padding pixels
      // inside the frame.
      set { rectangle.X = value ; _pos.X = value;
      _contents_pos.X = value + _padding ; } }
    /// <summary>
    /// Represents the y coordinate of the frame
    /// </summary>
    public virtual int y { 
      get { return rectangle.Y;}
      set { rectangle.Y = value; _pos.Y = value; 
      _contents_pos.Y = value + _padding; } }
    /// <summary>
    /// represents the width of the frame
    /// </summary>
    public virtual int width { 
      get { return rectangle.Width;}
      // Marks the back texture stale, so prepare rebuilds it at the new size.
      set { rectangle.Width = value;
      back_changed = true;
      current_rectangle.Width = value;
      contents_source.Width = value - 2 * padding; } }
    /// <summary>
    /// Represents the height of the frame
    /// </summary>
    public virtual int height{ get {return rectangle.Height;}
      // Recomputes the opened rectangle from the new height, then the cached visibility, which
      // depends on that rectangle.
      set{
      rectangle.Height = value;
      back_changed = true;
      openness_changed();
      update_visibility(); }}
    public override int z
    {
      get
      {
        return _z;
      }
      set
      {
        // Layer depths: z 100 gives about 0.1953 for contents and 0.1973 for the cursor, keeping
        // the cursor just above.
        _z = value;
        contentLayer = _z / 512f;
        cursorLayer = (_z + 1) / 512f;
      }
    }
    /// <summary>
    /// Represents the x coordinate of the displayed window contents
    /// </summary>
    public int ox {
      get { return _ox; }
      set { _ox = value;
      _contents_pos.X = _pos.X + _padding;
      contents_source.X = value;
      } }
    /// <summary>
    /// Represents the y coordinate of the displayed window contents
    /// </summary>
    public int oy {
      get { return _oy; }
      set{
      _oy = value;
      _contents_pos.Y = _pos.Y + _padding;
      // Offset by half the height hidden by openness, the same way openness_changed computes it.
      contents_source.Y =(rectangle.Height - current_rectangle.Height)/2 + _oy;
      } }
    private int _ox;
    private int _oy;

    
    public Microsoft.Xna.Framework.Vector2 pos{get { return _pos; }}
    /// <summary>
    /// Shifted down by half the closed-off height, so the contents stay centred as the window
    /// opens.
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 contents_pos { get { return _contents_pos + (Microsoft.Xna.Framework.Vector2.UnitY *(rectangle.Height - current_rectangle.Height) / 2f); } }
    
    private Color _back_color = new Color(192,192,192,192);
    /// <summary>
    /// The opacity(alpha level) of the Windows backgroung
    /// </summary>
    public virtual float back_opacity { 
      get { return _back_color.alpha; } 
      set { 
        // All four channels get the same value, and the back is marked stale so prepare redraws it
        // with the new opacity.
        _back_color.red = _back_color.green = _back_color.blue= _back_color.alpha = value;
        back_changed = true;
      }
    }
    public virtual Color back_color { get {  
        return _back_color; }
    }
    public byte opacity = 255;
    private byte _contents_opacity = 255;
    /// <summary>
    /// Represents the opacity of the Window Contents
    /// </summary>
    public int contents_opacity {
      get { return _contents_opacity; } 
      // Clamped, so 300 is stored as 255 and -5 as 0.
      set { _contents_opacity = (byte) MathHelper.Clamp(value,0,255); }
    }
    private int _openness = (int)255;
    /// <summary>
    /// represents the vertical opening of the window the vertical middle of which stays constant
    /// </summary>
    public int openness
    {
      get { return _openness; }
      set
      {
        // The check happens before clamping, so setting 300 while at 255 still recomputes, with
        // the same result.
        if (_openness != value)
        {
          _openness = Math.Max(0, Math.Min(255, value));
          openness_changed();
          update_visibility();
        }
      }
    }
    /// <summary>
    /// With height 100 and openness 128, the opened height is 50 and its top is y+25.
    /// contents_source.Y becomes 25+oy, and its height becomes 50-12-12=26.
    /// </summary>
    private void openness_changed(){
      current_rectangle.Height = (int)(rectangle.Height * (_openness / 255f));
      current_rectangle.Y = y + (height / 2) - (current_rectangle.Height / 2);
      contents_source.Y =(rectangle.Height - current_rectangle.Height)/2 + _oy;
      contents_source.X =(rectangle.Width - current_rectangle.Width)/2 + _ox;
      contents_source.Height = current_rectangle.Height - _padding - _padding_bottom;
      contents_source.Width = current_rectangle.Width - 2 * _padding;
    }
    private Vector2 _pos = Vector2.Zero;
    private Vector2 _contents_pos = Vector2.Zero;
    public Rectangle contents_source;
    public Rect cursor_rect = new Rect();
    public float contentLayer = 0.5f;
    public float cursorLayer = 0.51f;
    public Microsoft.Xna.Framework.Color cursorColor = Microsoft.Xna.Framework.Color.White;
    public byte cursorAlpha;
    protected int t;
    public bool hideCursor;
    private Viewport _viewport;

    public Window()
    {
        viewport = null;
    }
    /// <summary>
    /// The height setter computes current_rectangle, but it is then set to a copy of the full
    /// rectangle.
    /// </summary>
    public void initialize(int x, int y, int width, int height)
    {
      _z = 100;
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
      current_rectangle = rectangle;
      visible = true;
      active = true;
    }
    /// <summary>
    /// Releases the window, removes it from its viewport or from the graphics list and disposes its contents.
    /// </summary>
    public virtual void dispose()
    {
      // A window whose viewport is itself disposing is not removed here, since Viewport.dispose
      // clears its list afterwards. Otherwise, removing the window may dispose a viewport that is
      // left empty.
      if(!IsDisposed)
      {
        if(viewport == null) Graphics.removeItem(this);
        else if(!viewport.disposing)
        {
          viewport.Remove(this);
          if(viewport.empty) viewport.dispose();
        }
        IsDisposed = true;
        resume();   // releases the back and cursor render targets
        if (contents != null)
        contents.dispose();
      }
    }
    public virtual void update()
    {
      t++;
      // z follows the viewport's z on every update.
      if(viewport != null)
        z = viewport.z;
      if(active)
      {
        // While active, cursorAlpha stays between 128 and 255. For example, t 10 gives v 60 and
        // alpha 188, and t 30 gives v 180 and alpha 203.
        int v = (t * 6) % 256;
        cursorAlpha = (byte)((v < 128) ? (128 + v) : (383 - v));
      }
      else cursorAlpha = 255;
    }
    public virtual void refresh()
    {
      if (backTex == null && width * height != 0)
        CreateBack();
    }
    /// <summary>
    /// Cuts out the lines region and tints the fill region with the current tone. The results are
    /// shared by every window.
    /// </summary>
    private static void create_skin_parts()
    {
      windowskin_lines = Graphics.clip(_windowskin,new Rectangle(0,64,64,64));
      windowskin_tint = Graphics.tint(windowskin,new Rectangle(0,0,64,64),tone);
    }
    /// <summary>
    /// Sized to the full frame, not the opened height. back_changed is cleared, so prepare won't
    /// rebuild the back until size or opacity changes again.
    /// </summary>
    protected void CreateBack()
    {
      if (backTex != null) backTex.Dispose();
      back_changed = false;
      backTex = new RenderTarget2D(Graphics.Device, width, height);
        Graphics.window_back(ref backTex, width, height,back_lines_source, back_border_source,(byte)back_opacity);
    }
    private void createCursor()
    {
        cursTex = Graphics.cursor(windowskin,cursor_rect);
    }

    public bool is_open{get{return openness == 0xff;}}
    public bool is_close{get{return openness == 0;}}
    /// <summary>
    /// Completes initialization operations that were delayed for synchronous viewports. 
    /// OutOfSync inizialization operations include resyncronizing a stale RenderTarget with current window tone and padding settings
    /// </summary>
    public void prepare(){
      // Nothing is built while the window is hidden. The back is rebuilt when it is missing or
      // stale and the opened size is non-zero. The cursor is rebuilt when it is missing or its
      // size differs from cursor_rect.
      if (visible) {
        if (opacity > 0) {
          if (backTex == null || back_changed) {
            if (current_rectangle.Width != 0 && current_rectangle.Height != 0) {
              CreateBack();
            }
          }
        }
        if (cursor_rect != null && !cursor_rect.is_Empty) {
          if (cursTex == null || cursor_rect.height != cursTex.Height || cursor_rect.width != cursTex.Width) createCursor();
        }
      }
    }
    /// <summary>
    /// Releases both render targets and nulls them, so refresh or prepare creates them anew.
    /// </summary>
    public virtual void resume(){
      if (backTex != null) backTex.Dispose();
      backTex = null;
      if (cursTex != null) cursTex.Dispose();
      cursTex = null;
    }
  }
}
