/*
 * Plays a database animation on top of a sprite. start_animation clears any previous animation,
 * then sets the rate and duration, loads two shared cell bitmaps, creates up to 16 hidden cell
 * sprites and fixes the origin, in that order. Each update decrements ani_duration, and every
 * ani_rate updates it draws the next frame's cells and runs that frame's timings. When the count
 * reaches zero, end_animation releases everything. A static reference count lets several sprites
 * share one animation bitmap. Two static checker lists stop a screen-wide animation (position 3)
 * from being drawn or heard twice when several sprites start it together.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using RPG;
using GenericsPlus;
namespace RGSS_XNA {
	internal class Sprite_Base : Sprite {
		// Definition of instance variable
		internal static RList<Animation> ani_checker = new RList<Animation>();
		/// <summary>
		/// Holds screen-wide animations that already own a set of cell sprites, so a second sprite
		/// starting the same one creates none and the picture is drawn once.
		/// </summary>
		internal static RList<Animation> ani_spr_checker = new RList<Animation>();
		/// <summary>
		/// Counts how many running animations hold each cached animation bitmap. dispose_animation
		/// disposes a bitmap only when its count drops to zero.
		/// </summary>
		internal static Dictionary<Bitmap, int> _reference_count = new Dictionary<Bitmap, int>();
		
		protected bool use_sprite;
    private int ani_duration = 0;
    protected Animation _animation = null;
    private bool ani_mirror;
    private int ani_rate;
    private string animation1_name;
    private int animation1_hue;
    private string animation2_name;
    private int animation2_hue;
    private Bitmap ani_bitmap1;
    private Bitmap ani_bitmap2;
    private RList<Sprite> ani_sprites;
    private bool ani_duplicated;
    private int ani_ox;
    private int ani_oy;
		public Sprite_Base() {initialize();}
		public Sprite_Base(Viewport viewport) : base(viewport) {
			initialize(); initialize(viewport);
		}
		protected void initialize() {
			// While true, make_animation_sprites creates cell sprites. Subclasses copy the
			// battler's flag into it.
			use_sprite = true;
			ani_duration = 0;
		}
		public override void dispose() {
			base.dispose();
			dispose_animation();
		}
		public override void update() {
			base.update();
			update_animation();
			// The checkers are cleared after update_animation, so duplicates are only detected
			// among animations started between two updates.
			ani_checker.Clear();
			ani_spr_checker.Clear();
		}
		// Animation presence check
		internal bool animation {
			get {
				return _animation != null;}
		}
		// Animation start settings
		public void start_animation(Animation animation) {
			start_animation(animation, false);
		}
		public void start_animation(Animation animation, bool mirror) {
			dispose_animation();
			_animation = animation;
			if (_animation != null) {
				ani_mirror = mirror;
				set_animation_rate();
				// The +1 makes the first update land on a multiple of the rate. For example, with
				// frame_max 10 and rate 4 the duration is 41, the first update brings it to 40 and
				// draws frame 0, and frame 9 is drawn at 4.
				ani_duration = _animation.frame_max * ani_rate + 1;
				load_animation_bitmap();
				make_animation_sprites();
				set_animation_origin();
			}
		}
		public void set_animation_rate_overwritten_from_file_Yanfly_s_Core_Engine() {
			ani_rate = 4;
		}
		// Animation bitmap loading
		public void load_animation_bitmap() {
			animation1_name = _animation.animation1_name;
			animation1_hue  = _animation.animation1_hue;
			animation2_name = _animation.animation2_name;
			animation2_hue  = _animation.animation2_hue;
			// Every call raises both counts, so it must be matched by exactly one
			// dispose_animation.
			ani_bitmap1 = Cache.animation(animation1_name, animation1_hue);
			ani_bitmap2 = Cache.animation(animation2_name, animation2_hue);
			if (_reference_count.ContainsKey(ani_bitmap1))
				_reference_count[ani_bitmap1] += 1;
			else _reference_count[ani_bitmap1] = 1;
			if (_reference_count.ContainsKey(ani_bitmap2))
				_reference_count[ani_bitmap2] += 1;
			else _reference_count[ani_bitmap2] = 1;
			Graphics.frame_reset();
		}
		// Animation Sprite Creation
		public void make_animation_sprites() {
			ani_sprites = new RList<Sprite>();
			if (use_sprite && !ani_spr_checker.Contains(_animation)) {
				// One hidden sprite per row of a frame's cell_data. Sprite i always draws cell i.
				16.Times(i=>{
					Sprite sprite = new Sprite(viewport);
					sprite.visible = false;
					ani_sprites.push(sprite);
				});
				if (_animation.position == 3)
					ani_spr_checker.push(_animation);
			}
			// Duplicate means another sprite already started this screen-wide animation before the
			// checkers were last cleared.
			ani_duplicated = ani_checker.Contains(_animation);
			if (!ani_duplicated && _animation.position == 3)
				ani_checker.push(_animation);
		}
		// Animation origin setting
		public void set_animation_origin() {
			// Position 3 centres on the viewport, or on the screen when there is no viewport.
			// Other positions start from the sprite's centre: x 100, ox 24 and width 48 give
			// ani_ox 100. Position 0 then moves up half the height and position 2 moves down half
			// the height.
			if (_animation.position == 3) {
				if (viewport == null) {
					ani_ox = Graphics.width / 2;
					ani_oy = Graphics.height / 2;
				} else {
					ani_ox = viewport.rect.Width / 2;
					ani_oy = viewport.rect.Height / 2;
				}
			} else {
				ani_ox = x - ox + width / 2;
				ani_oy = y - oy + height / 2;
				if (_animation.position == 0)
					ani_oy -= height / 2;
				else if (_animation.position == 2)
					ani_oy += height / 2;
			}
		}
		// Animation Release
		public void dispose_animation() {
			if (ani_bitmap1!=null) {
				_reference_count[ani_bitmap1] -= 1;
				if (_reference_count[ani_bitmap1] == 0)
					ani_bitmap1.dispose();
			}
			if (ani_bitmap2!=null) {
				_reference_count[ani_bitmap2] -= 1;
				if (_reference_count[ani_bitmap2] == 0)
					ani_bitmap2.dispose();
			}
			// _animation is only cleared here when a sprite list exists. Pseudo animations create
			// an empty list for this.
			if (ani_sprites!=null) {
				ani_sprites.each(sprite=>{sprite.dispose();});
				ani_sprites = null;
				_animation = null;
			}
			ani_bitmap1 = null;
			ani_bitmap2 = null;
		}
		// Frame update
		public void update_animation() {
			if (!animation) return;
			ani_duration -= 1;
			if (ani_duration % ani_rate == 0) {
				if (ani_duration > 0) {
					int frame_index = _animation.frame_max;
					// Converts the remaining duration back to a frame. With frame_max 10 and rate
					// 4, duration 36 gives 10 - 39/4 = 1.
					frame_index -= (ani_duration + ani_rate - 1) / ani_rate;
					animation_set_sprites(_animation.frames[frame_index]);
					_animation.timings.each(timing=>{
						if (timing.frame == frame_index)
							animation_process_timing(timing);
					});
				} else end_animation();
			}
		}
		// Animation termination
		internal virtual void end_animation() {dispose_animation();}

		// Animation sprite setting
		public void animation_set_sprites(Frame frame) {
			Table cell_data = frame.cell_data;
			// cell_data columns are 0 pattern, 1 x, 2 y, 3 zoom percent, 4 angle, 5 mirror flag, 6
			// opacity and 7 blend type. A negative pattern hides the cell.
			ani_sprites.Each_with_index((sprite, i)=>{
				if (sprite == null) {return;}
				int pattern = cell_data[i, 0];
				if (pattern < 0) {
					sprite.visible = false;
					return;
				}
				sprite.bitmap = pattern < 100 ? ani_bitmap1 : ani_bitmap2;
				sprite.visible = true;
				// Patterns 0-99 use the first bitmap and 100 and up use the second, laid out five
				// 192-pixel cells per row. Pattern 107 takes the second bitmap at (384, 192).
				sprite.src_rect_set(pattern % 5 * 192, (pattern % 100) / 5 * 192, 192, 192);
				// Mirroring flips the x offset, the rotation and the flip flag.
				if (ani_mirror) {
					sprite.x = ani_ox - cell_data[i, 1];
					sprite.y = ani_oy + cell_data[i, 2];
					sprite.angle = 360 - cell_data[i, 4];
					sprite.mirror = (cell_data[i, 5] == 0);
				} else {
					sprite.x = ani_ox + cell_data[i, 1];
					sprite.y = ani_oy + cell_data[i, 2];
					sprite.angle = cell_data[i, 4];
					sprite.mirror = (cell_data[i, 5] == 1);
				}
				// Stacks the cells above the host sprite in cell order.
				sprite.z = z + 3 + i;
				sprite.ox = 96;
				sprite.oy = 96;
				sprite.zoom_x = cell_data[i, 3] / 100.0f;
				sprite.zoom_y = cell_data[i, 3] / 100.0f;
				// Scales the cell's opacity by the host's. A cell at 255 on a host at 128 gives
				// 128.
				sprite.opacity = (byte)(cell_data[i, 6] * (opacity / 255.0f));
				sprite.blend_type = cell_data[i, 7];
			});
		}
		// Animation Timing Processing
		public void animation_process_timing(Timing timing) {
			// Duplicates stay silent so a shared screen-wide animation plays its sound once.
			if (!ani_duplicated) timing.se.play();
			switch (timing.flash_scope) {
				case 1:
					// flash_duration counts animation frames, so it is multiplied by ani_rate to
					// get update frames.
					flash(timing.flash_color, timing.flash_duration * ani_rate);
					break;
				case 2:
					if (viewport!=null && !ani_duplicated)
						viewport.flash(timing.flash_color,timing.flash_duration*ani_rate);
					break;
				case 3:
					flash(null, timing.flash_duration*ani_rate);
					break;
			}
		}
		// Start pseudo-animation setting
		internal void start_pseudo_animation(Animation animation, bool mirror=false) {
			dispose_animation();
			this._animation = animation;
			// Runs the timing and duration without bitmaps or cell sprites. The empty list lets
			// frames and timings proceed while nothing is drawn.
			if (this.animation) {
				ani_mirror = mirror;
				set_animation_rate();
				ani_duration = _animation.frame_max*ani_rate+1;
				ani_sprites = new RList<Sprite>();
			}
		}
		// Animation Rate Setting
		[Overwrite]
		internal void set_animation_rate() {
			// ani_rate must be positive, because update_animation takes the duration modulo it.
			ani_rate = YEA.CORE.ANIMATION_RATE;
		}
		// Start pseudo-animation setting
		internal void start_pseudo_animation_overwritten(Animation animation, bool mirror=false) {
			// Same steps as start_pseudo_animation.
			dispose_animation();
			this._animation = animation;
			if (this.animation) {
				ani_mirror = mirror;
				set_animation_rate();
				ani_duration = _animation.frame_max*ani_rate+1;
				ani_sprites = new RList<Sprite>();
			}
		}
	}
}
