/*
 * Base record for database entries, holding an id, name, icon, description, a feature list and a
 * free-text note, with virtual binary read and write that subclasses extend by calling the base
 * versions first. load_notetags_aim scans the note line by line for tag patterns to fill category
 * and image, and two empty virtual hooks let subclasses add their own note parsing.
 */
using System;
using GenericsPlus;
using System.IO;
using RGSS_XNA;

namespace RPG
{
	// BaseItem
	public class BaseItem : IEquatable<BaseItem>, IBinarizable
	{ 
		public int id;                                  // ID
		public String name = "";                        // Name
    public int icon_index;                          // Icon index number
		public String description = "";                 // Description
    public RList<Feature> features = new RList<Feature>();  // Function
		public String note = "";
    public RList<String> category;
    public String image;
    /// <summary>
    /// category and image are left unset here, and category only exists after load_notetags_aim
    /// runs.
    /// </summary>
    public BaseItem() { id=0;name="";icon_index=0;description="";
    features=new RList<Feature>();note="";
    }
    public BaseItem(BinaryReader br)
    {
      binary_read(br);
    }
    public virtual void binary_read(BinaryReader br)
    {
      id = br.ReadInt32();
      name = br.ReadString();
      icon_index = br.ReadInt32();
      description = br.ReadString();
      br.Read<RList<Feature>>(ref features);
      note = br.ReadString();
    }
    public virtual void binary_write(BinaryWriter bw)
    {
      bw.Write(id);
      bw.Write(name);
      bw.Write(icon_index);
      bw.Write(description);
      bw.Write(features);
      bw.Write(note);
    }
		internal virtual void load_notetags_etin() { }
    internal void load_notetags_aim()
    {
      // category is rebuilt on every call, while image keeps its previous value when no image tag
      // is found.
      category = new RList<string>();
      GM.split(note, "[\\r\\n]+").each(delegate(String line)
      {
        line.regfun(@"<(?:CATEGORIES|category):[ ](.*)>", delegate(String[] f)
        {
          // Each matching line appends one upper-cased entry, so "<category: Potion>" adds
          // "POTION"; the pattern needs exactly one space after the colon.
          category.push("" + f[1].upcase());
        });
        line.regfun(@"<(?:IMAGE|image):[ ](.*)>", delegate(String[] f)
        {
          image = "" + (f[1]);
        });
      });
    }
	  public virtual  void load_notetags_abe() { }
		// Function
		public class Feature : IBinarizable
		{
			public int	code;                           // code
			public int	data_id;                        // data ID
			public float value;                         // value
      public Feature() { }
      public Feature(BinaryReader br)
      {
        binary_read(br);
      }
      public void binary_read(BinaryReader br)
      {
        code = br.ReadInt32();
        data_id = br.ReadInt32();
        value = br.ReadSingle();
      }
      public void binary_write(BinaryWriter bw)
      {
        bw.Write(code);
        bw.Write(data_id);
        bw.Write(value);
      }
      public Feature(int code, int data_id, float value = 0)
			{
				this.code = code;
				this.data_id = data_id;
				this.value = value;
			}
		}
    // Checks for equality.
		public bool Equals(BaseItem obj)
		{
			// Equality needs the same runtime type and the same id, so an Actor and an Enemy that
			// both have id 3 are not equal.
			return obj != null && base.GetType() == obj.GetType() && this.id == obj.id;
		}
	}
}
