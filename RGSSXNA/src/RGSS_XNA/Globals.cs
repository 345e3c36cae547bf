/*
 * Holds the game-state objects of an RPG runtime: a table that creates actors on demand, a
 * reference to a database entry by kind and id, the base for map characters with tile movement,
 * stairs handling and click-to-move pathfinding, and the static Globals. Game_Actors and
 * Game_BaseItem resolve their ids against the Globals database arrays. Game_CharacterBase asks
 * Globals.game_map every question about bounds, passage, terrain and stairs. Each frame, update
 * first takes any pending path step, then advances animation, then does the jump, move or idle
 * work. Every class writes its fields with BinaryWriter and reads them back with BinaryReader in
 * one fixed order.
 */
using System;
using System.Linq;
using RPG;
using System.IO;
using GenericsPlus;
using Microsoft.Xna.Framework;

namespace RGSS_XNA
{
	/// <summary>
	/// Builds Game_Actor objects the first time each id is asked for and keeps them, so repeated
	/// lookups of one id return the same object.
	/// </summary>
	internal class Game_Actors : IBinarizable
	{
		// Current Variables
		internal RDictionary<int, Game_Actor> _data;

		#region Custom Initializer

		public Game_Actors()
		{
			_data = new RDictionary<int, Game_Actor>();
		}

		#endregion

		#region Custom Methods

		/// <summary>
		/// Returns null for ids below 1 and for ids whose database entry is null. For example,
		/// game_actors[3] with data_actors[3] set and no stored entry creates Game_Actor(3) and
		/// stores it, and the next call returns that same instance.
		/// </summary>
		internal Game_Actor this[ int actor_id ]
		{
			get
			{
				// If ID is less than one
				if ( actor_id < 1 )
				{
					// Return nil
					return null;
				}
				// If actor data 
				if ( Globals.data_actors[ actor_id ]
					== null )
				{
					// Return nil
					return null;
				}
				// If data doesn't have actor ID
				if ( !_data.ContainsKey( actor_id ) )
				{
					// Create game actor
					_data[ actor_id ] =
						new Game_Actor( actor_id );
				}
				return _data[ actor_id ];
			}
		}

		#endregion

		#region Save Support

		/// <summary>
		/// Only actors that have already been created are saved; an id never looked up is built
		/// again from the database on its first access after a load.
		/// </summary>
		public void binary_write( BinaryWriter bw )
		{
			bw.Write( _data );
		}

		public void binary_read( BinaryReader br )
		{
			br.Read( ref _data );
		}

		#endregion
	}

	public class Game_BaseItem : IBinarizable
	{
		#region Variables

		// Current Variables
		public ItemType _class;
		public int _item_id;
		#endregion

		#region Custom Initializer
		/// <summary>
		/// Object Initialization
		/// </summary>
		public Game_BaseItem()
		{
			// Kind none with id 0 is the empty state that is_nil reports.
			_class = ItemType.none;
			_item_id = 0;
		}

		#endregion

		#region Custom Methods

		internal bool is_skill
		{
			get
			{
				return ( _class == ItemType.skill );
			}
		}

		internal bool is_item
		{
			get
			{
				return ( _class == ItemType.item );
			}
		}

		internal bool is_weapon
		{
			get
			{
				return ( _class == ItemType.weapon );
			}
		}

		internal bool is_armor
		{
			get
			{
				return ( _class == ItemType.armor );
			}
		}

		internal bool is_nil
		{
			get
			{
				return ( _class == ItemType.none );
			}
		}

		/// <summary>
		/// The getter picks the array that matches _class and returns null for none. The setter
		/// takes the kind from the value's runtime type and the id from value.id. Setting a Weapon
		/// whose id is 5 gives _class weapon and _item_id 5, and a later read returns
		/// Globals.data_weapons[5]. Setting null gives none and 0.
		/// </summary>
		internal BaseItem @object
		{
			get
			{
				if ( is_skill )
				{
					return Globals.data_skills[ _item_id ];
				}
				if ( is_item )
				{
					return Globals.data_items[ _item_id ];
				}
				if ( is_weapon )
				{
					return Globals.data_weapons[ _item_id ];
				}
				if ( is_armor )
				{
					return Globals.data_armors[ _item_id ];
				}
				return null;
			}
			set
			{
				_class = ItemType.none;
				if ( value != null )
				{
					if ( value is Skill )
					{
						_class = ItemType.skill;
					}
					else if ( value is Item )
					{
						_class = ItemType.item;
					}
					else if ( value is Weapon )
					{
						_class = ItemType.weapon;
					}
					else if ( value is Armor )
					{
						_class = ItemType.armor;
					}
				}
				_item_id =
					value != null ? value.id : 0;
			}
		}		

		/// <summary>
		/// The kind changes only for a positive id. With item_id 0 or below, _class keeps its
		/// previous value while _item_id takes the given number.
		/// </summary>
		public void set_equip( bool is_weapon, int item_id )
		{
			if ( item_id > 0 )
			{
				_class = ( is_weapon ?
									  ItemType.weapon :
										ItemType.armor );
			}
			_item_id = item_id;
		} 


		/// <summary>
		/// Both fields are value types, so the memberwise copy can be changed without touching the
		/// original.
		/// </summary>
		internal Game_BaseItem Clone()
		{
			return ( Game_BaseItem ) MemberwiseClone();
		}

		#endregion

		#region Save Support

		/// <summary>
		/// Writes the kind as an int and then the id; binary_read reads them in the same order and
		/// types.
		/// </summary>
		public void binary_write( BinaryWriter bw )
		{
			bw.Write( ( int ) _class );
			bw.Write( _item_id );
		}

