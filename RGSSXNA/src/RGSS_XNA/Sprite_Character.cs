/*
 * Shows a map character as either a tileset tile or a frame from a character sheet. The bitmap is
 * chosen again only when the tile id, name or index differs from the last values seen. Each update
 * copies position, opacity, blending, bush depth and visibility from the character. The sprite
 * starts the character's animation and balloon icon when their ids become positive, and clears
 * those ids on the character when they end, so each request is used once. Construction calls
 * update at once, so the sprite is fully set before it is first drawn.
 */
using System.Linq;
using System;
using RPG;
using GenericsPlus;
namespace RGSS_XNA {
	internal class Sprite_Character : Sprite_Base {
		// Instance variable definition information
		internal Game_CharacterBase character;
		private int balloon_duration;
		private int tile_id;
		private string character_name;
		private int character_index;
		private int cw;
		private int ch;
		private int balloon_id;
		private Sprite balloon_sprite;
		// Object Initialization
		internal Sprite_Character(Viewport viewport, Game_CharacterBase character) : base(viewport) {
			initialize(character);
		}
		protected void initialize(Game_CharacterBase character) {
			this.character = character;
			balloon_duration = 0;
			// Calls update right away so the bitmap and position are set at construction.
			update();
		}
		// Object Release
		public override void dispose() {
			// Ending the animation and balloon resets the character's ids, so a new sprite for the
			// same character won't replay them.
			end_animation();
			end_balloon();
			base.dispose();
		}
		// Frame update
		public override void update() {
			base.update();
			update_bitmap();
			update_src_rect();
			update_position();
			update_other();
			update_balloon();
			setup_new_effect();
		}
		// Tileset Bitmap Acquisition
		internal Bitmap tileset_bitmap(int tile_id) {
			// Every 256 tile ids use the next tileset name starting at slot 5. Ids 0-255 use slot
			// 5 and ids 256-511 use slot 6.
			return Cache.tileset(Globals.game_map.tileset.tileset_names[5 + tile_id / 256]);
		}
		// Update Bitmap
		public void update_bitmap() {
			if (graphic_changed) {
				tile_id = character.tile_id;
				character_name = character.character_name;
				character_index = character.character_index;
				if (tile_id > 0) {
					set_tile_bitmap();
				} else {
					set_character_bitmap();
				}
			}
		}
		// Graphic change check
		internal bool graphic_changed {
			get {
				return tile_id != character.tile_id ||
						   character_name != character.character_name ||
							 character_index != character.character_index;
			}
		}
		// Tile Bitmap Setting
		public void set_tile_bitmap() {
			// Each 128-tile half of a sheet is 8 tiles wide, and halves sit side by side. Tile 130
			// gives sx = (1*8 + 2)*32 = 320 and sy = 0. Tile 10 gives (64, 32).
			int sx = (tile_id / 128 % 2 * 8 + tile_id % 8) * 32;
			int sy = (tile_id % 256 / 8 % 16) * 32;
			bitmap = tileset_bitmap(tile_id);
			src_rect_set(sx, sy, 32, 32);
			ox = 16;
			oy = 32;
		}
		// Setting of character bitmap
		public void set_character_bitmap() {
			bitmap = Cache.character(character_name);
			// A name whose first two characters match the pattern and include '_' is a single
			// character laid out 3 patterns by 4 directions. Otherwise the sheet holds 4×2
			// characters, 12 by 8 cells. A 96-pixel-wide single sheet gives cw 32.
			string sign = character_name.scan_one("/^[\\!_.]./");
			if (sign != null && sign.Contains('_')) {
				cw = bitmap.width / 3;
				ch = bitmap.height / 4;
			} else {
				cw = bitmap.width / 12;
				ch = bitmap.height / 8;
			}
			ox = cw / 2;
			oy = ch;
		}
		// Ss_rect update
		public void update_src_rect() {
			if (tile_id == 0) {
				int index = character.character_index;
				// Pattern 3 maps to 1, giving the walk cycle 0, 1, 2, 1.
				int pattern = character.pattern < 3 ? character.pattern : 1;
				int sx = (index % 4 * 3 + pattern) * cw;
				// Directions 2, 4, 6 and 8 select rows 0 to 3. Index 5, pattern 2, direction 6
				// gives column 5 and row 6.
				int sy = (index / 4 * 4 + (character.direction - 2) / 2) * ch;
				src_rect_set(sx, sy, cw, ch);
			}
		}
		// Update Position
		public void update_position() {
			x = character.screen_x;
			y = character.screen_y;
			z = character.screen_z;
		}
		// Other updates
		public void update_other() {
			opacity = character.opacity;
			blend_type = character.blend_type;
			bush_depth = character.bush_depth;
			visible = !character.transparent;
		}
		// New effect configuration
		public void setup_new_effect() {
			// A new animation starts only when none is running.
			if (!animation && character.animation_id > 0) {
				Animation animation = Globals.data_animations[character.animation_id];
				start_animation(animation);
			}
			if (balloon_sprite == null && character.balloon_id > 0) {
				balloon_id = character.balloon_id;
				start_balloon();
			}
		}

		// Animation termination
		internal override void end_animation() {
			base.end_animation();
			// Clears the request so setup_new_effect doesn't start it again.
			character.animation_id = 0;
		}
		
		// Balloon balloon settings
		public void start_balloon() {
			dispose_balloon();
			// 8*8 + 12 = 76 update frames: eight icon frames of 8 updates each plus the wait.
			balloon_duration = balloon_speed * 8 + balloon_wait;
			balloon_sprite = new Sprite(viewport);
			balloon_sprite.bitmap = Cache.system("Balloon");
			balloon_sprite.ox = 16;
			balloon_sprite.oy = 32;
			// Positions and crops the icon at once, using duration 75.
			update_balloon();
		}
		// Balloon Balloon Release
		public void dispose_balloon() {
			if (balloon_sprite != null) {
				balloon_sprite.dispose();
				balloon_sprite = null;
			}
		}
		// Balloon Balloon Update
		public void update_balloon() {
			if (balloon_duration > 0) {
				balloon_duration -= 1;
				if (balloon_duration > 0) {
					balloon_sprite.x = x;
					// Places the icon above the character's top edge and over nearby sprites.
					balloon_sprite.y = y - height;
					balloon_sprite.z = z + 200;
					int sx = balloon_frame_index * 32;
					// Each balloon id has its own row, starting with id 1 at the top.
					int sy = (balloon_id-1) * 32;
					balloon_sprite.src_rect_set(sx, sy, 32, 32);
				} else {
					end_balloon();
				}
			}
		}
		// Balloo balloon termination
		public void end_balloon() {
			dispose_balloon();
			character.balloon_id = 0;
		}

		internal int balloon_speed {get {return 8;}}
		internal int balloon_wait {get {return 12;}}
		/// <summary>
		/// With duration 75 to 68 the index is 0, and it advances every 8 updates. From 19 down to
		/// 1 the index stays at 7, because the max with 0 holds the last frame through the wait.
		/// </summary>
		internal int balloon_frame_index {get {return 7 - Math.Max((balloon_duration - balloon_wait) / balloon_speed, 0);}}
	}
}
