/* ██████╗  ██████╗ ███████╗███████╗   ██╗  ██╗███╗   ██╗ █████╗ +
██╔══██╗██╔════╝ ██╔════╝██╔════╝   ╚██╗██╔╝████╗  ██║██╔══██╗+
██████╔╝██║  ███╗███████╗███████╗    ╚███╔╝ ██╔██╗ ██║███████║+
██╔══██╗██║   ██║╚════██║╚════██║    ██╔██╗ ██║╚██╗██║██╔══██║+
██║  ██║╚██████╔╝███████║███████║   ██╔╝ ██╗██║ ╚████║██║  ██║+
╚═╝  ╚═╝ ╚═════╝ ╚══════╝╚══════╝   ╚═╝  ╚═╝╚═╝  ╚═══╝╚═╝  ╚═╝+

>>> Game_Player <<<

A SUBSET OF Game_Character REPRESENTING A PLAYER CONTROLLED CHARACTER */
using System;
using System.IO;
using RPG;
using RPGX.Undef_Scripts;
using NumSys = System.Int32;
using Null = System.Object;
using GenericsPlus;
namespace RGSS_XNA{
/// <summary>
/// Player-controlled map character. It adds vehicle boarding, map transfers, random-encounter
/// counting, event triggering, dashing and mouse click-to-move on top of the base character
/// movement.
/// </summary>
public class Game_Player : Game_Character, IBinarizable
{
    /// <summary>
    /// Follower chain that trails the player. It is moved, gathered and snapped to the player's
    /// tile alongside each player move.
    /// </summary>
    public Game_Followers followers;
    /// <summary>
    /// Which vehicle the player is in. Every value other than walk makes `vehicle` look up a map
    /// vehicle of that type.
    /// </summary>
    public VehicleType vehicle_type;
    public bool vehicle_getting_on;
    public bool vehicle_getting_off;
    /// <summary>
    /// Pending transfer set by reserve_transfer. perform_transfer applies it, then clears it along
    /// with new_map_id, new_x, new_y and new_direction.
    /// </summary>
    public bool transferring;
    public int new_map_id;
    public int new_x;
    public int new_y;
    public int new_direction;
    /// <summary>
    /// Steps left before an encounter roll. It is reduced by encounter_progress_value after each
    /// finished step, and the `encounter` getter only tries a battle once it is zero or below.
    /// </summary>
    public float encounter_count;
    FyxLFX_data _light_cache;//<- Added for FFXLFX Integration
	
	//<- Added for pellatro mouse control.
	Game_Event    @event       ; 
	/// <summary>
	/// Ids recorded by start_event since the last start_map_event call. update_pathfinding skips
	/// starting a clicked event whose id is already here.
	/// </summary>
	RList<int> started_events;
	//<- Added for pellatro mouse control.
	
