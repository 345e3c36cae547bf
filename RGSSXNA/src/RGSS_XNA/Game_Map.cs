/*
 * Holds the live state of the current map (loaded map data, events, vehicles, scroll and parallax
 * position, fog, region triggers and tile swaps) and answers tile queries such as passability,
 * terrain, region and wrapped coordinates. Setup is a chain: setup creates the fog, then
 * bridano_gamemap_fog_setup runs pellatro_re_game_map_setup, which calls
 * jalteno_tile_swap_setup_map and then the tile-swap pass, and finally the region triggers are
 * read. The per-frame update chain runs update_fog, then pellatro_re_game_map_update, then hands
 * over at most one queued region event. Saving and loading nest the same way, so the stream holds
 * the base fields first, then swapped tiles, then region data, then the fog.
 */
#define ANDROID

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using GenericsPlus;

using RPG;
using GenericsPlus;

namespace RGSS_XNA {
public class Game_Map : IBinarizable {
	public Game_Screen screen;
	public Game_Interpreter interpreter;
	/// <summary>
	/// Runtime events keyed by their map event id; setup_events rebuilds this from map.events.
	/// </summary>
	public RDictionary<int,Game_Event> events;
	
	public float display_x;
	public float display_y;
	public string parallax_name;
	public Game_Vehicle[] vehicles;
	public string battleback1_name;
	public string battleback2_name;
	public bool name_display;
	public bool need_refresh;
	/// <summary>
	/// Directions follow the 2/4/6/8 numbering used by do_scroll: down, left, right, up.
	/// </summary>
	public int scroll_direction=2;
	public int scroll_speed=4;
	public int _map_id;
	public int tileset_id;
	public RList<Game_CommonEvent> common_events;
	/// <summary>
	/// Tiles still to scroll; update_scroll lowers it by scroll_distance each frame, and scrolling
	/// is true while it is above zero.
	/// </summary>
	public float scroll_rest;
	public bool parallax_loop_x;
	public bool parallax_loop_y;
	public int parallax_sx;
	public int parallax_sy;
	/// <summary>
	/// Parallax offsets are in tiles; the ox/oy methods multiply them by 16 to get pixels.
	/// </summary>
	public float parallax_x;
	public float parallax_y;
	
	public Map map;
	/// <summary>
	/// Cache of the events whose tile flag is set, used by tile_events_xy and so by passage checks;
	/// refresh_tile_events rebuilds it.
	/// </summary>
	private RList<Game_Event> tile_events;
		
	public Game_Map() {
		initialize();
	}
	
	/// <summary>
	/// Leaves map unset, so width, height, passage and every other map-backed query needs a setup
	/// before use.
	/// </summary>
	public void initialize() {
		screen = new Game_Screen();
		interpreter = new Game_Interpreter();
		_map_id = 0;
		events = new RDictionary<int, Game_Event>();
		display_x = 0f;
		display_y = 0f;
		create_vehicles();
		name_display = true;
	}
	
	/// <summary>
	/// Loads the map file first because tileset_id, events, parallax and battleback all read from
	/// map; need_refresh is cleared last since every event has just been built fresh.
	/// </summary>
	public void jalteno_tile_swap_setup_map(int map_id) {
		_map_id = map_id;
		map = Cache.load_data<Map>("MapData/Map{0:000}".f(_map_id));
		tileset_id = map.tileset_id;
		display_x = 0f;
		display_y = 0f;
		referesh_vehicles();
		setup_events();
		setup_scroll();
		setup_parallax();
		setup_battleback();
		need_refresh = false;
	}
	
	/// <summary>
	/// The array order boat, ship, airship is fixed; vehicle() and the boat/ship/airship properties
	/// index it directly.
	/// </summary>
	public void create_vehicles() {
		vehicles = new Game_Vehicle[3];
		vehicles[0] = new Game_Vehicle(VehicleType.boat);
		vehicles[1] = new Game_Vehicle(VehicleType.ship);
		vehicles[2] = new Game_Vehicle(VehicleType.airship);
	}
	
	public void referesh_vehicles() {
		vehicles.each((Game_Vehicle vehicle) => {
				vehicle.refresh();
			});
	}
	
	internal Game_Vehicle vehicle(VehicleType type) {
		if (type == VehicleType.boat) {
			return vehicles[0];
		}
		if (type == VehicleType.ship) {
			return vehicles[1];
		}
		if (type == VehicleType.airship) {
			return vehicles[2];
		}
		return null;
	}
	
	internal Game_Vehicle boat{
		get{ return vehicles[0];}
	}
	
	internal Game_Vehicle ship{
		get{ return vehicles[1];}
	}
	
	internal Game_Vehicle airship{
		get{ return vehicles[2];}
	}
	
	/// <summary>
	/// Only parallel common events get runtime objects; autorun ones are started through
	/// setup_autorun_common_event instead.
	/// </summary>
	public void setup_events() {
		events = new RDictionary<int, Game_Event>();
		foreach (int key in map.events.Keys)
			events[key] = new Game_Event(_map_id,map.events[key]);
		common_events = new RList<Game_CommonEvent>();
		foreach (var evt in parallel_common_events)
			common_events.Add(new Game_CommonEvent(evt.id));
		refresh_tile_events();
	}
	
	internal IEnumerable<CommonEvent> parallel_common_events { get {
		foreach (CommonEvent evt in Globals.data_common_events)
		if (evt != null && evt.parallel) yield return evt; }}
	public void setup_scroll() {
		scroll_direction=2;
		scroll_rest=0f;
		scroll_speed=4;
	}
	
