using System;
using IO = System.IO;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
  /// <summary>
  /// Boat, ship or airship. It stays on the map named by map_id and is shown and met only there;
  /// while driven it moves with the player.
  /// </summary>
  public class Game_Vehicle : Game_Character, IBinarizable
  {
    private const int MAX_ALTITUDE = 32;
    public VehicleType type;
    public int map_id;
    public int _altitude;
    public bool driving;
    /// <summary>
    /// The map BGM that was playing when the party boarded, played again on getting off.
    /// </summary>
    public BGM walking_bgm;

    public Game_Vehicle() { }

    /// <summary>
    /// Starts where the database places the vehicle, facing left and not animated.
    /// </summary>
    internal Game_Vehicle(VehicleType type)
    {
      this.type = type;
      direction = 4;
      walk_anime = false;
      step_anime = false;
      move_speed = type == VehicleType.boat ? 4 : type == VehicleType.ship ? 5 : 6;
      var v = system_vehicle;
      map_id = v.start_map_id;
      x = v.start_x;
      y = v.start_y;
      set_graphic(v.character_name, v.character_index);
    }

    internal RPG.System.Vehicle system_vehicle
    {
      get {
        if (type == VehicleType.boat) return Globals.data_system.boat;
        if (type == VehicleType.ship) return Globals.data_system.ship;
        return Globals.data_system.airship;
      }
    }

    /// <summary>
    /// A driven vehicle moves to the current map with the player; a parked one on this map is
    /// placed on its tile. The airship flies over everything while driven and lies under
    /// characters when parked.
    /// </summary>
    public void refresh()
    {
      if (driving) {
        map_id = Globals.game_map.map_id;
        sync_with_player();
      } else if (map_id == Globals.game_map.map_id) {
        moveto(x, y);
      }
      if (type == VehicleType.airship)
        priority_type = driving ? 2 : 0;
      else
        priority_type = 1;
      walk_anime = step_anime = driving;
    }

    public void set_location(int map_id, int x, int y)
    {
      this.map_id = map_id;
      this.x = x;
      this.y = y;
      refresh();
    }

    internal override bool pos(int x, int y)
    {
      return map_id == Globals.game_map.map_id && base.pos(x, y);
    }

    internal override bool transparent
    {
      get { return map_id != Globals.game_map.map_id || base.transparent; }
      set { base.transparent = value; }
    }

    public void get_on()
    {
      driving = true;
      walk_anime = true;
      step_anime = true;
      walking_bgm = BGM.last;
      system_vehicle.bgm.play();
    }

    public void get_off()
    {
      driving = false;
      walk_anime = false;
      step_anime = false;
      direction = 4;
      walking_bgm.play();
    }

    public void sync_with_player()
    {
      x = Globals.game_player.x;
      y = Globals.game_player.y;
      real_x = Globals.game_player.real_x;
      real_y = Globals.game_player.real_y;
      direction = Globals.game_player.direction;
      update_bush_depth();
    }

    internal int speed
    {
      get { return move_speed; }
    }

    /// <summary>
    /// Height of the airship in pixels; 0 for boat and ship.
    /// </summary>
    internal int altitude
    {
      get { return _altitude; }
    }

    internal override int screen_y
    {
      get { return base.screen_y - altitude; }
    }

    /// <summary>
    /// The airship cannot be steered until it has risen to full height.
    /// </summary>
    internal bool movable
    {
      get { return !moving && !(type == VehicleType.airship && altitude < MAX_ALTITUDE); }
    }

    internal override void update()
    {
      base.update();
      if (type == VehicleType.airship)
        update_airship_altitude();
    }

    /// <summary>
    /// Rises one pixel a frame while driven, once the followers have gathered; sinks one a frame
    /// after getting off and lies under characters again on landing.
    /// </summary>
    public void update_airship_altitude()
    {
      if (driving) {
        if (_altitude < MAX_ALTITUDE && takeoff_ok)
          _altitude += 1;
      } else if (_altitude > 0) {
        _altitude -= 1;
        if (_altitude == 0)
          priority_type = 0;
      }
      step_anime = (_altitude == MAX_ALTITUDE);
      if (_altitude > 0)
        priority_type = 2;
    }

    internal bool takeoff_ok
    {
      get { return !Globals.game_player.followers.gathering && Globals.game_player.followers.is_gather; }
    }

    /// <summary>
    /// The airship lands on its own tile if the map allows it and no event is there; boat and ship
    /// let the party step onto the tile in direction d if it can be entered from there.
    /// </summary>
    internal bool land_ok(int x, int y, int d)
    {
      if (type == VehicleType.airship) {
        if (!Globals.game_map.airship_land_ok(x, y)) return false;
        if (Globals.game_map.events_xy(x, y).Count > 0) return false;
      } else {
        int x2 = Globals.game_map.round_x_with_direction(x, d);
        int y2 = Globals.game_map.round_y_with_direction(y, d);
        if (!Globals.game_map.valid(x2, y2)) return false;
        if (!Globals.game_map.passable(x2, y2, reverse_dir(d))) return false;
        if (collide_with_characters(x2, y2)) return false;
      }
      return true;
    }

    /// <summary>
    /// Base fields first; the read order must match the write order.
    /// </summary>
    public override void binary_write(IO.BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write((int)type);
      bw.Write(map_id);
      bw.Write(_altitude);
      bw.Write(driving);
      bw.Write(walking_bgm);
    }

    public override void binary_read(IO.BinaryReader br)
    {
      base.binary_read(br);
      type = (VehicleType)br.ReadInt32();
      map_id = br.ReadInt32();
      _altitude = br.ReadInt32();
      driving = br.ReadBoolean();
      br.Read(ref walking_bgm);
    }
  }
}
