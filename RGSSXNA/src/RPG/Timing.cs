/*
 * Describes what happens on one animation frame: a sound effect plus a screen flash with scope,
 * colour and duration. These are serialized in declaration order, with the SE and Color going
 * through the reader and writer helpers.
 */
using GenericsPlus;
using RGSS_XNA;
using System.IO;

namespace RPG
{
  // Timing
  public class Timing : IBinarizable
  {
    public int frame;                               // Frame
    /// <summary>
    /// A new timing defaults to a nameless SE at volume 80 and a white flash lasting 5.
    /// </summary>
    public SE se = new SE("", 80);                  // SE
    public int flash_scope;                         // flash scope
    public Color flash_color = new Color(255, 255, 255, 255);   // flash color
    public int flash_duration = 5;                  // flash time
    public Timing() { }
    public Timing(BinaryReader br) { binary_read(br); }
    public void binary_read(BinaryReader br)
    {
      frame = br.ReadInt32();
      br.Read(ref se);
      flash_scope = br.ReadInt32();
      br.Read(ref flash_color);
      flash_duration = br.ReadInt32();
    }
    public void binary_write(BinaryWriter bw)
    {
      bw.Write(frame);
      bw.Write(se);
      bw.Write(flash_scope);
      bw.Write(flash_color);
      bw.Write(flash_duration);
    }
  }
}
