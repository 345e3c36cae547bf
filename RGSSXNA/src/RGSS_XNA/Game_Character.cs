/*
 * Runs scripted movement for a map character on top of its base movement: a MoveRoute is a list of
 * coded commands that process_move_command carries out one at a time. While move_route_forcing is
 * set, each update_stop calls update_routine_move, which counts down any wait, runs the command at
 * move_route_index and then moves the index forward. Forcing a route first saves the current route
 * and index, and reaching the end of a non-repeating forced route puts them back. Helpers measure
 * distance on maps that wrap, step or turn toward or away from another character, and jump. The
 * route state is written and read in one fixed order.
 */
using System;
using GenericsPlus;
using IO = System.IO;
using RPG;

namespace RGSS_XNA
{
  public class Game_Character : Game_CharacterBase, IBinarizable
  {
    /// <summary>
    /// Names for the command codes that process_move_command switches on. The switch uses the
    /// matching number literals, so a change to a code must be made in both places.
    /// </summary>
    private const int ROUTE_END = 0;
    private const int ROUTE_MOVE_DOWN = 1;
    private const int ROUTE_MOVE_LEFT = 2;
    private const int ROUTE_MOVE_RIGHT = 3;
    private const int ROUTE_MOVE_UP = 4;
    private const int ROUTE_MOVE_LOWER_L = 5;
    private const int ROUTE_MOVE_LOWER_R = 6;
    private const int ROUTE_MOVE_UPPER_L = 7;
    private const int ROUTE_MOVE_UPPER_R = 8;
    private const int ROUTE_MOVE_RANDOM = 9;
    private const int ROUTE_MOVE_TOWARD = 10;
    private const int ROUTE_MOVE_AWAY = 11;
    private const int ROUTE_MOVE_FORWARD = 12;
    private const int ROUTE_MOVE_BACKWARD = 13;
    private const int ROUTE_JUMP = 14;
    private const int ROUTE_WAIT = 15;
    private const int ROUTE_TURN_DOWN = 16;
    private const int ROUTE_TURN_LEFT = 17;
    private const int ROUTE_TURN_RIGHT = 18;
    private const int ROUTE_TURN_UP = 19;
    private const int ROUTE_TURN_90D_R = 20;
    private const int ROUTE_TURN_90D_L = 21;
    private const int ROUTE_TURN_180D = 22;
    private const int ROUTE_TURN_90D_R_L = 23;
    private const int ROUTE_TURN_RANDOM = 24;
    private const int ROUTE_TURN_TOWARD = 25;
    private const int ROUTE_TURN_AWAY = 26;
    private const int ROUTE_SWITCH_ON = 27;
    private const int ROUTE_SWITCH_OFF = 28;
    private const int ROUTE_CHANGE_SPEED = 29;
    private const int ROUTE_CHANGE_FREQ = 30;
    private const int ROUTE_WALK_ANIME_ON = 31;
    private const int ROUTE_WALK_ANIME_OFF = 32;
    private const int ROUTE_STEP_ANIME_ON = 33;
    private const int ROUTE_STEP_ANIME_OFF = 34;
    private const int ROUTE_DIR_FIX_ON = 35;
    private const int ROUTE_DIR_FIX_OFF = 36;
    private const int ROUTE_THROUGH_ON = 37;
    private const int ROUTE_THROUGH_OFF = 38;
    private const int ROUTE_TRANSPARENT_ON = 39;
    private const int ROUTE_TRANSPARENT_OFF = 40;
    private const int ROUTE_CHANGE_GRAPHIC = 41;
    private const int ROUTE_CHANGE_OPACITY = 42;
    private const int ROUTE_CHANGE_BLENDING = 43;
    private const int ROUTE_PLAY_SE = 44;
    private const int ROUTE_SCRIPT = 45;
    /// <summary>
    /// The route being run now and the position of the next command in its list.
    /// </summary>
    public MoveRoute      move_route;
    public int            move_route_index;
    /// <summary>
    /// Holds the route and index saved by memorize_move_route, so that a forced route can hand
    /// control back once it ends.
    /// </summary>
    public MoveRoute      original_move_route;
    public int            original_move_route_index;
    /// <summary>
    /// Number of further stop updates to skip before the next command runs.
    /// </summary>
    public int            wait_count;

    public bool move_route_forcing { get; set; }

    internal override void init_public_members()
    {
      base.init_public_members();
      move_route_forcing = false;
    }

    internal override void init_private_members()
    {
      base.init_private_members();
      move_route                 = null;
      move_route_index           = 0;
      original_move_route        = null;
      original_move_route_index  = 0;
      wait_count                 = 0;
    }

