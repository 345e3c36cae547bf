using System;

namespace RGSS_XNA
{
	/// <summary>
	/// Character table under the name edit window: ten columns by nine rows a page; the last two
	/// cells change the page and confirm. C adds the character (or pages, or confirms), B deletes
	/// one, A jumps to the confirm cell.
	/// </summary>
	class Window_NameInput : Window_Selectable {
		// Each page holds 88 characters, row by row; cell 88 changes the page, cell 89 confirms.
		static readonly string[] LATIN = {
			"ABCDEabcde" + "FGHIJfghij" + "KLMNOklmno" + "PQRSTpqrst" + "UVWXYuvwxy" +
			"Z[]^_z{}|~" + "01234!#$%&" + "56789()*+-" + "/=@<>:; ",
			"ÁÉÍÓÚáéíóú" + "ÀÈÌÒÙàèìòù" + "ÂÊÎÔÛâêîôû" + "ÄËÏÖÜäëïöü" + "ĀĒĪŌŪāēīōū" +
			"ÃÅÆÇÐãåæçð" + "ÑÕØŠŴñõøšŵ" + "ÝŶŸŽÞýÿŷžþ" + "ĲŒĳœß«» ",
		};
		static readonly string[] JAPAN = {
			"あいうえおがぎぐげご" + "かきくけこざじずぜぞ" + "さしすせそだぢづでど" + "たちつてとばびぶべぼ" +
			"なにぬねのぱぴぷぺぽ" + "はひふへほぁぃぅぇぉ" + "まみむめもっゃゅょゎ" + "やゆよわんー～・＝☆" + "らりるれろゔを　",
			"アイウエオガギグゲゴ" + "カキクケコザジズゼゾ" + "サシスセソダヂヅデド" + "タチツテトバビブベボ" +
			"ナニヌネノパピプペポ" + "ハヒフヘホァィゥェォ" + "マミムメモッャュョヮ" + "ヤユヨワンー～・＝☆" + "ラリルレロヴヲ　",
		};
		Window_NameEdit edit_window;
		int page;

		internal Window_NameInput(Window_NameEdit edit_window) {
			initialize(edit_window.x, edit_window.y + edit_window.height + 8, edit_window.width, fitting_height(9));
			this.edit_window = edit_window;
			page = 0;
			refresh();
			select(0);
			activate();
		}
		internal string[] table { get { return Globals.game_system.japanese ? JAPAN : LATIN; } }
		/// <summary>
		/// The character under the cursor; "" on the page and confirm cells.
		/// </summary>
		internal string character { get { return index < 88 ? table[page].Substring(index, 1) : ""; } }
		internal bool is_page_change { get { return index == 88; } }
		internal bool is_ok { get { return index == 89; } }
		internal override int col_max { get { return 10; } }
		internal override int item_max { get { return 90; } }
		/// <summary>
		/// 32-pixel cells with a 16-pixel gap between the two blocks of five columns.
		/// </summary>
		internal override Rect item_rect(int index) {
			return new Rect(index % 10 * 32 + index % 10 / 5 * 16, index / 10 * line_height, 32, line_height);
		}
		internal override void draw_item(int index) {
			change_color(normal_color);
			string label = index < 88 ? table[page].Substring(index, 1) : index == 88 ? (Globals.game_system.japanese ? "切替" : "Page") : (Globals.game_system.japanese ? "決定" : "OK");
			draw_text(item_rect(index), label, 1);
		}
		// Moves wrap on a fresh press: down and up across the nine rows, right and left within a row.
		internal override void cursor_down(bool wrap) {
			if (index < 80 || wrap) select((index + 10) % 90);
		}
		internal override void cursor_up(bool wrap) {
			if (index >= 10 || wrap) select((index + 80) % 90);
		}
		internal override void cursor_right(bool wrap) {
			if (index % 10 < 9) select(index + 1);
			else if (wrap) select(index - 9);
		}
		internal override void cursor_left(bool wrap) {
			if (index % 10 > 0) select(index - 1);
			else if (wrap) select(index + 9);
		}
		internal override void cursor_pagedown() {
			page = (page + 1) % table.Length;
			refresh();
		}
		internal override void cursor_pageup() {
			page = (page + table.Length - 1) % table.Length;
			refresh();
		}
		internal override void process_cursor_move() {
			int last_page = page;
			base.process_cursor_move();
			if (page != last_page) Sound.play_cursor();
		}
		internal override void process_handling() {
			if (!is_open || !active) return;
			if (Input.trigger(Command.A)) process_jump();
			if (Input.repeat(Command.B)) process_back();
			if (Input.trigger(Command.C)) process_ok();
		}
		internal void process_jump() {
			if (index != 89) {
				select(89);
				Sound.play_cursor();
			}
		}
		internal void process_back() {
			if (edit_window.back()) Sound.play_cancel();
		}
		internal override void process_ok() {
			if (character != "") {
				on_name_add();
			} else if (is_page_change) {
				Sound.play_ok();
				cursor_pagedown();
			} else if (is_ok) {
				on_name_ok();
			}
		}
		internal void on_name_add() {
			if (edit_window.add(character)) Sound.play_ok();
			else Sound.play_buzzer();
		}
		/// <summary>
		/// An empty name falls back to the default one; otherwise the :ok handler ends the input.
		/// </summary>
		internal void on_name_ok() {
			if (edit_window.name == "") {
				if (edit_window.restore_default()) Sound.play_ok();
				else Sound.play_buzzer();
			} else {
				Sound.play_ok();
				call_ok_handler();
			}
		}
	}
}
