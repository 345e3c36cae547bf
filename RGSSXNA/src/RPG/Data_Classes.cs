/*
 * Declares the game's data records (event commands, move commands, map events with pages, move
 * routes, usable items, plain items and equipment) and how each is saved to and loaded from a
 * binary stream. Every IBinarizable type reads its fields in the same order its binary_write emits
 * them, and nested records are handed to the reader and writer overloads, so a whole map event or
 * item travels as one stream. Command classes keep their arguments in one list per value type,
 * plus a types array that says in which order to pull them back into a single parameters array.
 * Item classes layer their fields on top of BaseItem's by calling the base read or write first.
 */
using System;
using System.Linq;
using System.IO;
using RPG; 
using RGSS_XNA;
using GenericsPlus;
namespace RPG
{
	/// <summary>
	/// One event command: a numeric code, a nesting depth in indent, and its arguments split across
	/// typed lists that DigestParameters merges back into parameters.
	/// </summary>
	public class EventCommand:IBinarizable
	{
		public int code = 0;
		public int indent = 0;
		/// <summary>
		/// Rebuilt by DigestParameters after each read; it is never written to the stream.
		/// </summary>
		public Object[] parameters = new Object[0];
		/// <summary>
		/// One type code per argument, in argument order; it decides which typed list each entry of
		/// parameters comes from.
		/// </summary>
		public int[] types = new int[0];
		public RList<int> ints = new RList<int>();
		public RList<long> int64s = new RList<long>();
		public RList<string> strings = new RList<string>();
		public RList<bool> bools = new RList<bool>();
		public RList<SE> sEs = new RList<SE>();
		public RList<BGM> bGMs = new RList<BGM>();
		public RList<BGS> bGSs = new RList<BGS>();
		public RList<ME> mEs = new RList<ME>();
		public RList<MoveCommand> moveCommands = new RList<MoveCommand>();
		public RList<MoveRoute> moveRoutes = new RList<MoveRoute>();
		/// <summary>
		/// String-list arguments; the stream holds their count first and then each inner list.
		/// </summary>
		public RList<RList<string>> arrays = new RList<RList<string>>();
		public RList<Color> colors = new RList<Color>();
		public RList<Tone> tones = new RList<Tone>();
		
		public EventCommand()
		{
		}
		
		public EventCommand(BinaryReader br){binary_read(br);}
		
		/// <summary>
		/// The read order must stay identical to binary_write, since the stream carries no field
		/// tags; moving one line shifts every later field.
		/// </summary>
		public void binary_read(BinaryReader br)
		{
			
			code = br.ReadInt32();
			indent = br.ReadInt32();
			br.Read(ref ints);
			br.Read(ref int64s);
			br.Read(ref strings);
			br.Read(ref bools);
			br.Read(ref sEs);
			br.Read(ref bGMs);
			br.Read(ref bGSs);
			br.Read(ref mEs);
			br.Read(ref moveCommands);
			br.Read(ref moveRoutes);
			// Number of inner string lists that follow.
			int s= br.ReadInt32();
			// Replaced rather than appended to, so reading into a used instance does not keep old
			// lists.
			arrays = new RList<RList<string>>();
			for(int i=0;i<s;i++)
			{
				var array_ = new RList<string>();
				br.Read(ref array_);
				arrays.Add(array_);
				
			}
			br.Read(ref colors);
			br.Read(ref tones);
			
			// Types come last because DigestParameters needs every typed list filled before it
			// runs.
			br.Read(ref types);
			DigestParameters();			
		}
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(code);
			bw.Write(indent);
			bw.Write(ints);
			bw.Write(int64s);
			bw.Write(strings);
			bw.Write(bools);
			bw.Write(sEs);
			bw.Write(bGMs);
			bw.Write(bGSs);
			bw.Write(mEs);
			bw.Write(moveCommands);
			bw.Write(moveRoutes);
			// Count prefix that lets binary_read know how many inner lists to read back.
			bw.Write(arrays.Count);
			for(int i=0;i<arrays.Count;i++)
			{
				bw.Write(arrays[i]);
			}
			
