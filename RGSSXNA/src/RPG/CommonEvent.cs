/*
 * Holds a common event's name, start trigger, condition switch and command list, and serializes
 * them with the list written and read last. It exposes autorun and parallel as checks on trigger
 * values 1 and 2, so any other trigger value makes both false.
 */
using System;
using GenericsPlus;
using System.IO;

namespace RPG
{
  public class CommonEvent:IBinarizable
  {
    public int id;
    public String name;                             // Name
    public int trigger;                             // Start trigger
    public int switch_id;                           // Condition switch
    public RList<EventCommand> list;                // Event command
    public CommonEvent()
    {
      name = "";
      switch_id = 1;
      // A new event starts with a single blank command rather than an empty list.
      RList<EventCommand> a = new RList<EventCommand>();
      a.Add(new EventCommand());
      list = a;
    }
    public CommonEvent(BinaryReader br)
    {
      name = "";
      switch_id = 1;
      RList<EventCommand> a = new RList<EventCommand>();
      a.Add(new EventCommand());
      list = a;
      binary_read(br);
    }
    // Auto run?
    public bool autorun { get { return trigger == 1; } }
    // parallel processing?
    public bool parallel { get { return trigger == 2; } }
    public void binary_read(BinaryReader br)
    {
      id = br.ReadInt32();
      name = br.ReadString();
      trigger = br.ReadInt32();
      switch_id = br.ReadInt32();
      // The constructor's placeholder list is dropped before the stream is read into a fresh list.
      list = new RList<EventCommand>();
      br.Read<RList<EventCommand>>(ref list);
    }
    public void binary_write(BinaryWriter bw)
    {
      bw.Write(id);
      bw.Write(name);
      bw.Write(trigger);
      bw.Write(switch_id);
      bw.Write<RList<EventCommand>>(list);
    }
  }
}