    public void memorize_move_route()
    {
      original_move_route        = move_route;
      original_move_route_index  = move_route_index;
    }

    /// <summary>
    /// Clearing original_move_route lets the next forced route save whatever is running at that
    /// moment.
    /// </summary>
    public void restore_move_route()
    {
      move_route                 = original_move_route;
      move_route_index           = original_move_route_index;
      original_move_route        = null;
    }

    /// <summary>
    /// The route is only saved when nothing is saved yet, so forcing one route while another forced
    /// route runs keeps the first route as the one to return to. The index and wait_count are reset
    /// so the new route begins at its first command with no delay.
    /// </summary>
    public void pellatro_mouse_game_character_force_move_route(MoveRoute move_route)
    {
      if (original_move_route == null)
        memorize_move_route();
      this.move_route        = move_route;
      move_route_index       = 0;
      move_route_forcing     = true;
      prelock_direction      = 0;
      wait_count             = 0;
    }

    /// <summary>
    /// A forced route only moves forward from this stop update, so its commands run while the
    /// character is not already moving.
    /// </summary>
    internal override void update_stop()
    {
      base.update_stop();
      if (move_route_forcing)
        update_routine_move();
    }

    /// <summary>
    /// move_succeed is set to true before each command, and only a move that fails clears it. The
    /// index then stays put unless the route is skippable, so a blocked step is tried again on the
    /// next update. If the index is past the end of the list, nothing runs.
    /// </summary>
    public void update_routine_move()
    {
      if (wait_count > 0) {
        wait_count -= 1;
        return;
      }
      move_succeed = true;
      MoveCommand command = null;
      if (move_route.list.Length > move_route_index)
        command = move_route.list[move_route_index];
      if (command != null) {
        process_move_command(command);
        advance_move_route_index();
      }
    }

    /// <summary>
    /// The direction numbers follow the route constants: 2 is down, 4 left, 6 right and 8 up, so
    /// code 1 (ROUTE_MOVE_DOWN) calls move_straight(2, true). Diagonal codes combine a horizontal
    /// and a vertical direction.
    /// </summary>
    public void process_move_command(MoveCommand command)
    {
      object[] parameters = command.parameters;
      switch(command.code) {
        case 0:
          process_route_end();
          break;
        case 1:
          move_straight(2, true);
          break;
        case 2:
          move_straight(4, true);
          break;
        case 3:
          move_straight(6, true);
          break;
        case 4:
          move_straight(8, true);
          break;
        case 5:
          move_diagonal(4, 2);
          break;
        case 6:
          move_diagonal(6, 2);
          break;
        case 7:
          move_diagonal(4, 8);
          break;
        case 8:
          move_diagonal(6, 8);
          break;
        case 9:
          move_random();
          break;
        case 10:
          move_toward_player();
          break;
        case 11:
          move_away_from_player();
          break;
        case 12:
          move_forward();
          break;
        case 13:
          move_backward();
          break;
        case 14:
          jump((int)parameters[0], (int)parameters[1]);
          break;
        case 15:
          // The update that reads this command counts as the first frame. A parameter of 5 sets
          // wait_count to 4, and the next four updates only count it down to 0.
          wait_count = (int)parameters[0] - 1;
          break;
        case 16:
          set_direction(2);
          break;
        case 17:
          set_direction(4);
          break;
        case 18:
          set_direction(6);
          break;
        case 19:
          set_direction(8);
          break;
        case 20:
          turn_right_90();
          break;
        case 21:
          turn_left_90();
          break;
        case 22:
          turn_180();
          break;
        case 23:
          turn_right_or_left_90();
          break;
        case 24:
          turn_random();
          break;
        case 25:
          turn_toward_player();
          break;
        case 26:
          turn_away_from_player();
          break;
        case 27:
          Globals.game_switches[(int)parameters[0]] = true;
          break;
        case 28:
          Globals.game_switches[(int)parameters[0]] = false;
          break;
        case 29:
          move_speed = (int)parameters[0];
          break;
        case 30:
          move_frequency = (int)parameters[0];
          break;
        case 31:
          walk_anime = true;
          break;
        case 32:
          walk_anime = false;
          break;
        case 33:
          step_anime = true;
          break;
        case 34:
          step_anime = false;
          break;
        case 35:
          direction_fix = true;
          break;
        case 36:
          direction_fix = false;
          break;
        case 37:
          through = true;
          break;
        case 38:
          through = false;
          break;
        case 39:
          transparent = true;
          break;
        case 40:
          transparent = false;
          break;
        case 41:
          set_graphic((string)parameters[0], (int)parameters[1]);
          break;
        case 42:
          // The parameter is unboxed as int and then narrowed to byte. A boxed value of any other
          // type throws InvalidCastException.
          opacity = (byte)(int)parameters[0];
          break;
        case 43:
          blend_type = (int)parameters[0];
          break;
        case 44:
          (parameters[0] as SE).play();
          break;
        case 45:
          eval((string)parameters[0]);
          break;
      }
    }

