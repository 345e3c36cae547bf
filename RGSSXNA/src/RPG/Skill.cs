/*
 * Defines a skill record on top of UsableItem, adding a skill type id, MP and TP costs, two
 * message strings and two required weapon-type ids. binary_read and binary_write first delegate to
 * the base class and then handle these seven fields in a fixed order. The base layout therefore
 * always precedes them in the stream.
 */
using System;
using RPG;
using GenericsPlus;
using RGSS_XNA;
using IO = System.IO;

namespace RPG
{
	//RPG.Skill:
	/*(self>instance variables):
		@stype_id Integer
		@mp_cost Integer
		@tp_cost Integer
		@message1 String
		@message2 String
		@required_wtype_id1 Integer
		@required_wtype_id2 Integer
	*/
	public class Skill : UsableItem, IEquatable<Skill>
	{
		public bool Equals(Skill skill)
		{
			// Equality is left entirely to the base class comparison; none of the skill-specific
			// fields take part.
			return base.Equals(skill);
		}
	
	
		public Skill(IO.BinaryReader br)
			:base()
		{
			binary_read(br);
		}
	
		public override void binary_read(IO.BinaryReader br)
		{
			base.binary_read(br);
			stype_id = br.ReadInt32();
			mp_cost = br.ReadInt32();
			tp_cost = br.ReadInt32();
			message1 = br.ReadString();
			message2 = br.ReadString();
			required_wtype_id1 = br.ReadInt32();
			required_wtype_id2 = br.ReadInt32();
		}
		public override void binary_write(IO.BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(stype_id);
			bw.Write(mp_cost);
			bw.Write(tp_cost);
			bw.Write(message1);
			bw.Write(message2);
			bw.Write(required_wtype_id1);
			bw.Write(required_wtype_id2);
		}
	
		public int    stype_id;
		public int    mp_cost;
		public int    tp_cost;
		public string message1;
		public string message2;
		public int    required_wtype_id1;
		public int    required_wtype_id2;
	
		/// <summary>
		/// Both non-reader constructors set scope and stype_id to 1 on top of the base defaults.
		/// The reader constructor instead takes every value from the stream.
		/// </summary>
		public Skill()
			:base()
		{
			scope                = 1;
			stype_id             = 1;
			mp_cost              = 0;
			tp_cost              = 0;
			message1             = "";
			message2             = "";
			required_wtype_id1   = 0;
			required_wtype_id2   = 0;
		}
		public Skill(string name, int icon_indx)
			:base()
		{
			this.name        = name;
			icon_index = icon_indx;
			scope            = 1;
			stype_id         = 1;
			mp_cost          = 0;
			tp_cost          = 0;
			message1         = "";
			message2         = "";
			required_wtype_id1 = 0;	
			required_wtype_id2 = 0;
		}
	}
}