		public void binary_read( BinaryReader br )
		{
			_class = ( ItemType ) br.ReadInt32();
			_item_id = br.ReadInt32();
		}

		#endregion
	}

	/// <summary>
	/// Base for anything placed on the map. x and y are the logical tile, and real_x and real_y are
	/// the drawn position, which slides toward that tile each frame. The character counts as moving
	/// while the two differ.
	/// </summary>
	public class Game_CharacterBase : IBinarizable
	{
		#region Variables

		protected int original_direction =
			2; // Direction pre-lock 
		protected int original_pattern =
			1; // Pattern pre-lock
		protected bool move_succeed = true; // Movement success flag

		public int id; // Event ID
		public int x; // Map X-coordinate in tiles
		public int y; // Map Y-coordinate in tiles
		/// <summary>
		/// moving compares this directly with x, and screen_x multiplies it by 32, so it holds tile
		/// units that are fractional while the sprite slides.
		/// </summary>
		public float real_x; // Map X-coordinate in pixels
		public float real_y; // Map Y-coordinate in pixels
		public int tile_id; // Character tile graphic
		public string character_name; // Character graphic file name
		public int character_index; // Character graphic index
		public int move_speed; // Movement speed
		public int move_frequency; // Movement frequency
		public bool walk_anime; // Walking animation flag
		public bool step_anime; // Step animation flag
		public bool direction_fix; // Direction fix flag
		public byte opacity; // Opacity level
		public int blend_type; // Blend effect type
		public int direction; // Direction
		public int pattern; // Pattern
		public int priority_type; // Layer priority type
		public bool through; // Ignore obstacles
		public int bush_depth; // Bush depth
		public int animation_id; // Animation ID
		public int balloon_id; // Balloon ID
		public bool _transparent; // Transparent flag
		/// <summary>
		/// Kept as a float because walking adds 1.5 per frame.
		/// </summary>
		protected float anime_count; // Animation count
		protected int stop_count; // Idle count for automatic movement
		protected int jump_count; // Jump count
		protected int jump_peak; // Initial jump count (for height)
		protected bool locked; // Movement locking flag
		protected int prelock_direction; // Pre-lock direction
		public bool on_stairs; // Event is on stairs
		/// <summary>
		/// Direction of the last stairs move; a follower reads this from the character ahead of it
		/// to repeat the same stairs step.
		/// </summary>
		private int stairs_d;
		private int tx; // Target X-coordinate on map
		private int ty; // Target Y-coordinate on map
		/// <summary>
		/// run_path sets this to the cost of the square to enter next; setup_map sets it to the
		/// number of the ring being expanded.
		/// </summary>
		private int step; // Number of steps from target position
		private bool runpath; // Does event need to update the path to the target
		/// <summary>
		/// Cost table filled by setup_map. The target cell holds 1, each cell holds one more than
		/// the cell it was reached from, and 0 means not reached. It is null when no path is
		/// active.
		/// </summary>
		protected Table map;

		#endregion

		#region Custom Properties

		internal virtual bool transparent
		{
			get
			{
				return _transparent;
			}
			set
			{
				_transparent = value;
			}
		}

		#endregion
		#region Custom Initializer

		/// <summary>
		/// Both initializers are virtual, so an override runs here, before the body of any subclass
		/// constructor.
		/// </summary>
		public Game_CharacterBase()
		{
			init_public_members();
			init_private_members();
		}

		internal virtual void init_public_members()
		{
			id = 0;
			x = 0;
			y = 0;
			real_x = 0;
			real_y = 0;
			tile_id = 0;
			character_name = "";
			character_index = 0;
			move_speed = 4;
			move_frequency = 6;
			walk_anime = true;
			step_anime = false;
			direction_fix = false;
			opacity = 255;
			blend_type = 0;
			direction = 2;
			pattern = 1;
			priority_type = 1;
			through = false;
			bush_depth = 0;
			animation_id = 0;
			balloon_id = 0;
			transparent = false;
		}

		internal virtual void init_private_members()
		{
			original_direction = 2;
			original_pattern = 1;
			anime_count = 0;
			stop_count = 0;
			jump_count = 0;
			jump_peak = 0;
			locked = false;
			prelock_direction = 0;
			move_succeed = true;
		}
		#endregion

		#region Custom Methods

		/// <summary>
		/// Virtual, so subclasses can change what counts as standing on a tile.
		/// </summary>
		internal virtual bool pos( int x, int y )
		{
			return ( this.x == x && this.y == y );
		}

		/// <summary>
		/// Used for collisions, so a character with through set never blocks others.
		/// </summary>
		internal bool pos_nt( int x, int y )
		{
			return ( pos( x, y ) && !through );
		}

		internal bool normal_priority
		{
			get
			{
				return ( priority_type == 1 );
			}
		}

		internal bool moving
		{
			get
			{
				// Stays true until update_move brings the drawn position onto the tile position.
				return ( real_x != x || real_y != y );
			}
		}

		internal bool jumping
		{
			get
			{
				return ( jump_count > 0 );
			}
		}

		internal int jump_height
		{
			get
			{
				// This is a parabola in the frame count. With jump_peak 10: a count of 20 gives
				// (100 - 100) / 2 = 0, a count of 15 gives (100 - 25) / 2 = 37, and a count of 10
				// gives 50. screen_y subtracts the result in pixels.
				return ( jump_peak * jump_peak -
					( int ) Math.Pow( Extensions.abs( jump_count - jump_peak ), 2 ) ) / 2;
			}
		}

