/*
 * Holds game-wide database settings and round-trips them through a BinaryReader/BinaryWriter pair.
 * These settings cover title and currency text, name tables for elements, skill, weapon and armor
 * types, switches and variables, vehicle start data, title and battle audio, the test battle
 * setup, the start position and terms. binary_read and binary_write walk the fields in one fixed
 * order, and that order alone defines the stream layout, so the two methods must change together
 * while declaration order does not matter. The nested Vehicle, TestBattler and Terms classes
 * follow the same read/write pattern and are serialized inline through IOExtensions. The window
 * tone lives in a static field, so every System instance shares it.
 */
using IO = System.IO;
using GenericsPlus;
using RGSS_XNA;
using RPG;

namespace RPG
{
		public class System : IBinarizable
		{public int        version_id             ;
			public bool     opt_use_midi          ;//: false,
			public bool     opt_transparent       ;//: false,
			public bool     opt_slip_death        ;//: false,
			public bool     opt_floor_death       ;//: false,
			public bool     opt_extra_exp         ;//: false,
			/// <summary>
			/// Because this is static, each binary_read replaces the tone for every System
			/// instance. binary_write emits whichever tone was read or set last, through the
			/// window_tone property.
			/// </summary>
			internal static Tone _window_tone;
	
			public string   game_title              = "";
			public bool     japanese				= true; //true,
			public int[]    party_members           = new int[]{1}; //(1),
			public string   currency_unit           = ""; //"",
			/// <summary>
			/// These defaults put null in slot 0 and an empty string in slot 1. They only stand
			/// until binary_read passes each array by ref to IOExtensions.Read, which can then
			/// assign the array it reads.
			/// </summary>
			public string[] elements                = new string[]{null , ""}; // (null, ""),
			public string[] skill_types				= new string[]{null , ""}; // (null, ""),
			public string[] weapon_types			= new string[]{null , ""}; // (null, ""),
			public string[] armor_types				= new string[]{null , ""}; // (null, ""),
			public string[] switches                = new string[]{null , ""}; // (null, ""),
			public string[] variables               = new string[]{null , ""}; // (null, ""),

			public Vehicle  boat                    = new Vehicle();
			public Vehicle  ship                    = new Vehicle();
			public Vehicle  airship                 = new Vehicle();
		
			public string   title1_name             = "";
			public string   title2_name             = ""; //"",
			public bool     opt_draw_title          = true; //true,
			public bool     opt_followers			= true; //true,
			public bool     opt_display_tp          = true; //true,
			public BGM      title_bgm               = new BGM();
			public BGM      battle_bgm              = new BGM();
			public ME       battle_end_me           = new ME();
			public ME       gameover_me             = new ME();
			/// <summary>
			/// Starts as 24 null slots; binary_read passes it by ref so the helper can assign the
			/// array read from the stream.
			/// </summary>
			public SE[]     sounds                  = new SE[24];
			public TestBattler[] test_battlers      = new TestBattler[1];
			public int      test_troop_id			= 1; //1,
			public int      start_map_id			= 1; //1,
			public int      start_x					;
			public int      start_y					;
			public Terms    terms                   = new Terms();
			public string   battleback1_name        = ""; //"",
			public string   battleback2_name        = ""; //"",
			public string   battler_name            = ""; //"",
			public int      battler_hue				;//: 0,
			public int      edit_map_id				= 1;//: 1
	
			public System(){}
			public System(IO.BinaryReader br){binary_read(br);}
	