	public void game_map_setup_parallax_paralock() {
		parallax_name = map.parallax_name;
		parallax_loop_x = map.parallax_loop_x;
		parallax_loop_y = map.parallax_loop_y;
		parallax_sx = map.parallax_sx;
		parallax_sy = map.parallax_sy;
		parallax_x = 0f;
		parallax_y = 0f;
	}
	
	public void setup_battleback() {
		if (map.specify_battleback) {
			battleback1_name = map.battleback1_name;
			battleback2_name = map.battleback2_name;
		} else {
			battleback1_name = "";
			battleback2_name = "";
		}
	}
	
	/// <summary>
	/// Without looping the target is clamped so the view stays on the map, then wrapped into
	/// 0..width-1. Example: width 40, 17 screen tiles, x=30 gives min(30,23)=23. The parallax takes
	/// the clamped, unwrapped value.
	/// </summary>
	public void set_display_pos(int x, int y) {
		if (!loop_horizontal) {
			x = Math.Max(0,Math.Min(x,width-screen_tile_x));
		}
		if (!loop_vertical) {
			y = Math.Max(0,Math.Min(y,height-screen_tile_y));
		}
		display_x = (x+width)%width;
		display_y = (y+height)%height;
		parallax_x = x;
		parallax_y = y;
	}
	
	internal int map_id {
		get { return _map_id;}
	}
	
	/// <summary>
	/// A looping parallax scrolls at 16 pixels per tile. Otherwise it moves at the ratio of the
	/// bitmap's extra width to the map's extra pixel width; the divisor is kept at least 1.
	/// Example: bitmap 1088, screen 544, map 40 tiles, parallax_x 10 gives 160*544/736, which is
	/// 118.
	/// </summary>
	internal int game_map_parallax_ox_paralock(Bitmap bitmap) {
		if (parallax_loop_x) {
			return(int)(parallax_x*16);
		}
		float w1 = Math.Max(bitmap.width-Graphics.width,0);
		float w2 = Math.Max(width*32-Graphics.width,1);
		return(int)(parallax_x*16*w1/w2);
	}
	
	internal int game_map_parallax_oy_paralock(Bitmap bitmap) {
		if (parallax_loop_y) {
			return(int)(parallax_y*16);
		}
		float h1 = Math.Max(bitmap.height-Graphics.height,0);
		float h2 = Math.Max(height*32-Graphics.height,1);
		return(int)(parallax_y*16*h1/h2);
	}
	
	internal Tileset tileset{
		get{ return Globals.data_tilesets[tileset_id];}
	}
	
	internal string display_name{
		get{ return map.display_name;}
	}
	
	internal int width{
		get{ return map.width;}
	}
	
	internal int height{
		get{ return map.height;}
	}
	
	/// <summary>
	/// scroll_type 2 or 3 loops horizontally; 1 or 3 loops vertically.
	/// </summary>
	internal bool loop_horizontal{
		get{ return(map.scroll_type==2||map.scroll_type==3);}
	}
	
	internal bool loop_vertical{
		get{ return(map.scroll_type==1||map.scroll_type==3);}
	}
	
	internal bool disable_dash{
		get{ return map.disable_dashing;}
	}
	
	internal Encounter[] encounter_list{
		get{ return map.encounter_list;}
	}
	
	internal int encounter_step{
		get{ return map.encounter_step;}
	}
	internal Table data{
		get{ return map.data;}
	}
	
	
	internal bool overworld{
		get{ return tileset.mode==0;}
	}
	
	internal int screen_tile_x{
		get{ return Graphics.width/32;}
	}
	
	internal int screen_tile_y{
		get{ return Graphics.height/32;}
	}
	
	/// <summary>
	/// On a looping map a position more than half the off-screen span left of the view is treated
	/// as wrapped around, so a whole map width is added to keep it beside the screen.
	/// </summary>
	internal float adjust_x(float x) {
		if(loop_horizontal && x<display_x-(width-screen_tile_x)/2) {
			return x-display_x+map.width;
		} else {
			return x-display_x;
		}
	}
	
	internal float adjust_y(float y) {
		if(loop_vertical && y<display_y-(height-screen_tile_y)/2) {
			return y-display_y+map.height;
		} else {
			return y-display_y;
		}
	}
	
	/// <summary>
	/// Wraps only on looping axes; on other axes coordinates past the edge are returned unchanged.
	/// </summary>
	internal int round_x(int x) {
		return loop_horizontal ? (x+width)%width : x;
	}
	
	internal int round_y(int y) {
		return loop_vertical ? (y+height)%height : y;
	}
	
	/// <summary>
	/// Direction 6 adds one to x and 4 subtracts one; any other value leaves x as is.
	/// </summary>
	internal int x_with_direction(int x, int d) {
		return x + (d==6 ? 1 : d==4 ? -1 : 0);
	}
	
	internal int y_with_direction(int y, int d) {
		return y + (d==2 ? 1 : d==8 ? -1 : 0);
	}

	internal int round_x_with_direction(int x, int d) {
		return round_x(x + (d==6 ? 1 : d==4 ? -1 : 0));
	}
	
	internal int round_y_with_direction(int y, int d) {
		return round_y(y + (d==2 ? 1 : d==8 ? -1 : 0));
	}
	
	public void autoplay() {
		if (map.autoplay_bgm) {
			map.bgm.play(0);
		}
		if (map.autoplay_bgs) {
			map.bgs.play();
		}
	}
	
	/// <summary>
	/// Rebuilds the tile event cache after the events refresh, so a page change that turns an event
	/// into a tile is seen by passage checks.
	/// </summary>
	public void refresh() {
		foreach (var evt in events.Values)
			evt.refresh();
		foreach (var evt in common_events)
			evt.refresh();
		refresh_tile_events();
		need_refresh = false;
	}
	