		internal virtual bool stopping
		{
			get
			{
				return ( !moving && !jumping );
			}
		}

		internal int real_move_speed
		{
			get
			{
				return ( move_speed + ( dash ? 1 : 0 ) );
			}
		}

		internal float distance_per_frame
		{
			get
			{
				// The result is in tiles per frame. Speed 4 gives 16 / 256 = 0.0625, which is 16
				// frames per tile; dashing raises it to speed 5, which is 8 frames per tile.
				return ( float ) Math.Pow( 2, real_move_speed ) / 256f;
			}
		}

		internal virtual bool dash
		{
			get
			{
				return false;
			}
		}

		internal virtual bool debug_through
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The standing pattern is restored only for animated characters, but the animation counter
		/// is always cleared.
		/// </summary>
		public void straighten()
		{
			if ( walk_anime || step_anime )
			{
				pattern = 1;
			}
			anime_count = 0;
		}

		/// <summary>
		/// Directions use a keypad layout (2 down, 4 left, 6 right, 8 up, as the offsets in
		/// stairs_qm show), so 10 - d gives the opposite direction: 2 and 8, 4 and 6.
		/// </summary>
		internal int reverse_dir( int d )
		{
			return ( 10 - d );
		}

		/// <summary>
		/// Checks run in a fixed order. The map bounds come first, so even a through character
		/// cannot leave the map. Through skips every other check. Next, leaving the current tile in
		/// direction d is tested, then entering the destination from the opposite side, then
		/// collision with characters.
		/// </summary>
		internal bool passable( int x, int y, int d )
		{// Get coordinates for passage judgment
			int x2 = Globals.game_map.round_x_with_direction( x, d );
			int y2 = Globals.game_map.round_y_with_direction( y, d );
			// If coordinates are outside of map
			if ( !Globals.game_map.valid( x2, y2 ) )
			{
				return false;
			}
			// If through is ON
			if ( through || debug_through )
			{
				return true;
			}
			// If can't pass from coordinates on the map in given direction
			if ( !map_passable( x, y, d ) )
			{
				return false;
			}
			// If can't pass to coordinates on the map in given direction
			if ( !map_passable( x2, y2, reverse_dir( d ) ) )
			{
				return false;
			}
			// If collision with characters
			if ( collide_with_characters( x2, y2 ) )
			{
				return false;
			}
			// passable
			return true;
		}

		// Determine if diagonal movement is OK
		internal bool diagonal_passable(int x, int y, int horz, int vert) {
			// Get coordinates for diagonal destination
			int x2 = Globals.game_map.round_x_with_direction(x, horz);
			// The move is allowed if either route around the corner is open. From (3,3) with horz
			// 6 and vert 2, it needs either down to (3,4) and then right, or right to (4,3) and
			// then down.
			int y2 = Globals.game_map.round_y_with_direction(y, vert);
			// If player can pass in either of the 2 directions around corner
			return ((passable(x, y, vert) && passable(x, y2, horz)) ||
			        (passable(x, y, horz) && passable(x2, y, vert)));
		}

		/// <summary>
		/// Virtual hook; subclasses can replace the plain tile-passage test.
		/// </summary>
		internal virtual bool map_passable(int x, int y, int d)
		{
			return Globals.game_map.passable(x, y, d);
		}

		internal virtual bool collide_with_characters(int x, int y)
		{
			return collide_with_events(x, y) ||
				collide_with_vehicles(x, y);
		}

		/// <summary>
		/// Returns true if any event that events_xy_nt returns for the tile has normal priority.
		/// </summary>
		internal bool collide_with_events_overwrittem(int x, int y)
		{
			foreach (Game_Event evt in Globals.game_map.events_xy_nt(x, y))
			{
				if (evt.normal_priority)
				{
					return true;
				}
			}
			return false;
		}

		internal bool collide_with_vehicles(int x, int y)
		{
			// Blocks when the boat or the ship stands on the tile with through off.
			return Globals.game_map.boat.pos_nt(x, y) ||
				Globals.game_map.ship.pos_nt(x, y);
		}

		/// <summary>
		/// Coordinates are taken modulo the map size, so moveto(23, y) on a map 20 tiles wide puts
		/// x at 3. The drawn position jumps straight to the tile with no slide, and the animation
		/// and bush depth are reset for the new spot.
		/// </summary>
		internal virtual void moveto(int x, int y)
		{
			this.x = x % Globals.game_map.width;
			this.y = y % Globals.game_map.height;
			real_x = this.x;
			real_y = this.y;
			prelock_direction = 0;
			straighten();
			update_bush_depth();
		}

		/// <summary>
		/// A direction of 0 and a fixed direction are both ignored, but stop_count is always reset,
		/// so turning in place counts as activity.
		/// </summary>
		public void set_direction(int d)
		{
			if (!direction_fix && d != 0)
			{
				direction = d;
			}
			stop_count = 0;
		}

		internal bool tile
		{
			get
			{
				// A tile graphic counts as a tile only at priority 0, below characters.
				return ((tile_id > 0) && (priority_type == 0));
			}
		}

		internal bool object_character
		{
			get
			{
				// The length check comes first, so an empty name reads false instead of indexing
				// into an empty string.
				return (tile_id > 0)
					|| ((character_name.Length > 0) && (character_name[0] == '!'));
			}
		}

		internal int shift_y_for_stairs
		{
			get
			{
				// Ordinary sprites are drawn 4 pixels higher; object characters are not.
				return object_character ? 0 : 4;
			}
		}

