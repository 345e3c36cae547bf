/*
 * Stores an animation's graphics, hues, display position, frame count and its frame and timing
 * lists, and serializes them in declaration order. binary_read and binary_write must list the same
 * fields in the same order, with the two arrays handled last by the reader and writer Read and
 * Write helpers.
 */
using System;
using GenericsPlus;
using RGSS_XNA;
using System.IO;

namespace RPG {
  // Animation
  public class Animation : IBinarizable
  {
    public int id;                                  // ID
    public String name = "";                        // Name
    public String animation1_name = "";             // Animation file 1 name
    public int animation1_hue;                      // Animaiton file 1 Hue
    public String animation2_name = "";             // Animaiton file 2 name
    public int animation2_hue;                      // Animaiton file 2 Hue
    /// <summary>
    /// Only a position of 3 makes to_screen true.
    /// </summary>
    public int position = 1;                        // Display position
    public int frame_max = 1;                       // frame count
    public Frame[] frames = new Frame[0];
    public Timing[] timings = new Timing[0];
    public Animation() { }
    public Animation(BinaryReader br) { binary_read(br); }
    public void binary_read(BinaryReader br)
    {
      id = br.ReadInt32();
      name = br.ReadString();
      animation1_name = br.ReadString();
      animation1_hue = br.ReadInt32();
      animation2_name = br.ReadString();
      animation2_hue = br.ReadInt32();
      position = br.ReadInt32();
      frame_max = br.ReadInt32();
      // Frames come before timings in the stream, matching binary_write; swapping either side
      // would misread every later byte.
      br.Read(ref frames);
      br.Read(ref timings);
    }
    public void binary_write(BinaryWriter bw)
    {
      bw.Write(id);
      bw.Write(name);
      bw.Write(animation1_name);
      bw.Write(animation1_hue);
      bw.Write(animation2_name);
      bw.Write(animation2_hue);
      bw.Write(position);
      bw.Write(frame_max);
      bw.Write(frames);
      bw.Write(timings);
    }
    // Check if screnn?
    public bool to_screen { get { return position == 3; } }
  }
}