			bw.Write(colors);
			bw.Write(tones);
			// Only types is written; parameters is rebuilt from it on load.
			bw.Write(types);
		}
		/// <summary>
		/// Walks types in order and, for each code, adds the value rotate(true) returns from the
		/// matching typed list, so parameters follows argument order. For example, types {2,0} with
		/// strings {"a"} and ints {5} draws from strings first and then ints.
		/// </summary>
		public void DigestParameters  ()
		{
			var array = new RList<Object>();
			for( int i = 0 ; i < types.Length;i++)
			{
				
				// Code numbers do not follow field or stream order: 6 and 7 are the move lists, 8
				// is arrays, 9 is mEs, 10 is bGSs, 11 is colors and 12 is tones.
				switch(types[i])
				{	
					case 0 :
						array.Add(ints.rotate(true));
						break;
					case 1 :
						array.Add(int64s.rotate(true));
						break;
					case 2 :
						array.Add(strings.rotate(true));
						break;
					case 3 :
						array.Add(bools.rotate(true));
						break;
					case 4 :
						array.Add(sEs.rotate(true));
						break;
					case 5 :
						array.Add(bGMs.rotate(true));
						break;
					case 6 :
						array.Add(moveCommands.rotate(true));
						break;
					case 7 :
						array.Add(moveRoutes.rotate(true));
						break;
					case 8 :
						array.Add(arrays.rotate(true));
						break;
					case 9 :
						array.Add(mEs.rotate(true));
						break;
					case 10 :
						array.Add(bGSs.rotate(true));
						break;
						
					case 11 :
						array.Add(colors.rotate(true));
						break;
					case 12 :
						array.Add(tones.rotate(true));
						break;
					// An unknown code adds nothing, so parameters can end up shorter than types.
					default : break;
				}
			}
			parameters = array.ToArray();
		}
	}
	/// <summary>
	/// Move-route step, stored the same way as EventCommand but with no indent and only the first
	/// eight typed lists.
	/// </summary>
	[Serializable]
	public class MoveCommand:IBinarizable
	{
		public  int code = 0 ;
		public Object[] parameters =new Object[0];
		public int[] types = new int[0];
		public RList<int> ints = new RList<int>();
		public RList<long> int64s = new RList<long>();
		public RList<string> strings = new RList<string>();
		public RList<bool> bools = new RList<bool>();
		public RList<SE> sEs = new RList<SE>();
		public RList<BGM> bGMs = new RList<BGM>();
		public RList<MoveCommand> moveCommands = new RList<MoveCommand>();
		public RList<MoveRoute> moveRoutes = new RList<MoveRoute>();
		
		public MoveCommand(BinaryReader br){binary_read(br);}
		
		/// <summary>
		/// Field order here must match binary_write exactly; types is read last so DigestParameters
		/// sees filled lists.
		/// </summary>
		public void binary_read(BinaryReader br)
		{
			
			code = br.ReadInt32();
			br.Read(ref ints);
			br.Read(ref int64s);
			br.Read(ref strings);
			br.Read(ref bools);
			br.Read(ref sEs);
			br.Read(ref bGMs);
			
			br.Read(ref moveCommands);
			br.Read(ref moveRoutes);
			br.Read(ref types);
			DigestParameters();
			
		}
		
		public MoveCommand()
		{
			
		}
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(code);
			bw.Write(ints);
			bw.Write(int64s);
			bw.Write(strings);
			bw.Write(bools);
			bw.Write(sEs);
			bw.Write(bGMs);
			
			bw.Write(moveCommands);
			bw.Write(moveRoutes);
			
			bw.Write(types);
		}
		/// <summary>
		/// Same merge as EventCommand.DigestParameters for codes 0 through 7, with the same meaning
		/// per code.
		/// </summary>
		public void DigestParameters  ()
		{
			var a_params = new RList<Object>();
			for( int i = 0 ; i < types.Length;i++)
			{
				
				switch(types[i])
				{	
					case 0 :
						a_params.Add(ints.rotate(true));
						break;
					case 1 :
						a_params.Add(int64s.rotate(true));
						break;
					case 2 :
						a_params.Add(strings.rotate(true));
						break;
					case 3 :
						a_params.Add(bools.rotate(true));
						break;
					case 4 :
						a_params.Add(sEs.rotate(true));
						break;
					case 5 :
						a_params.Add(bGMs.rotate(true));
						break;
					case 6 :
						a_params.Add(moveCommands.rotate(true));
						break;
					case 7 :
						a_params.Add(moveRoutes.rotate(true));
						break;
						// Unlike EventCommand, a type code outside 0 through 7 throws instead of
						// being skipped, so one bad code stops the load.
						default : throw new Exception("Typo in ingresso non è dotato di un case adeguato");
						
				}
				}
			parameters = a_params.ToArray();
		}
	}
	
	/// <summary>
	/// Map event: id, name, tile position and its list of pages.
	/// </summary>
	[Serializable]
	public class Event:IBinarizable
	{
		public int id = 0;
		public string name = "";
		public int x = 0;
		public int y = 0;
		
		public RList<Page> pages = new RList<Page>();
		
		public Event()
		{
		}
		
		public Event(BinaryReader br){binary_read(br);}
		/// <summary>
		/// The id, name and x and y come before pages, in the same order binary_write uses.
		/// </summary>
		public void binary_read(BinaryReader br)
		{
			id = br.ReadInt32();
			name = br.ReadString();
			x = br.ReadInt32();
			y = br.ReadInt32();
			br.Read(ref pages);
		}
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			bw.Write(x);
			bw.Write(y);
			bw.Write(pages);
		}
		/// <summary>
		/// One page of an event: its start condition, its graphic, movement settings, trigger and
		/// command list.
		/// </summary>
		[Serializable]
		public class Page:IBinarizable
		{
			public int move_type ;
			public bool step_anime;
			public bool direction_fix;
			public bool through;
			public int priority_type;
			public int trigger;
			public Condition condition = new Condition();
			public Graphic graphic = new Graphic();
			/// <summary>
			/// Defaults used only when a page is built without a reader; binary_read overwrites
			/// them.
			/// </summary>
			public int move_speed = 3;
			public int move_frequency = 3;
			public MoveRoute move_route = new MoveRoute();
			public bool walk_anime = true;
			public RList<EventCommand> list = new RList<EventCommand>();
			
			/// <summary>
			/// Filled by build_stats from comment commands; none of the three mouse fields is saved
			/// or loaded.
			/// </summary>
			public string  mouse_icon;
			public string  mouse_text;
			
			public int[] mouse_position ;
			public Page(BinaryReader br){binary_read(br);}
			/// <summary>
			/// Nested records (condition, graphic, move_route, list) sit at fixed places among the
			/// scalars, and binary_write repeats that order.
			/// </summary>
			public void binary_read(BinaryReader br)
			{
				br.Read(ref condition);
				br.Read(ref graphic);
				move_type = br.ReadInt32();
				move_speed = br.ReadInt32();
				move_frequency = br.ReadInt32();
				br.Read(ref move_route);
				walk_anime = br.ReadBoolean();
				step_anime = br.ReadBoolean();
				direction_fix = br.ReadBoolean();
				through = br.ReadBoolean();
				priority_type = br.ReadInt32();
				trigger = br.ReadInt32();
				br.Read(ref list);
				// A list of exactly two commands that both have code 0 is cut down to a single
				// code-0 command.
				if(list.Count ==2 && list[0].code == 0 && list[1].code==0)
				{
					list.RemoveAt(0);
				}
			}
			
			public Page()
			{
			}
			public void binary_write(BinaryWriter bw)
			{
				bw.Write(condition);
				bw.Write(graphic);
				bw.Write(move_type);
				bw.Write(move_speed);
				bw.Write(move_frequency);
				bw.Write(move_route);
				bw.Write(walk_anime);
				bw.Write(step_anime);
				bw.Write(direction_fix);
				bw.Write(through);
				bw.Write(priority_type);
				bw.Write(trigger);
				bw.Write(list);
			}
			/// <summary>
			/// Resets the mouse fields, then scans the command list for code 108 or 408 whose first
			/// parameter holds a "&lt;mouse ...&gt;" or "&lt;MOUSE ...&gt;" tag. A later match
			/// overwrites what an earlier one set, and the first parameter must already be a
			/// string, so DigestParameters must have run.
			/// </summary>
			internal void build_stats()
			{
				mouse_icon = null;
				mouse_text = null;
				// With no tag, or a tag without two numbers, the position stays {0, 0}.
				mouse_position = new int[2];
				list.each(delegate (EventCommand command){
				          	if( new int[]{108,408}.Contains(command.code))
				          	{
				          		string input = (string)command.parameters[0];
				          		string[] act;
				          		if(input.Matches("<(?:mouse|MOUSE) (.*)>",out act))
				          		{
					          		// The captured text is split on single spaces. For "<mouse
					          		// hand 10 20 Open door>" the icon becomes "hand", the position
					          		// {10, 20}, and the text "Open door".
					          		var commands = new RList<string>(act[1].Split(' '));
					          		mouse_icon = commands.shift();
					          		// Both of the next two tokens must match digits before they
					          		// are parsed as a position; if not, they remain part of the
					          		// text.
					          		if(commands.size>1 &&commands[0].Matches(@"\d+") && commands[1].Matches(@"\d+"))
					          		{
					          			mouse_position = new int[]{int.Parse(commands[0]),int.Parse(commands[1])};
					          			commands.RemoveRange(0,2);
					          		}
					          		// Whatever tokens are left are joined with spaces into the
					          		// hover text; with none left, mouse_text stays null.
					          		if(commands.size > 0)
					          		{
					          			this.mouse_text = commands.join(" ");
					          		}
				          		}
				          		
				          	}
				          });
			}
			/// <summary>
			/// Start conditions for a page: six enable flags, each paired with the ids or values it
			/// checks.
			/// </summary>
			[Serializable]
			public class Condition:IBinarizable
			{
				public bool switch1_valid ;
				public bool switch2_valid ;
				public bool variable_valid ;
				public bool self_switch_valid ;
				public bool item_valid;
				public bool actor_valid;
				public int switch1_id = 1;
				public int switch2_id = 1;
				public int variable_id = 1;
				public int variable_value ;
				/// <summary>
				/// Stored as a single char, read with ReadChar and written with the char overload
				/// of Write, so the encoding must agree on both sides.
				/// </summary>
				public char self_switch_ch = 'A';
				public int item_id = 1;
				public int actor_id  =1;
				
				public Condition(BinaryReader br) {binary_read(br);}
				public void binary_read(BinaryReader br)
				{
					switch1_valid = br.ReadBoolean();
					switch2_valid = br.ReadBoolean();
					variable_valid = br.ReadBoolean();
					self_switch_valid = br.ReadBoolean();
					item_valid = br.ReadBoolean();
					actor_valid = br.ReadBoolean();
					switch1_id = br.ReadInt32();
					switch2_id = br.ReadInt32();
					variable_id = br.ReadInt32();
					variable_value = br.ReadInt32();
					self_switch_ch = br.ReadChar();
					item_id = br.ReadInt32();
					actor_id = br.ReadInt32();
					
				}
				
				public Condition()
				{
					
				}
				public void binary_write(BinaryWriter bw)
				{
					
					bw.Write(switch1_valid);
					bw.Write(switch2_valid);
					bw.Write(variable_valid);
					bw.Write(self_switch_valid);
					bw.Write(item_valid);
					bw.Write(actor_valid);
					bw.Write(switch1_id);
					bw.Write(switch2_id);
					bw.Write(variable_id);
					bw.Write(variable_value);
					bw.Write(self_switch_ch);
					bw.Write(item_id);
					bw.Write(actor_id);
					
				}
				
				
			}
			/// <summary>
			/// Page sprite: a tile id or character sheet name with index, plus facing direction and
			/// animation pattern.
			/// </summary>
			[Serializable]
			public class Graphic:IBinarizable
			{
				public int tile_id;
				public string character_name ="";
				public int character_index ;
				public int direction = 2;
				public int pattern;
				
				public Graphic(BinaryReader br) {binary_read(br);}
				public void binary_read(BinaryReader br)
				{
					tile_id = br.ReadInt32();
					character_name = br.ReadString();
					character_index = br.ReadInt32();
					direction = br.ReadInt32();
					pattern = br.ReadInt32();
				}
				
				public Graphic()
				{
				}
				public void binary_write(BinaryWriter bw)
				{
					bw.Write(tile_id);
					bw.Write(character_name);
					bw.Write(character_index);
					bw.Write(direction);
					bw.Write(pattern);
				}
			}
			
		}
	}
	/// <summary>
	/// Movement script: repeat, skip and wait flags followed by the MoveCommand steps.
	/// </summary>
	[Serializable]
	public class MoveRoute:IBinarizable
	{
		public bool repeat = true ;
		public bool skippable;
		public bool wait;
		/// <summary>
		/// A default route holds one empty MoveCommand rather than no steps.
		/// </summary>
		public MoveCommand[] list = new MoveCommand[]{new MoveCommand()};
		public MoveRoute(BinaryReader br) {binary_read(br);}
		public void binary_read(BinaryReader br)
		{
			
			repeat = br.ReadBoolean();
			skippable = br.ReadBoolean();
			wait = br.ReadBoolean();
			// The flags come before the steps, matching binary_write.
			br.Read(ref list);
		}
		
		public MoveRoute()
		{
			
		}
		
		public void binary_write(BinaryWriter bw)
		{
			
			bw.Write(repeat );
			bw.Write(skippable);
			bw.Write(wait);
			bw.Write(list);
		}
	}
	
	/// <summary>
	/// Item or skill that can be used, adding targeting, timing, damage and effects to BaseItem.
	/// </summary>
	public class UsableItem:BaseItem
	{
		public int scope ;
		public int occasion ;
		public int speed ;
		public int tp_gain;
		public int success_rate = 100 ;
		public int repeats = 1;
		public int hit_type;
		public int animation_id;
		public Damage damage = new Damage();
		public Effect[] effects = new Effect[0];
		#region ruby_api
		public bool one_animation ; // YEA-BattleEngine
		#endregion
		#region Functions
		/// <summary>
		/// Scope codes drive the target helpers below: 1 through 6 aim at opponents, 7 through 11
		/// at friends, 9 and 10 at dead friends, and 11 at the user.
		/// </summary>
		public bool for_opponent{get{return new int[]{1,2,3,4,5,6}.Contains(scope);}}
		public bool for_friend{get{return new int[]{7,8,9,10,11}.Contains(scope);}}
		public bool for_dead_friend{get{return new int[]{9,10}.Contains(scope);}}
		public bool for_user{get{return scope==11;}}
		public bool for_one{get{return new int[]{1,3,7,9,11}.Contains(scope);}}
		public bool for_two{get{return new int[]{5}.Contains(scope);}}
		public bool for_three{get{return new int[]{6}.Contains(scope);}}
		public bool for_random{get{return new int[]{3,4,5,6}.Contains(scope);}}
		/// <summary>
		/// Only random scopes 3 through 6 have a count, namely scope minus 2: scope 3 gives 1,
		/// scope 6 gives 4; every other scope gives 0.
		/// </summary>
		public int number_of_targets{get{return for_random?scope-2:0;}}
		public bool for_all{get{return new int[]{2,8,10}.Contains(scope);}}
		public bool dual{get{return new int[]{3}.Contains(scope);}}
		public bool need_selection{get{return new int[]{1,7,9}.Contains(scope);}}
		/// <summary>
		/// Occasion 0 allows both battle and menu, 1 battle only, 2 menu only.
		/// </summary>
		public bool battle_ok{get{return new  int[]{0,1}.Contains(occasion);}}
		public bool menu_ok{get{return new  int[]{0,2}.Contains(occasion);}}
		
		/// <summary>
		/// Hit type 0, 1 or 2 picks certain, physical or magical; any other value makes all three
		/// false.
		/// </summary>
		public bool certain{get{return hit_type == 0;}}
		public bool physical{get{return hit_type == 1;}}
		public bool magical{get{return hit_type == 2;}}
		#endregion
		#region Methods
		/// <summary>
		/// Calls the virtual binary_read, so a subclass override runs here as well.
		/// </summary>
		public UsableItem(BinaryReader br)
		{
			binary_read(br);
		}
		
		/// <summary>
		/// Stream order is scope, occasion, speed, success_rate, repeats, tp_gain, which is not the
		/// declaration order; binary_write must keep this same order.
		/// </summary>
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			scope = br.ReadInt32();
			occasion = br.ReadInt32();
			speed = br.ReadInt32();
			success_rate = br.ReadInt32();
			repeats = br.ReadInt32();
			tp_gain = br.ReadInt32();
			hit_type = br.ReadInt32();
			animation_id = br.ReadInt32();
			br.Read(ref damage);
			br.Read(ref effects);
		}
		
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(scope);
			bw.Write(occasion);
			bw.Write(speed);
			bw.Write(success_rate);
			bw.Write(repeats);
			bw.Write(tp_gain);
			bw.Write(hit_type);
			bw.Write(animation_id);
			bw.Write(damage);
			bw.Write(effects);
		}
		public UsableItem()
		{
		}
		
		/// <summary>
		/// YEA-BattleEngine
		/// </summary>
		public override void load_notetags_abe()
		{
			// Reset first, so a note without the tag clears a flag set by an earlier call.
			one_animation = false;
					// Checks each line of the note on its own for the ONE_ANIMATION or "one
					// animation" tag.
					note.split(@"[\r\n]+").each(delegate (string line){
					                            	if(line.Matches(@"<(?:ONE_ANIMATION|one animation)>"))
					                            	{
					                            		one_animation = true;
					                            	}});
		}
		#region YEA-ENEMY-INFO
		/// <summary>
		/// Built by load_notetags_etin; not part of the binary stream.
		/// </summary>
		public RList<string> scan_info;
		public RList<int> scan_ele;
		public RList<int> scan_state;
		#endregion
		/// <summary>
		/// Rebuilds the three scan lists from note tags, one line at a time, then optionally adds
		/// entries taken from the item's damage and effects.
		/// </summary>
		internal override void load_notetags_etin ()
		{
						scan_info = new RList<string>();
			scan_ele = new RList<int>();
			scan_state = new RList<int>();
			note.split(@"[\r\n]+").each(delegate (string line){
			                            	line.regfun(@"<(?:SCAN_INFO|scan info):[ ](.*)>", delegate (string[] f){
			                            	            	// The tag value is upper-cased, so "param" and
			                            	            	// "Parameters" both push ":param"; values not listed
			                            	            	// are ignored.
			                            	            	switch(f[1].upcase())
			                            	            	{
			                            	            		case "PARAM" : 
			                            	            		case "PARAMETER" : 
			                            	            		case "PARAMETERS" : 
			                            	            			scan_info.push(":param");
			                            	            			break;
			                            	            		case "ELE" :
			                            	            		case "ELEMENT" :
			                            	            		case "ELEMENTS" :
			                            	            			scan_info.push(":ele");
			                            	            			break;
			                            	            		case "STATE" :
			                            	            		case "STATES" :
			                            	            			scan_info.push(":state");
			                            	            			break;
			                            	            		case "ALL" :
			                            	            			scan_info.push(":all");
			                            	            			break;
			                            	            		default :break;
			                            	            	}
			                            	            });
			                            	// Accepts a comma list such as "<scan ele: 3, 5>",
			                            	// giving scan_ele {3, 5}.
			                            	line.regfun(@"<(?:SCAN_ELE|scan ele|scan element):[ ]*(\d+(?:\s*,\s*\d+)*)>", delegate (string[] f){
			                            	            	f[1].scan(@"\d+").each(delegate (string num){
			                            	            	                       	// Zero is dropped, so "<scan ele: 0, 4>" adds only
			                            	            	                       	// 4.
			                            	            	                       	if(int.Parse(num)>0)
			                            	            	                       	{
			                            	            	                       		scan_ele.push(int.Parse(num));
			                            	            	                       	}
			                            	            	                       });
			                            	            });
			                            	line.regfun(@"<(?:SCAN_STATE|scan state):[ ]*(\d+(?:\s*,\s*\d+)*)>", delegate (string[] f){
			                            	            	f[1].scan(@"\d+").each(delegate (string num){
			                            	            	                       	if(int.Parse(num)>0)
			                            	            	                       	{
			                            	            	                       		scan_state.push(int.Parse(num));
			                            	            	                       	}
			                            	            	                       });
			                            	            });
			                            });
			// Controlled by ENEMY_INFO settings; the damage element id is added with no check that
			// it is positive.
			if(YEA.ENEMY_INFO.AUTO_SCAN_ELEMENT)
				scan_ele.push(damage.element_id);
			// Adds every effect with code 21 and a positive data_id to scan_state.
			if(YEA.ENEMY_INFO.AUTO_SCAN_STATES)
				foreach(var i in effects)
					if(i.code == 21 && i.data_id>0)
						scan_state.push(i.data_id);
						
		}
		#endregion
		/// <summary>
		/// One use effect: a code, a data id and two float values.
		/// </summary>
		[Serializable]
		public class Effect:IBinarizable
		{
			public int code;
			public int data_id;
			public float value1;
			public float value2;
			
			public Effect()
			{
				
			}
			public Effect(BinaryReader br) {binary_read(br);}  
			public void binary_read(BinaryReader br)
			{
				code = br.ReadInt32();
				data_id = br.ReadInt32();
				value1 = br.ReadSingle();
				value2 = br.ReadSingle();
			}
			public void binary_write(BinaryWriter bw)
			{
				
				bw.Write(code);
				bw.Write(data_id);
				bw.Write(value1);
				bw.Write(value2);
			}
			/// <summary>
			/// The int arguments are converted to float on assignment.
			/// </summary>
			public Effect(int code,int data_id,int value1,int value2)
			{
				this.code=code;
				this.data_id= data_id;
				this.value1=value1;
				this.value2 = value2;
			}
		}
	}
	/// <summary>
	/// Consumable item; its fields follow UsableItem's in the stream.
	/// </summary>
	public class Item:UsableItem
	{
		public int itype_id ;
		public int price ;//0
		/// <summary>
		/// Derived from itype_id, so it is not stored apart from it.
		/// </summary>
		public bool key_item{get{return itype_id == 2;}} 
		public bool consumable = true ;//true
		/// <summary>
		/// Runs the parameterless UsableItem constructor first, then the override of binary_read,
		/// which reads UsableItem's fields before its own.
		/// </summary>
		public Item(BinaryReader br)
		{
			binary_read(br);
		}
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			itype_id = br.ReadInt32();
			price = br.ReadInt32();
			consumable = br.ReadBoolean();
		}
		
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(itype_id);
			bw.Write(price);
			bw.Write(consumable);
		}
		/// <summary>
		/// Defaults for a new item: scope 7 targets one friend.
		/// </summary>
		public Item()
		{
			scope = 7;
			itype_id = 1;
			price = 0;
			consumable = true;
		}
	}

	/// <summary>
	/// Base for weapons and armor: price, equipment slot type and a parameter array.
	/// </summary>
	public  class EquipItem:BaseItem
	{
		
		public int price = 0;
		public int etype_id = 0;
		/// <summary>
		/// Eight entries when built with the parameterless constructor; performance in the
		/// subclasses reads indices up to 5.
		/// </summary>
		public int[] @params;
		public int[] per_params = new int[0];
		#region Methods
		public EquipItem(BinaryReader br)
		{
			binary_read(br);
		}
		
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			price = br.ReadInt32();
			etype_id = br.ReadInt32();
			// Length comes from the stream, not from the default of eight.
			br.Read(ref @params);
		}
		
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(price);
			bw.Write(etype_id);
			bw.Write(@params);
		}
		#endregion
		public EquipItem()
		{
			price = 0;
			etype_id = 0;
			@params = new int[8];
		}
		/// <summary>
		/// Ranking value for comparing equipment; 0 here, overridden by Weapon and Armor.
		/// </summary>
		public virtual int performance
		{
			get
			{
				return 0;
			}
		}
	}
	/// <summary>
	/// Weapon adds a weapon type and an attack animation to EquipItem.
	/// </summary>
	public class Weapon:EquipItem
	{
		
		public int wtype_id = 0 ;
		public int animation_id = 0 ;
		#region Methods
		/// <summary>
		/// Does not chain to Weapon(), so the two default features are not added on a read.
		/// </summary>
		public Weapon(BinaryReader br)
		{
			binary_read(br);
		}
		
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			wtype_id = br.ReadInt32();
			animation_id = br.ReadInt32();
		}
		
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(wtype_id);
			bw.Write(animation_id);
		}
		#endregion
		/// <summary>
		/// Default features go into BaseItem's features list only for weapons built without a
		/// reader.
		/// </summary>
		public Weapon()
		{
			wtype_id = 0 ;
			animation_id = 0 ;
			features.Add(new BaseItem.Feature(31,1));
			features.Add(new BaseItem.Feature(22,0));
		}
		public override int performance
		{
			get
			{
				return @params[2] + @params[4] + @params.Sum();
			}
		}
	}
	/// <summary>
	/// Armor adds an armor type to EquipItem; a new armor defaults to etype_id 1.
	/// </summary>
	public class Armor:EquipItem
	{
		
		public int atype_id = 0 ;
		#region Methods
		public Armor(BinaryReader br)
		{
			binary_read(br);
		}
		
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			atype_id = br.ReadInt32();
		}
		
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(atype_id);
		}
		#endregion
		/// <summary>
		/// Like Weapon, the reader constructor skips this, so the default feature is added only
		/// here.
		/// </summary>
		public Armor()
		{
			atype_id = 0 ;
			etype_id = 1;
			features.Add(new BaseItem.Feature(22,1));
		}
		/// <summary>
		/// Indices 3 and 5 are weighted twice: {0,0,0,8,0,2,0,0} gives 8 + 2 + 10 = 20.
		/// </summary>
		public override int performance
		{
			get
			{
				return @params[3] + @params[5] + @params.Sum();
			}
		}
	}
}