		internal virtual int screen_x
		{
			get
			{
				// The map-adjusted x is scaled by 32 pixels per tile and offset by half a tile to
				// give the horizontal centre; an adjusted 2.5 gives 96.
				return (int) (( Globals.game_map.adjust_x( real_x ) * 32) + 16);
			}
		}

		internal virtual int screen_y
		{
			get
			{
				// Adding 32 gives the bottom edge of the tile, and the stairs shift and jump
				// height then raise the sprite. An adjusted y of 3 for a normal character that is
				// not jumping or on stairs gives 96 + 32 - 4 = 124.
				return (int)((Globals.game_map.adjust_y(real_y) * 32) + 32 - shift_y - jump_height);
			}
		}

		internal int screen_z
		{
			get
			{
				// Priorities 0, 1 and 2 map to depths 0, 100 and 200.
				return ( priority_type * 100 );
			}
		}

		/// <summary>
		/// Animation advances every frame. After that, only one of jump, move or idle runs, with
		/// jumping taking precedence over moving.
		/// </summary>
		internal virtual void pellatro_mouse_game_characterbase_update() {
            update_animation();
			if (jumping) {
                update_jump();
			}
			else if (moving) {
                update_move();
			}
			else {
                update_stop();
			}
		}
    
		/// <summary>
		/// Each frame moves the drawn position 1/(count+1) of the remaining way, so it lands
		/// exactly on the tile when the count reaches 0. With real_x 2, x 5 and jump_count 3, the
		/// counts 2, 1 and 0 give real_x 3, 4 and then 5.
		/// </summary>
		public void update_jump()
		{
			jump_count--;
			real_x = (real_x * jump_count + x) / (jump_count + 1);
			real_y = (real_y * jump_count + y) / (jump_count + 1);
			update_bush_depth();
			if (jump_count == 0) {
				real_x = x = Globals.game_map.round_x( x );
				real_y = y = Globals.game_map.round_y( y );
			}
		}

		/// <summary>
		/// Each axis moves by distance_per_frame, clamped so it never passes the tile. At speed 4,
		/// a slide from real_x 3 to x 4 takes 16 frames. Bush depth is recomputed only on arrival.
		/// </summary>
		public void update_move() {
			if (x < real_x) {
				real_x = (float) Math.Max(real_x - distance_per_frame, x);
			}
			if (x > real_x) {
				real_x = (float) Math.Min(real_x + distance_per_frame, x);
			}
			if (y < real_y) {
				real_y = (float) Math.Max(real_y - distance_per_frame, y);
			}
			if (y > real_y) {
				real_y = (float) Math.Min(real_y + distance_per_frame, y);
			}
			if (!moving) {
				update_bush_depth();
			}
		}

		/// <summary>
		/// Idle frames are counted only when not locked. A count above 0 lets update_anime_pattern
		/// return to the rest pose.
		/// </summary>
		internal virtual void update_stop() {
			if (!locked) {
				stop_count++;
			}
		}
        
		/// <summary>
		/// The pattern advances once the counter passes 18 - 2 × speed. At speed 4 the limit is 10,
		/// so walking, which adds 1.5 per frame, changes the pattern every 7 frames.
		/// </summary>
		public void update_animation() {
            update_anime_count();
			if (anime_count > 18 - real_move_speed * 2) {
                update_anime_pattern();
				anime_count = 0;
			}
		}

		/// <summary>
		/// Adds 1.5 per frame while walking, and 1 while stepping in place or while the pattern is
		/// not yet back to rest. Otherwise it adds nothing.
		/// </summary>
		public void update_anime_count_for_stairs() {
			if (moving && walk_anime) {
				anime_count += 1.5f;
			}
			else if (step_anime || pattern != original_pattern) {
				anime_count++;
			}
		}

		/// <summary>
		/// An idle character without step animation snaps back to its rest pattern. In every other
		/// case the pattern cycles through 0 to 3, so 3 becomes 0.
		/// </summary>
		public void update_anime_pattern() {
			if (!step_anime && stop_count > 0) {
				pattern = original_pattern;
			}
			else {
				pattern = (pattern + 1) % 4;
			}
		}

		internal bool ladder
		{
			get
			{
				return Globals.game_map.ladder(x, y);
			}
		}

		/// <summary>
		/// Depth 8 is set only while standing still on a bush tile. While sliding through a bush,
		/// the previous value is kept. Every other case gives 0.
		/// </summary>
		public void update_bush_depth()
		{
			if (normal_priority && !object_character && bush && !jumping )
			{
				if (!moving)
				{
					bush_depth = 8;
				}
			}
			else {
				bush_depth = 0;
			}
		}

		internal bool bush
		{
			get
			{
				return Globals.game_map.bush( x, y );
			}
		}

		internal int terrain_tag
		{
			get
			{
				return Globals.game_map.terrain_tag( x, y );
			}
		}

		internal int region_id
		{
			get
			{
				return Globals.game_map.region_id( x, y );
			}
		}

		/// <summary>
		/// Standing on a ladder forces the character to face up.
		/// </summary>
		internal virtual void increase_steps()
		{
			if ( ladder )
			{
				set_direction( 8 );
			}
			stop_count = 0;
			update_bush_depth();
		}

		/// <summary>
		/// tile_id is cleared so the named sprite sheet is drawn instead of a tile.
		/// </summary>
		public void set_graphic( string character_name, int character_index )
		{
			tile_id = 0;
			this.character_name = character_name;
			this.character_index = character_index;
			original_pattern = 1;
		}

