/*
 * Stores each map event's local on/off switches, keyed by map id, event id and a switch letter.
 * Keys never set read as false. Every write through the indexer flags the map for a refresh, and
 * the dictionary is saved and loaded as a whole.
 */
using System;
using System.IO;
using GenericsPlus;

using NumSys = System.Int32;
using Null = System.Object;

namespace RGSS_XNA{
/// <summary>
/// Lookup key for a self switch. As a struct it compares by its three field values, so equal map,
/// event and letter find the same entry.
/// </summary>
public struct SelfSwitchKey : IBinarizable {
    public NumSys mapId;
    public NumSys eventId;
    public char character;
    public SelfSwitchKey(NumSys mapId, NumSys eventId, char character) {
        this.mapId = mapId;
        this.eventId = eventId;
        this.character = character;}
    #region IBinarizable implementation
    /// <summary>
    /// mapId, eventId, then character, the same order binary_read expects.
    /// </summary>
    public void binary_write(BinaryWriter bw) {
        bw.Write(mapId);
        bw.Write(eventId);
        bw.Write(character);}
    public void binary_read(BinaryReader br) {
        mapId = br.ReadInt32();
        eventId = br.ReadInt32();
        character = br.ReadChar();}
    #endregion IBinarizable implementation
}
public class Game_SelfSwitches : IBinarizable {
    public SDictionary<SelfSwitchKey, bool> data;
    public Game_SelfSwitches() {
        data = new SDictionary<SelfSwitchKey, bool>();
    }
    internal bool this[SelfSwitchKey key] {
        // An unset key reads as false, without adding an entry.
        get { return data.ContainsKey(key) && data[key]; }
        set {
            // The map is flagged for refresh on every write, even when the value does not change.
            data[key] = value;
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
        br.Read(ref data);
    }
    #endregion IBinarizable implementation
} }
