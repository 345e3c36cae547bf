/*
 * Holds a four-part colour adjustment (red, green, blue, gray) as floats. It reads and writes the
 * parts in a fixed binary order and converts them to XNA values for drawing. The viewport splits a
 * tone into an additive and a subtractive colour through toColors.
 */
using System;
using GenericsPlus;
using System.IO;
namespace RGSS_XNA
{
  [Serializable]
  public class Tone : IBinarizable , IEquatable<Tone>
  {
    public float red;
    public float green;
    public float blue;
    public float gray;
    public Tone(BinaryReader br) { binary_read(br); }
    /// <summary>
    /// Reads red, green, blue, then gray as four singles. binary_write uses the same order, so a
    /// change to one must be matched in the other.
    /// </summary>
    public void binary_read(BinaryReader br) { red = br.ReadSingle(); green = br.ReadSingle(); blue = br.ReadSingle(); gray = br.ReadSingle(); }
    public void binary_write(BinaryWriter bw) {
      bw.Write(red); bw.Write(green);bw.Write(blue); bw.Write(gray); }
    public Tone() {  }
    public Tone(float red, float green, float blue, float gray) {
      this.red = red; this.green = green; this.blue = blue; this.gray = gray;
    }
    public Tone(float red, float green, float blue)
    {
      this.red = red; this.green = green; this.blue = blue; this.gray = 0;
    }
    public void copy(Tone tone) 
    { 
      blue = tone.blue; red = tone.red; gray = tone.gray; green = tone.green; }
    /// <summary>
    /// True only when all four parts are exactly zero. The viewport skips its tone pass in that
    /// case.
    /// </summary>
    public bool isDefault
    {
      get{ 
        if (red != 0) return false;
        if (green != 0) return false;
        if (blue != 0) return false;
        if (gray != 0) return false;
        return true;
      }
    }
    public Microsoft.Xna.Framework.Vector4 ToVector4(){
      return new Microsoft.Xna.Framework.Vector4(red,green,blue,gray)/255;
    }
    /// <summary>
    /// Splits signed parts and scales each by 1/255. Positive values go to colorPlus, negated
    /// negative ones go to colorMinus, and gray and alpha are left out. For red 68 and blue -34,
    /// plus has red about 0.27 and minus has blue about 0.13.
    /// </summary>
    public void toColors(out Microsoft.Xna.Framework.Color colorPlus, out Microsoft.Xna.Framework.Color colorMinus)
    {
      colorPlus = new Microsoft.Xna.Framework.Color((red>0)? red/255 : 0, (green>0)? green/255 : 0, (blue>0)? blue/255 : 0, 0);
      colorMinus = new Microsoft.Xna.Framework.Color((red<0)? -red/255 : 0, (green<0)? -green/255 : 0, (blue<0)? -blue/255 : 0, 0);
    }
    public Tone Clone() { return new Tone(red,green,blue,gray); }
    public void set(Tone Tone) { 
      red = Tone.red;green = Tone.green;blue = Tone.blue;gray = Tone.gray; }
    public void set(float red, float green, float blue) { 
      this.red = red;this.green = green;this.blue = blue; }
    public void set(float red, float green, float blue, float gray) { 
      this.red = red;this.green = green;this.blue = blue;this.gray = gray; }
    /// <summary>
    /// Implemented explicitly, so it is reached only through IEquatable&lt;Tone&gt;, such as by
    /// EqualityComparer&lt;Tone&gt;.Default. object.Equals still compares references.
    /// </summary>
    bool IEquatable<Tone>.Equals(Tone other){
        return red == other.red && green == other.green && blue == other.blue && gray == other.gray;
    }
  } // Tone
} // RGSS_XNA
