/*
 * Draws a battler in battle and layers enemy HP popups and gauges over the base behaviour through
 * chained wrappers. initialize runs the popup setup, then the basic setup, then gauge creation.
 * update runs the basic update, then the gauges. The basic update calls Sprite_Base.update and
 * refreshes bitmap, origin and position while use_sprite holds. It then starts effects and popups,
 * starts animations, and advances effects and popups. Effects such as appear, collapse or blink
 * are timed by effect_duration counting down one per update, with a per-type formula for opacity
 * or colour. Requests stored on the battler (animation ids, effect type, queued popups) are
 * consumed once and reset.
 */
using System;
using RPG;
using GenericsPlus;
namespace RGSS_XNA {
	internal class Sprite_Battler : Sprite_Base {
		// Instance variable definition information
		internal Game_Battler battler;
		public SpriteEffectType effect_type;
		public bool battler_visible;
		private int effect_duration;
		public RList<Sprite_Popup> popups;
		private RList<string> popup_flags;
		private Game_Battler current_active_battler;
		private Enemy_HP_Gauge_Viewport back_gauge_viewport;
		private Enemy_HP_Gauge_Viewport hp_gauge_viewport;
		// Object Initialization
		internal Sprite_Battler(Viewport viewport) : this(viewport, null) {}
		/// <summary>
		/// The base constructor runs first, then the wrapper chain that stores the battler, creates
		/// the popup lists and builds the enemy gauges.
		/// </summary>
		internal Sprite_Battler(Viewport viewport, Game_Battler enemy) : base(viewport) {initialize(viewport, enemy);}
		public void sprite_battler_initialize_abe(Viewport viewport,Game_Battler battler){
			this.battler = battler;
			battler_visible = false;
			effect_type = SpriteEffectType.none;
			effect_duration = 0;
		}
		// Object Release
		public void sprite_battler_dispose_ehpb(){
			// Disposes the current bitmap before the Sprite_Base teardown. The gauges are released
			// afterwards by dispose.
			if (bitmap != null) {
				bitmap.dispose();
			}base.dispose();
		}
		// Frame update
		public void sprite_battler_update_ehpb(){
			base.update();
			if (battler != null) {
				// Copies the battler's flag every update so Sprite_Base also skips cell sprites
				// for battlers drawn without one.
				use_sprite = battler.use_sprite;
				if (use_sprite) {
					update_bitmap();
					update_origin();
					update_position();
				}
				setup_new_effect();
				setup_new_animation();
				update_effect();
			} else {
				// Without a battler the sprite shows nothing and any running effect is dropped.
				bitmap = null;
				effect_type = SpriteEffectType.none;
			}
		}
		// Bitmap update
		public void sprite_battler_update_bitmap_abe(){
			Bitmap new_bmp = Cache.battler(battler.battler_name, battler.battler_hue);
			// Visibility is reset only when the cached bitmap changes. A dead battler starts at
			// opacity 0 so an appear effect can fade it in.
			if (bitmap != new_bmp) {
				bitmap = new_bmp;init_visibility();
			}
		}
		// Visibility initialization
		public void init_visibility(){
			battler_visible = battler.alive;
			if (!battler_visible) {opacity = 0;}
		}
		// Origin Update
		public void update_origin(){
			if (bitmap != null) {
				// Anchors the bitmap at its bottom centre, so screen_x and screen_y name the
				// battler's foot point.
				ox = bitmap.width / 2;
				oy = bitmap.height;
			}
		}
		// Update Position
		public void update_position(){
			x = battler.screen_x;
			y = battler.screen_y;
			z = battler.screen_z;
		}
		// New effect settings
		public void sprite_battler_setup_new_effect_abe(){
			// A revived battler fades in and a hidden one fades out. The battler's own request is
			// then applied and cleared. Appear sets battler_visible, so a request in the same call
			// overrides it.
			if (!battler_visible && battler.alive) {
				start_effect(SpriteEffectType.appear);
			} else if (battler_visible && battler.hidden) {
				start_effect(SpriteEffectType.disappear);
			}
			if (battler_visible && battler.sprite_effect_type != SpriteEffectType.none) {
				start_effect(battler.sprite_effect_type);
				battler.sprite_effect_type = SpriteEffectType.none;
			}
		}
		// Start effect setting
		public void start_effect(SpriteEffectType effect_type) {
			// Durations are in update frames. For boss_collapse the duration equals the bitmap
			// height, so a bitmap must be set beforehand.
			this.effect_type = effect_type;
			switch (this.effect_type) {
				case SpriteEffectType.appear:
					effect_duration = 16;
					battler_visible = true;
					break;
				case SpriteEffectType.disappear:
					effect_duration = 32;
					battler_visible = false;
					break;
				case SpriteEffectType.whiten:
					effect_duration = 16;
					battler_visible = true;
					break;
				case SpriteEffectType.blink:
					effect_duration = 20;
					battler_visible = true;
					break;
				case SpriteEffectType.collapse:
					effect_duration = 48;
					battler_visible = false;
					break;
				case SpriteEffectType.boss_collapse:
					effect_duration = bitmap.height;
					battler_visible = false;
					break;
				case SpriteEffectType.instant_collapse:
					effect_duration = 16;
					battler_visible = false;
					break;
			}
			// Every effect starts from the default look, so an interrupted effect leaves no
			// colour, opacity or offset behind.
			revert_to_normal();
		}
		// Revert to normal
		public void revert_to_normal() {
			blend_type = 0;
			color.set(0, 0, 0, 0);
			opacity = 255;
			if (bitmap != null) {ox = bitmap.width / 2;}
			// Undoes the upward shift that boss_collapse applies to the source rectangle.
			src_rect_y = 0;
			refresh_color();
		}
		// New Animation Configuration (for ACE Battle Engine)
		public void sprite_battler_setup_new_animation_ace() {
			// The id is reset to 0 after starting, so each request plays once.
			if (battler.animation_id > 0) {
				Animation animation = Globals.data_animations[battler.animation_id];
				bool mirror = battler.animation_mirror;
				start_animation(animation, mirror);
				battler.animation_id = 0;
			}
		}
		// Effect Existence Check
		public bool effect {
			get {
				return effect_type != SpriteEffectType.none;
			}
		}
		// Effect update
		public void sprite_battler_update_effect_abe() {
			// Decrements before applying the formula, so the first value uses duration minus one.
			// When the count reaches 0 the effect type returns to none.
			if (effect_duration > 0) {
				effect_duration -= 1;
				switch (effect_type) {
					case SpriteEffectType.whiten:
						update_whiten();
						break;
					case SpriteEffectType.blink:
						update_blink();
						break;
					case SpriteEffectType.appear:
						update_appear();
						break;
					case SpriteEffectType.disappear:
						update_disappear();
						break;
					case SpriteEffectType.collapse:
						update_collapse();
						break;
					case SpriteEffectType.boss_collapse:
						update_boss_collapse();
						break;
					case SpriteEffectType.instant_collapse:
						update_instant_collapse();
						break;
				}
				if (effect_duration == 0) {
					effect_type = SpriteEffectType.none;
				}
				refresh_color();
			}
		}
		// Update Effect [Whitening]
		public void update_whiten() {
			color.set(255, 255, 255, 0);
			// The first update gives alpha 128 - 1*10 = 118, then it falls by 10 per frame.
			color.alpha = 128 - (16 - effect_duration) * 10;
		}
		// Update Effect [Blink]
		public void update_blink() {
			// From 20 the counter runs 19 to 0, so the sprite is hidden for 19-15 and 9-5 and
			// shown for 14-10 and 4-0.
			opacity = effect_duration % 10 < 5 ? 255 : 0;
		}
		// Update Effect [Entry]
		public void update_appear() {
			// Rises by 16 per frame from 16, reaching 256 on the last step.
			opacity = (16 - effect_duration) * 16;
		}
		// Update Effect [Leave]
		public void update_disappear() {
			// Falls by 10 per frame from 246.
			opacity = 256 - (32 - effect_duration) * 10;
		}
		// Update Effect [Collapse]
		public void update_collapse() {
			blend_type = 1;
			color.set(255, 128, 128, 128);
			// The formula gives 256 or more while the duration is 42 or above, then falls by 7 per
			// frame.
			opacity = 256 - (42 - effect_duration) * 7;
		}
		// Update Effect [Collapse] of Boss
		public void update_boss_collapse() {
			// Opacity falls from about 120 to 0 in step with the remaining height. ox alternates
			// between centre - 2 and centre + 2 to shake, and the source rectangle moves up one
			// row each frame.
			int alp = (effect_duration * 120) / bitmap.height;
			ox = bitmap.width / 2 + (effect_duration % 2) * 4 - 2;
			blend_type = 1;
			color.set(255, 255, 255, (byte)(255-alp));
			opacity = (byte)alp;
			src_rect_y -= 1;
			// Plays the sound once every 20 frames.
			if (effect_duration % 20 == 19) {
				Sound.play_boss_collapse2();
			}
		}
		// Update Effect [Collapsing (rapid)]
		public void update_instant_collapse() {
			opacity = 0;
		}
		// Object Initialization (for Enemy HP Popups)
		[Alias("sprite_battler_initialize_abe","initialize")]
		internal void sprite_battler_initialize_ehpb(Viewport viewport, Game_Battler battler = null) {
			sprite_battler_initialize_abe(viewport, battler);
			popups = new RList<Sprite_Popup>();
			popup_flags = new RList<string>();
		}
		// Bitmap update (for Enemy HP Popups)
		[Alias("sprite_battler_update_bitmap_abe","update_bitmap")]
		internal void update_bitmap()
		{
			// Actors with an empty battler name keep their current bitmap.
			if (battler is Game_Actor && battler.battler_name == "") {return;}
			sprite_battler_update_bitmap_abe();
		}
		// New animation setting (for VXAce Battle Engine)
		[Alias("sprite_battler_setup_new_animation_abe","setup_new_animation")]
    [InverseRequire("YEA-CoreEngine")]
		internal void setup_new_animation()
		{
			sprite_battler_setup_new_animation_abe();
      if (battler.pseudo_ani_id > 0) {
        _animation = Globals.data_animations[battler.pseudo_ani_id];
        mirror = battler.animation_mirror;
        // Starts the timing-only animation from Sprite_Base, then clears the id so it runs once.
        start_pseudo_animation(_animation, mirror);
        battler.pseudo_ani_id = 0;
      }
		}
		