		public void check_event_trigger_touch_front()
		{
			// Looks at the tile directly in front of the current facing.
			int x2 = Globals.game_map.round_x_with_direction( x, direction );
			int y2 = Globals.game_map.round_y_with_direction( y, direction );
			check_event_trigger_touch( x2, y2 );
		}

		/// <summary>
		/// Empty hook; the base class triggers nothing on touch.
		/// </summary>
		internal virtual void check_event_trigger_touch( int x, int y )
		{ }

		/// <summary>
		/// On success, the tile position changes at once and the drawn position is set one tile
		/// back, so update_move slides it forward. On failure with turn_ok set, the character turns
		/// to d and tests for a touch trigger in front.
		/// </summary>
		internal virtual void move_straight_no_stairs(int d, bool turn_ok = true)
		{
			move_succeed = passable( x, y, d );
			if ( move_succeed )
			{
				set_direction( d );
				x = Globals.game_map.round_x_with_direction( x, d );
				y = Globals.game_map.round_y_with_direction( y, d );
				real_x = Globals.game_map.x_with_direction( x, reverse_dir( d ) );
				real_y = Globals.game_map.y_with_direction( y, reverse_dir( d ) );
				increase_steps();
			}
			else if ( turn_ok )
			{
				set_direction( d );
				check_event_trigger_touch_front();
			}
		}

		internal virtual void move_diagonal_for_stairs(int horz, int vert)
		{
			move_succeed = diagonal_passable(x, y, horz, vert);
			if (move_succeed)
			{
				x = Globals.game_map.round_x_with_direction(x, horz);
				y = Globals.game_map.round_y_with_direction(y, vert);
				real_x = Globals.game_map.x_with_direction(x, reverse_dir(horz));
				real_y = Globals.game_map.y_with_direction(y, reverse_dir(vert));
				increase_steps();
			}
			// Turns only when facing against one of the two components. With direction 8, horz 6
			// and vert 2, the first test fails and the second turns the character to 2.
			if (direction == reverse_dir(horz))
			{
				set_direction(horz);
			}
			if (direction == reverse_dir(vert))
			{
				set_direction(vert);
			}
		}

		#endregion

		#region Save Support

		/// <summary>
		/// binary_read reads these fields in the same order and types, so any field added to one
		/// must be added to the other at the same position. The stairs and path fields are not
		/// written either.
		/// </summary>
		public virtual void binary_write( BinaryWriter bw )
		{
			bw.Write( id );
			bw.Write( x );
			bw.Write( y );
			bw.Write( real_x );
			bw.Write( real_y );
			bw.Write( tile_id );
			bw.Write( character_name );
			bw.Write( character_index );
			bw.Write( move_speed );
			bw.Write( move_frequency );
			bw.Write( walk_anime );
			bw.Write( step_anime );
			bw.Write( direction_fix );
			bw.Write( opacity );
			bw.Write( blend_type );
			bw.Write( direction );
			bw.Write( pattern );
			bw.Write( priority_type );
			bw.Write( through );
			bw.Write( bush_depth );
			bw.Write( animation_id );
			bw.Write( balloon_id );
			bw.Write( _transparent );
			// Protected varibles don't save
		}

		public virtual void binary_read(BinaryReader br)
		{
			id = br.ReadInt32();
			x = br.ReadInt32();
			y = br.ReadInt32();
			real_x = br.ReadSingle();
			real_y = br.ReadSingle();
			tile_id = br.ReadInt32();
			character_name = br.ReadString();
			character_index = br.ReadInt32();
			move_speed = br.ReadInt32();
			move_frequency = br.ReadInt32();
			walk_anime = br.ReadBoolean();
			step_anime = br.ReadBoolean();
			direction_fix = br.ReadBoolean();
			opacity = br.ReadByte();
			blend_type = br.ReadInt32();
			direction = br.ReadInt32();
			pattern = br.ReadInt32();
			priority_type = br.ReadInt32();
			through = br.ReadBoolean();
			bush_depth = br.ReadInt32();
			animation_id = br.ReadInt32();
			balloon_id = br.ReadInt32();
			_transparent = br.ReadBoolean();
		}

		#endregion
		
		#region Custom Methods - Stairs

		/// <summary>
		/// Refreshes on_stairs from the tile now occupied; move_straight calls this after every
		/// attempt.
		/// </summary>
		internal void check_stairs()
		{
			on_stairs = (this as Game_Character).stairs_qm(0);
		}


		/// <summary>
		/// With d 0 it tests the current tile; otherwise it tests the two diagonal neighbours on
		/// the d side. For d 6 at (5,5) these are (6,4) and (6,6). Any other d gives false.
		/// </summary>
		internal bool stairs_qm( int d )
		{
			switch ( d )
			{
				case 0:
					return Globals.game_map.stairs_qm( x, y ); 
				case 2:
					return Globals.game_map.stairs_qm( x - 1, y + 1 ) || Globals.game_map.stairs_qm( x + 1, y + 1 );
				case 4:
					return Globals.game_map.stairs_qm( x - 1, y - 1 ) || Globals.game_map.stairs_qm( x - 1, y + 1 );
				case 6:
					return Globals.game_map.stairs_qm( x + 1, y - 1 ) || Globals.game_map.stairs_qm( x + 1, y + 1 );
				case 8:
					return Globals.game_map.stairs_qm( x - 1, y - 1 ) || Globals.game_map.stairs_qm( x + 1, y - 1 );
			}
			return false;
		}

