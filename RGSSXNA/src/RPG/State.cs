/*
 * Extends BaseItem with state rules and serializes them after the base fields: restriction,
 * priority, removal conditions, turn and step counts, and four message strings. popup_rules is not
 * part of the stream. load_notetags_abe builds it from the note text whenever it is called.
 */
using IO = System.IO;
using GenericsPlus;
using RGSS_XNA;

namespace RPG
{
	public class State : BaseItem
	{
		public State(){}
		public State(IO.BinaryReader br)
		{
			binary_read(br);
		}	
	
		/// <summary>
		/// Stream order differs from declaration order, with the four messages coming last after
		/// the removal settings. binary_write uses the identical order.
		/// </summary>
		public override void binary_read(IO.BinaryReader br)
		{
			base.binary_read(br);
			restriction = br.ReadInt32();
			priority = br.ReadInt32();
			remove_at_battle_end = br.ReadBoolean();
			remove_by_restriction = br.ReadBoolean();
			auto_removal_timing = br.ReadInt32();
			min_turns = br.ReadInt32();
			max_turns = br.ReadInt32();
			remove_by_damage = br.ReadBoolean();
			chance_by_damage = br.ReadInt32();
			remove_by_walking = br.ReadBoolean();
			steps_to_remove = br.ReadInt32();
			message1 = br.ReadString();
			message2 = br.ReadString();
			message3 = br.ReadString();
			message4 = br.ReadString();
		}
		public override void binary_write(IO.BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(restriction);
			bw.Write(priority);
			bw.Write(remove_at_battle_end);
			bw.Write(remove_by_restriction);
			bw.Write(auto_removal_timing);
			bw.Write(min_turns);
			bw.Write(max_turns);
			bw.Write(remove_by_damage);
			bw.Write(chance_by_damage);
			bw.Write(remove_by_walking);
			bw.Write(steps_to_remove);
			bw.Write(message1);
			bw.Write(message2);
			bw.Write(message3);
			bw.Write(message4);
		}

		public int       restriction            ;//: 0,
		public int       priority                = 50;//: 50,
		public string    message1                = "";//: "",
		public string    message2                = "";//: "",
		public string    message3                = "";//: "",
		public string    message4                = "";//: "",
		public bool      remove_at_battle_end   ;//: false,
		public bool      remove_by_restriction  ;//: false,
		public int       auto_removal_timing    ;//: 0,
		public int       min_turns              ;
		public int       max_turns              ;
		public bool      remove_by_damage       ;//: false,
		public int       chance_by_damage       ;
		public bool      remove_by_walking      ;//: false,

		public int       steps_to_remove        ;
		public RDictionary<string, string>       popup_rules; // These are notetags (not part of load)

		/// <summary>
		/// Rebuilds popup_rules on each call, starting from defaults: add and remove map to fixed
		/// labels and duration maps to null. Every line runs through all six patterns in order, so
		/// a later pattern or later line wins. A hide tag on the same line as its rule tag
		/// therefore leaves null. For example, a line "&lt;popup add: Poisoned&gt;" sets
		/// ":add_state" to the captured "Poisoned" passed through upcase.
		/// </summary>
		public override void load_notetags_abe()
		{
			popup_rules = new RDictionary<string, string>
				{
					{":add_state", "ADDSTATE"},
					{":rem_state", "REMSTATE"},
					{":dur_state", null}
				};
			note.each_line((line) =>	{
				line.regfun("<(?:POPUP_ADD_RULE|popup add rule|popup add):[ ](.*)>",
					(f) => popup_rules[":add_state"] = f[1].upcase().ToString() );
				line.regfun("<(?:POPUP_REM_RULE|popup rem rule|popup rem):[ ](.*)>",
					(f) => popup_rules[":rem_state"] = f[1].upcase().ToString() );
				line.regfun("<(?:POPUP_DUR_RULE|popup dur rule|popup dur):[ ](.*)>",
					(f) => popup_rules[":dur_state"] = f[1].upcase().ToString() );
				line.regfun("<(?:POPUP_HIDE_ADD|popup hide add|hide add)>",
					(f) => popup_rules[":add_state"] = null );
				line.regfun("<(?:POPUP_HIDE_REM|popup hide rem|hide rem)>",
					(f) => popup_rules[":rem_state"] = null );
				line.regfun("<(?:POPUP_HIDE_DUR|popup hide dur|hide dur)>",
					(f) => popup_rules[":dur_state"] = null );
			});
		}
	}
}
