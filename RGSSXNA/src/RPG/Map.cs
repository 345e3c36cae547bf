/*
 * Describes one map and gives it binary I/O: tileset, size, scroll type, battle backgrounds,
 * audio, encounters, parallax settings, note text, tile data and events. The file also holds
 * MapInfos, the map tree entry, and Encounter, the weighted troop record. Map's stream is a base
 * layout, handled by binary_read_parlok and binary_write_parlok, followed by three parallax lock
 * flags that binary_read treats as optional. The events dictionary is kept out of XML
 * serialization and carried there by the parallel eventKeys/eventValues arrays, which
 * binary_write_parlok folds back into the dictionary before writing. load_notetags_paralock
 * derives the same three lock flags from the note text instead of the stream.
 */
using System;
using GenericsPlus;
using RGSS_XNA;
using IO = System.IO;
using System.Xml.Serialization;



namespace RPG
{
	[Serializable]
	public class Map : IBinarizable
	{		
		//(self-instance):
		public int         tileset_id		    ;
		public string      display_name         = "";
		public string      battleback1_name     = ""; //"",
		public string      battleback2_name     = ""; //"",
		public bool        specify_battleback ; //false,
		public bool        autoplay_bgm       ; //false,
		public BGM         bgm                ;
		public bool        autoplay_bgs       ; //false,
		public BGS         bgs                ;
		public bool 	   disable_dashing    ; //false,
		public int         width		        ;
		public int         height		        ;
		public int         scroll_type		        ; //0,
		/// <summary>
		/// Starts empty rather than null, so a Map from the parameterless constructor can be
		/// written without any encounters being set.
		/// </summary>
		public Encounter[] encounter_list     = new Encounter[0];
		public int 	       encounter_step     = 30; //30,
		public string      parallax_name      = "";
		public bool 	   parallax_loop_x    ; //false,
		public bool 	   parallax_loop_y    ; //false,
		public int 	   	   parallax_sx        ; //0,
		public int         parallax_sy        ; //0,
		public bool        parallax_show      ; //false,
		public bool        parallax_lock_x;
		public bool        parallax_lock_y;
		public bool        parallax_tile_lock;
		public string      note               = "";
		public Table       data = new Table()           ;
		public int[]      eventKeys = new int[0];
		public Event[]    eventValues = new Event[0];
		/// <summary>
		/// XmlIgnore keeps the dictionary out of XML output. eventKeys and eventValues are public
		/// fields, so XmlSerializer includes them in its place.
		/// </summary>
		[XmlIgnore]
		public SDictionary<int, Event>       events = new SDictionary<int, Event>();

		public Map(){}
		public Map(IO.BinaryReader br)
		{
			binary_read(br);
		}	
		
		/// <summary>
		/// Reads the base layout in the same order binary_write_parlok writes it. It fills events
		/// directly and leaves eventKeys and eventValues untouched.
		/// </summary>
		public void binary_read_parlok(IO.BinaryReader br)
		{
			display_name				=br.ReadString();
			tileset_id				=br.ReadInt32();
			width				=br.ReadInt32();
			height				=br.ReadInt32();
			scroll_type				=br.ReadInt32();
			specify_battleback        =br.ReadBoolean();
			battleback1_name        =br.ReadString();
			battleback2_name        =br.ReadString();
			autoplay_bgm				=br.ReadBoolean();
			IOExtensions.Read<BGM>(br, ref bgm);
			autoplay_bgs				=br.ReadBoolean();
			IOExtensions.Read<BGS>(br, ref bgs);
			disable_dashing            =br.ReadBoolean();
			IOExtensions.Read<Encounter>(br, ref encounter_list);
			encounter_step = br.ReadInt32();
			parallax_name				=br.ReadString();
			parallax_loop_x				=br.ReadBoolean();
			parallax_loop_y				=br.ReadBoolean();
			parallax_sx				=br.ReadInt32();
			parallax_sy				=br.ReadInt32();
			parallax_show				=br.ReadBoolean();
			note				=br.ReadString();
			IOExtensions.Read<Table>(br, ref data);
			IOExtensions.Read<SDictionary<int, Event>>(br, ref events);
		}
		public void binary_write_parlok(IO.BinaryWriter bw)
		{
			bw.Write(display_name);
			bw.Write(tileset_id);
			bw.Write(width);
			bw.Write(height);
			bw.Write(scroll_type);
			bw.Write(specify_battleback);
			bw.Write(battleback1_name);		
			bw.Write(battleback2_name);		
			bw.Write(autoplay_bgm);
			IOExtensions.Write<BGM>(bw, bgm);
			bw.Write(autoplay_bgs);
			IOExtensions.Write<BGS>(bw, bgs);
			bw.Write(disable_dashing);
			IOExtensions.Write<Encounter>(bw, encounter_list);
			bw.Write(encounter_step);
			bw.Write(parallax_name);
			bw.Write(parallax_loop_x);
			bw.Write(parallax_loop_y);
			bw.Write(parallax_sx);
			bw.Write(parallax_sy);
			bw.Write(parallax_show);
			bw.Write(note);
			IOExtensions.Write<Table>(bw, data);
			// Merges the parallel arrays into events by index before writing, so eventKeys[i] maps
			// to eventValues[i]. For example, keys {3, 7} with values {a, b} set events[3] = a and
			// events[7] = b, replace any existing entry under those keys, and leave other keys as
			// they were. eventValues must be at least as long as eventKeys, or the index throws.
			for (int i = 0; i < eventKeys.Length; i++)
				events[eventKeys[i]] = eventValues[i];
			IOExtensions.Write<SDictionary<int, Event>>(bw, events);
		}