	public Game_Player() : base()
    {
        // Runs initialize, which sets up vehicle, follower and transfer state and then clears the
        // light cache.
        initialize();//<- Overwritten for FFXLFX Integration
    }
	/// <summary>
	/// followers must be created before anything reads it. clear_transfer_info leaves no stale
	/// transfer pending at start.
	/// </summary>
	public void initialize_light_cache(){
        vehicle_type = VehicleType.walk; //<- Renamed to initialize_light_cache to support FFXLFX Integration
        vehicle_getting_on = false;
        vehicle_getting_off = false;
        followers = new Game_Followers(this);
        transparent = Globals.data_system.opt_transparent;
        clear_transfer_info();
    }
    public void clear_transfer_info()
    {
        transferring = false;
        new_map_id = 0;
        new_x = 0;
        new_y = 0;
        new_direction = 0;
    }
    public void refresh()
    {
        // With no lead actor the sprite falls back to an empty name and index 0. Followers are
        // refreshed after the player.
        character_name = actor != null ? actor.character_name : "";
        character_index = actor != null ? actor.character_index : 0;
        followers.refresh();
    }
    internal Game_Actor actor
    {
        // Lead actor is the first battle member, cast from the party's member list.
        get { return (Game_Actor)Globals.game_party.battle_members[0]; }
    }
    internal override bool stopping
    {
        // While boarding or leaving a vehicle the player never reports stopping, even if the base
        // character has stopped.
        get { return vehicle_getting_on || vehicle_getting_off ? false : base.stopping; }
    }
    /// <summary>
    /// Overload that defaults the facing to 2, which is down (8 up, 4 left, 6 right, as used in
    /// move_by_input).
    /// </summary>
    public void reserve_transfer(int map_id, int x, int y) { reserve_transfer(map_id, x, y, 2); }
    /// <summary>
    /// Only records the destination. Nothing moves until perform_transfer runs.
    /// </summary>
    public void reserve_transfer(int map_id, int x, int y, int d)
    {
        transferring = true;
        new_map_id = map_id;
        new_x = x;
        new_y = y;
        new_direction = d;
    }
    internal bool transfer { get { return transferring; } }
    public void perform_transfer()
    {
        if (transfer)
        {
            // Facing is set before moveto, so followers synchronize to the new direction.
            set_direction(new_direction);
            // The map is only set up again, with its autoplay audio, when the destination differs
            // from the current map. A same-map transfer just relocates the player.
            if (new_map_id != Globals.game_map.map_id)
            {
                Globals.game_map.setup(new_map_id);
                Globals.game_map.autoplay();
            }
            moveto(new_x, new_y);
            clear_transfer_info();
        }
    }
    internal override bool map_passable(int x, int y, int d)
    {
        // Boat and ship use the map's own water passability, the airship can fly over any tile,
        // and walking uses the base rule with direction d.
        switch (vehicle_type)
        {
            case VehicleType.boat: return Globals.game_map.boat_passable(x, y);
            case VehicleType.ship: return Globals.game_map.ship_passable(x, y);
            case VehicleType.airship: return true;
            default: return base.map_passable(x, y, d);
        }
    }
    internal Game_Vehicle vehicle
    {
        get { return Globals.game_map.vehicle(vehicle_type); }
    }
    internal bool in_boat { get { return vehicle_type == VehicleType.boat; } }
    internal bool in_ship { get { return vehicle_type == VehicleType.ship; } }
    internal bool in_airship { get { return vehicle_type == VehicleType.airship; } }
    /// <summary>
    /// True only when on foot and not under a forced move route. It gates step counting in
    /// increase_steps.
    /// </summary>
    internal bool normal_walk { get { return vehicle_type == VehicleType.walk && !move_route_forcing; } }
	
	
	
	
	//<- Renamed to 'game_player_dash_so' to support pellatro mouse Script Integration
	internal bool game_player_dash_so { 
        // Checks run in order: a forced route, a map that disables dashing, or riding any vehicle
        // each block dashing before the A key is read.
        get {
            if (move_route_forcing) 
				return false; 
            
			if (Globals.game_map.disable_dash) 
				return false; 
            
			if (vehicle != null) 
				return false;

            return Input.press(Command.A); } }

