/*
 * Battle status bar that shows the battle members side by side in equal columns, one column per
 * max_battle_members slot. Each column holds the face, name, action icon, state icons, an HP gauge
 * and TP and/or MP gauges. The window keeps a snapshot of the party. Each update compares it with
 * the current battle members and redraws everything when they differ. A second, row-based layout
 * (a name/icon area plus a 220 px gauge area) is also provided through the basic/gauge area
 * methods.
 */
using System;
using GenericsPlus;
using Microsoft.Xna.Framework;

namespace RGSS_XNA
{
class Window_BattleStatus  :  Window_Selectable
{
	/// <summary>
	/// The party list as of the last redraw; update compares it with the live list.
	/// </summary>
	GenericsPlus.RList<Game_Battler> party;

	[Overwrite]
	internal void initialize() {
		initialize(0, 0, window_width, window_height);
		openness = 0;
		// A clone is stored, so later membership changes show up as differences rather than being
		// mirrored.
		party = Globals.game_party.battle_members.clone();
	}
	
	[Overwrite]
	internal override int col_max {
		get {
			// One column per possible slot, even if fewer members are present.
			return Globals.game_party.max_battle_members;
		}
	}
	
	internal GenericsPlus.RList<Game_Battler> battle_members {
		get {
			return Globals.game_party.battle_members;
		}
	}
	
