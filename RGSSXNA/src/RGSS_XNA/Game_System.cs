using System;
using System.IO;
using System.Linq;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
	/// <summary>
	/// System-wide state of one game: access flags, counters, battle music, play time, the player's
	/// options, the difficulty, what is known of each enemy and the swapped tiles of each map.
	/// Saved first in every save.
	/// </summary>
	public class Game_System : IBinarizable
	{
		internal bool save_disabled, menu_disabled, encounter_disabled, formation_disabled;
		internal int save_count, battle_count, version_id;
		/// <summary>
		/// 0 easy, 1 normal, 2 heroic, 3 hard; enemy parameters scale with it.
		/// </summary>
		internal int norvetro_difficulty = 1;
		Tone _window_tone;
		BGM _battle_bgm, saved_bgm, bgm_on_save;
		ME _battle_end_me;
		BGS bgs_on_save;
		long frames_on_save;
		RDictionary<string, int> _volume = new RDictionary<string, int> { {":bgm", 100}, {":bgs", 100}, {":sfx", 100} };
		bool _autodash, _animations = true;
		RList<int> info_param = new RList<int>();
		RDictionary<int, RList<int>> info_ele = new RDictionary<int, RList<int>>(), info_state = new RDictionary<int, RList<int>>();
		/// <summary>
		/// Keyed by map id * 10 + layer: old tile id, region id or packed position to new tile id.
		/// </summary>
		RDictionary<int, RDictionary<int, int>> swap_tiles = new RDictionary<int, RDictionary<int, int>>(),
			swap_regions = new RDictionary<int, RDictionary<int, int>>(), swap_positions = new RDictionary<int, RDictionary<int, int>>();

		public Game_System() { }

		/// <summary>
		/// The tone windows take (Window_Base follows it each frame); until an event sets one, the
		/// tone in use.
		/// </summary>
		internal Tone window_tone
		{
			get { return _window_tone ?? Window.tone; }
			set { _window_tone = value; }
		}
		internal BGM battle_bgm
		{
			get { return _battle_bgm ?? Globals.data_system.battle_bgm; }
			set { _battle_bgm = value; }
		}
		internal ME battle_end_me
		{
			get { return _battle_end_me ?? Globals.data_system.battle_end_me; }
			set { _battle_end_me = value; }
		}
		internal string battle_system { get { return ":dtb"; } }
		internal bool japanese { get { return Globals.data_system.japanese; } }
		internal int playtime { get { return (int)(Graphics.frame_count / Graphics.frame_rate); } }
		internal string playtime_s
		{
			get { return string.Format("{0:00}:{1:00}:{2:00}", playtime / 3600, playtime / 60 % 60, playtime % 60); }
		}

		internal void on_before_save()
		{
			save_count += 1;
			version_id = Globals.data_system.version_id;
			frames_on_save = Graphics.frame_count;
			bgm_on_save = BGM.last;
			bgs_on_save = BGS.last ?? new BGS();
		}
		/// <summary>
		/// Play time goes on from the save, and the music playing then comes back.
		/// </summary>
		internal void on_after_load()
		{
			Graphics.frame_count = frames_on_save;
			bgm_on_save.play(0);
			bgs_on_save.play();
		}
		internal void save_bgm() { saved_bgm = BGM.last; }
		internal void replay_bgm() { if (saved_bgm != null) saved_bgm.replay(); }

		#region Options
		/// <summary>
		/// Volume in percent for ":bgm", ":bgs" or ":sfx".
		/// </summary>
		internal int volume(string type) { return _volume[type]; }
		internal void volume_change(string type, int increment) { _volume[type] = Math.Max(0, Math.Min(100, _volume[type] + increment)); }
		internal bool autodash_qm() { return _autodash; }
		internal void set_autodash(bool value) { _autodash = value; }
		internal bool animations_qm() { return _animations; }
		internal void set_animations(bool value) { _animations = value; }
		#endregion

		#region Enemy info
		static RList<int> list(RDictionary<int, RList<int>> lists, int id)
		{
			if (lists[id] == null) lists[id] = new RList<int>();
			return lists[id];
		}
		static void add(RList<int> enemies, int enemy_id) { if (!enemies.include_qm(enemy_id)) enemies.push(enemy_id); }
		internal RList<int> info_param_enemies() { return info_param; }
		internal RList<int> info_ele_enemies(int ele_id) { return list(info_ele, ele_id); }
		internal RList<int> info_state_enemies(int state_id) { return list(info_state, state_id); }
		internal void add_info_param_enemies(int enemy_id) { add(info_param, enemy_id); }
		internal void add_info_ele_enemies(int ele_id, int enemy_id) { add(list(info_ele, ele_id), enemy_id); }
		internal void add_info_state_enemies(int state_id, int enemy_id) { add(list(info_state, state_id), enemy_id); }
		#endregion

		#region Tile swap
		/// <summary>
		/// Map id 0 stands for the current map.
		/// </summary>
		static int key(ref int map_id, int layer)
		{
			if (map_id == 0) map_id = Globals.game_map.map_id;
			return map_id * 10 + layer;
		}
		static RDictionary<int, int> table(RDictionary<int, RDictionary<int, int>> tables, int key)
		{
			if (tables[key] == null) tables[key] = new RDictionary<int, int>();
			return tables[key];
		}
		/// <summary>
		/// "A9", "C40": the letter is the tileset page, the number the tile on it from 0. Page A
		/// counts autotiles of 48 ids each (A1 from 0, A2 from 16, A3 from 48, A4 from 80), then
		/// the A5 tiles from 128; pages B to E hold 256 tiles each.
		/// </summary>
		static int convert_tid(string tid)
		{
			int page = TH.Tile_Swap.Tileset_Map[char.ToUpper(tid[0])];
			int n = int.Parse(tid.Substring(1));
			if (page > 0) return (page - 1) * 256 + n;
			int start = TH.Tile_Swap.ID_Keys.First(k => n >= k);
			return (n - start) * TH.Tile_Swap.ID_Table[start][0] + TH.Tile_Swap.ID_Table[start][1];
		}
		/// <summary>
		/// Swaps apply when a map is set up, so the current map is rebuilt at once; a revert reloads
		/// its original tiles first.
		/// </summary>
		static void refresh(int map_id, bool reverted)
		{
			if (map_id != Globals.game_map.map_id) return;
			if (reverted) Globals.game_map.reload_map(); else Globals.game_map.load_new_map_data();
		}
		internal void add_tile_id(int map_id, int layer, string old_tid, string new_tid)
		{
			table(swap_tiles, key(ref map_id, layer))[convert_tid(old_tid)] = convert_tid(new_tid);
			refresh(map_id, false);
		}
		internal void add_position_tile(int map_id, int x, int y, int layer, string tid)
		{
			table(swap_positions, key(ref map_id, layer))[TH.calc_pos_index(x, y)] = convert_tid(tid);
			refresh(map_id, false);
		}
		internal void add_region_tile(int map_id, int rid, int layer, string tid)
		{
			table(swap_regions, key(ref map_id, layer))[rid] = convert_tid(tid);
			refresh(map_id, false);
		}
		internal void revert_tile(int map_id, int layer, string tid)
		{
			table(swap_tiles, key(ref map_id, layer)).Remove(convert_tid(tid));
			refresh(map_id, true);
		}
		internal void revert_pos(int map_id, int x, int y, int layer)
		{
			table(swap_positions, key(ref map_id, layer)).Remove(TH.calc_pos_index(x, y));
			refresh(map_id, true);
		}
		internal void revert_region(int map_id, int layer, int rid)
		{
			table(swap_regions, key(ref map_id, layer)).Remove(rid);
			refresh(map_id, true);
		}
		internal void revert_all(int map_id)
		{
			key(ref map_id, 0);
			foreach (var tables in new[] { swap_tiles, swap_regions, swap_positions })
				tables.Remove_if((int k) => k / 10 == map_id);
			refresh(map_id, true);
		}
		internal bool has_swap_tiles_qm(int map_id, int layer)
		{
			var swaps = swap_tiles[key(ref map_id, layer)];
			return swaps != null && swaps.Count > 0;
		}
		/// <summary>
		/// The tile that replaces old_id, or old_id itself.
		/// </summary>
		internal int swapped_tiles(int map_id, int layer, int old_id)
		{
			var swaps = swap_tiles[key(ref map_id, layer)];
			return swaps != null && swaps.ContainsKey(old_id) ? swaps[old_id] : old_id;
		}
		internal bool has_swap_region_qm(int map_id, int layer)
		{
			var swaps = swap_regions[key(ref map_id, layer)];
			return swaps != null && swaps.Count > 0;
		}
		/// <summary>
		/// The tile laid on region old_id, or 0 for none.
		/// </summary>
		internal int swapped_regions(int map_id, int old_id, int layer)
		{
			var swaps = swap_regions[key(ref map_id, layer)];
			return swaps == null ? 0 : swaps[old_id];
		}
		/// <summary>
		/// Packed position to tile, or null when the layer has none.
		/// </summary>
		internal RDictionary<int, int> swapped_positions(int map_id, int layer) { return swap_positions[key(ref map_id, layer)]; }
		#endregion

		#region IBinarizable implementation
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(save_disabled);
			bw.Write(menu_disabled);
			bw.Write(encounter_disabled);
			bw.Write(formation_disabled);
			bw.Write(save_count);
			bw.Write(battle_count);
			bw.Write(version_id);
			bw.Write(norvetro_difficulty);
			bw.Write(frames_on_save);
			bw.Write(_window_tone);
			bw.Write(_battle_bgm);
			bw.Write(_battle_end_me);
			bw.Write(saved_bgm);
			bw.Write(bgm_on_save);
			bw.Write(bgs_on_save);
			bw.Write(_volume);
			bw.Write(_autodash);
			bw.Write(_animations);
			bw.Write(info_param);
			bw.Write(info_ele);
			bw.Write(info_state);
			bw.Write(swap_tiles);
			bw.Write(swap_regions);
			bw.Write(swap_positions);
		}
		public void binary_read(BinaryReader br)
		{
			save_disabled = br.ReadBoolean();
			menu_disabled = br.ReadBoolean();
			encounter_disabled = br.ReadBoolean();
			formation_disabled = br.ReadBoolean();
			save_count = br.ReadInt32();
			battle_count = br.ReadInt32();
			version_id = br.ReadInt32();
			norvetro_difficulty = br.ReadInt32();
			frames_on_save = br.ReadInt64();
			br.Read(ref _window_tone);
			br.Read(ref _battle_bgm);
			br.Read(ref _battle_end_me);
			br.Read(ref saved_bgm);
			br.Read(ref bgm_on_save);
			br.Read(ref bgs_on_save);
			br.Read(ref _volume);
			_autodash = br.ReadBoolean();
			_animations = br.ReadBoolean();
			br.Read(ref info_param);
			br.Read(ref info_ele);
			br.Read(ref info_state);
			br.Read(ref swap_tiles);
			br.Read(ref swap_regions);
			br.Read(ref swap_positions);
		}
		#endregion IBinarizable implementation
	}
}