        //<- Renamed to 'game_player_dash_so' to support pellatro mouse Script Integration
    
	
    internal override bool debug_through { get { return Globals.TEST && Input.press(Command.CTRL); } }
    /// <summary>
    /// A player with through set never collides. Otherwise the tile counts if it is the player's
    /// own or any follower's.
    /// </summary>
    internal bool collide(int x, int y) { return !through && (pos(x, y) || followers.collide(x, y)); }
    /// <summary>
    /// Screen width in whole 32-pixel tiles, minus one, halved and truncated. A width of 544 gives
    /// 17 tiles, so (17-1)/2 = 8; a width of 640 gives 20 tiles, so 19/2 = 9.5, truncated to 9.
    /// </summary>
    internal int center_x { get { return (int)((Graphics.width / 32 - 1) / 2.0); } }
    internal int center_y { get { return (int)((Graphics.height / 32 - 1) / 2.0); } }
    /// <summary>
    /// Shifts the map display so that tile (x, y) sits center_x and center_y tiles from the
    /// top-left corner.
    /// </summary>
    public void center(int x, int y) { Globals.game_map.set_display_pos(x - center_x, y - center_y); }
    internal override void moveto(int x, int y)
    {
        // Each teleport re-centers the view, rolls a fresh encounter count, refreshes the current
        // vehicle and snaps followers to the new tile and facing.
        base.moveto(x, y);
        center(x, y);
        make_encounter_count();
        if (vehicle != null) vehicle.refresh();
        followers.synchronize(x, y, direction);
    }
    /// <summary>
    /// Party step count (and whatever the party ties to it) only advances while walking under
    /// player control.
    /// </summary>
    internal override void increase_steps() { if (normal_walk) Globals.game_party.increase_steps(); }
	
	
/// <summary>
/// Rolls the countdown as the sum of two GM.rand(n) draws plus one, with n taken from the map's
/// encounter step.
/// </summary>
public void make_encounter_count_overwritten(){//<- Only Overwritten to make ReWrite Recognize the Private Int
        var n = Globals.game_map.encounter_step;
        encounter_count = (GM.rand(n) + GM.rand(n)) + 1; }
    /// <summary>
    /// Weighted random troop choice among encounters allowed at the current region.
    /// </summary>
    internal int make_encounter_troop_id()
    {
        var encounter_list = new RList<Encounter>();
        int weight_sum = 0;
        Globals.game_map.encounter_list.each(encounter =>
        {
            if (!encounter_ok(encounter)) return;
            encounter_list.push(encounter);
            weight_sum += encounter.weight;
        });
        if (weight_sum > 0)
        {
            // n is walked down by each weight until it goes negative. With weights 3 and 1 (sum
            // 4), n = 2 becomes -1 on the first entry and picks it, while n = 3 becomes 0 and then
            // -1, picking the second.
            var n = GM.rand(weight_sum);
            foreach (var encounter in encounter_list)
            {
                n -= encounter.weight;
                if (n < 0) return encounter.troop_id;
            }
        }
        // A result of 0 means no troop: either no encounter qualified or all weights summed to
        // zero.
        return (0);
    }
    internal bool encounter_ok(Encounter encounter)
    {
        // An encounter with an empty region set may appear anywhere. Otherwise the player's
        // current region_id must be listed.
        if (encounter.region_set.Length == 0) return true;
        if (encounter.region_set.Contains(region_id)) return true;
        return false;
    }
    /// <summary>
    /// Reading this property has side effects. Once the countdown reaches zero it re-rolls the
    /// count, picks a troop and, if that troop exists, sets up the battle and returns true.
    /// </summary>
    internal bool encounter
    {
        get
        {
            if (Globals.game_map.interpreter.running) return false;
            if (Globals.game_system.encounter_disabled) return false;
            if (encounter_count > 0) return false;
            make_encounter_count();
            var troop_id = make_encounter_troop_id();
            // Troop id 0 or an empty data_troops slot cancels the encounter. The count has already
            // been re-rolled by then.
            if (troop_id <= 0 || Globals.data_troops[troop_id] == null)  return false;
            BattleManager.setup(troop_id);
            BattleManager.on_encounter();
            return true;
        }
    }
	/// <summary>
	/// Starts each event on tile (x, y) whose trigger is in triggers and whose normal_priority
	/// equals normal. Several events on one tile can all start.
	/// </summary>
	public void pellatro_mouse_game_player_start_map_event(int x, int y, int[] triggers, bool normal){
        Globals.game_map.events_xy(x, y).each(@event => {
            if (@event.trigger_in(triggers) && @event.normal_priority == normal)
                @event.start();
        });
    }
    /// <summary>
    /// Searches the player's own tile with normal set to false, so only events not at normal
    /// (same-as-player) priority match.
    /// </summary>
    public void check_event_trigger_here(int[] triggers) { start_map_event(x, y, triggers, false); }
    /// <summary>
    /// Looks at the tile in front of the player. If nothing started and that tile is a counter, it
    /// looks one tile further, so events can be reached across a counter.
    /// </summary>
    public void check_event_trigger_there(int[] triggers)
    {
        int d = direction;
        int new_x = Globals.game_map.round_x_with_direction(x, d);
        int new_y = Globals.game_map.round_y_with_direction(y, d);
        start_map_event(new_x, new_y, triggers, true);
        if (Globals.game_map.any_event_starting) return;
        if (!Globals.game_map.counter(new_x, new_y)) return;
        new_x = Globals.game_map.round_x_with_direction(new_x, d);
        new_y = Globals.game_map.round_y_with_direction(new_y, d);
        start_map_event(new_x, new_y, triggers, true);
    }
    internal override void check_event_trigger_touch(int x, int y)
    {
        // Triggers 1 and 2 are the touch kinds, also used by check_touch_event.
        start_map_event(x, y, new[] { 1, 2 }, true);
    }
	
	
	
