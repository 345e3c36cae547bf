/*
 * Draws a retained list of sprite items as textured quads, reusing one index pattern and one
 * vertex array across frames. Items are added, removed and reordered between frames. DrawBatch
 * walks them in list order, skips hidden ones, and sends runs of consecutive visible items as
 * single indexed draw calls until the bitmap or the tone, flash, opacity or blend settings change.
 * The projection computed at the start of DrawBatch is kept in a field and reused when
 * updateActiveEffect switches to the tone shader, so that method depends on a DrawBatch already in
 * progress.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RGSS_XNA;
using System.Linq;
namespace RGSS_XNA
{
  public class Preserving_SpriteBatcher
  {
    private const int InitialBatchSize = 256;
    /// <summary>
    /// 6 × 5461 = 32766 indices, the largest quad count whose index array still fits within
    /// short.MaxValue.
    /// </summary>
    private const int MaxBatchSize = 5461;
    private const int InitialVertexArraySize = 256;

    private Matrix _matrix;

    private readonly List<Sprite_DrawItem> _batchItemList;
    private readonly GraphicsDevice _device;
    /// <summary>
    /// Six indices per quad describe two triangles over four vertices. Only EnsureArrayCapacity
    /// replaces this array, and only with a larger one.
    /// </summary>
    private short[] _index;

    private VertexPositionColorTexture[] _vertexArray;

    Effect toneEffect;
    
    /// <summary>
    /// Viewport projection combined with the caller's transform. prepareEffectForBatch rebuilds it,
    /// and updateActiveEffect also passes it to the tone effect.
    /// </summary>
    Matrix projection;
    BasicEffect defaultEffect;
    Effect newEffect;

    public void resume()
    {
      foreach(var i in _batchItemList)
      {
        i.resume();
      }
    }
   
    public Viewport parent;

    public bool empty { get; set; }
    
    /// <summary>
    /// Writes the projection into the custom effect's named parameter when one is set, otherwise
    /// into the BasicEffect.
    /// </summary>
    private Matrix spriteEffectProjection
    {
      set
      {
        if (newEffect != null) {
          newEffect.Parameters["Projection"].SetValue(value);
        }
        else
          defaultEffect.Projection = value;
      }
    }

    /// <summary>
    /// Returns the custom effect when one is set, else the BasicEffect. Assigning null reverts to
    /// the BasicEffect.
    /// </summary>
    public Effect spriteEffect {
      get{
        return newEffect ?? defaultEffect;
      }
      set{
        newEffect = value;
      }
    }
    
    Sprite_DrawItem placeHolderItem;

    /// <summary>
    /// The tone effect comes from Cache.effect, which builds it on Graphics.Device, so that device
    /// must already exist.
    /// </summary>
    public Preserving_SpriteBatcher(GraphicsDevice device)
    {
      _device = device;
      _batchItemList = new List<Sprite_DrawItem>(InitialBatchSize);
      EnsureArrayCapacity(InitialBatchSize);
      defaultEffect = new BasicEffect(device);
      this.toneEffect = Cache.effect("ToneColor");
      defaultEffect.TextureEnabled = true;
      defaultEffect.VertexColorEnabled = true;
      placeHolderItem = new Sprite_DrawItem();
    }
    
    /// <summary>
    /// Copies the existing indices and fills in only the new quads, starting at the old quad count.
    /// For quad i it writes i*4+0,1,2 and i*4+1,3,2, matching the TL, TR, BL, BR vertex order used
    /// by DrawBatch. Growing from 256 to 300 items fills quads 256..299; quad 256 gets
    /// 1024,1025,1026,1025,1027,1026. The vertex array is replaced rather than copied, because
    /// DrawBatch refills it.
    /// </summary>
    private void EnsureArrayCapacity(int numBatchItems)
    {
      int neededCapacity = 6 * numBatchItems;

      if (_index != null && neededCapacity <= _index.Length)
      {
        // Someone already resized the list beyond this point.
        return;
      }

      var newIndex = new short[6 * numBatchItems];
      int start = 0;
      if (_index != null)
      {
        _index.CopyTo(newIndex, 0);
        start = _index.Length / 6;
      }


      for (int i = start; i < numBatchItems; i++)
      {
        newIndex[i * 6 + 0] = (short)(i * 4 + 0);
        newIndex[i * 6 + 1] = (short)(i * 4 + 1);
        newIndex[i * 6 + 2] = (short)(i * 4 + 2);
        newIndex[i * 6 + 3] = (short)(i * 4 + 1);
        newIndex[i * 6 + 4] = (short)(i * 4 + 3);
        newIndex[i * 6 + 5] = (short)(i * 4 + 2);
      }

      _index = newIndex;
      _vertexArray = new VertexPositionColorTexture[4 * numBatchItems];
    }

    /// <summary>
    /// Alpha blending, point sampling, no depth test, no culling and no extra transform.
    /// </summary>
    internal void DrawBatch()
    {
      DrawBatch(BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, Matrix.Identity);
    }
    
    public void DrawBatch(BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState, Matrix transformMatrix)
    {
      // Passes a null effect, which resets spriteEffect to the BasicEffect and sets its projection
      // before the first pass is applied.
      prepareEffectForBatch(blendState, samplerState, depthStencilState, rasterizerState, null, transformMatrix);
      
      spriteEffect.CurrentTechnique.Passes[0].Apply();

      if (_batchItemList.Count > MaxBatchSize)
        throw new ArgumentException("Cannot batch more than short.MaxValue items in a single batch");

      int start = 0;
      int end = 0;

      Bitmap texture = null;
      
      EnsureArrayCapacity(_batchItemList.Count);
      // last_item holds the previous visible item, not the previous list entry, because hidden
      // items continue before the assignment.
      Sprite_DrawItem current_item = placeHolderItem;
      Sprite_DrawItem last_item = null;
      for (int sprite = 0; sprite < _batchItemList.Count; sprite++)
      {
        
        if (!_batchItemList[sprite].visible)
          continue;
        last_item = current_item;
        current_item = _batchItemList[sprite];
        
        // Effect settings are compared only when either neighbor has a special effect, so between
        // two plain items a different blend type does not start a new batch.
        bool update_needed = current_item.has_special_effect || last_item.has_special_effect;
        if (update_needed)
        {
          update_needed = current_item.color_effect != last_item.color_effect || current_item.opacity != last_item.opacity || current_item.tone != last_item.tone || current_item.blend_type != last_item.blend_type; 
        }
                                                                                   
        // Bitmaps are compared by reference, so two distinct Bitmap objects split the batch even
        // if they look the same.
        bool batch_changed = !ReferenceEquals(current_item.bitmap, texture) || update_needed;
        
        if (batch_changed)
        {
          FlushVertexArray(start, end);
          
          texture = current_item.bitmap;
          // Each new run writes the vertex array from its start. The index array already covers
          // every count up to the list size.
          start = end = 0;
          if (update_needed)
          {
            updateActiveEffect(current_item, last_item);
            
          }
          _device.Textures[0] = (Texture2D)texture;
        }
        
        _vertexArray[end++] = current_item.vertexTL;
        _vertexArray[end++] = current_item.vertexTR;
        _vertexArray[end++] = current_item.vertexBL;
        _vertexArray[end++] = current_item.vertexBR;
        
        
      }
      // Draws the last run. An empty run returns at once.
      FlushVertexArray(start, end);
    }

    /// <summary>
    /// Either switches to the tone shader with the new item's flash, tone and opacity, or falls
    /// back to the BasicEffect. Opacity 255 becomes 1.0 and 128 becomes about 0.502. Blend type 1
    /// selects additive blending and any other value selects alpha blending, but the device blend
    /// state changes only when the type differs from the previous item.
    /// </summary>
    private void updateActiveEffect(Sprite_DrawItem newItem, Sprite_DrawItem oldItem)
    {
      if (newItem.has_special_effect)
      {
        spriteEffect = this.toneEffect;
        spriteEffect.Parameters["color_flash"].SetValue(newItem.color_effect.ToVector4());
        spriteEffect.Parameters["tone"].SetValue(newItem.tone.ToVector4());
        spriteEffect.Parameters["opacity"].SetValue(newItem.opacity* 1f / 255);
        spriteEffect.Parameters["Projection"].SetValue(projection);
        
      }
      else
        spriteEffect = null;
      spriteEffect.CurrentTechnique.Passes[0].Apply();

      if (oldItem.blend_type != newItem.blend_type)
      {
        switch (newItem.blend_type)
        {
          case 0:
            Graphics.Device.BlendState = BlendState.AlphaBlend;
            break;
          case 1:
            Graphics.Device.BlendState = BlendState.Additive;
            break;
          default:
            Graphics.Device.BlendState = BlendState.AlphaBlend;
            break;
        }
      }
    }


    /// <summary>
    /// Builds an orthographic projection with y pointing down. For a 640-wide viewport M11 is
    /// 2/640, so the half-pixel shift adds -1/640 to M41. The caller's transform is applied before
    /// the projection, and the transform is returned unchanged.
    /// </summary>
    private Matrix prepareEffectForBatch(BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState, Effect effect, Matrix transformMatrix)
    {
      // Setup things now so a user can change them.
      var device = Graphics.Device;
      device.BlendState = blendState;
      device.DepthStencilState = depthStencilState;
      device.RasterizerState = rasterizerState;
      device.SamplerStates[0] = samplerState;
      var vp = device.Viewport;
      // Setup our matrix according to coordinate system specification.

      Matrix.CreateOrthographicOffCenter(0, vp.Width, vp.Height, 0, 0, 1, out projection);
      // Apply half pixel offset to match pixel to texel mapping as shown in MSDN
      projection.M41 += -0.5f * projection.M11;
      projection.M42 += -0.5f * projection.M22;

      Matrix.Multiply(ref transformMatrix, ref projection, out projection);
      // Apply effect state
      spriteEffect = effect;
      spriteEffectProjection = projection;

      return transformMatrix;
    }

    /// <summary>
    /// Both callers pass start as 0, so end counts vertices: three quads give 12 vertices and
    /// 12/4*2 = 6 triangles.
    /// </summary>
    private void FlushVertexArray(int start, int end)
    {
      if (start == end) return;
      var primitiveCount = end - start;

      _device.DrawUserIndexedPrimitives(
          PrimitiveType.TriangleList,
          _vertexArray, 0, primitiveCount,
          _index, 0, primitiveCount / 4 * 2,
          VertexPositionColorTexture.VertexDeclaration);
    }

    internal void Clear()
    {
      _batchItemList.Clear();
    }
    
    public int Count
    {
      get { return _batchItemList.Count; }
    }

    internal int VisibleSpriteCount()
    {
      return _batchItemList.Count(s=>s.visible);
    }

    internal void Dispose()
    {
      parent = null;
      // Iterating a copy keeps the loop valid even if an item's dispose removes it from this list.
      foreach(var s in _batchItemList.ToArray())
      {
        s.dispose();
      }
      _batchItemList.Clear();
      _vertexArray = null;
      if(defaultEffect != null)
        defaultEffect.Dispose();
      defaultEffect = null;
      newEffect = null;
    }

    internal void Add(Sprite_DrawItem sprite)
    {
      _batchItemList.Add(sprite);
    }

    /// <summary>
    /// Moves a single item whose sort key has changed into place with adjacent swaps, assuming the
    /// rest of the list is already sorted. If the item is not in the list, i is -1 and neither
    /// pass runs.
    /// </summary>
    public void sort_sprites(Sprite_DrawItem changed_sprite)
    {
      var i = _batchItemList.IndexOf(changed_sprite);
      int compare = 0;
      if (i > 0 && _batchItemList[i-1] != null)
      {
        compare = changed_sprite.CompareTo(_batchItemList[i-1]);
        while(compare < 0)
        {
          var temp = _batchItemList[i - 1];
          _batchItemList[i - 1] = changed_sprite;
          _batchItemList[i] = temp;
          i--;
          if (i - 1 < 0) break;
          compare = changed_sprite.CompareTo(_batchItemList[i - 1]);
        }
      }
      if (i >= 0 && i < _batchItemList.Count - 1 && _batchItemList[i + 1] != null)
      {
        compare = changed_sprite.CompareTo(_batchItemList[i + 1]);
        while (compare > 0)
        {
          var temp = _batchItemList[i + 1];
          _batchItemList[i + 1] = changed_sprite;
          _batchItemList[i] = temp;
          i++;
          // Returns rather than breaks, because nothing is left to compare once the item reaches
          // the end.
          if (i + 1 >= _batchItemList.Count) return;
          compare = changed_sprite.CompareTo(_batchItemList[i + 1]);
        }
      }

    }

    /// <summary>
    /// List.Sort is not stable, so items that compare equal may change their relative order.
    /// </summary>
    internal void Sort()
    {
      _batchItemList.Sort(new Comparison<Sprite_DrawItem>(Sprite_DrawItem.Compare));
    }

    internal void Remove(Sprite_DrawItem sprite)
    {
      _batchItemList.Remove(sprite);
    }

    /// <summary>
    /// Tests each item against the given Sprite with the == operator.
    /// </summary>
    internal bool Contains(Sprite sprite_Mouse)
    {
      int i = _batchItemList.FindIndex(s=>s == sprite_Mouse);
      return (i >= 0);
    }
  }
  
}