		// New effect setting (for Enemy HP Popups)
		[Alias("sprite_battler_setup_new_effect_abe","setup_new_effect")]
		internal void setup_new_effect()
		{
			sprite_battler_setup_new_effect_abe();
			setup_popups();
		}
    // Popup setting (for Enemy HP Popups)
    internal void setup_popups()
    {
      // Pops at most one queued popup per update, and only for battlers drawn with a sprite.
      if (!battler.use_sprite) {return;}
      if (battler.popups == null) 
			{
				battler.popups = new RList<Game_Popup>();
			}
      if (battler.popups.Count == 0) {return;}
      Game_Popup data = battler.popups.shift();
      create_new_popup(data.value, data.rules, data.flags);
    }
		// Creating new popups (for Enemy HP Popups)
		internal void create_new_popup(string value, string rules, Game_Popup.Popup_Flag flags)
		{
			if (battler == null) {return;}
			// While a weakness, resistant, immune or absorbed popup is tracked, no new popup is
			// made. The entry already taken from the battler's queue is then dropped.
			if (popup_flags.Count > 0) {return;}
			var info = YEA.BATTLE.POPUP_RULES[rules];
			// Older popups move up 24 pixels, even if the scene check below stops a new popup.
			foreach (Sprite_Popup old_popup in popups)
			{old_popup.y -= 24;}
			if (!(SceneManager.scene is Scene_Battle)) {return;}
			if ((SceneManager.scene as Scene_Battle).spriteset == null) {return;}
			Viewport viewport = (SceneManager.scene as Scene_Battle).spriteset.viewportPopups;
			var popup = new Sprite_Popup(viewport, battler, value, rules, flags);
			popups.push(popup);
			if (flags.text == "weakness"  ) {popup_flags.push("weakness"  );}
			if (flags.text == "resistant" ) {popup_flags.push("resistant" );}
			if (flags.text == "immune"    ) {popup_flags.push("immune"    );}
			if (flags.text == "absorbed"  ) {popup_flags.push("absorbed"  );}
		}
		// Frame update (for Enemy HP Popups)
		[Alias("sprite_battler_update_effect_abe","update_effect")]
		internal void update_effect()
		{
			sprite_battler_update_effect_abe();
			update_popups();
		}
		// Popup updates (for Enemy HP Popups)
		internal void update_popups()
		{
			// Updates each popup and removes those whose opacity reached 0, disposing their bitmap
			// and sprite.
			popups.RemoveAll(popup=>{
				popup.update();
				if (popup.opacity > 0) {
          return false;
        }
        popup.bitmap.dispose();
        popup.dispose();
        return true;
			});
			// The flags are cleared when no popups remain, or when the battle scene's acting
			// subject changes, so the next actor can show its own status popup.
			if (popups.Count == 0 && popup_flags.Count > 0)
			{popup_flags = new RList<string>();}
      if (!SceneManager.scene_is(typeof(Scene_Battle))) {return;}
      if (current_active_battler != (SceneManager.scene as Scene_Battle).subject) {
        current_active_battler = (SceneManager.scene as Scene_Battle).subject;
        popup_flags = new RList<string>();
      }
		}
		// Object initialization
		[Alias("sprite_battler_initialize_ehpb","initialize")]
		internal void initialize(Viewport viewport, Game_Battler battler = null)
		{
			sprite_battler_initialize_ehpb(viewport, battler);
			create_enemy_gauges();
		}
		// Object Release
		[Alias("sprite_battler_dispose_ehpb","dispose")]
		public override void dispose()
		{
			sprite_battler_dispose_ehpb();
			dispose_enemy_gauges();
		}
		// Frame update
		[Alias("sprite_battler_update_ehpb", "update")]
		public override void update()
		{
			sprite_battler_update_ehpb();
			update_enemy_gauges();
		}
		// Enemy Gauge Creation
		internal void create_enemy_gauges()
		{
			// Only enemies whose data enables show_gauge get the back and HP gauge viewports. For
			// every other battler the gauge fields stay null and the null checks below skip them.
			if (battler == null) {return;}
			if (battler is Game_Actor) {return;}
			if (!((battler as Game_Enemy).enemy.show_gauge)) {return;}
			back_gauge_viewport = new Enemy_HP_Gauge_Viewport(battler as Game_Enemy, this, ":back");
			hp_gauge_viewport   = new Enemy_HP_Gauge_Viewport(battler as Game_Enemy, this, ":hp");
		}
		// Enemy Gauge Release
		internal void dispose_enemy_gauges()
		{
			if (back_gauge_viewport != null) {back_gauge_viewport.dispose();}
			if (hp_gauge_viewport   != null) {hp_gauge_viewport.dispose();}
		}
		// Update Enemy Gauge
		internal void update_enemy_gauges()
		{
			if (back_gauge_viewport != null) {back_gauge_viewport.update();}
			if (hp_gauge_viewport   != null) {hp_gauge_viewport.update();}
		}
		// Update Enemy Gauge Value
		internal void update_enemy_gauge_value()
		{
			// Passes a changed HP value to both gauges.
			if (back_gauge_viewport != null) {back_gauge_viewport.new_hp_updates();}
			if (hp_gauge_viewport   != null) {hp_gauge_viewport.new_hp_updates();}
		}
		// New Animation Configuration (for ACE Battle Engine)
		[Alias("sprite_battler_setup_new_animation_ace","setup_new_animation")]
		internal void sprite_battler_setup_new_animation_abe() {
			sprite_battler_setup_new_animation_ace();
		// Checked after the call above, which reads battler itself.
		if (battler == null) {return;}
      if (battler.pseudo_ani_id > 0) {
        _animation = Globals.data_animations[battler.pseudo_ani_id];
        mirror = battler.animation_mirror;
        start_pseudo_animation(_animation, mirror);
        battler.pseudo_ani_id = 0;
      }
		}
	}
}