	internal override Game_Actor actor {
		get {
			// The `as` cast gives null for members that are not Game_Actor.
			return battle_members[index] as Game_Actor;
		}
	}
	[Overwrite]
	//==============
	// * Update
	//==============
	public override void update() {
		base.update();
		// When CompareByItems reports that the lists match, nothing is redrawn.
		if (party.CompareByItems(Globals.game_party.battle_members)) return;
		party = Globals.game_party.battle_members;
		refresh();
	}
	//==============
	// * Draw Item
	//==============
	[Overwrite]
	internal override void draw_item(int index) {
		// The slot is cleared first, so a member that is not an actor leaves an empty column.
		clear_item(index);
		var actor = battle_members[index] as Game_Actor;
		var rect = item_rect(index);
		if (actor == null) return;
		draw_actor_face(actor, rect.x + 2, rect.y + 2, actor.alive);
		draw_actor_name(actor, rect.x, rect.y, rect.width - 8);
		draw_actor_action(actor, rect.x, rect.y);
		draw_actor_icons(actor, rect.x, line_height, rect.width);
		// Pushes the HP gauge 11 px below the third line.
		var gauge_dy = 11;
		// The gauges use a 16-point font, which also sets ascender_offset inside
		// draw_actor_hp/mp/tp.
		contents.font.size = 16;
		draw_actor_hp(actor, rect.x + 2, line_height * 2 + gauge_dy, rect.width - 4);
		// When both are shown, the width is split. For a 100 px column, TP gets 48 px (49 with the
		// core flag), and MP gets 100 - 50 - 2 = 48 px starting at x + 50.
		if (draw_tp_qm(actor) && draw_mp_qm(actor)) {
			var width = rect.width / 2 - 2;
			if (Globals.imported[@"YEA-CoreEngine"]) width++;
			draw_actor_tp(actor, rect.x + 2, line_height * 3, width);
			width = rect.width - rect.width / 2 - 2;
			draw_actor_mp(actor, rect.x + rect.width / 2, line_height * 3, width);
		} else if (draw_tp_qm(actor) && !draw_mp_qm(actor)) {
			draw_actor_tp(actor, rect.x + 2, line_height * 3, rect.width - 4);
		} else {
			draw_actor_mp(actor, rect.x + 2, line_height * 3, rect.width - 4);
		}
	}
	[Overwrite]
	internal override Rect item_rect(int index) {
		Rect result = new Rect();
		// Equal columns: with contents_width 392 and 4 slots, each is 98 px wide and slot 2 starts
		// at x 196.
		result.width = contents_width / Globals.game_party.max_battle_members;
		result.height = contents_height;
		result.x = index * result.width;
		result.y = 0;
		return result;
	}
	//--------------//
	// Drawing Face //
	//--------------//
	// Overwrite
	//==============
	// * Draw Face
	//==============
	[Overwrite]
	public override void draw_face(string face_name, int face_index, int dx, int dy, bool enabled = true) {
		var bitmap = Cache.face(face_name);
		// nx centres the crop inside the 96 px face cell. For an 80 px column, (96 - 80 + 1) / 2 =
		// 8, and nw = min(76, 92) = 76. For columns 95 px and wider, nx is 0.
		var nx = new[]{(96 - item_rect(0).width + 1) / 2, 0}.max();
		// Faces sit 4 per row in 96 px cells; the crop starts 2 px below the cell's top.
		var ny = face_index / 4 * 96 + 2;
		var nw = new[]{item_rect(0).width - 4, 92}.min();
		// Center
		var rect = new Rect(face_index % 4 * 96 + nx, ny, nw, 92);
		// Faces of actors that are not alive are drawn at translucent_alpha.
		contents.blt(dx, dy, bitmap, rect, (byte)(enabled ? 255 : translucent_alpha));
		bitmap.dispose();
	}
	//======================
	// * Draw Actor Name
	//======================
	// Overwrite
	[Overwrite]
	public override void draw_actor_name(Game_Actor actor, int dx, int dy, int dw = 112) {
		reset_font_settings();
		contents.font.size = 20;
		change_color(hp_color(actor));
		// The name starts 24 px right, leaving room for the action icon drawn at the column's
		// corner.
		draw_text(dx + 24, dy, dw - 24, line_height, actor.name);
	}
	//=======================
	// * Draw Actor Action
	//=======================
	internal void draw_actor_action(Game_Actor actor, int dx, int dy) {
		draw_icon(action_icon(actor), dx, dy);
	}
	//================
	// * Action Icon
	//================
	internal int action_icon(Game_Actor actor) {
		// A placeholder icon is used when there is no action or the action has no item.
		if (actor.current_action == null) return Icon.no_action();
		if (actor.current_action.item == null) return Icon.no_action();
		return actor.current_action.item.icon_index;
	}
	//=======================
	// * Draw Actor TP
	//=======================
	internal virtual bool draw_tp_qm(Game_Actor actor) {
		return actor.draw_tp_qm();
	}
	//=======================
	// * Draw Actor MP
	//=======================
	internal virtual bool draw_mp_qm(Game_Actor actor) {
		return actor.draw_mp_qm();
	}
	//=======================
	// * Current & Max Data
	//=======================
	// Overwrite
	//======================================
	// * * Draw Current and Max Values
	//======================================
	[Overwrite]
	internal override void draw_current_and_max_values(int dx, int dy, int dw, int current, int max, Color color1, Color color2) {
		change_color(color1);
		// Only the current value is drawn, right-aligned; max and color2 are not used.
		draw_text(dx, dy, dw, line_height, current.ToString(), 2);
	}
	//================
	// * Draw Actor HP
	//================
	// Overwrite
	//============
	// * Draw Actor HP
	//============
	[Overwrite]
	public override void draw_actor_hp(Game_Actor actor, int dx, int dy, int width = 124) {
		draw_gauge(dx, dy, width, actor.hp_rate, Window_Base.hp_gauge_color1, Window_Base.hp_gauge_color2);
		change_color(Window_Base.system_color);
		// This lowers the smaller text to line up with the gauge: with default_size 24 and size
		// 16, the offset is (24 - 16) / 2 + 1 = 5 px.
		var ascender_offset = (Font.default_size - contents.font.size)/2 + 1;
		draw_text(dx + 2, dy + ascender_offset, 30, line_height, Vocab.hp_a);
		draw_current_and_max_values(dx, dy + ascender_offset, width, actor.hp, actor.mhp, hp_color(actor), Window_Base.normal_color);
	}
	
	//================
	// * Draw Actor MP
	//================
	// Overwrite
	//============
	// * Draw Actor MP
	//============
	[Overwrite]
	public override void draw_actor_mp(Game_Actor actor, int dx, int dy, int width = 124) {
		draw_gauge(dx, dy, width, actor.mp_rate, Window_Base.mp_gauge_color1, Window_Base.mp_gauge_color2);
		change_color(Window_Base.system_color);
		var ascender_offset = (Font.default_size - contents.font.size)/2 + 1;
		draw_text(dx + 2, dy + ascender_offset, 30, line_height, Vocab.mp_a);
		draw_current_and_max_values(dx, dy + ascender_offset, width, actor.mp, actor.mmp, mp_color(actor), Window_Base.normal_color);
	}
	
