/*
 * Models an enemy troop: its members with positions and hidden flags, and its battle event pages.
 * Each page carries a trigger Condition, a span value and an event command list. Every class reads
 * and writes its fields in one shared fixed order. DigestParameters cascades from the troop to
 * each page and then to each event command. None of the read methods call it, so loading alone
 * does not run it.
 */
using System;
using GenericsPlus;
using IO = System.IO;

namespace RPG
{
	[Serializable]
	public class Troop : IBinarizable
	{
		public int id;
		public string     name = "";
		public Member[]   members = new Member[0];
		public Page[]     pages = new Page[0];
		
		/// <summary>
		/// This constructor does not chain to Troop(), so pages starts as the empty array from its
		/// initializer rather than a default page. It is then filled by binary_read.
		/// </summary>
		public Troop(IO.BinaryReader br)
		{
			binary_read(br);
		}	
		public void binary_read(IO.BinaryReader br)
		{
			id    = br.ReadInt32();
			name  = br.ReadString();
			IOExtensions.Read<Member>(br, ref members);
			IOExtensions.Read<Page>(br, ref pages);
		}
		public void binary_write(IO.BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			IOExtensions.Write<Member>(bw, members);
			IOExtensions.Write<Page>(bw, pages);
		}
	
		public Troop()
		{
			// A new troop starts with one default Page and an empty members array.
			pages = new Page[]{new Page()};
		}

		public void DigestParameters()
		{
			// Each page in turn digests every command in its list, so one call covers the whole
			// troop.
			foreach (Page page in pages)
			page.DigestParameters();
		}
	}

	[Serializable]
	public class Member : IBinarizable
	{
		public int enemy_id       = 1;
		public int x;
		public int y;
		public bool hidden;

		public Member()
		{
		}
		public Member(IO.BinaryReader br)
		{
			binary_read(br);
		}	
		public void binary_read(IO.BinaryReader br)
		{
			enemy_id = br.ReadInt32();
			x        = br.ReadInt32();
			y        = br.ReadInt32();
			hidden   = br.ReadBoolean();
		}
		public void binary_write(IO.BinaryWriter bw)
		{
			bw.Write(enemy_id);
			bw.Write(x);
			bw.Write(y);
			bw.Write(hidden);
		}
	}

	[Serializable]
	public class Page : IBinarizable
	{
		[Serializable]
		public class Condition : IBinarizable
		{
			/// <summary>
			/// The five flags choose which of the numeric conditions below apply. They are stored
			/// before all the integers.
			/// </summary>
			public bool turn_ending;//: false
			public bool turn_valid;//: false
			public bool enemy_valid;//: false
			public bool actor_valid;//: false
			public bool switch_valid;//: false
			public int turn_a;//: 0
			public int turn_b;//: 0
			public int enemy_index; //: 0
			public int enemy_hp = 50; //: 50
			public int actor_id = 1;  //: 1
			public int actor_hp = 50; //: 50
			public int switch_id = 1; // 1
	
			public Condition(){}
			public Condition(IO.BinaryReader br)
			{
				binary_read(br);
			}	
			/// <summary>
			/// Reads the five flags first, then the seven integers, in declaration order;
			/// binary_write mirrors this exactly.
			/// </summary>
			public void binary_read(IO.BinaryReader br)
			{
				turn_ending =               br.ReadBoolean();
				turn_valid =                br.ReadBoolean();
				enemy_valid =               br.ReadBoolean();
				actor_valid =               br.ReadBoolean();
				switch_valid =              br.ReadBoolean();
				turn_a = 		 			br.ReadInt32();
				turn_b = 		 			br.ReadInt32();
				enemy_index = 	 			br.ReadInt32();
				enemy_hp = 		 			br.ReadInt32();
				actor_id = 		 			br.ReadInt32();
				actor_hp = 		 			br.ReadInt32();
				switch_id = 	 			br.ReadInt32();
			}
			public void binary_write(IO.BinaryWriter bw)
			{
				bw.Write(turn_ending);
				bw.Write(turn_valid);
				bw.Write(enemy_valid);
				bw.Write(actor_valid);
				bw.Write(switch_valid);
				bw.Write(turn_a);
				bw.Write(turn_b);
				bw.Write(enemy_index);
				bw.Write(enemy_hp);
				bw.Write(actor_id);
				bw.Write(actor_hp);
				bw.Write(switch_id);
			}
		}

		public Condition    condition = new Condition();
		public int span;
		public RList<EventCommand>	     list = new RList<EventCommand>();

		public Page(){}
		public Page(IO.BinaryReader br)
		{
			binary_read(br);
		}	
		/// <summary>
		/// A page is stored as its condition, then span, then the command list.
		/// </summary>
		public void binary_read(IO.BinaryReader br)
		{
			IOExtensions.Read<Condition>(br, ref condition);
			span = 		br.ReadInt32();
			IOExtensions.Read<RList<EventCommand>>(br, ref list);
		}
		public void binary_write(IO.BinaryWriter bw)
		{
			IOExtensions.Write<Condition>(bw, condition);
			bw.Write(span);
			IOExtensions.Write<RList<EventCommand>>(bw, list);
		}

		public void DigestParameters()
		{
			// Commands are digested in list order.
			foreach (EventCommand cmd in list)
			cmd.DigestParameters();
		}
	}
}