	public void refresh_tile_events() {
		tile_events = new RList<Game_Event>();
		foreach (var evt in events.Values)
			if (evt.tile)
				tile_events.Add(evt);
	}
	
	/// <summary>
	/// The local list shadows the field, so the field is reached through this.events.
	/// </summary>
	internal RList<Game_Event> events_xy(int x, int y) {
		RList<Game_Event> events = new RList<Game_Event>();
		foreach (var evt in this.events.Values)
			if (evt.pos(x,y))
				events.Add(evt);
		return events;
	}
	
	internal RList<Game_Event> events_xy_nt(int x, int y) {
		RList<Game_Event> events = new RList<Game_Event>();
		foreach (var evt in this.events.Values)
			if (evt.pos_nt(x,y))
				events.Add(evt);
		return events;
	}
	
	internal RList<Game_Event> tile_events_xy(int x, int y) {
		RList<Game_Event> events = new RList<Game_Event>();
		foreach (var evt in tile_events)
			if (evt.pos(x,y))
				events.Add(evt);
		return events;
	}
	
	/// <summary>
	/// Returns the id of the first matching event in dictionary order, or 0 when none stands there.
	/// </summary>
	internal int event_id_xy(int x, int y) {
		RList<Game_Event> events = events_xy(x,y);
		if (events.Count != 0) {
			return events[0].id;
		}
		return 0;
	}
	
	public void scroll_down_overwritten_from_file_Yanfly_s_Core_Engine(float distance) {
		if (loop_vertical) {
			display_y+=distance;
			display_y%=map.height;
			if (parallax_loop_y) parallax_y+=distance;
		}
		else {
			float last_y=display_y;
			display_y=Math.Min(display_y+distance,height-screen_tile_y);
			parallax_y+=display_y-last_y;
		}
	}
	
	/// <summary>
	/// On a looping map a whole width is added before the modulo, so the result never goes
	/// negative. Example: width 20, display_x 0.03, distance 0.0625 gives 19.9675. Without looping
	/// the parallax moves only by the distance actually scrolled.
	/// </summary>
	public void scroll_left(float distance) {
		if (loop_horizontal) {
			display_x+=map.width-distance;
			display_x%=map.width;
			if (parallax_loop_x) parallax_x-=distance;
		} else {
			float last_x=display_x;
			display_x=Math.Max(display_x-distance,0f);
			parallax_x+=display_x-last_x;
		}
	}
	
	public void scroll_right_overwritten_from_file_Yanfly_s_Core_Engine(float distance) {
		if (loop_horizontal) {
			display_x+=distance;
			display_x%=map.width;
			if (parallax_loop_x) parallax_x+=distance;
		} else {
			float last_x=display_x;
			display_x=Math.Min(display_x+distance,width-screen_tile_x);
			parallax_x+=display_x-last_x;
		}
	}
	
	public void scroll_up(float distance) {
		if (loop_vertical) {
			display_y+=map.height-distance;
			display_y%=map.height;
			if (parallax_loop_y) parallax_y-=distance;
		} else {
			float last_y=display_y;
			display_y=Math.Max(display_y-distance,0f);
			parallax_y+=display_y-last_y;
		}
	}
	
	internal bool valid(int x, int y) {
		return(x>=0&&x<width&&y>=0&&y<height);
	}
	
	/// <summary>
	/// First deciding tile wins: a tile with 0x10 clear allows passage if the bit is clear and
	/// blocks if all of it is set; a partial match or a 0x10 tile defers to the next tile. No
	/// deciding tile means blocked.
	/// </summary>
	internal bool check_passage_overwritten(int x, int y, int bit) {
		foreach (int tile_id in all_tiles(x,y)) {
			int flag = tileset.flags[tile_id];
			
			if ((flag&0x10)==0) {
				if ((flag&bit)==0) {
					return true;
				}
				if ((flag&bit)==bit) {
					return false;
				}
			}
		}
		return false;
	}
	
	internal int tile_id(int x, int y, int z) {
		return map.data[x,y,z];
	}
	
	/// <summary>
	/// Returns layers 2, 1 and 0 in that order, so callers look at the top layer first.
	/// </summary>
	internal int[] layered_tiles(int x, int y) {
		int[] tiles = new int[3];
		for (int i=2; i>=0; i--) {
			tiles[2-i] = tile_id(x,y,i);
		}
		return tiles;
	}
	
	/// <summary>
	/// Tile events are appended after the three map layers, so they are checked only when no map
	/// layer decides.
	/// </summary>
	internal RList<int> all_tiles(int x, int y) {
		RList<int> tiles = new RList<int>(layered_tiles(x,y));
		foreach (Game_Event evt in tile_events_xy(x,y)) {
			tiles.Add(evt.tile_id);
		}
		return tiles;
	}
	
	/// <summary>
	/// Tile ids from 2048 up are autotiles in blocks of 48. Example: 2298 gives (2298-2048)/48 = 5;
	/// lower ids give -1.
	/// </summary>
	internal int autotile_type(int x, int y, int z) {
		return tile_id(x,y,z)>=2048 ? (tile_id(x,y,z)-2048)/48 : -1;
	}
	
	/// <summary>
	/// Maps directions 2/4/6/8 to bits 1/2/4/8. Example: d=6 gives 6/2-1=2, so 1&lt;&lt;2=4.
	/// </summary>
	internal bool passable(int x, int y, int d) {
		return check_passage(x,y,(1 << (d/2 - 1)) & 0x0f);
	}
	
	internal bool boat_passable(int x, int y) {
		return check_passage(x,y,0x0200);
	}
	
	internal bool ship_passable(int x, int y) {
		return check_passage(x,y,0x0400);
	}
	
