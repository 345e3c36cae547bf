/*
 * Holds a tileset's id, mode, name, image name list, per-tile flag table and note. binary_read and
 * binary_write handle these in declaration order.
 */
using RGSS_XNA;
using GenericsPlus;
using IO = System.IO;

namespace RPG
{
	public class Tileset : IBinarizable
	{
		public int                id;
		public int                mode;
		public string             name;
		public RList<string>      tileset_names;
		public Table              flags;
		public string             note;
		
		public Tileset(IO.BinaryReader br)
		{
			binary_read(br);
		}	
		public void binary_read(IO.BinaryReader br)
		{
			id       = br.ReadInt32();
			mode     = br.ReadInt32();
			name     = br.ReadString();
			IOExtensions.Read<RList<string>>(br, ref tileset_names);
			IOExtensions.Read<Table>(br, ref flags);
			note     = br.ReadString();
		}
		public void binary_write(IO.BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(mode);
			bw.Write(name);
			IOExtensions.Write<RList<string>>(bw, tileset_names);
			IOExtensions.Write<Table>(bw, flags);
			bw.Write(note);
		}
	
		/// <summary>
		/// Defaults a new tileset to an 8192-entry flag table with index 0 set to 0x10. The first
		/// loop's exclusive bound is 2048 + 256*3 - 1 = 2815, so indices 2048 to 2814 get 0x0f. The
		/// second loop sets indices 4352 to 8191 to 0x0f. Indices 2815 to 4351 keep the table's
		/// initial value.
		/// </summary>
		public Tileset()
		{
			id = 0;
			mode = 1;
			name = "";
			tileset_names = new RList<string>(9);
			flags = new Table(8192);
			flags[0] = 0x10;
			for (int i = 2048; i < 2048 + 256 * 3 - 1; i++)
				flags[i] = 0x0f;
			for (int i = 2048 + 256 * 9; i < 8192; i++)
				flags[i] = 0x0f;
			note = "";
		}
	}
}
