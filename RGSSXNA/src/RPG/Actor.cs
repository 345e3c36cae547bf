/*
 * Holds an actor's database record and moves it to and from a binary stream. binary_read and
 * binary_write first pass the shared fields to BaseItem, then handle the actor fields in one fixed
 * order, so the two methods must stay in step field by field.
 */
using System;
using GenericsPlus;
using System.IO;

namespace RPG
{
  public class Actor:BaseItem
  {
    public String nickname;                         // nickname
    public int class_id;                            // Class ID
    public int initial_level;                       // Initial level
    public int max_level;                           // Max level
    public String character_name;                   // Character graphic file name
    public int character_index;                     // Character graphic number
    public String face_name;                        // Face graphic file name
    public int face_index;                          // Face graphic number
    public RList<int> equips;                       // initial equipment
    /// <summary>
    /// A new Actor starts with five empty equipment slots.
    /// </summary>
    public Actor()
    {
      nickname = "";
      class_id = 1;
      initial_level = 1;
      max_level = 99;
      character_name = "";
      face_name = "";
      // Both constructors start with five zero equipment IDs, and a record read from a stream
      // replaces this list entirely.
      equips = new RList<int>() { 0, 0, 0, 0, 0 };
    }
    public Actor(BinaryReader br)
    {
      nickname = "";
      class_id = 1;
      initial_level = 1;
      max_level = 99;
      character_name = "";
      face_name = "";
      equips = new RList<int>() { 0, 0, 0, 0, 0 };
      // Runs the overriding binary_read, which reads the inherited BaseItem fields before the
      // actor fields.
      binary_read(br);
    }
    public override void binary_read(BinaryReader br)
    {
      base.binary_read(br);
      nickname = br.ReadString();
      class_id = br.ReadInt32();
      initial_level = br.ReadInt32();
      max_level = br.ReadInt32();
      character_name = br.ReadString();
      character_index = br.ReadInt32();
      face_name = br.ReadString();
      face_index = br.ReadInt32();
      // Equipment is stored as an Int32 count followed by that many Int32 IDs, so a record written
      // with 3 entries reads back as 3 slots, not the default 5.
      int values = br.ReadInt32();
      equips = new RList<int>(values);
      for (int i = 0; i < values; i++)
      {
        equips.Add(br.ReadInt32());
      }
    }
    public override void binary_write(BinaryWriter bw){
      base.binary_write(bw);
      bw.Write(nickname);
      bw.Write(class_id);
      bw.Write(initial_level);
      bw.Write(max_level);
      bw.Write(character_name);
      bw.Write(character_index);
      bw.Write(face_name);
      bw.Write(face_index);
      bw.Write(equips.Count);
      for (int i = 0; i < equips.Count; i++)bw.Write(equips[i]);
    }
  }
}
