/*
 * Loads game assets and keeps bitmaps in one dictionary per graphics folder, so repeated requests
 * return the same Bitmap. init must run first, because every load uses the stored ContentManager
 * or its root directory. Bitmap requests go through load_bitmap, which builds a
 * Graphics/<folder>/<name> key, adds a hue suffix when needed, and on a miss calls TryLoadTexture.
 * TryLoadTexture falls back to rewritten names and finally to a placeholder texture. Binary data
 * and shader effects are read from title storage without caching, and resume empties every cache
 * and unloads the content manager.
 */
using System;
using System.Collections.Generic;
using GenericsPlus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RGSS_XNA;

namespace RGSS_XNA
{
  public static class Cache
  {
    /// <summary>
    /// File suffix of the compiled effects read by spriteEffect.
    /// </summary>
    static string eff_ext = ".ogl.mgfxo";
    private static ContentManager Content ;
    private static Dictionary<string, Bitmap> Animations = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> System = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Faces = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Characters = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Parallaxes = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Pictures = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Tilesets = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Titles1 = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Titles2 = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Battlebacks1 = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Battlebacks2 = new Dictionary<string, Bitmap>();
    private static Dictionary<string, Bitmap> Battlers = new Dictionary<string, Bitmap>();
    private static Texture2D _texture_missing;

    /// <summary>
    /// Loaded on first use from Graphics\Missing and returned by TryLoadTexture when every name
    /// variant fails.
    /// </summary>
    private static Texture2D TextureMissing
    {
      get
      {
        if (_texture_missing == null)
        {
          _texture_missing = Content.Load<Texture2D>("Graphics\\Missing");
        }
        return _texture_missing;
      }
    }

    public static void init(ContentManager content)
    {
      Cache.Content = content;
      Font.init();
    }

    /// <summary>
    /// The dictionaries are cleared along with the content unload, so later requests load fresh
    /// textures. Setting the placeholder to null lets TextureMissing load it again on next use.
    /// </summary>
    public static void resume()
    {
      Cache.Animations.Clear();
      Cache.System.Clear();
      Cache.Faces.Clear();
      Cache.Characters.Clear();
      Cache.Parallaxes.Clear();
      Cache.Pictures.Clear();
      Cache.Tilesets.Clear();
      Cache.Titles1.Clear();
      Cache.Titles2.Clear();
      Cache.Battlebacks1.Clear();
      Cache.Battlebacks2.Clear();
      Cache.Battlers.Clear();
      Cache.Content.Unload();
      Cache.TextureMissing.Dispose();
      _texture_missing = null;
    }

    /// <summary>
    /// Reads &lt;root&gt;/p.bin, where p may include subfolders. GenericsPlus fills the array
    /// through the ref parameter, starting from an empty array.
    /// </summary>
    public static T1[] load_datas<T1>(string p)
      where T1 : IBinarizable
    {
      using(var f = TitleContainer.OpenStream(global::System.IO.Path.Combine(Content.RootDirectory, p + ".bin")))
      {
        using (var reader = new global::System.IO.BinaryReader(f))
        {
          T1[] obj = new T1[0];

          GenericsPlus.IOExtensions.Read(reader, ref obj);

          return obj;
        }
      }
      
    }

    public static T1 load_data<T1>(string p) where T1 : IBinarizable, new()
    {
      using(var f = TitleContainer.OpenStream(global::System.IO.Path.Combine(Content.RootDirectory, p + ".bin")))
      {
        using (var reader = new global::System.IO.BinaryReader(f))
        {
          // For reference types default is null, so an instance is created for Read to fill; value
          // types start from their default.
          T1 obj = default(T1) == null ? Activator.CreateInstance<T1>() : default(T1);
          GenericsPlus.IOExtensions.Read(reader, ref obj);
          return obj;
        }
      }
    }


    private static Bitmap load_bitmap(string name, string folder, Dictionary<string, Bitmap> cache_dict,
      int delta_hue)
    {
      // Null, empty and the text nil each yield a new blank Bitmap that is not cached.
      if (name == null || name == "" || name == "nil")
      {
        return new Bitmap();
      }

      // Hue-shifted copies are cached under the path plus _hue, separate from the unshifted entry:
      // name Fire with hue 120 in Animations gives the key Graphics/Animations/Fire_120. This
      // branch uses cache_dict without a null check, so callers passing a hue must supply a
      // dictionary.
      if (delta_hue != 0)
      {
        var target = string.Format("Graphics/{0}/{1}", folder, name);
        var key = '_' + delta_hue.ToString();
        if (!cache_dict.ContainsKey(target + key))
        {
          var t = TryLoadTexture(target);
          var bitmap = new Bitmap(t);
          bitmap.change_hue(delta_hue);
          bitmap.change_name(target + key);
          cache_dict.Add(target + key, bitmap);  
        }
        return cache_dict[target + key];
      }

      var filename = string.Format("Graphics/{0}/{1}", folder, name);
      // A null dictionary, as passed for fogs and lights, loads a new Bitmap on every call.
      if (cache_dict != null)
      {
        if (!cache_dict.ContainsKey(filename))
        {
          var t = TryLoadTexture(filename);
          t.Name = filename;
          cache_dict.Add(filename, new Bitmap(t));
        }
        return cache_dict[filename];
      }
      else
      {
        var t = TryLoadTexture(filename);
        t.Name = filename;
        return new Bitmap(t);
      }          
    }
    