			/// <summary>
			/// Consumes fields in exactly the order binary_write produces them, which is not
			/// declaration order: version_id follows game_title, and the opt_ flags sit between the
			/// title names and the window tone. Adding, removing or moving a field in only one of
			/// the two methods shifts every later read onto the wrong bytes.
			/// </summary>
			public void binary_read(IO.BinaryReader br)
			{
				game_title =                 br.ReadString();
				version_id =                 br.ReadInt32();
				japanese =                   br.ReadBoolean();
				IOExtensions.Read<int>(br, ref party_members);
				currency_unit =              br.ReadString();
				IOExtensions.Read<string>(br, ref elements);
				IOExtensions.Read<string>(br, ref skill_types);
				IOExtensions.Read<string>(br, ref weapon_types);
				IOExtensions.Read<string>(br, ref armor_types);
				IOExtensions.Read<string>(br, ref switches);
				IOExtensions.Read<string>(br, ref variables);
				IOExtensions.Read<Vehicle>(br, ref boat);
				IOExtensions.Read<Vehicle>(br, ref ship);
				IOExtensions.Read<Vehicle>(br, ref airship);
				title1_name =                br.ReadString();
				title2_name =                br.ReadString();
				opt_draw_title =             br.ReadBoolean();
				opt_use_midi =               br.ReadBoolean();
				opt_transparent =            br.ReadBoolean();
				opt_followers =              br.ReadBoolean();
				opt_slip_death =             br.ReadBoolean();
				opt_floor_death =            br.ReadBoolean();
				opt_display_tp =             br.ReadBoolean();
				opt_extra_exp =              br.ReadBoolean();
				// The tone goes into the static field, so reading a second System overwrites the
				// tone seen through the first.
				IOExtensions.Read<Tone>(br, ref _window_tone);
				IOExtensions.Read<BGM>(br, ref title_bgm);
				IOExtensions.Read<BGM>(br, ref battle_bgm);
				IOExtensions.Read<ME>(br, ref battle_end_me);
				IOExtensions.Read<ME>(br, ref gameover_me);
				IOExtensions.Read<SE>(br, ref sounds);
				IOExtensions.Read<TestBattler>(br, ref test_battlers);
				test_troop_id = 		    br.ReadInt32();
				start_map_id = 		        br.ReadInt32();
				start_x = 		            br.ReadInt32();
				start_y = 		            br.ReadInt32();
				IOExtensions.Read<Terms>(br, ref terms);
				battleback1_name =           br.ReadString();
				battleback2_name =           br.ReadString();
				battler_name =               br.ReadString();
				battler_hue = 		        br.ReadInt32();
				edit_map_id = 		        br.ReadInt32();
			}
			/// <summary>
			/// Writes the same sequence binary_read expects, field for field. The tone is taken
			/// through window_tone, which returns the shared static value rather than anything
			/// specific to this instance.
			/// </summary>
			public void binary_write(IO.BinaryWriter bw)
			{
				bw.Write(game_title);
				bw.Write(version_id);
				bw.Write(japanese);
				IOExtensions.Write<int>(bw, party_members);
				bw.Write(currency_unit);
				IOExtensions.Write<string>(bw, elements);
				IOExtensions.Write<string>(bw, skill_types);
				IOExtensions.Write<string>(bw, weapon_types);
				IOExtensions.Write<string>(bw, armor_types);
				IOExtensions.Write<string>(bw, switches);
				IOExtensions.Write<string>(bw, variables);
				IOExtensions.Write<Vehicle>(bw, boat);
				IOExtensions.Write<Vehicle>(bw, ship);
				IOExtensions.Write<Vehicle>(bw, airship);
				bw.Write(title1_name);
				bw.Write(title2_name);
				bw.Write(opt_draw_title);
				bw.Write(opt_use_midi);
				bw.Write(opt_transparent);
				bw.Write(opt_followers);
				bw.Write(opt_slip_death);
				bw.Write(opt_floor_death);
				bw.Write(opt_display_tp);			
				bw.Write(opt_extra_exp);			
				IOExtensions.Write<Tone>(bw, window_tone);
				IOExtensions.Write<BGM>(bw, title_bgm);
				IOExtensions.Write<BGM>(bw, battle_bgm);
				IOExtensions.Write<ME>(bw, battle_end_me);
				IOExtensions.Write<ME>(bw, gameover_me);
				IOExtensions.Write<SE>(bw, sounds);
				IOExtensions.Write<TestBattler>(bw, test_battlers);
				bw.Write(test_troop_id);
				bw.Write(start_map_id);
				bw.Write(start_x);
				bw.Write(start_y);
				IOExtensions.Write<Terms>(bw, terms);
				bw.Write(battleback1_name);
				bw.Write(battleback2_name);
				bw.Write(battler_name);
				bw.Write(battler_hue);
				bw.Write(edit_map_id);
			}
	