	//<- Renamed to 'pellatro_mouse_game_player_move_by_input' to support pellatro mouse Script Integration
	public void pellatro_mouse_game_player_move_by_input() {
        // Keyboard step: one straight move per frame in the Input.dir4 direction, where 0 means no
        // key held.
        if (!movable || Globals.game_map.interpreter.running) return;
        var d = Input.dir4;
        if (d > 0) move_straight(d);
    }
		//<- Renamed to 'pellatro_mouse_game_player_move_by_input' to support pellatro mouse Script Integration
	
    internal bool movable {
        get  {
            // Each condition blocks input-driven movement: mid-step, forced route or gathering
            // followers, boarding, an open or busy message, or a vehicle that cannot currently
            // move.
            if (moving) return false;
            if (move_route_forcing || followers.gathering) return false;
            if (vehicle_getting_on || vehicle_getting_off) return false;
            if (Globals.game_message.busy || Globals.game_message.visible) return false;
            if (vehicle != null && !vehicle.movable) return false;
            return true;
        }
    }
	
	
	//<- Renamed to 'pellatro_re_game_player_update' to support pellatro mouse Script Integration
	internal void pellatro_re_game_player_update()  {
        // Position and moving state from before this frame's move. update_scroll uses them for the
        // scroll delta, and update_nonmoving uses them to detect that a step just finished.
        var last_real_x = real_x;
        var last_real_y = real_y;
        var last_moving = moving;
        if (!Globals.game_message.busy && !Globals.game_map.interpreter.running)
            move_by_input();
        // base.update runs after input so a newly started step begins this frame. Scroll, vehicle
        // and follower updates then use the new position.
        base.update();
        update_scroll(last_real_x, last_real_y);
        update_vehicle();
        if (!moving) update_nonmoving(last_moving);
        followers.update();
    }
	//<- Renamed to 'pellatro_re_game_player_update' to support pellatro mouse Script Integration
	
	
	



        public void clear_path_overwritten(){//<- Overwritten to make ReWrite Recognize the Private Int
        }
	