	/// <summary>
	/// Needs the 0x0800 check and the combined 0x000f check; the latter is true only when the
	/// deciding tile has none of the four direction bits set.
	/// </summary>
	internal bool airship_land_ok(int x, int y) {
		return check_passage(x,y,0x0800)&&check_passage(x,y,0x000f);
	}
	
	internal bool layered_tiles_flag(int x, int y, int bit) {
		foreach (int tile_id in layered_tiles(x,y))
			if ((tileset.flags[tile_id]&bit)!=0)
				return true;
		return false;
	}
	
	internal bool ladder(int x, int y) {
		return valid(x,y)&&layered_tiles_flag(x,y,0x20);
	}

	internal bool bush(int x, int y) {
		return valid(x,y)&&layered_tiles_flag(x,y,0x40);
	}
	
	internal bool counter(int x, int y) {
		return valid(x,y)&&layered_tiles_flag(x,y,0x80);
	}
	
	internal bool damage_floor(int x, int y) {
		return valid(x,y)&&layered_tiles_flag(x,y,0x100);
	}
	
	/// <summary>
	/// Returns the first nonzero tag taken from the top four flag bits, searching top layer first;
	/// off-map coordinates give 0.
	/// </summary>
	internal int terrain_tag(int x, int y) {
		if(!valid(x,y)) return 0;
			foreach (int tile_id in layered_tiles(x,y)) {
				int tag=tileset.flags[tile_id]>>12;
				if(tag>0) return tag;
			}
		return 0;
	}
	
	/// <summary>
	/// Region ids sit in the upper bits of layer 3.
	/// </summary>
	internal int region_id(int x, int y) {
		return !valid(x,y) ? 0 : map.data[x,y,3]>>8;
	}
	
	public void start_scroll(int direction, int distance, int speed) {
		scroll_direction = direction;
		scroll_rest = distance;
		scroll_speed = speed;
	}
	
	internal bool scrolling {
		get { return scroll_rest > 0f;}
	}
	
	/// <summary>
	/// The refresh runs before anything else so this frame's interpreter and events see current
	/// pages.
	/// </summary>
	public void pellatro_re_game_map_update(bool main = false) {
		if (need_refresh) {
			refresh();
		}
		if (main) {
			update_interpreter();
		}
		update_scroll();
		update_events();
		update_vehicles();
		update_parallax();
		screen.update();
	}
	
	/// <summary>
	/// If a scroll step leaves both coordinates unchanged the view has hit an edge, and the rest of
	/// the scroll is dropped instead of waiting it out.
	/// </summary>
	public void update_scroll() {
		if (!scrolling) return;
		float last_x = display_x;
		float last_y = display_y;
		do_scroll(scroll_direction,scroll_distance);
		if (display_x == last_x && display_y == last_y) {
			scroll_rest = 0f;
		} else {
			scroll_rest -= scroll_distance;
		}
	}
	
	/// <summary>
	/// Each speed step doubles the rate. Example: speed 4 gives 16/256, so 0.0625 tiles per frame.
	/// </summary>
	internal float scroll_distance {
		get { return (float)Math.Pow(2,scroll_speed)/256f;}
	}
	
	public void do_scroll(int direction, float distance) {
		switch (direction) {
			case 2:
				scroll_down(distance);
				break;
			case 4:
				scroll_left(distance);
				break;
			case 6:
				scroll_right(distance);
				break;
			case 8:
				scroll_up(distance);
				break;
		}
	}
	
	public void update_events() {
		foreach (var evt in events.Values)
			evt.update();
		foreach (var evt in common_events)
			evt.update();
	}
	
	public void update_vehicles() {
		foreach (var v in vehicles)
			v.update();
	}
	
	/// <summary>
	/// Auto-scroll moves sx/64 tiles per frame, only on looping axes.
	/// </summary>
	public void update_parallax() {
		if (parallax_loop_x) {
			parallax_x+=parallax_sx/64f;
		}
		if (parallax_loop_y) {
			parallax_y+=parallax_sy/64f;
		}
	}
	
	public void change_tileset(int tileset_id) {
		this.tileset_id = tileset_id;
		refresh();
	}
	
	public void change_battleback(string battleback1_name, string battleback2_name) {
		this.battleback1_name = battleback1_name;
		this.battleback2_name = battleback2_name;
	}

	/// <summary>
	/// Turning a loop off resets that offset to 0 so the locked parallax starts aligned.
	/// </summary>
	public void change_parallax(string name, bool loop_x, bool loop_y, int sx, int sy) {
		parallax_name = name;
		if (parallax_loop_x && !loop_x) {
			parallax_x = 0f;
		}
		if (parallax_loop_y && !loop_y) {
			parallax_y = 0f;
		}
		parallax_loop_x = loop_x;
		parallax_loop_y = loop_y;
		parallax_sx = sx;
		parallax_sy = sy;
	}
	
	/// <summary>
	/// Repeats until an event is left running or nothing new starts. A finished event is unlocked
	/// and cleared, then the next starting event is set up and updated in the same frame.
	/// </summary>
	public void update_interpreter() {
		for(;;){
			
			interpreter.update();
			
			if (interpreter.running) {
				break;
			}
			
			if (interpreter.event_id > 0) {
				unlock_event(interpreter.event_id);
				interpreter.clear();
			}
			
			if (!setup_starting_event()) {
				break;
			}
			
	}
		
}
	
	public void unlock_event(int event_id) {
		if (events[event_id]!=null)
			events[event_id].unlock();
	}
	