		/// <summary>
		/// Runs the same checks as passable except the test of entering the destination from the
		/// opposite side. move_diag_stairs passes the diagonal target as (x, y).
		/// </summary>
		internal bool stairs_passable_qm( int x,int  y, int d )
		{ 
			// Get coordinates for passage judgment
			int x2 = Globals.game_map.round_x_with_direction( x, d );
			int y2 = Globals.game_map.round_y_with_direction( y, d );

			if ( !Globals.game_map.valid( x2, y2 ) )
			{
				return false; 
			}

			if ( through || debug_through)
			{
				return true;
			}
			if ( !map_passable( x, y, d ) )
			{
				return false;
			}
			if ( collide_with_characters( x2, y2 ) )
			{
				return false;
			}
			return true;
		}

		internal void move_diag_stairs( int d, int[] arr, bool turn_ok )
		{
			// The array holds the horizontal and vertical offsets that stair_vector builds.
			move_diag_stairs( d, arr[0], arr[1], turn_ok );
		}

		/// <summary>
		/// The offsets arrive as -1 or +1 and are turned into direction codes. At (5,5) with horz 1
		/// and vert -1, the target is (6,4) and the directions are 6 and 8. On success, x becomes 6
		/// and y becomes 4, and the drawn position is set one step back on both axes so it slides
		/// diagonally. The horizontal facing is applied whenever turn_ok is set, whether the move
		/// succeeds or not.
		/// </summary>
		internal void move_diag_stairs( int d, int horz, int vert, bool turn_ok )
		{
			int temp_x = x + horz; 
			int temp_y = y + vert;
			// Any value other than -1 maps to 6 or 2, including the 0 that stair_vector returns
			// for other directions.
			horz = ( horz == -1 ? 4 : 6 );
			vert = ( vert == -1 ? 8 : 2 );
			move_succeed = stairs_passable_qm( temp_x, temp_y, d ); 
			d = horz;
			if ( turn_ok )
			{
				set_direction( d );
			}
			if ( move_succeed )
			{
				x = Globals.game_map.round_x_with_direction( x, horz );
				y = Globals.game_map.round_y_with_direction( y, vert );
				real_x = Globals.game_map.x_with_direction( x, reverse_dir( horz ) );
				real_y = Globals.game_map.y_with_direction( y, reverse_dir( vert ) );
				increase_steps(); 
			} 
		}

		/// <summary>
		/// For left and right, the horizontal offset comes from d, and the vertical offset is up if
		/// stairs lie diagonally ahead and above, otherwise down. For up and down, the vertical
		/// offset comes from d, and the horizontal offset is left if stairs lie on the left
		/// diagonal, otherwise right. At (5,5), d 6 with stairs at (6,4) gives {1, -1}. Any other d
		/// gives {0, 0}.
		/// </summary>
		internal int[] stair_vector( int d )
		{
			int ucd = 0;
			int lcd = 0; 
			switch (d)
			{
				case 4:
				case 6:
					ucd = (d == 4 ? -1 : 1); 
					lcd = (Globals.game_map.stairs_qm(x+ucd,y-1) ? -1 : 1);
					break; 
				case 2:
				case 8:
					lcd = (d == 8 ? -1 : 1);
					ucd = (Globals.game_map.stairs_qm(x-1,y+lcd) ? -1 : 1); 
					break; 
			}

			return new int[] {ucd, lcd}; 
		}

		/// <summary>
		/// True when stairs also continue behind the character's facing. shift_y and
		/// update_anime_count use it to raise the sprite and speed up its animation.
		/// </summary>
		internal bool midstairs_qm()
		{
			return ( on_stairs && stairs_qm( reverse_dir( direction ) ) );
		}

		#endregion
		#region Method Overwrites Moved
        
		[Alias( "move_straight_no_stairs", "move_straight" )]
		internal virtual void move_straight( int d, bool turn_ok = true )
		{
			// When stairs continue in direction d, the character makes a diagonal stairs step and
			// remembers d for its followers. While on stairs, an up or down input falls back to
			// the current facing, so a character on stairs facing 6 that presses 8 walks straight
			// to the right.
			if ( on_stairs && stairs_qm( d ) )
			{
				stairs_d = d;
				move_diag_stairs( d, stair_vector( d ), turn_ok );
			}
			else
			{
				if (on_stairs && Extensions.Contains(new[] { 2, 8 }, d))
				{
					d = direction;
				}
				move_straight_no_stairs(d, turn_ok);
			}
			check_stairs();
		}

		[Alias( "move_diagonal_for_stairs", "move_diagonal" )]
		internal virtual void move_diagonal(int horz, int vert)
        
		{
			// A follower whose leader is on stairs first refreshes its own stairs flag. If it is
			// on stairs that continue in the leader's last stairs direction, it takes that same
			// stairs step.
			if (this is Game_Follower && (this as Game_Follower).preceding_character.on_stairs)
			{
                check_stairs();
				if (on_stairs && stairs_qm((this as Game_Follower).preceding_character.stairs_d))
				{
					var d = (this as Game_Follower).preceding_character.stairs_d;
					move_diag_stairs(d, stair_vector(d), true);
					stairs_d = d; 
				}
				else
                {
					move_diagonal_for_stairs(horz, vert);
				}
			}
			else
            {
				move_diagonal_for_stairs(horz, vert);
			}
		}

