/*
 * Draws one battle popup, such as damage text or a state or buff label, above a battler and
 * animates it. Construction checks the rule name, reads the fade and hold settings, and renders
 * the text and an optional icon into a bitmap as wide as the screen and three default lines tall.
 * It then places the sprite at the battler's screen point, shifted by the battle viewport origin.
 * Each update moves the zoom toward the target by 0.075 per frame. Once the `full` hold count runs
 * out, the sprite rises one pixel per frame and loses `fade` opacity per frame.
 */
using GenericsPlus;
using Microsoft.Xna.Framework;

namespace RGSS_XNA
{
class Sprite_Popup  :  Sprite_Base
{
	public Game_Popup.Popup_Flag flags;
	public string value;
	string rules;
	/// <summary>
	/// Opacity subtracted each frame after the hold ends.
	/// </summary>
	int fade;
	/// <summary>
	/// Frames the popup stays still; update decrements it every frame.
	/// </summary>
	int full;
	Game_Battler battler;
	float target_zoom;
	string zoom_direction;
	int hue_duration;

	//----------------//
	// Initialization //
	//----------------//
	//=============
	// * Initialize
	//=============
	public Sprite_Popup(Viewport viewport, Game_Battler battler, string value, string rules, Game_Popup.Popup_Flag flags) 
	: base(viewport) {
		initialize(viewport, battler, value, rules, flags);
	}

	//==============
	// * Initialize
	//==============
	void initialize(Viewport viewport, Game_Battler battler, string value, string rules, Game_Popup.Popup_Flag flags) {
		initialize(viewport);
		this.value = value;
		this.rules = rules;
		// Check for valid rule
		if (!YEA.BATTLE.POPUP_RULES.include_qm(this.rules)) {
			// Falling back here means the POPUP_RULES[rules] lookup in create_popup_bitmap uses
			// the default entry.
			this.rules = "DEFAULT";
		}
		fade = (int)YEA.BATTLE.POPUP_SETTINGS[":fade"];
		full = (int)YEA.BATTLE.POPUP_SETTINGS[":full"];
		this.flags = flags;
		this.battler = battler;
		create_popup_bitmap();
	}

	//--------------------//
	// Create Popup Bitmap//
	//--------------------//
	//==========
	// * Create Popup Bitmap
	//==========
	void create_popup_bitmap() {
		// As used below: [0] start zoom, [1] target zoom, [2] font size, [3] bold, [4] italic,
		// [5..7] text colour components, [8] font name list (only the first name is used).
		var RULES = YEA.BATTLE.POPUP_RULES[rules];
		var width = Graphics.width;
		// State popups get 48 extra pixels of width to fit the icon.
		if (flags.text == "state") width += 48;
		var height = Font.default_size * 3;
		var bitmap = new Bitmap(width, height);
		bitmap.font.name = ((string[])RULES[8])[0];
		var rules_0 = (float)RULES[0];
		var rules_1 = (float)RULES[1];
		var rules_2 = (float)RULES[2];
		// Critical text is 1.2 times the rule size, truncated: a size of 28 gives 33.6, drawn at
		// 33.
		var font_size = (int)(flags.text == "critical" ? rules_2 * 1.2f : rules_2);
		bitmap.font.size = font_size;
		bitmap.font.bold = (bool)RULES[3];
		bitmap.font.italic = (bool)RULES[4];
		if (flags.text == "critical") {
			var RULES_CRITICAL = YEA.BATTLE.POPUP_RULES["CRITICAL"];
			var ro5 = (float)RULES_CRITICAL[5];
			var ro6 = (float)RULES_CRITICAL[6];
			var ro7 = (float)RULES_CRITICAL[7];
			bitmap.font.out_color.set(ro5, ro6, ro7, 255);
		} else
		bitmap.font.out_color.set(0, 0, 0, 255);
		var dx = 0;
		var dy = 0;
		var dw = 0;
		// For states, the text is moved 24 px right and its box is made 24 px narrower, leaving
		// room for the icon.
		if (flags.text == "state") dx += 24;
		if (flags.text == "state") dw += 24;
		if (flags.text == "state" || flags.text == "buff") {
			int tw;
			{
				var o = bitmap.text_size(value);
				tw = o.width;
			}
			var iconset = Globals.game_temp.iconset;
			var icon_index = flag_state_icon();
			// Icon cells are 24 px with 16 per row, so index 35 is cut from x = 3*24 = 72, y =
			// 2*24 = 48.
			var srcRect = new Rect(icon_index % 16 * 24, icon_index / 16 * 24, 24, 24);
			// The icon sits 36 px left of where the centred text starts and is centred vertically.
			bitmap.blt(dx + (width - tw) / 2 - 36, (height - 24) / 2, iconset, srcRect);
		}
		bitmap.font.color.set(
			(float)RULES[5], 
			(float)RULES[6], 
			(float)RULES[7]);
		bitmap.draw_text(new Rect(dx, dy, width - dw, height), value, 1);
		
		this.bitmap = bitmap;

		var config_info = ((SceneManager.scene as Scene_Battle).spriteset.viewport1);

		x = battler.screen_x;
		// A battler that already has a popup gets a random horizontal jitter, so stacked popups do
		// not land exactly on top of each other.
		if (battler.sprite.popups.Count >= 1) x += GM.rand(4) - GM.rand(4);
		x -= config_info.ox;
		y = battler.screen_y - battler.sprite.oy/2;
		// Actors are raised by a further half sprite height.
		if (battler is Game_Actor) y -= battler.sprite.oy/2;
		y -= config_info.oy;
		// The origin is at the bitmap centre, so zooming scales around the middle.
		ox = width / 2;
		oy = height / 2;
		zoom_x = zoom_y = rules_0;
		// "no zoom" popups start at the target zoom, so update has nothing to animate.
		if (flags.text == "no zoom") zoom_x = zoom_y = rules_1;
		target_zoom = rules_1;
		// The direction is fixed once here; update only ever moves toward target_zoom.
		zoom_direction = zoom_x > target_zoom ? "down" : "up";
		z = 500;
	}

	//--------//
	// Update //
	//--------//
	// Override
	//==========
	// * Update
	//==========
	public override void update() {
		base.update();
		if (flags.text == "critical") {
			// hue_duration cycles 2→1, then 1→0, so hue_change is applied every second frame.
			if (hue_duration == 0) hue_duration = 2;
			hue_duration--;
			if (hue_duration <= 0) bitmap.hue_change = 15;
		}
		if (zoom_direction == "up") {
			// min stops growth at the target: from 0.9 toward 1.0 the zoom goes 0.975, then 1.0,
			// and stays there.
			zoom_x = new[]{zoom_x + 0.075f, target_zoom}.min();
			zoom_y = new[]{zoom_y + 0.075f, target_zoom}.min();
		} else {
			zoom_x = new[]{zoom_x - 0.075f, target_zoom}.max();
			zoom_y = new[]{zoom_y - 0.075f, target_zoom}.max();
		}
		// Rising and fading start only after the hold counter reaches zero.
		full--;
		if (full > 0) return;
		y -= 1;
		opacity -= fade;
	}

	//-----------------//
	// Popup Functions //
	//-----------------//

	//==========================================================================
	// ** Popup Functions
	//==========================================================================

	//==========
	// * Flag: State Icon
	//==========
	int flag_state_icon() {
		return flags.icon;
	}
}

}
