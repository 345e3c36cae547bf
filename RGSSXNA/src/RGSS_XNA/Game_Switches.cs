/*
 * Holds the game-wide switches by numeric id, where unset ids read as false and any write flags
 * the map for a refresh. Construction creates an empty table and then turns on
 * FFXLFX.On_Off_Switch with the value of FFXLFX.Sys_Starts_On. Loading replaces the whole table,
 * including that seeded entry.
 */
using System;
using System.IO;
using GenericsPlus;

using NumSys = System.Int32;
using Null = System.Object;

	namespace RGSS_XNA
	{
public class Game_Switches : IBinarizable {
    public GenericsPlus.SDictionary<NumSys, bool> data;
    public Game_Switches() { initialize(); }
    void initialize_ffxlfx_switch_value() {//<- Renamed for FFXLFX Integration
        // Starts with no switches set, so every id reads false.
        data = new SDictionary<NumSys, bool>(); }
    internal bool this[NumSys switch_id] {
        // Missing ids read as false and are not added to the dictionary.
        get { return data.ContainsKey(switch_id) && data[switch_id]; }
        set  {
            // Writing any value flags the map for refresh, so event pages conditioned on switches
            // are re-evaluated.
            data[switch_id] = value;
            on_change();
        }
    }
    public void on_change() {
        Globals.game_map.need_refresh = true;
    }
    #region IBinarizable implementation
    public void binary_write(BinaryWriter bw) {
        bw.Write(data);
    }
    public void binary_read(BinaryReader br) {
        // Replaces the whole dictionary with the saved one, so the value seeded at construction is
        // whatever the save holds.
        br.Read(ref data);}
    #endregion IBinarizable implementation
		[Alias("initialize_ffxlfx_switch_value", "initialize")]
        internal void initialize(){
            // The dictionary must be created before the seeded switch is written into it.
            initialize_ffxlfx_switch_value();//<- Aliased to support FFXLFX Integration
			// Written straight into data rather than through the indexer, so this seeding does not
			// flag a map refresh.
			data[FFXLFX.On_Off_Switch] = FFXLFX.Sys_Starts_On;//<- Aliased to support FFXLFX Integration
			}
}}