		[Alias("shift_y_for_stairs", "shift_y")]
		internal int shift_y
		{
			get
			{
                // screen_y subtracts this, so a character mid-stairs is raised by StairsOffset on
                // top of the normal 4 pixels.
                return shift_y_for_stairs + ( midstairs_qm() ? Scripts_Constants.StairsOffset : 0 );
			}
		}
        
		[Alias("update_anime_count_for_stairs", "update_anime_count")]
		internal void update_anime_count()
		{
			update_anime_count_for_stairs();
			if (midstairs_qm())
			{
				// Mid-stairs, the counter gains an extra CharAnimSpeed per frame.
				this.anime_count += Scripts_Constants.CharAnimSpeed;
			}
		}


		[Overwrite]
		internal bool collide_with_events(int x, int y)
		{
			// The first event returned for the tile decides the result. It blocks unless it is
			// this character, and it blocks when it has normal priority or when the mover is
			// itself an event.
			foreach (Game_Event evt in Globals.game_map.events_xy_nt(x, y))
			{
                return (this != evt && (evt.normal_priority || this is Game_Event));
			}
			return false;
		}

		internal bool collide_with_events_qm(int x, int y)
		{
			foreach (Game_Event evt in Globals.game_map.events_xy_nt(x, y))
			{
				return (this != evt && (evt.normal_priority || this is Game_Event));
			}
			return false;
		}

		internal bool collide_with_vehicles_qm(int x, int y)
		{
            // The player never collides with the boat or the ship; other characters do when a
            // vehicle stands on the tile with through off.
            return !(this is Game_Player) && ( 
                    Globals.game_map.boat.pos_nt(x,y) ||
                    Globals.game_map.ship.pos_nt(x,y) );
		}

		[Alias("pellatro_mouse_game_characterbase_update", "update")]
		internal virtual void update()
        {
            // The path step runs before the base update, so a move started here is already
            // animated in the same frame.
            if ( runpath )
            {
                run_path();
            }

            pellatro_mouse_game_characterbase_update();
		}
        
		#endregion

		#region Mouse_And_KB_Path_Control

		/// <summary>
		/// A cell's value minus 1 is the cost of the next cell to enter. A step below 1 means the
		/// target was reached (target cell 1) or no table exists, so the path is cleared. From a
		/// cell holding 4, only passable neighbours holding exactly 3 become candidates.
		/// </summary>
		internal void run_path()
		{
			if (moving)
			{
			    return;
			}
			step = map == null ? 0 : map[x, y] - 1;
			if (step < 1)
			{
				clear_path();
				return;
			}
			int start_x = this.x;
			int start_y = this.y;
			RList<int> choice = new RList<int>();
            if (map[x + 1, y] == step && passable(x, y, 6))
			{
				choice.push(6);
			}
			if (map[x, y + 1] == step && passable(x, y, 2))
			{
				choice.push(2);
			}
			// The greater-than-zero test keeps the lookup off column -1.
			if (start_x > 0 && map[x - 1, y] == step && passable(x, y, 4))
			{
				choice.push(4);
			}
			if (start_y > 0 && map[x, y - 1] == step && passable(x, y, 8))
			{
				choice.push(8);
			}
			while (choice.size > 0)
			{
				// GM.rand(choice.size) gives the index of the next direction to try. That
				// direction is removed, so each one is tried at most once, until one of them
				// changes the tile.
				int index = GM.rand(choice.size);
				int dir = choice[index];
				choice.RemoveAt(index);
				move_straight(dir);
				if (start_x != this.x || start_y != this.y)
				{
					break;
				}
			}
			// If no candidate moved the character, the path is dropped instead of retrying it
			// every frame.
			if (start_x == this.x && start_y == this.y)
			{
				clear_path();
			}
		}

		/// <summary>
		/// Negative targets are clamped to 0. The search floods from the target back to the
		/// character, and runpath is set only if it reached the start. If the start is 3 tiles from
		/// the target, it gets cost 4, and run_path then steps onto a neighbour holding 3.
		/// </summary>
		internal void find_path(int x, int y)
		{
            x = x > 0 ? x : 0;
            y = y > 0 ? y : 0;
			int sx = this.x;
			int sy = this.y;

			// Start a new search
			tx = x; // Target
			ty = y; // Target
			object[] result = setup_map(sx, sy);
			runpath = (bool) result[0];
			if (result[1] != null)
			{
				map = (Table) result[1];
			}
			if (result[2] != null)
			{
				map[sx, sy] = (int) result[2];
			}
		}

		internal void clear_path()
		{
			map = null;
			runpath = false;
		}

		/// <summary>
		/// A breadth-first flood from the target (tx, ty), numbered in rings from GM.From_To(2,
		/// 100). It returns {true, table, start cost} once the start square is taken out, and
		/// {false, null, null} otherwise.
		/// </summary>
		internal object[] setup_map(int sx, int sy)
		{

			Table cost_map = new Table(Globals.game_map.width, Globals.game_map.height);
			int count = 0;

			// Set cost of starting square to 1
			// Initialize current squares, and next squares (both empty)
			cost_map[tx, ty] = 1;
			RList<int[]> cur_squares = new RList<int[]> { new [ ] { tx, ty } }, 
						next_squares = new RList<int[]>();