    /// <summary>
    /// Scrolls by the distance moved this frame, in display-adjusted coordinates, but only while
    /// the player is past the screen center in the direction of travel. Moving down from adjusted y
    /// 9.0 to 9.25 with center_y 8 scrolls down 0.25; the same move at y 5 does not scroll.
    /// </summary>
    public void update_scroll(float last_real_x, float last_real_y) {
        float ax1 = Globals.game_map.adjust_x(last_real_x), ay1 = Globals.game_map.adjust_y(last_real_y);
        float ax2 = Globals.game_map.adjust_x(real_x), ay2 = Globals.game_map.adjust_y(real_y);
        if (ay2 > ay1 && ay2 > center_y) Globals.game_map.scroll_down(ay2 - ay1);
        if (ax2 < ax1 && ax2 < center_x) Globals.game_map.scroll_left(ax1 - ax2);
        if (ax2 > ax1 && ax2 > center_x) Globals.game_map.scroll_right(ax2 - ax1);
        if (ay2 < ay1 && ay2 < center_y) Globals.game_map.scroll_up(ay1 - ay2);
    }
    public void update_vehicle()  {
        // Nothing happens while followers are still gathering. Otherwise boarding or leaving is
        // advanced, and once riding, the vehicle follows the player each frame.
        if (followers.gathering) return;
        if (vehicle == null) return;
        if (vehicle_getting_on) { update_vehicle_get_on(); return; }
        if (vehicle_getting_off) { update_vehicle_get_off(); return; }
        vehicle.sync_with_player();
    }
    public void update_vehicle_get_on()
    {
        // Boarding finishes only after followers have gathered and the forced step onto the
        // vehicle has ended. The player then copies the vehicle's direction and speed and becomes
        // invisible, and an airship also enables through.
        if (!followers.gathering && !moving)
        {
            direction = vehicle.direction;
            move_speed = vehicle.speed;
            vehicle_getting_on = false;
            transparent = true;
            if (in_airship) through = true;
            vehicle.get_on();
        }
    }
    public void update_vehicle_get_off()
    {
        // Leaving finishes only once followers have gathered and the vehicle is on the ground
        // (altitude 0), so an airship must land first.
        if (!followers.gathering && vehicle.altitude == 0)
        {
            vehicle_getting_off = false;
            vehicle_type = VehicleType.walk;
            transparent = false;
        }
    }
    /// <summary>
    /// Order matters after a finished step: touch events are tried first, then the action button
    /// (vehicle before action events), then the encounter countdown. Any event that starts returns
    /// early and skips the rest.
    /// </summary>
    public void update_nonmoving(bool last_moving)
    {
        if (Globals.game_map.interpreter.running) return;
        if (last_moving)
        {
            Globals.game_party.on_player_walk();
            if (check_touch_event()) return;
        }
        if (movable && Input.trigger(Command.C))
        {
            if (get_on_off_vehicle()) return;
            if (check_action_event()) return;
        }
        if (last_moving) update_encounter();
    }
    public void update_encounter()  {
        // Holding CTRL in test mode, an encounter-none party effect, flying the airship, or a
        // forced move route each leave the countdown unchanged.
        if (Globals.TEST && Input.press(Command.CTRL)) return;
        if (Globals.game_party.encounter_none) return;
        if (in_airship) return;
        if (move_route_forcing) return;
        encounter_count -= encounter_progress_value;
    }
    internal float encounter_progress_value
    {
        get
        {
            // Bush tiles count double. The half-encounter party effect and riding the ship each
            // halve the value, so a bush step in the ship with half-encounter gives 2 × 0.5 × 0.5
            // = 0.5.
            float value = Globals.game_map.bush(x, y) ? 2 : 1;
            if (Globals.game_party.encounter_half) value *= 0.5f;
            if (in_ship) value *= 0.5f;
            return value;
        }
    }
    internal bool check_touch_event()
    {
        // No touch events fire while flying the airship.
        if (in_airship)
        {
            return false;
        }
        check_event_trigger_here(new[] { 1, 2 });
        return Globals.game_map.setup_starting_event();
    }
    internal bool check_action_event()
    {
        if (in_airship)
        {
            return false;
        }
        // Action-button events on the player's own tile take priority. Only if none starts are
        // action and touch events in front (through a counter) checked.
        check_event_trigger_here(new[] { 0 });
        if (Globals.game_map.setup_starting_event())
        {
            return true;
        }
        check_event_trigger_there(new[] { 0, 1, 2 });
        return Globals.game_map.setup_starting_event();
    }
    internal bool get_on_off_vehicle()
    {
        // The action button leaves the current vehicle if riding one, otherwise tries to board
        // one.
        if (vehicle != null) return get_off_vehicle();
        return get_on_vehicle();
    }
    internal bool get_on_vehicle()
    {
        var d = direction;
        var front_x = Globals.game_map.round_x_with_direction(x, d);
        var front_y = Globals.game_map.round_y_with_direction(y, d);
        // The checks run in sequence, so a later match overrides an earlier one. The airship is
        // boarded from the player's own tile, while the boat and ship must be directly in front.
        if (Globals.game_map.boat.pos(front_x, front_y)) vehicle_type = VehicleType.boat;
        if (Globals.game_map.ship.pos(front_x, front_y)) vehicle_type = VehicleType.ship;
        if (Globals.game_map.airship.pos(this.x, this.y)) vehicle_type = VehicleType.airship;
        if (vehicle != null)
        {
            vehicle_getting_on = true;
            // Boat and ship require stepping onto the vehicle's tile. Followers are gathered so
            // update_vehicle_get_on waits for them.
            if (!in_airship) force_move_forward();
            followers.gather();
        }
        return vehicle_getting_on;
    }
    internal bool get_off_vehicle()
    {
        // Nothing happens unless the vehicle allows landing at this tile and facing.
        if (vehicle.land_ok(x, y, direction))
        {
            // On an airship the player is turned down (2) before followers synchronize and the
            // vehicle's get_off runs.
            if (in_airship) set_direction(2);
            followers.synchronize(x, y, direction);
            vehicle.get_off();
            if (!in_airship)
            {
                // Boat and ship passengers step forward onto the shore and become visible at once.
                // Airship riders become visible later, in update_vehicle_get_off.
                force_move_forward();
                transparent = false;
            }
            vehicle_getting_off = true;
            // Restores walking speed 4, clears through and rolls a fresh encounter count for
            // walking.
            move_speed = 4;
            through = false;
            make_encounter_count();
            followers.gather();
        }
        return vehicle_getting_off;
    }
    public void force_move_forward()
    {
        // The step ignores passability, which is needed to move onto a vehicle or off it onto
        // land. Through is turned off again right after.
        through = true;
        move_forward();
        through = false;
    }
    /// <summary>
    /// Damage floors never affect the player while flying the airship.
    /// </summary>
    internal bool on_damage_floor { get { return Globals.game_map.damage_floor(x, y) && !in_airship; } }
    internal void move_straight_for_stairs(int d, bool turn_ok = true) {
        // Followers move only if the step from this tile in direction d is passable, and before
        // the player's own move.
        if (passable(x, y, d))followers.move();
        base.move_straight(d, turn_ok);
    }
    internal override void move_diagonal(int horz, int vert) {
        // Same as above for diagonal steps, using diagonal passability.
        if (diagonal_passable(x, y, horz, vert))followers.move();
        base.move_diagonal(horz, vert);
	}
	
	
	
	
	/// <summary>
	/// Field order must match binary_read exactly. The light cache, clicked event and
	/// started_events are not saved.
	/// </summary>
	public override void binary_write(System.IO.BinaryWriter bw) {
        base.binary_write(bw);
        bw.Write(followers);
        bw.Write((NumSys)vehicle_type);
        bw.Write(vehicle_getting_on);
        bw.Write(vehicle_getting_off);
        bw.Write(transferring);
        bw.Write(new_map_id);
        bw.Write(new_x);
        bw.Write(new_y);
        bw.Write(new_direction);
        bw.Write(encounter_count);
    }
    public override void binary_read(System.IO.BinaryReader br) {
        base.binary_read(br);
        br.Read(ref followers);
        vehicle_type = (VehicleType)br.ReadInt32();
        vehicle_getting_on = br.ReadBoolean();
        vehicle_getting_off = br.ReadBoolean();
        transferring = br.ReadBoolean();
        new_map_id = br.ReadInt32();
        new_x = br.ReadInt32();
        new_y = br.ReadInt32();
        new_direction = br.ReadInt32();
        // encounter_count is a float, so it is read back as a single, not an int.
        encounter_count = br.ReadSingle();
    }
    [Overwrite]
        internal void make_encounter_count(){//<- Only Overwritten to make ReWrite Recognize the Private Int
        var n = Globals.game_map.encounter_step;
        // Used by moveto, get_off_vehicle and the encounter getter. Sets the countdown to
        // GM.rand(n) plus 15.
        encounter_count = GM.rand(n) + 15; }
	
	
	
	
	[Alias("pellatro_re_game_player_update", "update")]
	internal void pellatro_mouse_game_player_update() {
        // Local copies shadow this.x, this.y and this.direction. The region event check runs only
        // when tile or facing changed during the update.
        var x = this.x;
        var y = this.y;
        var direction = this.direction;
        pellatro_re_game_player_update();
        if (this.x != x || this.y != y || this.direction != direction)
            Globals.game_map.check_region_event(this.x, this.y, this.direction);
    }
	
	
	