	/// <summary>
	/// Order sets priority: a reserved common event, then a starting map event, then an autorun
	/// common event.
	/// </summary>
	internal bool setup_starting_event() {
		if (need_refresh) {
			refresh();
		}

		if (interpreter.setup_reserved_common_event()) {
			return true;
		}
		
		
		if (setup_starting_map_event()!=null) {
			return true;
		}
		
		if (setup_autorun_common_event()!=null) {
			return true;
		}
		return false;
	}
	
	internal bool any_event_starting {
		get {
			foreach (var evt in events.Values)
				if (evt.starting)
					return true;
			return false;
		}
	}
	
	/// <summary>
	/// Takes the first starting event in dictionary order, clears its flag and hands its list to
	/// the interpreter.
	/// </summary>
	internal Game_Event setup_starting_map_event_overwritten() {
		Game_Event applicable_evt=null;
		foreach (var evt in events.Values)
			if (evt.starting) {
				applicable_evt = evt;
				break;
			}
		if (applicable_evt!=null)
			applicable_evt.clear_starting_flag();
		if (applicable_evt!=null)
			interpreter.setup(applicable_evt.list,applicable_evt.id);
		return applicable_evt;
	}
	
	internal CommonEvent setup_autorun_common_event_overwritten() {
		CommonEvent applicable_evt = null;
		foreach (var common_event in Globals.data_common_events)
			if (common_event!=null && common_event.autorun && Globals.game_switches[common_event.switch_id]) {
				applicable_evt = common_event;
				break;
			}
		if (applicable_evt!=null)
			interpreter.setup(applicable_evt.list,0);
		return applicable_evt;
	}

	public void binary_write_ts(BinaryWriter bw) {
		bw.Write(screen);
		bw.Write(interpreter);
		bw.Write(events);
		bw.Write(display_x);
		bw.Write(display_y);
		bw.Write(parallax_name);
		bw.Write(vehicles);
		bw.Write(battleback1_name);
		bw.Write(battleback2_name);
		bw.Write(name_display);
		bw.Write(need_refresh);
		bw.Write(_map_id);
		bw.Write(tileset_id);
		bw.Write(common_events);
		bw.Write(scroll_direction);
		bw.Write(scroll_rest);
		bw.Write(scroll_speed);
		bw.Write(parallax_loop_x);
		bw.Write(parallax_loop_y);
		bw.Write(parallax_sx);
		bw.Write(parallax_sy);
		bw.Write(parallax_x);
		bw.Write(parallax_y);
		bw.Write(map);
	}
	
