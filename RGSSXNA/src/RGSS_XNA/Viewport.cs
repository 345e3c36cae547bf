/*
 * Gathers sprites, windows and at most one plane into a screen region that draws them with its own
 * offset, tone and flash colour. Items join through Add and leave through Remove. Each frame,
 * prepare lets the windows rebuild their render targets and update fades the flash. draw_to_screen
 * then draws the plane, the sprite batch, the windows, and last the tone and colour overlays, all
 * translated by the region's position minus ox/oy and drawn through a scissor rasterizer set up
 * for its bounds. dispose sets the disposing flag that Window.dispose checks, so windows don't
 * remove themselves while the viewport is tearing them down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GenericsPlus;
using Rpgmxc_lib;

namespace RGSS_XNA{
  public class Viewport
    : SortableGraphicItem{
    /// <summary>
    /// When true, initialize registers each new viewport with Graphics.
    /// </summary>
    internal static bool autoAdd = true;
    /// <summary>
    /// Windowskin source rectangles for the scroll arrows used by drawArrow: index 0 is drawn at
    /// the bottom edge, 1 at the left, 2 at the right and 3 at the top.
    /// </summary>
    public static List<Rectangle> content_arrows = new List<Rectangle>(){
  new Rectangle(88,40,16,8) ,
  new Rectangle(80,24,8,16) ,
  new Rectangle(104,24,8,16),
  new Rectangle(88,16,16,8)};
    /// <summary>
    /// Four frames of the pause indicator, picked by pattern.
    /// </summary>
    public static List<Rectangle> pause_arrows = new List<Rectangle>(){
  new Rectangle(96,64,16,16),
  new Rectangle(112,64,16,16),
  new Rectangle(96,80,16,16),
  new Rectangle(112,80,16,16)};

#region fields

    /// <summary>
    /// anime counts draws of paused windows, and pattern indexes pause_arrows. Both are shared by
    /// every window in this viewport.
    /// </summary>
    private int anime;
    private int pattern;

    public Rectangle rect {
      get{
        return xna_viewport.Bounds;
      }
      // Writes each field straight into the stored XNA viewport field, which is a struct, so the
      // changes stay in this object.
      set{
        xna_viewport.X = value.X;
        xna_viewport.Y = value.Y;
        xna_viewport.Width = value.Width;
        xna_viewport.Height = value.Height;
      }
    }
    public int x {
      get { return xna_viewport.X; } 
      set { xna_viewport.X = value; }
    }
    public int y {
        get { return xna_viewport.Y; }
        set { xna_viewport.Y = value; }
    }
    public int width {
        get { return xna_viewport.Width; }
        set { xna_viewport.Width = value; }
    }
    public int height {
        get { return xna_viewport.Height; }
        set { xna_viewport.Height = value; }
    }

    private Preserving_SpriteBatcher sprites;

    public bool visible = true;
    public Tone tone = new Tone(0,0,0);
    public Color color = new Color(0,0,0,0);
    private RList<Window> windows = new RList<Window>();
    private Plane plane;

    /// <summary>
    /// Colour passed to flash. Its alpha is the start value that update scales down to zero over
    /// flash_duration frames.
    /// </summary>
    private Color flash_color_start;
    private int flash_duration;
    /// <summary>
    /// remaining frames of the flashing effect
    /// </summary>
    private int flash_timer;

    /// <summary>
    /// The underlying XNA Viewport
    /// </summary>
    private Microsoft.Xna.Framework.Graphics.Viewport xna_viewport;

    private Microsoft.Xna.Framework.Color plus;
    private Microsoft.Xna.Framework.Color minus;

#endregion
#region Constructors
    /// <summary>
    /// Covers the whole screen as given by Graphics.width and Graphics.height.
    /// </summary>
    public Viewport(string name):this(name,0,0,Graphics.width,Graphics.height)
    {
    }
    public Viewport(int x, int y, int width, int height) : this("not_set" ,x, y, width, height) { }
    public Viewport(string name, int x, int y, int width, int height)
    {
      initialize(name, x, y, width, height);
    }
    /// <summary>
    /// Leaves the viewport uninitialized. A subclass has to call initialize before drawing, since
    /// sprites and the XNA viewport are only set there.
    /// </summary>
    public Viewport() { }
    protected void initialize(string name, Rect r) { initialize(name , r.x,r.y,r.width,r.height); }
    /// <summary>
    /// Registration with Graphics happens before the sprite batcher is created. The batcher gets
    /// this viewport as its parent.
    /// </summary>
    protected void initialize(string name, int x, int y, int width, int height){
        this.name = name;
        xna_viewport = new Microsoft.Xna.Framework.Graphics.Viewport(x,y,width,height);
        if (autoAdd) {
            Graphics.addItem(this);
        }
        sprites = new Preserving_SpriteBatcher(Graphics.Device);
        sprites.parent = this;
    }
#endregion
    internal void disconnect(){Graphics.removeItem(this);}
    private void makeLabel(string name){
        Sprite label = new Sprite(this);
        Microsoft.Xna.Framework.Threading.BlockOnUIThread(()=>
        {
            label.bitmap = new Bitmap(64,24);
            label.bitmap.clear(new Color(255,0,0,128));
            label.z = 200;
            label.bitmap.draw_text(new Rect(0,0,64,24),name);
            label.bitmap.change_name("Label");
        });
    }
    public string name;
    public bool disposing;
    /// <summary>
    /// Gets whether the <see cref="Viewport"/> had been disposed of
    /// </summary>
    public bool disposed;
    /// <summary>
    /// disposing is set before the windows are disposed, so that Window.dispose skips removing
    /// itself from this list while it is being walked. The list is cleared afterwards instead.
    /// </summary>
    public virtual void dispose()
    {
      if (disposed) return;
      disposing = true;
      if(sprites != null)
      {
        sprites.Dispose();
        sprites.Clear();
        sprites = null;
      }
      windows.each((Window w)=>w.dispose());
      windows.Clear();
      Graphics.removeItem(this);
      disposed = true;
    }


  public int ox;
  public int oy;
  /// <summary>
  /// Both conversions expose the stored XNA viewport; the second gives only its bounds.
  /// </summary>
  public static implicit operator Microsoft.Xna.Framework.Graphics.Viewport(Viewport op1) { return op1.xna_viewport; }
  public static implicit operator Rectangle(Viewport op1) { return op1.xna_viewport.Bounds; }
  /// <summary>
  /// Sets both the current colour and the fade's start colour to copies of color, and restarts the
  /// timer at duration.
  /// </summary>
  public void flash(Color color, int duration) {
    if (color == null) color = new Color();
    this.color = color.Clone;
    flash_color_start = color.Clone;
    flash_duration = flash_timer  = duration;
  }
  /// <summary>
  /// Fades the flash linearly. With start alpha 200 and duration 20, the first call leaves 19
  /// frames and alpha 190, and the twentieth call reaches 0. A duration of zero never enters the
  /// branch, so the colour keeps its alpha.
  /// </summary>
  public virtual void update(){
      if (flash_timer > 0) {
          --flash_timer;
          color.alpha = flash_color_start.alpha * flash_timer / flash_duration;
      }
  }


  /// <summary>
  /// Tiles the plane's bitmap over the plane's src_rect size, starting at the viewport origin, with
  /// the tile grid shifted by the plane's ox/oy. The transform then places the result on screen.
  /// </summary>
  private void draw_plane(ref Matrix transform) {
    Graphics.SpriteBatch.Begin(
      SpriteSortMode.FrontToBack, 
      (plane.blend_type==1) ? GraphicStates.blendAdd : BlendState.AlphaBlend,
      GraphicStates.CompatiblePointSampler,null,
      GraphicStates.ScissorTestRasterizer, 
      null,
      transform);  

    float op = plane.opacity / 255f;
    Microsoft.Xna.Framework.Color color = new Microsoft.Xna.Framework.Color(op , op , op , op);
    Rectangle dest_rect = new Rectangle();
    Rectangle src = new Rectangle();
    Bitmap bitmap = plane.bitmap;
    int bitmapwidth = bitmap.width;
    int bitmapheight = bitmap.height;
    // The double modulo keeps the shift within 0..width-1 even for a negative ox, because C# %
    // keeps the sign. ox 40 with a 32-wide bitmap gives startX -8, and ox -10 gives -22.
    int startX = -(((plane.ox % bitmapwidth) + bitmapwidth) % bitmapwidth);
    int startY = -(((plane.oy % bitmapheight) + bitmapheight) % bitmapheight);
    int width = plane.src_rect.width;
    int height = plane.src_rect.height;

    src.X = src.Y = 0;
    src.Width = dest_rect.Width = bitmap.width;
    src.Height = dest_rect.Height = bitmap.height;

    for(int x = startX; x < width; x+=bitmapwidth)
    {
      int X = x;
      // A tile that starts left of the origin is cut off. For x -8 and width 32 it draws 24 pixels
      // at 0, taken from source column 8.
      if (X < 0)
      {
        dest_rect.X = 0;
        dest_rect.Width = bitmapwidth + X;
        src.X = bitmapwidth - dest_rect.Width;
      }
      else
      {
        dest_rect.X = X;
        // The last column is trimmed to what remains. With width 100, the tile at 88 draws only 12
        // pixels.
        if (x >= width - bitmapwidth)
          dest_rect.Width = width - x;
        else
          dest_rect.Width = bitmapwidth;

        src.X = 0;
      }
      for (int y = startY; y < height; y+=bitmapheight)
      {

        if (y < 0)
        {
          dest_rect.Y = 0;
          dest_rect.Height = bitmapheight + y;
          src.Y = bitmapheight - dest_rect.Height;
        }
        else
        {
          dest_rect.Y = y;
          if (y > height - bitmapheight)
          {
            dest_rect.Height = height - y;
          }
          else
          {
            dest_rect.Height = bitmapheight;
          }
          src.Y = 0;
        }

        // Source and destination sizes are kept equal, so tiles are never scaled.
        src.Width = dest_rect.Width;
        src.Height = dest_rect.Height;
        
        Graphics.SpriteBatch.Draw(bitmap, dest_rect, src, color);
      }
    }
    
      Graphics.SpriteBatch.End();
    }
    /// <summary>
    /// Draws scroll arrows in viewport space, one on each side where contents_source leaves part of
    /// the contents hidden. A paused window shows the animated pause frame instead of the bottom
    /// arrow.
    /// </summary>
    private void drawArrow(Window window, ref Microsoft.Xna.Framework.Color cc) {
      // Instead of drawing on the window, draw on the viewport
      if (window.contents_source.Left > 0) {
        Graphics.SpriteBatch.Draw(Window.windowskin, new Vector2(window.pos.X + 4, window.pos.Y + window.height / 2 - 8),
                       content_arrows[1],cc);
      } 
      if (window.contents_source.Top > 0) {
        Graphics.SpriteBatch.Draw(Window.windowskin, new Vector2(window.pos.X + window.width / 2 - 8, window.pos.Y + 4) ,
                      content_arrows[3], cc);
      } 
      if (window.contents_source.Right < window.contents.width) {
        Graphics.SpriteBatch.Draw(Window.windowskin, new Vector2(window.pos.X + window.width - 12, window.pos.Y + window.height/ 2 - 8),
                      content_arrows[2], cc);
      }
      if (window.pause) {
        // pattern advances once every 17 draws, since anime counts up to 17 before it resets.
        anime += 1;
        if (anime > 16) { 
          anime = 0;
          pattern = (pattern + 1) % 4;
        }
        Graphics.SpriteBatch.Draw(Window.windowskin, new Vector2(window.pos.X + window.width / 2 - 8,window.pos.Y + window.height - 16),
            pause_arrows[pattern], cc);
      } else {
        if (window.contents_source.Bottom < window.contents.height) {
          Graphics.SpriteBatch.Draw(Window.windowskin, new Vector2(window.pos.X + window.width / 2 - 8 , window.pos.Y + window.height - 12),
                        content_arrows[0], cc);
        }
      }
    }
  /// <summary>
  /// Returns early when nothing is registered or the viewport is hidden. It sets up the transform
  /// and scissor only when some layer has something to draw.
  /// </summary>
  public void draw_to_screen(){
    if (empty || !visible) return;
    List<Window> to_draw_windows = windows.Where((Window w)=>w.visible).ToList();
    int sprite_count = sprites.VisibleSpriteCount();
    if (to_draw_windows.Count > 0 || plane != null && plane.visible || sprite_count > 0 || color.alpha > 0) {
        // Shifts everything by the viewport's screen position minus its scroll offset, so items
        // use viewport-local coordinates.
        Matrix transform = Matrix.CreateTranslation(new Vector3(xna_viewport.X - ox, xna_viewport.Y - oy, 0));

        RasterizerState viewportRasterizer = Graphics.setScissorRectangle(xna_viewport.Bounds);

      if (plane != null && plane.visible) 
        draw_plane(ref transform);

      if (sprite_count > 0)
        sprites.DrawBatch(BlendState.AlphaBlend, GraphicStates.CompatiblePointSampler, DepthStencilState.None, viewportRasterizer, transform);

       //Draw the windows
      if (to_draw_windows.Count > 0) {
          Graphics.SpriteBatch.Begin(
            SpriteSortMode.Deferred,
            BlendState.AlphaBlend , 
            GraphicStates.CompatiblePointSampler,null,
            viewportRasterizer,
            null,
            transform);
        
        draw_windows(to_draw_windows);
        
        //End drawing
          Graphics.SpriteBatch.End();
      }

      // The tone is applied as two full-rectangle passes over everything drawn so far: the
      // positive part is added, then the negative part is subtracted.
      if (!tone.isDefault) {
          tone.toColors(out plus, out minus);

          Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.blendAdd);
          Graphics.SpriteBatch.Draw(Graphics.mono,xna_viewport.Bounds,plus);
          Graphics.SpriteBatch.End();

          Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.blendSubtract);
          Graphics.SpriteBatch.Draw(Graphics.mono,xna_viewport.Bounds,minus);
          Graphics.SpriteBatch.End();
      }
      // The flash or colour overlay goes last, so it also covers the tone.
      if (color.alpha > 0) {
          Graphics.SpriteBatch.Begin();
        Graphics.SpriteBatch.Draw(Graphics.mono,xna_viewport.Bounds,color.xna_color);
        Graphics.SpriteBatch.End();
      }
    }
  }

  /// <summary>
  /// Draws each window as back texture, then cursor, then contents and arrows. Each is tinted with
  /// an equal-channel colour, so opacity scales all channels.
  /// </summary>
  private void draw_windows(List<Window> to_draw_windows) {
    Microsoft.Xna.Framework.Color white = Color.White;
    byte op;
    Microsoft.Xna.Framework.Color cc;
    byte co;
    Microsoft.Xna.Framework.Color cco;
    foreach (Window window in to_draw_windows) { 
      if (window.opacity > 0) {
        op = window.opacity; cc = new Color(op,op,op,op);
        // The back texture is drawn at the window's position with its current opened size.
        Graphics.SpriteBatch.Draw(
          window.backTex,
          new Rectangle((int)window.pos.X, (int)window.pos.Y, window.current_rectangle.Width, window.current_rectangle.Height),
          null,cc);
      }
      if (!window.hideCursor && window.cursor_rect != null && window.cursTex != null &&
        window.cursor_rect.width != 0 && window.cursor_rect.height != 0) {
        if (white.A == 0xff) {
          // Puts cursorAlpha, set by Window.update, into every channel, which makes the cursor
          // pulse.
          window.cursorColor = new Microsoft.Xna.Framework.Color((int)window.cursorAlpha , (int)window.cursorAlpha , (int)window.cursorAlpha , (int)window.cursorAlpha);
          Graphics.SpriteBatch.Draw(window.cursTex,
              window.contents_pos + window.cursor_rect.Pos - new Vector2(window.ox, window.oy), null, window.cursorColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, window.cursorLayer);
        } else {
          Graphics.SpriteBatch.Draw(window.cursTex,
                window.contents_pos + window.cursor_rect.Pos - new Vector2(window.ox, window.oy), null, white, 0f, Vector2.Zero, 1f, SpriteEffects.None, window.cursorLayer);
        }
      }

      if (window.contents_opacity > 0) { 
        co = (byte)window.contents_opacity; cco = new Color(co,co,co,co);
        Graphics.SpriteBatch.Draw(window.contents,window.contents_pos, window.contents_source, cco);
        if (window.is_open && window.arrows_visible) {
          drawArrow(window, ref cco);
        }
      }
    }
  }
  private int spritecount{get{return sprites.Count;}}
#region SortableGraphicItem
  internal void sort_sprites(Sprite_DrawItem sprite){sprites.sort_sprites(sprite);}
  /// <summary>
  /// Sprites go into the batcher and are sorted, windows go into the list, and a plane replaces any
  /// previous one. Other item types throw. Nothing is added while bypassSorting is set.
  /// </summary>
  public void Add(SortableGraphicItem item){
    if (bypassSorting) return;

    if (item is Sprite) {
   
      Sprite sprite = item as Sprite;
        sprites.Add(sprite);
        if (!bypassSorting) { sort_sprites(sprite); }
    }else if (item is Window) windows.Add(item as Window); 
    else if (item is Plane) plane = item as Plane;
    else throw new NotImplementedException();
  }
  /// <summary>
  /// Removing any plane empties the plane slot, whichever plane it held.
  /// </summary>
  public void Remove(SortableGraphicItem sprite) {
    if (sprite is Sprite) sprites.Remove(sprite as Sprite);
    else if (sprite is Window) windows.Remove(sprite as Window);
    else if (sprite is Plane) plane = null;
    else throw new NotImplementedException();
  }

  /// <summary>
  /// Used to skip drawing and preparing. Window.dispose also uses it to dispose a viewport that has
  /// nothing left in it.
  /// </summary>
  public bool empty{get{return windows.empty && sprites.empty && plane == null && color.alpha == 0;}}

#endregion
  /// <summary>
  /// Lets each window build missing or stale back and cursor textures before they are drawn.
  /// </summary>
  public void prepare()
  {
    if (empty || !visible) return;
    foreach (Window window in windows) window.prepare();
  }
  public override string ToString()
  {
    return string.Format("{0} , {1} sprites , {2} windows",name,spritecount,windows.Count);
  }
  internal bool Contains(Sprite sprite_Mouse){return sprites != null && sprites.Contains(sprite_Mouse);}
  /// <summary>
  /// Passes resume on to every contained item. For windows, this releases the render targets that
  /// prepare later rebuilds.
  /// </summary>
  public void resume()
  {
    sprites.resume();
    foreach (Window window in windows) window.resume();
    if (plane != null) plane.resume();
  }
  /// <summary>
  /// Walks a copy, because each window's dispose removes that window from this list.
  /// </summary>
  public void clear()
  {
    if (sprites != null) sprites.Dispose();
    if (windows != null) foreach (Window w in windows.ToArray()) w.dispose(); 
    windows.Clear();
    if (plane != null) plane.dispose();
  }
  public bool bypassSorting;
  }

}