	//================
	// * Draw Actor TP
	//================
	// Overwrite
	//============
	// * Draw Actor TP
	//============
	[Overwrite]
	internal override void draw_actor_tp(Game_Actor actor, int dx, int dy, int width = 124) {
			draw_gauge(dx, dy, width, actor.tp_rate, Window_Base.tp_gauge_color1, Window_Base.tp_gauge_color2);
			change_color(Window_Base.system_color);
			var ascender_offset = (Font.default_size - contents.font.size)/2 + 1;
			draw_text(dx + 2, dy + ascender_offset, 30, line_height, Vocab.tp_a);
			change_color(tp_color(actor));
		// TP is truncated to an integer and right-aligned in the gauge's last 42 px.
		draw_text(dx + width - 42, dy + ascender_offset, 42, line_height, (int)actor.tp, 2);
	}

	//----------------//
	// Voiding Method //
	//----------------//
	//=========
	// * Initialize
	//=========
	internal Window_BattleStatus() {
		initialize();
	}
	
	//===========
	// * Initialize Overwrote YEA-BattleEngine
	//===========
	public void initialize_overwritten_from_file_Yanfly_Battle_Engine() {
		initialize(0, 0, window_width, window_height);
		refresh();
		openness = 0;
	}
	
	//===============
	// * Window Width
	//===============
	internal virtual int window_width {
		get {
			// Leaves 128 px, the width of the party and actor command windows.
			return Graphics.width - 128;
		}
	}
	
	//===============
	// * Window Height
	//===============
	internal int window_height {
		get {
			return fitting_height(visible_line_number);
		}
	}
	
	//==================
	// * Visible Line Number
	//==================
	internal int visible_line_number {
		get {
			return 4;
		}
	}
	
	//========================
	// * Battle Member Length
	//========================
	internal override int item_max {
		get {
			// Counts the members actually present, while col_max counts every slot, so trailing
			// columns can stay empty.
			return Globals.game_party.battle_members.Count;
		}
	}
	
	//============
	// * Refresh
	//============
	public override void refresh() {
		contents.clear();
		draw_all_items();
	}	
	//==============
	// * Draw Item
	//==============
	internal void draw_item_overwritten_from_file_Yanfly_Battle_Engine(int index) {
		var actor = (Game_Actor)Globals.game_party.battle_members[index];
		draw_basic_area (basic_area_rect(index), actor);
		draw_gauge_area (gauge_area_rect(index), actor);
	}
	//=====================
	// * Basic Area Rect
	//=====================
	internal Rect basic_area_rect(int index) {
		var rect = item_rect_for_text(index);
		// The name/icon area is the text rect minus the 220 px gauge area and a 10 px gap.
		rect.width -= gauge_area_width + 10;
		return rect;
	}
	//=====================
	// * Gauge Area Rect
	//=====================
	internal Rect gauge_area_rect(int index) {
		var rect = item_rect_for_text(index);
		// The gauge area is the rightmost 220 px of the row.
		rect.x += rect.width - gauge_area_width;
		rect.width = gauge_area_width;
		return rect;
	}
	//=====================
	// * Gauge Area Width
	//=====================
	internal int gauge_area_width {
		get {
			return 220;
		}
	}
	//=====================
	// * Draw Basic Area
	//=====================
	public void draw_basic_area(Rect rect, Game_Actor actor) {
		draw_actor_name(actor, rect.x, rect.y, 100);
		draw_actor_icons(actor, rect.x + 104, rect.y, rect.width - 104);
	}
	//=====================
	// * Draw Gauge Area
	//=====================
	public void draw_gauge_area(Rect rect, Game_Actor actor) {
		// opt_display_tp decides between the three-gauge and two-gauge layouts.
		if (Globals.data_system.opt_display_tp) {
			draw_gauge_area_with_tp(rect, actor);
		} else {
			draw_gauge_area_without_tp(rect, actor);
		}
	}
	//==============================
	// * Draw Gauge Area With TP
	//==============================
	public void draw_gauge_area_with_tp(Rect rect, Game_Actor actor) {
		// HP at 0 (72 px), MP at 82 (64 px) and TP at 156 (64 px) fill exactly 220 px.
		draw_actor_hp(actor, rect.x, rect.y, 72);
		draw_actor_mp(actor, rect.x + 82, rect.y, 64);
		draw_actor_tp(actor, rect.x + 156, rect.y, 64);
	}
	//===================================
	// * Draw Gauge Area Without TP
	//===================================
	public void draw_gauge_area_without_tp(Rect rect, Game_Actor actor) {
		// HP at 0 (134 px) and MP at 144 (76 px) fill exactly 220 px.
		draw_actor_hp(actor, rect.x, rect.y, 134);
		draw_actor_mp(actor, rect.x + 144, rect.y, 76);
	}
}

}