    private static SpriteFont spritefont(string name, string folder)
    {
      var filename = string.Format("Graphics/{0}/{1}", folder, name);

      var tex =  Content.Load<SpriteFont>(filename);
      return tex;

    }

    /// <summary>
    /// Reads Content/&lt;folder&gt;/&lt;name&gt;.ogl.mgfxo fully into memory and builds a new
    /// Effect on Graphics.Device on each call, with no caching. This path does not go through
    /// Content.RootDirectory.
    /// </summary>
    private static Effect spriteEffect(string name, string folder)
    {
      var filename = string.Format("{0}/{1}", folder, name);
      using (var f = TitleContainer.OpenStream(string.Format("Content/{0}{1}", filename, eff_ext)))
      {
        using (var ms = new global::System.IO.MemoryStream())
        {
          f.CopyTo(ms); //copy entire stream to our buffer stream 

          var tex = new Effect(Graphics.Device, ms.ToArray());
          return tex;
      }
    }
    }

    /// <summary>
    /// Tries the path as given, then with the file name passed through normalize, then with the
    /// first letter's case flipped. The third try starts from the normalized path, because path was
    /// reassigned before the second load failed. If the third try also fails, the shared
    /// placeholder is returned.
    /// </summary>
    private static Texture2D TryLoadTexture(string path)
    {
      try
      {
        var t =  Content.Load<Texture2D>(path);
        return t;
      }
      catch
      {
        try
        {
          var cc = global::System.IO.Path.GetFileName(path);
          var foldr = global::System.IO.Path.GetDirectoryName(path);
          path = global::System.IO.Path.Combine(foldr, normalize(cc));
          var f = Content.Load<Texture2D>(path);
          return f;
        }
        catch
        {
          //last option - try to flip first letter case
          try
          {
            var cc = global::System.IO.Path.GetFileName(path);
            var foldr = global::System.IO.Path.GetDirectoryName(path);
            path = global::System.IO.Path.Combine(foldr, cc[0].swap_case() + cc.Substring(1, cc.Length - 1));
            var f = Content.Load<Texture2D>(path);
            return f;
          }
          catch
          {
            return TextureMissing;
          }
        }
      }
    }

    /// <summary>
    /// Keeps at most the first 25 characters and replaces anything other than letters, digits,
    /// comma, !, slashes and dot with an underscore, so Actor 1-2 becomes Actor_1_2.
    /// </summary>
    public static string normalize(string fn)
    {
      return global::System.Text.RegularExpressions.Regex.Replace(fn.Substring(0,Math.Min(25, fn.Length)), @"[^a-zA-Z0-9,\!,\\,\/,\.]", "_") ;
    }

    public static Bitmap system(string name)
    {
      return load_bitmap(name, "System", Cache.System, 0);
    }
    public static Bitmap face(string name)
    {
      return load_bitmap(name, "Faces", Cache.Faces, 0);
    }
    public static Bitmap character(string name)
    {
      return load_bitmap(name, "Characters", Cache.Characters, 0);
    }
    public static Bitmap parallax(string name)
    {
      return load_bitmap(name, "Parallaxes", Cache.Parallaxes, 0);
    }
    public static Bitmap picture(string name)
    {
      return load_bitmap(name, "Pictures", Cache.Pictures, 0);
    }
    public static Bitmap tileset(string name)
    {
      return load_bitmap(name, "Tilesets", Cache.Tilesets, 0);
    }
    public static Bitmap title1(string name)
    {
      return load_bitmap(name, "Titles1", Cache.Titles1, 0);
    }
    public static Bitmap title2(string name)
    {
      return load_bitmap(name, "Titles2", Cache.Titles2, 0);
    }
    /// <summary>
    /// Animations and battlers are the only lookups that pass a hue; every other folder passes 0.
    /// </summary>
    public static Bitmap animation(string name, int hue)
    {
      return load_bitmap(name, "Animations", Cache.Animations, hue);
    }
    public static Bitmap battleback1(string name)
    {
      return load_bitmap(name, "Battlebacks1", Cache.Battlebacks1, 0);
    }
    public static Bitmap battleback2(string name)
    {
      return load_bitmap(name, "Battlebacks2", Cache.Battlebacks2, 0);
    }
    public static Bitmap battler(string name, int hue)
    {
      return load_bitmap(name, "Battlers", Cache.Battlers, hue);
    }

    internal static SpriteFont font(string name)
    {
      return spritefont(name, "Font");
    }

    internal static Effect effect(string name)
    {
      return spriteEffect(name, "FX");
    }

    internal static Bitmap fog(string filename)
    {
      return load_bitmap("Graphics/Fogs/",filename);
    }
    /// <summary>
    /// Uses the second segment of the folder path: Graphics/Fogs/ splits into Graphics, Fogs and an
    /// empty string, so the folder is Fogs. No cache and no hue shift are used.
    /// </summary>
    private static Bitmap load_bitmap(string p, string filename)
    {
      var sp = p.Split('/');
      return load_bitmap(filename, sp[1], null, 0);
    }

    internal static Bitmap lights(string filename)
    {
      return load_bitmap("Graphics/Lights/",filename);
    }
    
  }

  /// <summary>
  /// Holds a screen position; the constructor leaves location at its default.
  /// </summary>
  class FakeTouch
  {
    public TouchLocation location;
    public Vector2 Position;

    public FakeTouch(Vector2 position)
    {
      this.Position = position;
    }
  }
}
