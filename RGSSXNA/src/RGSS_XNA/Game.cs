/*
 * Holds saved game state in three serializable containers. GameContents carries the full set of
 * game objects. GameHeader bundles a character list, a play-time string and an AdditionalInfos
 * summary of gold, map, battle members, variables and actors. Each class writes its fields in a
 * fixed sequence through BinaryWriter.Write and reads them back in that same sequence through
 * BinaryReader.Read, so the two methods of each class must change together.
 */
using System;
using RGSS_XNA;
using GenericsPlus;
using System.IO;

namespace RGSS_XNA
{
    /// <summary>
    /// Eleven game objects saved as one block; binary_write emits them in the same order as the
    /// fields are declared here.
    /// </summary>
    public class GameContents : IBinarizable
    {
        public Game_System system;
        public Game_Timer timer;
        public Game_Message message;
        public Game_Switches switches;
        public Game_Variables variables;
        public Game_SelfSwitches self_switches;
        internal Game_Actors actors;
        public Game_Party party;
        public Game_Troop troop;
        public Game_Map map;
        public Game_Player player;

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(system);
            bw.Write(timer);
            bw.Write(message);
            bw.Write(switches);
            bw.Write(variables);
            bw.Write(self_switches);
            bw.Write(actors);
            bw.Write(party);
            bw.Write(troop);
            bw.Write(map);
            bw.Write(player);
        }

        /// <summary>
        /// Reads into the existing fields by reference, in the exact write order. Inserting or
        /// moving a field on only one side shifts every later value onto the wrong field.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            br.Read(ref system);
            br.Read(ref timer);
            br.Read(ref message);
            br.Read(ref switches);
            br.Read(ref variables);
            br.Read(ref self_switches);
            br.Read(ref actors);
            br.Read(ref party);
            br.Read(ref troop);
            br.Read(ref map);
            br.Read(ref player);
        }
    }


    /// <summary>
    /// Save-slot summary stored inside GameHeader. The plain int and string fields use ReadInt32
    /// and ReadString, which match the encodings of the writer's int and string overloads.
    /// </summary>
    public class AdditionalInfos : IBinarizable
    {
        public int save_count;
        public int gold;
        public int map_id;
        public string map_display_name;
        public int max_battle_members;
        public RList<int> battle_members_array;
        public Game_Variables variables;

        internal Game_Actors game_actors;

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(save_count);
            bw.Write(gold);
            bw.Write(map_id);
            bw.Write(map_display_name);
            bw.Write(max_battle_members);
            bw.Write(battle_members_array);
            bw.Write(variables);
            bw.Write(game_actors);
        }

        /// <summary>
        /// Mirrors binary_write: save_count, gold and map_id as ints, map_display_name as a string,
        /// max_battle_members as an int, then the member list, variables and actors.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            save_count = br.ReadInt32();
            gold = br.ReadInt32();
            map_id = br.ReadInt32();
            map_display_name = br.ReadString();
            max_battle_members = br.ReadInt32();
            br.Read(ref battle_members_array);
            br.Read(ref variables);
            br.Read(ref game_actors);
        }
    }

    public class GameHeader : IBinarizable
    {
        public RList<SaveFile_Character> characters;
        public string playtime_s;
        public AdditionalInfos infos;

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(characters);
            bw.Write(playtime_s);
            bw.Write(infos);
        }

        /// <summary>
        /// The character list is read into a local and then stored in characters, which also moves
        /// the stream past it.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            RList<SaveFile_Character> a = new RList<SaveFile_Character>();
            br.Read(ref a);
            this.characters = a;
            this.playtime_s = br.ReadString();
            // If reading infos throws for any reason, the exception is dropped and infos is set to
            // null. Code using a loaded header must therefore allow a null infos, while characters
            // and playtime_s are still filled.
            try
            {
                br.Read(ref this.infos);
            }
            catch (Exception e)
            {
                this.infos = null;
            }
        }
    }
}