    /// <summary>
    /// Looks up a public method on the runtime type by the exact text of the script and calls it
    /// with no arguments. If no method has that name, nothing happens.
    /// </summary>
    private void eval(string script)
    {
      System.Reflection.MethodInfo meth = GetType().GetMethod(script);
      if (meth != null)
        meth.Invoke(this, null);
    }

    /// <summary>
    /// On a map that wraps horizontally, the shorter way around is chosen. With width 20, x 1 and
    /// target 18, dx is -17, which is more than 10, so it becomes 3. A positive result means the
    /// target lies to the left.
    /// </summary>
    internal int distance_x_from(int x)
    {
      int dx = this.x - x;
      if (Globals.game_map.loop_horizontal) {
        if (dx.abs() > Globals.game_map.width / 2) {
          if (dx < 0)
            dx += Globals.game_map.width;
          else
            dx -= Globals.game_map.width;
        }
      }
      return dx;
    }

    /// <summary>
    /// Works like distance_x_from, but on the vertical axis, using loop_vertical and the map
    /// height. A positive result means the target lies above.
    /// </summary>
    internal int distance_y_from(int y)
    {
      int dy = this.y - y;
      if (Globals.game_map.loop_vertical) {
        if (dy.abs() > Globals.game_map.height / 2) {
          if (dy < 0)
            dy += Globals.game_map.height;
          else
            dy -= Globals.game_map.height;
        }
      }
      return dy;
    }

    public void move_random()
    {
      // A draw of 0, 1, 2 or 3 becomes direction 2, 4, 6 or 8.
      move_straight(2 + GM.rand(4) * 2, false);
    }

    /// <summary>
    /// The character steps along the axis with the larger gap. On a tie it steps vertically first.
    /// If that step fails and the other axis still has a gap, it tries the other axis. When both
    /// gaps are zero, nothing happens.
    /// </summary>
    public void move_toward_character(Game_CharacterBase character) {
      int sx = distance_x_from(character.x);
      int sy = distance_y_from(character.y);
      if (sx.abs() > sy.abs()) {
        move_straight(sx > 0 ? 4 : 6, true);
        if (!move_succeed && sy != 0)
          move_straight(sy > 0 ? 8 : 2, true);
      } else if (sy != 0) {
        move_straight(sy > 0 ? 8 : 2, true);
        if (!move_succeed && sx != 0)
          move_straight(sx > 0 ? 4 : 6, true);
      }
    }

    /// <summary>
    /// Mirrors move_toward_character, with every direction reversed.
    /// </summary>
    public void move_away_from_character(Game_CharacterBase character)
    {
      int sx = distance_x_from(character.x);
      int sy = distance_y_from(character.y);
      if (sx.abs() > sy.abs()) {
        move_straight(sx > 0 ? 6 : 4, true);
        if (!move_succeed && sy != 0)
          move_straight(sy > 0 ? 2 : 8, true);
      } else if (sy != 0) {
        move_straight(sy > 0 ? 2 : 8, true);
        if (!move_succeed && sx != 0)
          move_straight(sx > 0 ? 6 : 4, true);
      }
    }

    /// <summary>
    /// Turns toward the character along the axis with the larger gap, choosing vertical on a tie.
    /// When both gaps are zero, the facing stays the same.
    /// </summary>
    public void turn_toward_character(Game_CharacterBase character)
    {
      int sx = distance_x_from(character.x);
      int sy = distance_y_from(character.y);
      if (sx.abs() > sy.abs())
        set_direction(sx > 0 ? 4 : 6);
      else if (sy != 0)
        set_direction(sy > 0 ? 8 : 2);
    }

    public void turn_away_from_character(Game_CharacterBase character)
    {
      int sx = distance_x_from(character.x);
      int sy = distance_y_from(character.y);
      if (sx.abs() > sy.abs())
        set_direction(sx > 0 ? 6 : 4);
      else if (sy != 0)
        set_direction(sy > 0 ? 2 : 8);
    }

    public void turn_toward_player()
    {
      turn_toward_character(Globals.game_player);
    }

    public void turn_away_from_player()
    {
      turn_away_from_character(Globals.game_player);
    }

    public void move_toward_player()
    {
      move_toward_character(Globals.game_player);
    }

    public void move_away_from_player()
    {
      move_away_from_character(Globals.game_player);
    }

    public void move_forward()
    {
      move_straight(direction, true);
    }

