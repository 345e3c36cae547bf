/*
 * Detail panel for the save slot selected in a Window_FileList. It fills the screen from its
 * position to the bottom-right corner. Like the action bar, it follows the list's index; on a
 * change to a new index of zero or more it reloads that slot's header and redraws. An empty slot
 * gets a shaded box with EMPTY_TEXT. Otherwise the panel draws the slot number, play time, save
 * count, gold, location, party sprites with levels, and two columns of chosen game variables. Each
 * section skips itself when the header lacks the data it needs.
 */
using GenericsPlus;
using Microsoft.Xna.Framework;

namespace RGSS_XNA
{
class Window_FileStatus  :  Window_Base
{
	Window_FileList file_window;
	int current_index;
	GameHeader header;

	//--------------//
	// Constructors //
	//--------------//
	//==========================================================================
	// ** Window_FileStatus
	//==========================================================================

	//=============
	// * Initialize
	//=============
	public Window_FileStatus(int wx, int wy, Window_FileList window_FileList) {
		initialize(wx, wy, window_FileList);
	}

	//=============
	// * Initialize
	//=============
	void initialize(int dx, int dy, Window_FileList file_window) {
		// The size runs from the given position to the screen's right and bottom edges.
		initialize(dx, dy, Graphics.width - dx, Graphics.height - dy);
		this.file_window = file_window;
		// The current index is stored now, so the first update does not redraw the same slot
		// again.
		current_index = this.file_window.index;
		refresh();
	}

	//--------//
	// Update //
	//--------//
	// Override
	//==============
	// * Update
	//==============
	public override void update() {
		base.update();

		if (file_window.index < 0) return;
		if (current_index == file_window.index) return;
		current_index = file_window.index;
		refresh();
	}

	//---------//
	// Refresh //
	//---------//
	// Override
	//==============
	// * Refresh
	//==============
	public override void refresh() {
		contents.clear();
		reset_font_settings();
		header = DataManager.load_header(file_window.index);
		if (header == null) {
			draw_empty();
			return;
		}
		draw_save_contents();
	}

	//----------------//
	// Internal Usage //
	//----------------//
	//==========================================================================
	// ** Window_FileStatus - Internal Usage
	//==========================================================================

	//===========
	// * EmptyFile
	//===========
	void draw_empty() {
		var rect = new Rect(0, 0, contents.width, contents.height);
		
		// Fills the empty slot with black at half of translucent_alpha.
		var backcolour = new Color(0f, 0f, 0f, translucent_alpha/2);
		contents.fill_rect(rect, backcolour);
		
		var text = YEA.SAVE.EMPTY_TEXT;
		change_color(system_color);
		draw_text(rect, text, 1);
	}

	//=========
	// * SaveID
	//=========
	void draw_save_slot(int dx, int dy, int dw) {
		reset_font_settings();
		change_color(system_color);

		var text = GM.sprintf("File {0}", "");
		draw_text(dx, dy, dw, line_height, text);

		int tw;
		{
			var o = text_size(text);
			tw = o.width;
		}
		change_color(normal_color);
		// Slot numbers are shown 1-based: list index 0 is drawn as 1.
		draw_text(dx + tw, dy, dw - tw, line_height, (file_window.index + 1).ToString());
	}

	//================
	// * Playtime (s)
	//================
	void draw_save_playtime(int dx, int dy, int dw) {
		if (header.playtime_s == null) return;
		
		reset_font_settings();
		change_color(system_color);
		// Label left-aligned and value right-aligned in the same rect.
		draw_text(dx, dy, dw, line_height, YEA.SAVE.PLAYTIME, 0);
		
		change_color(normal_color);
		draw_text(dx, dy, dw, line_height, header.playtime_s, 2);
	}

	//=================
	// * Total Saves
	//=================
	void draw_save_total_saves(int dx, int dy, int dw) {
		if (header.infos == null) return;
		
		reset_font_settings();
		change_color(system_color);
		
		var text = YEA.SAVE.TOTAL_SAVE;
		draw_text(dx, dy, dw, line_height, text);
		
		int tw;
		{
			var o = text_size(text);
			tw = o.width;
		}
		change_color(normal_color);
		draw_text(dx + tw, dy, dw - tw, line_height, header.infos.save_count.ToString());
	}

	//===========
	// * Gold
	//===========
	void draw_save_gold(int dx, int dy, int dw) {
		if (header.infos == null) return;
		
		reset_font_settings();
		change_color(system_color);
		draw_text(dx, dy, dw, line_height, YEA.SAVE.TOTAL_GOLD);
		
		var text = Vocab.currency_unit;
		// The currency unit is right-aligned; the gold amount below is right-aligned in a rect
		// narrowed by the unit's width, so it ends just left of the unit.
		draw_text(dx, dy, dw, line_height, text, 2);
		
		int tw;
		{
			var o = text_size(text);
			tw = o.width;
		}
		change_color(normal_color);
		text = header.infos.gold.ToString();
		draw_text(dx, dy, dw - tw, line_height, text, 2);
	}