			//(instance variables)

			public Tone window_tone
			{
				get{ return _window_tone;}
				set{ _window_tone = value;}
			}
	
			//(sub classes & structs);
			public class Vehicle : IBinarizable
			{
				public string   character_name		 = ""; // ("")
				public int      character_index		 = 0;  // (0)
				public BGM      bgm					 = new BGM();
				public int      start_map_id	     = 0;  // (0),
				public int      start_x				 = 0;  // (0),
				public int      start_y 			 = 0;  // (0))	
				
				public Vehicle(){}
				public Vehicle(IO.BinaryReader br){binary_read(br);}
	
				/// <summary>
				/// Vehicle layout in the stream is name, character index, BGM, then start map id
				/// and coordinates; binary_write uses the same order.
				/// </summary>
				public void binary_read(IO.BinaryReader br)
				{
					character_name = br.ReadString();
					character_index = br.ReadInt32();
					IOExtensions.Read<BGM>(br, ref bgm);
					start_map_id = br.ReadInt32();
					start_x = br.ReadInt32();
					start_y = br.ReadInt32();
				}
				public void binary_write(IO.BinaryWriter bw)
				{
					bw.Write(character_name);
					bw.Write(character_index);
					IOExtensions.Write<BGM>(bw, bgm);
					bw.Write(start_map_id);
					bw.Write(start_x);
					bw.Write(start_y);
				}
			}
			public class TestBattler
			{
				public int actor_id = 1; // 1
				/// <summary>
				/// Has no initializer, so a TestBattler from the parameterless constructor holds
				/// null here until binary_read runs.
				/// </summary>
				public int[] equips;
				public int level = 1; // 1

				public TestBattler(){}
				public TestBattler(IO.BinaryReader br){binary_read(br);}
	
				/// <summary>
				/// The stream stores level before equips, unlike the declaration order, and
				/// binary_write keeps that same order.
				/// </summary>
				public void binary_read(IO.BinaryReader br)
				{
					actor_id = 		 br.ReadInt32();
					level = 		 br.ReadInt32();
					IOExtensions.Read<int>(br, ref equips);
				}
				public void binary_write(IO.BinaryWriter bw)
				{
					bw.Write(actor_id);
					bw.Write(level);
					IOExtensions.Write<int>(bw, equips);
				}
			}

			public class Terms : IBinarizable
			{
				/// <summary>
				/// All four term arrays start null and are set only by binary_read, so a Terms from
				/// the parameterless constructor has none of them.
				/// </summary>
				public string[] basic;
				/// <summary>
				/// Written with the verbatim @ prefix because params is a C# keyword.
				/// </summary>
				public string[] @params;
				public string[] etypes;
				public string[] commands;

				
				public Terms(){}
				public Terms(IO.BinaryReader br){binary_read(br);}
	
				public void binary_read(IO.BinaryReader br)
				{
					IOExtensions.Read<string>(br, ref basic);
					IOExtensions.Read<string>(br, ref @params);
					IOExtensions.Read<string>(br, ref etypes);
					IOExtensions.Read<string>(br, ref commands);
				}
				public void binary_write(IO.BinaryWriter bw)
				{
					IOExtensions.Write<string>(bw, basic);
					IOExtensions.Write<string>(bw, @params);
					IOExtensions.Write<string>(bw, etypes);
					IOExtensions.Write<string>(bw, commands);
				}
			}
		}
	}