			// If we can't get out of here (surrounded by events or unpassable terrain)
			if (!passable(tx, ty, 2) && !passable(tx, ty, 4) &&
			    !passable(tx, ty, 6) && !passable(tx, ty, 8) ||
			    Globals.game_map.events_xy_nt(tx, ty).Any(
					evt => evt.normal_priority && evt != this )) {

				// Try to at least recede along the path to approximate the target
				cur_squares.Clear();
				if (map_passable(tx, ty, 2)) {
					cost_map[tx, ty + 1] = 1;
					cur_squares.push(new[] {tx, ty + 1});
				}
				if (ty > 0 && map_passable(tx, ty, 8)) {
					cost_map[tx, ty - 1] = 1;
					cur_squares.push(new[] {tx, ty - 1});
				}
				if (tx > 0 && map_passable(tx, ty, 4)) {
					cost_map[tx - 1, ty] = 1;
					cur_squares.push(new[] {tx - 1, ty});
				}
				if (map_passable(tx, ty, 6)) {
					cost_map[tx + 1, ty] = 1;
					cur_squares.push(new[] {tx + 1, ty});
				}

				// Nothing could be done, try to move away from target
				if (cur_squares.size == 0)
				{
					if (tx > 0 && map_passable(tx - 1, ty, 6)) {
						cost_map[tx - 1, ty] = 1;
						cur_squares.push(new[] {tx - 1, ty});
					}
					if (map_passable(tx + 1, ty, 4)) {
						cost_map[tx + 1, ty] = 1;
						cur_squares.push(new[] {tx + 1, ty});
					}
					if (ty > 0 && map_passable(tx, ty - 1, 2)) {
						cost_map[tx, ty - 1] = 1;
						cur_squares.push(new[] {tx, ty - 1});
					}
					if (map_passable(tx, ty + 1, 8)) {
						cost_map[tx, ty + 1] = 1;
						cur_squares.push(new[] {tx, ty + 1});
					}
				}
			}

            foreach ( int i in GM.From_To( 2, 100 ) )
			{
				// Find smallest distance scored of all of squares in current squares
                if ( cur_squares[ 0] == null)
				{
					break;
				}

				step = i;
				while (cur_squares[0] != null)
				{
					// Take first square out of current squares
					int[] pos = cur_squares.shift();
					int square_x = pos[0];
					int square_y = pos[1];

					// If the position is the starting position, we're finished
					if (square_x == sx && square_y == sy)
					{
						// step - 1 equals the cost that the start square received when it was
						// marked in the previous ring.
						return new object[] {true, cost_map, step - 1};
					}

					// Turn, if there's an unoccupied, unvisited square, mark
					// it with 'step', and add it to next squares
					if (cost_map[square_x, square_y + 1] == 0 &&
						passable(square_x, square_y, 2))
					{
						cost_map[square_x, square_y + 1] = step;
						next_squares.push(new[] {square_x, square_y + 1});
					}
					if (square_x > 0 && cost_map[square_x - 1, square_y] == 0 &&
						passable(square_x, square_y, 4))
					{
						cost_map[square_x - 1, square_y] = step;
						next_squares.push(new[] {square_x - 1, square_y});
					}
					if (cost_map[square_x + 1, square_y] == 0 &&
						passable(square_x, square_y, 6))
					{
						cost_map[square_x + 1, square_y] = step;
						next_squares.push(new[] {square_x + 1, square_y});
					}
					if (square_y > 0 && cost_map[square_x, square_y - 1] == 0 &&
						passable(square_x, square_y, 8))
					{
						cost_map[square_x, square_y - 1] = step;
						next_squares.push(new[] {square_x, square_y - 1});
					}

					// Periodically run graphic update to deter "not responding"
					count++;
					if (count > 50)
					{
					    Graphics.update();
						count = 0;
					}
				}
				// The ring just filled becomes the ring to expand next, and a fresh list collects
				// the ring after it.
				cur_squares = next_squares;
				next_squares = new RList<int[]>();
			}
            return new object[ ] { false, null, null }; 
		}
        #endregion 
	}

	/// <summary>
	/// Static home of the database and the game objects, as the Ruby globals were.
	/// DataManager fills the database and creates, saves and loads the game objects.
	/// </summary>
	internal static class Globals
	{
		/// <summary>
		/// Indexed directly by database id, as Game_Actors and Game_BaseItem do.
		/// </summary>
		internal static RPG.Actor[] data_actors;
		internal static RPG.Class[] data_classes;
		internal static RPG.Skill[] data_skills;
		internal static RPG.Item[] data_items;
		internal static RPG.Weapon[] data_weapons;
		internal static RPG.Armor[] data_armors;
		internal static RPG.Enemy[] data_enemies;
		internal static RPG.Troop[] data_troops;
		internal static RPG.State[] data_states;
		internal static RPG.Animation[] data_animations;
		internal static RPG.Tileset[] data_tilesets;
		internal static RPG.CommonEvent[] data_common_events;
		internal static RPG.MapInfos[] data_mapinfos;
		internal static RPG.System data_system;
		internal static SDictionary<int, Table> data_passages;

		internal static Game_Temp game_temp;
		internal static Game_System game_system;
		internal static Game_Timer game_timer;
		internal static Game_Message game_message;
		internal static Game_Switches game_switches;
		internal static Game_Variables game_variables;
		internal static Game_SelfSwitches game_self_switches;
		internal static Game_Actors game_actors;
		internal static Game_Party game_party;
		internal static Game_Troop game_troop;
		internal static Game_Map game_map;
		internal static Game_Player game_player;

		/// <summary>
		/// Battle test and test play; both stay false in a normal run.
		/// </summary>
		internal static bool BTEST, TEST;
		/// <summary>
		/// Names of the optional scripts present; none is, so every lookup reads false.
		/// </summary>
		internal static RDictionary<string, bool> imported = new RDictionary<string, bool>();
		internal static Sprite_Mouse mouse;
	}
}