	//=============
	// * Location
	//=============
	void draw_save_location(int dx, int dy, int dw) {
		if (header.infos == null) return;
		
		reset_font_settings();
		change_color(system_color);
		
		draw_text(dx, dy, dw, line_height, YEA.SAVE.LOCATION);
		change_color(normal_color);
		
		int text_size1;
		{
			var o = text_size(YEA.SAVE.LOCATION);
			text_size1 = o.width;
		}
		var map_id = header.infos.map_id;
		// Map ids past the end of data_mapinfos, or with no entry, draw only the label.
		if (map_id >= Globals.data_mapinfos.Length) return;
		if (Globals.data_mapinfos[map_id] == null) return;
		var map_display_name = header.infos.map_display_name;
		// An empty display name falls back to the map's editor name.
		if (map_display_name == "") {
			map_display_name = Globals.data_mapinfos[header.infos.map_id].name;
		}
		draw_text(dx + text_size1, dy, dw - text_size1, line_height, map_display_name);
	}

	//=============
	// * Characters
	//=============
	void draw_save_characters(int dx, int dy) {
		if (header.infos == null) return;
		reset_font_settings();
		make_font_smaller();
		
		// Each slot gets an equal share of the width, and dx moves to the first slot's centre.
		// Contents 400 wide with 4 slots gives 100 px each, centred at 50, 150, 250 and 350.
		var actor_width = (contents.width - dx) / header.infos.max_battle_members;
		dx += actor_width/2;
		foreach (int battler in header.infos.battle_members_array) {
			// Zero entries are skipped without advancing dx, so the next actor moves left into
			// that slot.
			if (battler == 0) continue;
			var actor = header.infos.game_actors[battler];
			change_color(normal_color);
			draw_actor_graphic(actor, dx, dy);
			var text = actor.name;
			draw_text(dx - actor_width/2, dy, actor_width, line_height, text, 1);
			text = actor.level.ToString();
			// The level number is right-aligned on the line above the name, and Vocab.level_a is
			// right-aligned just left of it.
			draw_text(dx - actor_width/2, dy - line_height, actor_width - 4, line_height, text, 2);
			int text_width;
			{
				var o = text_size(text);
				text_width = o.width;
			}
			change_color(system_color);
			text = Vocab.level_a;
			draw_text(dx - actor_width/2, dy - line_height, actor_width - text_width - 4, line_height, text, 2);
			dx += actor_width;
		}
	}

	//=============
	// * Column 1
	//=============
	void draw_save_column1(int dx, int dy, int dw) {
		var data = YEA.SAVE.COLUMN1_VARIABLES;
		draw_column_data(data, dx, dy, dw);
	}

	//=============
	// * Column 2
	//=============
	void draw_save_column2(int dx, int dy, int dw) {
		var data = YEA.SAVE.COLUMN2_VARIABLES;
		draw_column_data(data, dx, dy, dw);
	}

	//===========
	// * Column
	//===========
	void draw_column_data(int[] data, int dx, int dy, int dw) {
		if (header.infos == null) return;
		
		reset_font_settings();
		foreach (var index in data) {
			// Variables with no name in data_system are skipped and take no line.
			if (Globals.data_system.variables[index] == null) continue;
			change_color(system_color);
			var text = Globals.data_system.variables[index];
			draw_text(dx, dy, dw, line_height, text, 0);
			// The value shown comes from the save's variables, not the running game.
			text = header.infos.variables[index].ToString();
			change_color(normal_color);
			draw_text(dx, dy, dw, line_height, text, 2);
			dy += line_height;
		}
	}
	
	//=================
	// * Save Contents
	//=================
	void draw_save_contents() {
		//                        dx                   dy          dw
		draw_save_slot           (4              , 0             , contents.width / 2 - 8);
		draw_save_playtime       (contents.width / 2 + 4, 0             , contents.width / 2 - 8);
		draw_save_total_saves    (4              , line_height   , contents.width / 2 - 8);
		draw_save_gold	  	     (contents.width / 2 + 4, line_height   , contents.width / 2 - 8);
		draw_save_location	     (4              , line_height * 2, contents.width - 8);
		draw_save_characters     (0              , line_height * 5 + line_height / 3);
		draw_save_column1        (16             , line_height * 7, contents.width / 2 - 48);
		draw_save_column2        (contents.width / 2 + 16, line_height * 7, contents.width / 2 - 48);
	}
}

}