	[Alias("move_straight_for_stairs", "move_straight")]
	internal override void move_straight(int a, bool turn_ok = true) {
        // On stairs where stairs_passable_qm allows the move, followers are moved first, then the
        // regular stair-aware straight move runs.
        if (on_stairs && stairs_passable_qm(x, y, a)) followers.move();
        move_straight_for_stairs(a, turn_ok);
    }
	
	
	[Alias("game_player_dash_so", "dash_qm")] //<- Renamed 'dash_qm' to support pellatro mouse Script Integration
	internal override bool  dash { 
        get {
        
        // With autodash on, the same blocks apply but holding A turns dashing off. Without
        // autodash, the held-A rule in game_player_dash_so is used.
        if (Globals.game_system.autodash_qm()) {
        if (move_route_forcing) return false;
        if (Globals.game_map.disable_dash) return false;
        if (vehicle != null) return false;
        return !Input.press(Command.A);
        }
        else {
	    return game_player_dash_so;
    }
    }
}
	//<- Renamed 'dash_qm' to support pellatro mouse Script Integration
	
	internal override FyxLFX_data light_cache{//<- Added for FFXLFX Integration
		get { return _light_cache; }
		set { _light_cache = value; }
	}
	
	
	
	
	 /// <summary>
	 /// Runs the normal start-up first, then leaves the light cache empty.
	 /// </summary>
	 [Alias("initialize_light_cache", "initialize")] //<- Added for FFXLFX Integration
        internal void initialize()// Setup starting values for Game_Player.
    {
        initialize_light_cache();//<- Renamed 'initialize' to 'initialize_light_cache' and Aliased 'initialize' to support FFXLFX Integration
        light_cache = null;
    }
	
	
	