	public void binary_read_ts(BinaryReader br) {
		br.Read(ref screen);
		br.Read(ref interpreter);
		br.Read(ref events);
		display_x=br.ReadSingle();
		display_y=br.ReadSingle();
		parallax_name=br.ReadString();
		br.Read(ref vehicles);
		battleback1_name=br.ReadString();
		battleback2_name=br.ReadString();
		name_display=br.ReadBoolean();
		need_refresh=br.ReadBoolean();
		_map_id=br.ReadInt32();
		tileset_id=br.ReadInt32();
		br.Read(ref common_events);
		scroll_direction=br.ReadInt32();
		scroll_rest=br.ReadSingle();
		scroll_speed=br.ReadInt32();
		parallax_loop_x=br.ReadBoolean();
		parallax_loop_y=br.ReadBoolean();
		parallax_sx=br.ReadInt32();
		parallax_sy=br.ReadInt32();
		parallax_x=br.ReadSingle();
		parallax_y=br.ReadSingle();
		br.Read(ref map);
	}
	
[Overwrite]
internal bool pellatro_passage_mod_runtime_check_passage(int x, int y, int bit) {
	foreach (int tile_id in all_tiles(x,y)) {
		if (tile_id>0) {
			int flag=tileset.flags[tile_id];
			if((flag&0x10)==0 && flag>>12!=1) {
				if((flag&bit)==0) {
					return true;
				}
				if((flag&bit)==bit) {
					return false;
				}
			}
		}
	}
	return false;
}

[Alias("pellatro_passage_mod_runtime_check_passage")]
internal bool check_passage(int x, int y, int bit) {
	if (Globals.data_passages.ContainsKey(map_id))
		return (Globals.data_passages[Globals.game_map.map_id][x,y] & bit) == 0;
	return pellatro_passage_mod_runtime_check_passage(x,y,bit);
}

#region Fog
internal Game_Fog fog;

/// <summary>
/// Writes the region and swap data, then the base fields through binary_write_fog, then appends the
/// fog; binary_read must read in the same order.
/// </summary>
[Alias("binary_write_fog")]
public void binary_write(BinaryWriter bw) {
	binary_write_fog(bw);
	bw.Write(fog);
}

[Alias("binary_read_fog")]
public void binary_read(BinaryReader br) {
	binary_read_fog(br);
	br.Read(ref fog);
}

[Alias("bridano_gamemap_fog_setup")]
internal void setup(int map_id) {
	setup_fog_basic();
	bridano_gamemap_fog_setup(map_id);
}

[Alias("bridano_gamemap_fog_update")]
internal void update(bool main = false) {
	update_fog();
	bridano_gamemap_fog_update(main);
}

internal void setup_fog(string name, int hue, float opacity, int blend_type, float zoom, int sx, int sy, bool visible) {
	if (visible==false) {
		if (visible==true) {
			visible = true;
		}
	}
	fog = new Game_Fog();
	// Any failure in Game_Fog.setup surfaces as an ArgumentException.
	try {
		fog.setup(name, hue, opacity, blend_type, zoom, sx, sy, visible);
	} catch {
		throw(new ArgumentException("Error during fog setup!\nPlease check the given values!"));
	}
}

internal void setup_fog_basic() {
	fog = new Game_Fog();
}

internal void update_fog() {
	fog.update();
}
#endregion
#region Region Event
private RDictionary<int, RDictionary<string, int>> reg_evt;
private RList<int> req;

[Alias("binary_write_sreg")]
public void binary_write_fog(BinaryWriter bw) {
	binary_write_sreg(bw);
	bw.Write(reg_evt);
	bw.Write(req);
}

[Alias("binary_read_sreg")]
public void binary_read_fog(BinaryReader br) {
	binary_read_sreg(br);
	br.Read(ref reg_evt);
	br.Read(ref req);
}

[Alias("pellatro_re_game_map_setup")]
internal void bridano_gamemap_fog_setup(int map_id) {
	pellatro_re_game_map_setup(map_id);
	setup_region_events();
}

/// <summary>
/// Scans the map note for entries of the form regevt: region, condition word, event id. A later
/// entry for the same region and condition replaces an earlier one.
/// </summary>
internal void setup_region_events() {
	reg_evt = new RDictionary<int, RDictionary<string, int>>();
	req = new RList<int>();
	string[] note = map.note.Split(new string[]{"[\r\n+]"}, StringSplitOptions.RemoveEmptyEntries);
	note.each((line) => {
		line.gsub("regevt:\\s*(\\d+)\\s*(\\w+)\\s*(\\d+)", (fd) => {
			int reg=int.Parse(fd[1]);
			string cond=fd[2];
			int evt=int.Parse(fd[3]);
			if(!reg_evt.ContainsKey(reg)) reg_evt[reg] = new RDictionary<string, int>();
			reg_evt[reg][cond] = evt;
			return "";
		});
	});
}

/// <summary>
/// Queues the "on" event for the current region and the "face" event for the tile ahead in
/// direction dir, each only where the region's note defines it.
/// </summary>
internal void check_region_event(int x, int y, int dir) {
	// The facing region comes from the tile one step in direction dir, using the 2/4/6/8 offsets.
	int regid=region_id(x,y);
	int face_regid=region_id(x_with_direction(x,dir),y_with_direction(y,dir));
	if(reg_evt[regid] != null && reg_evt[regid].ContainsKey("on")) {
		int evtid=reg_evt[regid]["on"];
		req.push(reg_evt[regid]["on"]);
	}
	
	if(reg_evt[face_regid]!=null && reg_evt[face_regid].ContainsKey("face")) {
		int face_evtid=reg_evt[face_regid]["face"];
		req.push(reg_evt[face_regid]["face"]);
	}
}

[Alias("pellatro_re_game_map_update")]
internal void bridano_gamemap_fog_update(bool main = false) {
	pellatro_re_game_map_update(main);
	if (!Globals.game_temp.common_event_reserved && req.Count>0) {
		Globals.game_temp.reserve_common_event(req.shift());
	}
}

internal bool stairs_qm(int x, int y) {
	return(region_id(x,y) == Scripts_Constants.StairsRegionID);
}
#endregion
#region Single Tile Swap
private RDictionary<int, int> updated_tiles;

[Alias("binary_write_ts")]
public void binary_write_sreg(BinaryWriter bw) {
	binary_write_ts(bw);
	bw.Write(updated_tiles);
}

[Alias("binary_read_ts")]
public void binary_read_sreg(BinaryReader br) {
	binary_read_ts(br);
	br.Read(ref updated_tiles);
}

[Alias("jalteno_tile_swap_setup_map")]
internal void pellatro_re_game_map_setup(int map_id) {
	jalteno_tile_swap_setup_map(map_id);
	load_new_map_data();
}

/// <summary>
/// Replaces only the tile data with the file's copy and leaves events and other state as they are,
/// then reapplies all swaps.
/// </summary>
internal void reload_map() {
	Map mapp = Cache.load_data<Map>("MapData/Map{0:000}".f(map_id));
	map.data = mapp.data;
	load_new_map_data();
}

/// <summary>
/// Each swap pass marks changed cells, the marks spread to neighbours, and autotiles there are
/// re-shaped. The tilemap sprite is rebuilt only when something changed and the map scene is
/// active.
/// </summary>
internal void load_new_map_data() {
	updated_tiles = new RDictionary<int,int>();
	swap_tile_id();
	swap_tile_region();
	swap_tile_pos();
	expand_updated_tiles();
	update_all_autotiles();
	if(updated_tiles.Count>0) {
		if(SceneManager.scene is Scene_Map) {
			(SceneManager.scene as Scene_Map).spriteset.dispose_tilemap();
			(SceneManager.scene as Scene_Map).spriteset.create_tilemap();
		}
	}
}

/// <summary>
/// Looks up the swap by the autotile's base id, so a swap matches any shape of that autotile. The
/// shape is fixed later by update_all_autotiles.
/// </summary>
internal void swap_tile_id() {
	for(int z=0; z<3; ++z) {
		if (Globals.game_system.has_swap_tiles_qm(map_id, z)) {
			for(int x=0; x<map.width; ++x) {
				for(int y=0; y<map.height; ++y) {
					int old_id=floor_autotile_id(map.data[x,y,z]);
					int new_id=Globals.game_system.swapped_tiles(map_id, z, old_id);
					if(new_id!=map.data[x,y,z]) {
						map.data[x,y,z]=new_id;
						updated_tiles[TH.calc_pos_index(x,y)]=1;
					}
				}
			}
		}
	}
}

/// <summary>
/// A swapped region of 0 means no swap for that region. The region is read from layer 3, which this
/// loop never writes.
/// </summary>
internal void swap_tile_region() {
	for(int z=0; z<3; ++z) {
		if (Globals.game_system.has_swap_region_qm(map_id, z)) {
			for(int x=0; x<map.width; ++x) {
				for(int y=0; y<map.height; ++y) {
					int old_id=region_id(x,y);
					int new_id=Globals.game_system.swapped_regions(map_id, old_id, z);
					if(new_id!=0) {
						if(map.data[x,y,z]!=new_id) {
							map.data[x,y,z]=new_id;
							updated_tiles[TH.calc_pos_index(x,y)]=1;
						}
					}
				}
			}
		}
	}
}

/// <summary>
/// Keys are packed position indexes that TH.calc_pos turns back into x and y.
/// </summary>
internal void swap_tile_pos() {
	for(int z=0; z<3; ++z) {
		RDictionary<int, int> poss = Globals.game_system.swapped_positions(map_id, z);
		if (poss!=null) {
			int x,y;
			foreach(var keyval in poss) {
				TH.calc_pos(keyval.Key, out x, out y);
				if (map.data[x,y,z]!=keyval.Value) {
					map.data[x,y,z]=keyval.Value;
					updated_tiles[keyval.Key]=1;
				}
			}
		}
	}
}

/// <summary>
/// Strips the shape part of an autotile id. Example: 2298 gives 2298-(250%48) = 2288, shape 0 of
/// type 5.
/// </summary>
internal int floor_autotile_id(int id) {
	return id<2048 ? id : id-(id-2048)%48;
}

/// <summary>
/// Adds each changed cell and, for cells strictly inside the map, its eight neighbours, since their
/// autotile edges may change too. Edge cells add only themselves.
/// </summary>
internal void expand_updated_tiles() {
	RDictionary<int, int> new_tiles = new RDictionary<int, int>();
	updated_tiles.each((keyval) => {
		int x,y=0;
		TH.calc_pos(keyval.Key,out x,out y);
		new_tiles[TH.calc_pos_index(x,y)]=1;
		if(x>0 && y>0 && x < Globals.game_map.data.sizex-1 && y < Globals.game_map.data.sizey-1) {
			new_tiles[TH.calc_pos_index(x+1,y)]=1;
			new_tiles[TH.calc_pos_index(x-1,y)]=1;
			new_tiles[TH.calc_pos_index(x,y+1)]=1;
			new_tiles[TH.calc_pos_index(x,y-1)]=1;
			new_tiles[TH.calc_pos_index(x+1,y-1)]=1;
			new_tiles[TH.calc_pos_index(x+1,y+1)]=1;
			new_tiles[TH.calc_pos_index(x-1,y-1)]=1;
			new_tiles[TH.calc_pos_index(x-1,y+1)]=1;
		}
	});
	updated_tiles = new_tiles;
}

internal bool autotile_edge(int autotile, int x, int y, int z) {
	return(valid(x,y)&&!(autotile==autotile_type(x,y,z)));
}

/// <summary>
/// An odd-numbered eighth wall tile does not treat the tile 8 types below it as an edge. Example:
/// autotile 56 (56/8=7) next to 48 gives 48+8=56, so no edge.
/// </summary>
internal bool autotile_wall_edge(int autotile, int x, int y, int z) {
	if(autotile/8%2==1 && autotile_type(x,y,z)+8==autotile) {
		return(false);
	} else {
		return(autotile_edge(autotile,x,y,z));
	}
}

/// <summary>
/// Only layers 0 and 1 are re-shaped.
/// </summary>
internal void update_all_autotiles() {
	updated_tiles.each((keyval) => {
		int x,y;
		TH.calc_pos(keyval.Key,out x,out y);
		this.update_autotile(x,y,0);
		this.update_autotile(x,y,1);
	});
}

internal void update_autotile(int x, int y, int z) {
	// Non-autotiles are left untouched.
	int autotile = autotile_type(x,y,z);
	if(autotile<0) {
		return;
	}
	bool ll;
	bool rr;
	bool uu;
	bool dd;
	bool ul;
	bool ur;
	bool dl;
	bool dr;
	int index = 0;

	switch(get_autotile_group(autotile)) {
	#region Waterfall
	case 2:
		ll=autotile_edge(autotile,x-1,y,z);
		rr=autotile_edge(autotile,x+1,y,z);
		index=waterfall_autotile_index(ll,rr);
		break;
	#endregion
	#region Wall
	case 1:
		ll=autotile_wall_edge(autotile,x-1,y,z);
		rr=autotile_wall_edge(autotile,x+1,y,z);
		uu=autotile_edge(autotile,x,y-1,z);
		dd=autotile_edge(autotile,x,y+1,z);
		index=wall_autotile_index(uu,dd,ll,rr);
		break;
	#endregion
	#region Normal
	case 0:
		ll=autotile_edge(autotile,x-1,y,z);
		rr=autotile_edge(autotile,x+1,y,z);
		uu=autotile_edge(autotile,x,y-1,z);
		dd=autotile_edge(autotile,x,y+1,z);
		ul=autotile_edge(autotile,x-1,y-1,z);
		ur=autotile_edge(autotile,x+1,y-1,z);
		dl=autotile_edge(autotile,x-1,y+1,z);
		dr=autotile_edge(autotile,x+1,y+1,z);
		index=normal_autotile_index(uu,dd,ll,rr,ul,ur,dl,dr);
		break;
	}
	#endregion
	// Writes the chosen shape back into the same cell, so later neighbour checks read only the
	// type, which the shape does not change.
	map.data[x,y,z] = get_autotile_tile_id(autotile,index);
}

internal int get_autotile_tile_id(int autotile, int index) {
	return 2048+48*autotile+index;
}

/// <summary>
/// Type 0 is group 0; types 5, 7, 9, 11, 13 and 15 are group 2; types 48-79, 88-95, 104-111 and
/// 120-127 are group 1; all others are group 0.
/// </summary>
internal int get_autotile_group(int autotile) {
	if(autotile==0) {
		return 0;
	} else if(new int[]{5,7,9,11,13,15}.Contains(autotile)) {
		return 2;
	} else if((new RList<int>(GM.From_To(48,79))).Contains(autotile) ||
		(new RList<int>(GM.From_To(88,95))).Contains(autotile) ||
		(new RList<int>(GM.From_To(104,111))).Contains(autotile) ||
		(new RList<int>(GM.From_To(120,127))).Contains(autotile)) {
		return 1;
	} else {
		return 0;
	}
}

/// <summary>
/// Bit 1 for a left edge and bit 2 for a right edge, giving shapes 0-3.
/// </summary>
internal int waterfall_autotile_index(bool l, bool r) {
	int index=0;
	if(l) {
		index|=1;
	}
	if(r) {
		index|=2;
	}
	return index;
}

internal int wall_autotile_index(bool u, bool d, bool l, bool r) {
	int index=0;
	if(l) {
		index|=1;
	}
	if(u) {
		index|=2;
	}
	if(r) {
		index|=4;
	}
	if(d) {
		index|=8;
	}
	return index;
}

/// <summary>
/// Side edges form bits l=1, u=2, r=4, d=8. With no side edges the corners pick shapes 0-15. A
/// single side edge adds its two far corners to a base of 16, 20, 24 or 28. Example: left edge only
/// with the upper-right corner set gives 16|1=17. Two adjacent edges check the one opposite corner;
/// opposite pairs and three or four edges have fixed shapes.
/// </summary>
internal int normal_autotile_index(bool u, bool d, bool l, bool r,
									bool ul, bool ur, bool dl, bool dr) {
	int index=0;
	if(l) {
		index|=1;
	}
	if(u) {
		index|=2;
	}
	if(r) {
		index|=4;
	}
	if(d) {
		index|=8;
	}
	int index2=0;
	switch(index) {
	case 0:
		if(ul) {
			index2|=1;
		}
		if(ur) {
			index2|=2;
		}
		if(dr) {
			index2|=4;
		}
		if(dl) {
			index2|=8;
		}
		return index2;
	case 1:
		if(ur) {
			index2|=1;
		}
		if(dr) {
			index2|=2;
		}
		return 16|index2;
	case 2:
		if(dr) {
			index2|=1;
		}
		if(dl) {
			index2|=2;
		}
		return 20|index2;
	case 4:
		if(dl) {
			index2|=1;
		}
		if(ul) {
			index2|=2;
		}
		return 24|index2;
	case 8:
		if(ul) {
			index2|=1;
		}
		if(ur) {
			index2|=2;
		}
		return 28|index2;
	case 5:
		return 32;
	case 10:
		return 33;
	case 3:
		return dr ? 35 : 34;
	case 6:
		return dl ? 37 : 36;
	case 12:
		return ul ? 39 : 38;
	case 9:
		return ur ? 41 : 40;
	case 7:
		return 42;
	case 11:
		return 43;
	case 13:
		return 44;
	case 14:
		return 45;
	case 15:
		return 46;
	default:
		return 47;
	}
}
#endregion
#region Parallax + Parallax Lock
[Alias("game_map_setup_parallax_paralock")]
internal void setup_parallax() {
	map.load_notetags_paralock();
	game_map_setup_parallax_paralock();
}

internal bool parallax_lock_x_qm {
	get { return map.parallax_lock_x;}
}

internal bool parallax_lock_y_qm {
	get { return map.parallax_lock_y;}
}

internal bool parallax_tile_lock_qm {
	get { return map.parallax_tile_lock;}
}

[Alias("game_map_parallax_ox_paralock")]
internal int parallax_ox(Bitmap bitmap) {
	if(parallax_lock_x_qm) {
		return 0;
	} else if(parallax_tile_lock_qm) {
		return(int)(display_x*32);
	} else {
		return game_map_parallax_ox_paralock(bitmap);
	}
}

[Alias("game_map_parallax_oy_paralock")]
internal int parallax_oy(Bitmap bitmap) {
	if(parallax_lock_y_qm) {
		return 0;
	} else if(parallax_tile_lock_qm) {
		return(int)(display_y*32);
	} else {
		return game_map_parallax_oy_paralock(bitmap);
	}
}
#endregion

[Overwrite]
internal void scroll_down(float distance) {
	if (loop_vertical) {
		display_y+=distance;
		display_y%=map.height;
		if (parallax_loop_y) parallax_y+=distance;
	}
	else {
		float last_y = display_y;
		int tile_y = Graphics.height > height*32 ? height : screen_tile_y;
		display_y = new float[]{display_y+distance,height - tile_y}.min();
		parallax_y+=display_y-last_y;
	}
}

[Overwrite]
internal void scroll_right(float distance) {
	if (loop_horizontal) {
		display_x+=distance;
		display_x%=map.width;
		if (parallax_loop_x) parallax_x+=distance;
	} else {
		float last_x=display_x;
		int tile_x = Graphics.width > width*32 ? width : screen_tile_x;
		display_x = new float[]{display_x+distance,width-tile_x}.min();
		parallax_x+=display_x-last_x;
	}
}

[Overwrite]
internal Game_Event setup_starting_map_event() {
	var evt = events.Values.Find(eve=>eve.starting);
	if (evt!=null) {
		evt.clear_starting_flag();
		interpreter.setup(evt.list,evt.id,evt.trigger_in(0,1,2,3));
	}
	return evt;
}

[Overwrite]
internal CommonEvent setup_autorun_common_event() {
	CommonEvent common_event = Globals.data_common_events.Find(@event => @event!=null && @event.autorun && Globals.game_switches[@event.switch_id]);
	if (common_event!=null) {
		interpreter.setup(common_event.list,0,true);
	}
	return common_event;
}

}

}
