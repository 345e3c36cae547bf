using System.Linq;
using System;
using RPG;
using GenericsPlus;
namespace RGSS_XNA
{
	class Spriteset_Weather
	{
		internal string type; // Type: none, rain, storm, snow
		internal int ox; // Map display position X
		internal int oy; // Map display position Y
		private float _power; // Weather effect strength
		private Viewport viewport; // Viewport
		private RList<Sprite> sprites; // Sprite
		private Bitmap rain_bitmap; // Rain Bitmap
		private Bitmap storm_bitmap; // Storm Bitmap
		private Bitmap snow_bitmap; // Snow Bitmap
		// Object Initialization
		internal Spriteset_Weather(Viewport viewport) {initialize(viewport);}
		public void initialize(){initialize(null);}
		public void initialize(Viewport viewport) {
			this.viewport = viewport;
			init_members();
			create_rain_bitmap();
			create_storm_bitmap();
			create_snow_bitmap();
		}
		public void init_members() {
			type = "none";
			ox = 0;
			oy = 0;
			_power = 0;
			sprites = new RList<Sprite>();
		}
		// Object Release
		public void dispose() {
			sprites.each(sprite=>{sprite.dispose();});
			rain_bitmap.dispose();
			storm_bitmap.dispose();
			snow_bitmap.dispose();
		}
		// Color of particle
		internal Color particle_color1 {get {return new Color(255, 255, 255, 192);}}
		internal Color particle_color2 {get {return new Color(255, 255, 255, 96);}}
		// Rain bitmap creation
		public void create_rain_bitmap() {
			// The rain streak is 7x42 pixels, one pixel wide, each 6-pixel run one column further
			// left than the run above, so it leans the same way the sprite drifts.
			rain_bitmap = new Bitmap(7, 42);
			7.Times(i=>{
				rain_bitmap.fill_rect(6 - i, i * 6, 1, 6, particle_color1);
			});
		}
		// Storm bitmap creation
		public void create_storm_bitmap() {
			// The storm streak is 34x64 pixels, three pixels wide and slanting left as it goes
			// down: row pair i starts at column 33 - i, so i = 0 covers columns 31..33 and i = 31
			// covers columns 0..2.
			storm_bitmap = new Bitmap(34, 64);
			32.Times(i=>{
				storm_bitmap.fill_rect(33 - i, i * 2, 1, 2, particle_color2);
				storm_bitmap.fill_rect(32 - i, i * 2, 1, 2, particle_color1);
				storm_bitmap.fill_rect(31 - i, i * 2, 1, 2, particle_color2);
			});
		}
		// Snow bitmap creation
		public void create_snow_bitmap(){
			// The snowflake is two overlapping 6x6 rectangles in the faint colour, forming a
			// rounded blob, with a brighter 2x2-ish core drawn over it.
			snow_bitmap = new Bitmap(6, 6);
			snow_bitmap.fill_rect(0, 1, 6, 4, particle_color2);
			snow_bitmap.fill_rect(1, 0, 4, 6, particle_color2);
			snow_bitmap.fill_rect(1, 2, 4, 2, particle_color1);
			snow_bitmap.fill_rect(2, 1, 2, 4, particle_color1);
		}
		// Weather strength setting
		internal float power {
			// Growing or shrinking happens right here: a negative count makes Times do nothing, so
			// only one of these two lines acts. For example, power 4 gives 40 sprites, and
			// dropping to power 2 pops and disposes 20 of them.
			set {
				_power = value;
				(sprite_max - sprites.Count).Times(add_sprite);
				(sprites.Count - sprite_max).Times(remove_sprite);
			}
		}
		// Time of maximum sprite
		internal int sprite_max {
			// Particle count is ten per unit of power, truncated, so power 0 leaves no sprites at
			// all.
			get {
				return (int)(_power * 10);}
		}
		// Add sprite
		public void add_sprite() {
			// New sprites start fully transparent so that the first update_sprite call sees
			// opacity below 64 and places them at a random spot.
			Sprite sprite = new Sprite(viewport);
			sprite.opacity = 0;
			sprites.push(sprite);
		}
		// Remove sprite
		public void remove_sprite() {
			Sprite sprite = sprites.pop();
			if (sprite != null) {sprite.dispose();}
		}
		// Frame update
		public void update() {
			update_screen();
			sprites.each(sprite=>{
				update_sprite(sprite);
			});
		}
		// Update Screen
		public void update_screen() {
			// The tone darkens the whole viewport by six per unit of power, so power 9 darkens by
			// 54 on each channel. It is reapplied every frame, even when type is "none".
			viewport.tone.set(-dimness, -dimness, -dimness);
		}
		// Darkness
		internal int dimness {
			get {
				return (int)(_power * 6);}
		}
		// Update sprite
		public void update_sprite(Sprite sprite) {
			// The sprite origin follows the map display position, and create_new_particle adds the
			// same offset. A particle therefore stays fixed on screen while the map scrolls, until
			// it is respawned.
			sprite.ox = ox;
			sprite.oy = oy;
			switch (type) {
				case "rain":
					update_sprite_rain(sprite);
					break;
				case "storm":
					update_sprite_storm(sprite);
					break;
				case "snow":
					update_sprite_snow(sprite);
					break;
			}
			// Opacity falls by 12 per frame, so a particle lasts roughly 8 to 16 frames before it
			// respawns. Respawning also catches freshly added sprites, and with type "none" every
			// sprite respawns each frame.
			if (sprite.opacity < 64) {
				create_new_particle(sprite);
			}
		}
		// Update sprite with rain
		public void update_sprite_rain(Sprite sprite) {
			sprite.bitmap = rain_bitmap;
			sprite.x -= 1;
			sprite.y += 6;
			sprite.opacity -= 12;
		}
		// Update Sprite (in case of storm)
		public void update_sprite_storm(Sprite sprite) {
			sprite.bitmap = storm_bitmap;
			sprite.x -= 3;
			sprite.y += 6;
			sprite.opacity -= 12;
		}
		// Update the sprite (in case of snow)
		public void update_sprite_snow(Sprite sprite){
			sprite.bitmap = snow_bitmap;
			sprite.x -= 1;
			sprite.y += 3;
			sprite.opacity -= 12;
		}
		// Making new particles
		public void create_new_particle(Sprite sprite) {
			// The spawn area extends 100 pixels to the left and 200 pixels above the screen, so
			// particles drifting down and to the left fill the screen edges as well.
			sprite.x = GM.rand(Graphics.width + 100) - 100 + ox;
			sprite.y = GM.rand(Graphics.height + 200) - 200 + oy;
			// The starting opacity is 160 to 255, which always stays above the respawn threshold
			// of 64.
			sprite.opacity = (byte)(160 + GM.rand(96));
		}
	}
}