	//<- Renamed 'start_map_event' to support pellatro mouse Script Integration
	[Alias("pellatro_mouse_game_player_start_map_event", "start_map_event")]
	internal void start_map_event(int x, int y,int[] triggers, bool normal){//<- Overwritten for pellatro mouse control.
        // A fresh list per call, so started_events only holds ids recorded since this search
        // began.
        started_events = new RList<int>();
        pellatro_mouse_game_player_start_map_event(x, y, triggers, normal);
    }
    //<- Renamed 'start_map_event' to support pellatro mouse Script Integration
	
	internal void start_event(int event_id){
        // Created lazily in case start_event runs before any start_map_event.
        if (started_events == null) started_events = new RList<int>();
        started_events.push(event_id);
    }
	//<- & Overwritten for pellatro mouse control.
	
	
	[Alias("pellatro_mouse_game_player_move_by_input", "move_by_input")]
	internal void move_by_input(){ int keyEvent = Input.dir4; 
        if (keyEvent > 0)
            pellatro_mouse_game_player_move_by_input();
        else{
            int[] grid = Mouse.grid;
            if (grid == null) return;
            // Clicks are ignored while a message is shown or busy, during a forced route, or while
            // boarding or leaving a vehicle.
            if (!Globals.game_message.busy && !Globals.game_message.visible && !move_route_forcing && !vehicle_getting_on && !vehicle_getting_off){
                Mouse.current_target = Globals.game_player;
                if (Mouse.trigger(0)){
                    if (!Globals.mouse.ignored){
                        int X = grid[0]; int Y = grid[1];
                        // Clicking the player's own tile opens the menu instead of moving.
                        if (X == x && Y == y)
                            SceneManager.call(new Scene_Menu());
                        else{
                            // The player faces along the larger axis toward the click, and ties go
                            // horizontal. From (5,5), a click at (8,6) has dx 3 ≥ dy 1 and X > x,
                            // so the facing is 6.
                            if (Extensions.abs(x - X) >= Extensions.abs(y - Y))
                                set_direction((x > X) ? 4 : 6);
                            else
                                set_direction((y > Y) ? 8 : 2);
                            // The first event on the clicked tile becomes the target. The path
                            // then aims at that event's position plus its mouse_position offset
                            // rather than the tile itself.
                            @event = (Globals.game_map.events_xy(X, Y).size > 0) ? Globals.game_map.events_xy(X, Y)[0] : null;
                            if (@event == null)
                                find_path(X, Y);
                            else
                                find_path((@event.x + @event.mouse_position[0]), (@event.y + @event.mouse_position[1]));
                        }}}}}
        }
    
		
		
		[Alias("pellatro_mouse_game_player_update", "update")]
		internal void update(){
        pellatro_mouse_game_player_update();
        // Pathfinding follow-up only runs between steps while a clicked event is targeted.
        if (@event != null && !moving)
            update_pathfinding();
    }
	/// <summary>
	/// Once map is null or its value at the player's tile is at most 1, the player turns toward the
	/// target event (unless standing on it) and the path is cleared.
	/// </summary>
	internal void update_pathfinding(){ if (map == null || map[x, y] <= 1) {
            if (!@event.pos(x, y))
                turn_toward_character(@event);
            // The event is started only if start_event has not already recorded it, the path map
            // exists and the player is not flying the airship. started_events is then reset.
            if ((started_events == null || !started_events.Contains(@event.id)) && map != null && !in_airship)
            {
                @event.start();
                started_events = new RList<int>();
            }
            clear_path();
        }}
	
	[Overwrite]
        public void clear_path(){@event = null; base.clear_path();}
	
}}