		[Alias("binary_read_parlok", "binary_read")]
		public void binary_read(IO.BinaryReader br)
		{
			binary_read_parlok(br);
			// The three lock flags come after the base layout, and any exception while reading
			// them is swallowed. A stream that ends after the base fields therefore still loads,
			// and flags not yet read keep their prior values, which are false on a fresh Map.
			try{
				parallax_lock_x      = br.ReadBoolean();
				parallax_lock_y      = br.ReadBoolean();
				parallax_tile_lock   = br.ReadBoolean();
			}catch{}
		}
		[Alias("binary_write_parlok", "binary_write")]
		public void binary_write(IO.BinaryWriter bw)
		{
			binary_write_parlok(bw);
			bw.Write(parallax_lock_x);
			bw.Write(parallax_lock_y);
			bw.Write(parallax_tile_lock);
		}
		
		/// <summary>
		/// Recomputes the three lock flags from the note. All three are reset to false, then each
		/// line is tested in order and only the first matching branch applies, so a line holding
		/// two tags honors one. Later lines override earlier ones: an x-lock line followed by a
		/// tile-lock line ends with only parallax_tile_lock true, while separate x and y lock lines
		/// leave both x and y true.
		/// </summary>
		internal void load_notetags_paralock()
		{
			parallax_lock_x       = false;
			parallax_lock_y       = false;
			parallax_tile_lock    = false;
			note.each_line((line) => {
				if(line.Matches("<(?:LOCK_PARALLAX_X|lock parallax x)>")) {
					parallax_lock_x = true;
					parallax_tile_lock = false;
				}
				else if(line.Matches("<(?:LOCK_PARALLAX_Y|lock parallax y)>")) {
					parallax_lock_y = true;
					parallax_tile_lock = false;
				}
				else if(line.Matches("<(?:FULL_LOCK_PARALLAX|full lock parallax)>")) {
					parallax_lock_x = true;
					parallax_lock_y = true;
					parallax_tile_lock = false;
				}
				else if(line.Matches("<(?:TILE_LOCK_PARALLAX|tile lock parallax)>")) {
					parallax_lock_x = false;
					parallax_lock_y = false;
					parallax_tile_lock = true;
				}
			});
		}
	}

	[Serializable]
	public class MapInfos : IBinarizable
	{		
		//(self-instance):
		public string name         = ""; 
		public int parent_id;
		public int order;
		public bool expanded;
		public int scroll_x;
		public int scroll_y;
		
		public MapInfos(){}
		public MapInfos(IO.BinaryReader br)
		{
			binary_read(br);
		}	
		
		public void binary_read(IO.BinaryReader br)
		{
			name = br.ReadString();
			parent_id = br.ReadInt32();
			order = br.ReadInt32();
			expanded = br.ReadBoolean();
			scroll_x = br.ReadInt32();
			scroll_y = br.ReadInt32();
		}
		public void binary_write(IO.BinaryWriter bw)
		{
			bw.Write(name);
			bw.Write(parent_id);
			bw.Write(order);
			bw.Write(expanded);
			bw.Write(scroll_x);
			bw.Write(scroll_y);
		}
	}

	//(([0]=>troop_id, [1]=>weight, [2]=>region_set=[]))
	public class Encounter : IBinarizable
	{		
		public int troop_id;
		public int weight;
		public int[] region_set = new int[] {};

		public Encounter(IO.BinaryReader br)
		{
			binary_read(br);
		}
		public void binary_read(IO.BinaryReader br)
		{
			troop_id = br.ReadInt32();
			weight = br.ReadInt32();
			// region_set is length-prefixed: a count, then that many Int32 values, as binary_write
			// emits them. A negative count makes the array allocation throw.
			int count = br.ReadInt32();
			region_set = new int[count];
			for (int i = 0; i < count; i++)
				region_set[i] = br.ReadInt32();
		}
		public void binary_write(IO.BinaryWriter bw)
		{
			bw.Write(troop_id);
			bw.Write(weight);
			bw.Write(region_set.Length);
			for (int i = 0; i < region_set.Length; i++)
				bw.Write(region_set[i]);
		}
		
		/// <summary>
		/// A new encounter targets troop 1 with weight 10 and no regions.
		/// </summary>
		public Encounter()
		{
			troop_id = 1;
			weight = 10;
			region_set = new int[] {};
		}
	}
}