    /// <summary>
    /// Turns on direction_fix for the step, so the character walks backward while still facing
    /// forward. The earlier value is put back afterwards.
    /// </summary>
    public void move_backward()
    {
      bool last_direction_fix = direction_fix;
      direction_fix = true;
      move_straight(reverse_dir(direction), false);
      direction_fix = last_direction_fix;
    }

    /// <summary>
    /// The character faces along the larger offset, and vertical wins a tie. The position changes
    /// at once. The jump length is the rounded straight-line distance: for an offset of (3, 4) it
    /// is 5, and with move_speed 4, jump_peak is 11 and jump_count is 22.
    /// </summary>
    public void jump(int x_plus, int y_plus)
    {
      if (x_plus.abs() > y_plus.abs()) {
        if (x_plus != 0)
          set_direction(x_plus < 0 ? 4 : 6);
      } else {
        if (y_plus != 0)
          set_direction(y_plus < 0 ? 8 : 2);
      }
      x += x_plus;
      y += y_plus;
      int distance = (int)Math.Round(
          Math.Sqrt(x_plus * x_plus + y_plus * y_plus));
      jump_peak = 10 + distance - move_speed;
      jump_count = jump_peak * 2;
      stop_count = 0;
      straighten();
    }

    /// <summary>
    /// For a repeating route the index is set to -1. advance_move_route_index then raises it to 0,
    /// because move_succeed is still true, so the route starts again. A forced route that does not
    /// repeat ends here and the saved route is restored.
    /// </summary>
    public void process_route_end()
    {
      if (move_route.repeat) {
        move_route_index = -1;
        return;
      }
      if (move_route_forcing) {
        move_route_forcing = false;
        restore_move_route();
      }
    }

    public void advance_move_route_index()
    {
      if (move_succeed || move_route.skippable)
        move_route_index += 1;
    }

    /// <summary>
    /// Maps down to left, left to up, up to right and right to down. Any other direction value is
    /// left unchanged.
    /// </summary>
    public void turn_right_90()
    {
      switch(direction) {
        case 2:
          set_direction(4);
          break;
        case 4:
          set_direction(8);
          break;
        case 6:
          set_direction(2);
          break;
        case 8:
          set_direction(6);
          break;
        default:
          break;
      }
    }

    public void turn_left_90()
    {
      switch(direction) {
        case 2:
          set_direction(6);
          break;
        case 4:
          set_direction(2);
          break;
        case 6:
          set_direction(8);
          break;
        case 8:
          set_direction(4);
          break;
        default:
          break;
      }
    }

    public void turn_180()
    {
      set_direction(reverse_dir(direction));
    }

    /// <summary>
    /// One of two random draws picks a right turn and the other a left turn.
    /// </summary>
    public void turn_right_or_left_90()
    {
      switch(GM.rand(2)) {
        case 0:
          turn_right_90();
          break;
        case 1:
          turn_left_90();
          break;
        default:
          break;
      }
    }

    public void turn_random()
    {
      set_direction(2 + GM.rand(4) * 2);
    }

    /// <summary>
    /// The other character's coordinates are read before it is moved, because moving it first would
    /// lose them.
    /// </summary>
    public void swap(Game_CharacterBase character)
    {
      int new_x     = character.x;
      int new_y     = character.y;
      character.moveto(x, y);
      moveto(new_x, new_y);
    }

    /// <summary>
    /// Fields must be read in the same order and with the same types that binary_write writes them.
    /// </summary>
    public override void binary_read(IO.BinaryReader br)
    {
      base.binary_read(br);
      br.Read(ref move_route);
      move_route_index           = br.ReadInt32();
      br.Read(ref original_move_route);
      original_move_route_index  = br.ReadInt32();
      wait_count                 = br.ReadInt32();
      move_route_forcing         = br.ReadBoolean();
    }

    public override void binary_write(IO.BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(move_route);
      bw.Write(move_route_index);
      bw.Write(original_move_route);
      bw.Write(original_move_route_index);
      bw.Write(wait_count);
      bw.Write(move_route_forcing);
    }

    /// <summary>
    /// Virtual, so derived types can supply storage. Here the getter always returns null and the
    /// setter throws values away.
    /// </summary>
    internal virtual RPGX.Undef_Scripts.FyxLFX_data light_cache {
      get { return null; }
      set {}
    }

    /// <summary>
    /// Drops any current path and then runs the normal forcing logic.
    /// </summary>
    [Alias("pellatro_mouse_game_character_force_move_route", "force_move_route")]
    internal void force_move_route(MoveRoute move_route)
    {
      clear_path();
      pellatro_mouse_game_character_force_move_route(move_route);
    }
  }
}
