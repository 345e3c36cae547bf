using System;
using System.Text.RegularExpressions;
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Superclass of the game's windows: skin, padding, contents, open and close animation, and the
	/// drawing helpers (text, colours from the windowskin palette, icons, faces, gauges, actors).
	/// </summary>
	class Window_Base : Window {
		bool opening, closing;

		public Window_Base() {
		}
		public Window_Base(int x, int y, int width, int height) {
			initialize(x, y, width, height);
		}
		public new void initialize(int x, int y, int width, int height) {
			base.initialize(x, y, width, height);
			windowskin = Cache.system("Window");
			update_padding();
			update_tone();
			create_contents();
			opening = closing = false;
		}

		internal int line_height { get { return 24; } }
		internal int standard_padding { get { return 12; } }
		internal virtual void update_padding() {
			padding = standard_padding;
		}
		public virtual int contents_width { get { return width - standard_padding * 2; } }
		public virtual int contents_height { get { return height - standard_padding * 2; } }
		internal int fitting_height(int line_number) {
			return line_number * line_height + standard_padding * 2;
		}
		/// <summary>
		/// A new contents bitmap sized to contents_width by contents_height, at least 1 by 1.
		/// </summary>
		internal void create_contents() {
			if (contents != null) {
				contents.dispose();
			}
			contents = new Bitmap(Math.Max(1, contents_width), Math.Max(1, contents_height));
		}

		public override void update() {
			base.update();
			update_tone();
			// Openness moves 48 a frame, so opening or closing takes six frames.
			if (opening) {
				openness += 48;
				if (is_open) opening = false;
			}
			if (closing) {
				openness -= 48;
				if (is_close) closing = false;
			}
		}
		/// <summary>
		/// The skin is retinted only when the party's window tone differs from the one in use.
		/// </summary>
		internal void update_tone() {
			Tone t = Globals.game_system.window_tone;
			if (tone == null || !((IEquatable<Tone>)t).Equals(tone)) {
				tone = t;
			}
		}
		internal virtual Window_Base open() {
			if (!is_open) opening = true;
			closing = false;
			return this;
		}
		internal virtual Window_Base close() {
			if (!is_close) closing = true;
			opening = false;
			return this;
		}
		internal virtual Window_Base show() {
			visible = true;
			return this;
		}
		internal virtual Window_Base hide() {
			visible = false;
			return this;
		}
		internal Window_Base activate() {
			active = true;
			return this;
		}
		internal Window_Base deactivate() {
			active = false;
			return this;
		}

		//--------------------------------------------------------------------------
		// Colours: text colour n is the pixel at (64 + n % 8 * 8, 96 + n / 8 * 8) of the windowskin.
		//--------------------------------------------------------------------------
		internal static Color text_color(int n) { return Colour.text_colour(n); }
		internal static Color normal_color { get { return text_color(0); } }
		internal static Color system_color { get { return text_color(16); } }
		internal static Color crisis_color { get { return text_color(17); } }
		internal static Color knockout_color { get { return text_color(18); } }
		internal static Color gauge_back_color { get { return text_color(19); } }
		internal static Color hp_gauge_color1 { get { return text_color(20); } }
		internal static Color hp_gauge_color2 { get { return text_color(21); } }
		internal static Color mp_gauge_color1 { get { return text_color(22); } }
		internal static Color mp_gauge_color2 { get { return text_color(23); } }
		internal static Color mp_cost_color { get { return text_color(23); } }
		internal static Color power_up_color { get { return text_color(24); } }
		internal static Color power_down_color { get { return text_color(25); } }
		internal static Color tp_gauge_color1 { get { return text_color(28); } }
		internal static Color tp_gauge_color2 { get { return text_color(29); } }
		internal static Color tp_cost_color { get { return text_color(29); } }
		/// <summary>
		/// Background of a member picked for a formation swap.
		/// </summary>
		internal static Color pending_color { get { return Cache.system("Window").get_pixel(80, 80); } }
		internal int translucent_alpha { get { return 160; } }
		internal Color hp_color(Game_Battler actor) {
			if (actor.hp == 0) return knockout_color;
			if (actor.hp < actor.mhp / 4) return crisis_color;
			return normal_color;
		}
		internal Color mp_color(Game_Battler actor) {
			return actor.mp < actor.mmp / 4 ? crisis_color : normal_color;
		}
		internal Color tp_color(Game_Battler actor) {
			return normal_color;
		}
		internal Color param_change_color(float change) {
			if (change > 0) return power_up_color;
			if (change < 0) return power_down_color;
			return normal_color;
		}
		/// <summary>
		/// Sets the font colour; disabled text is drawn at translucent_alpha.
		/// </summary>
		internal void change_color(Color color, bool enabled = true) {
			contents.font.color.set(color);
			contents.font.color.alpha = enabled ? 255 : translucent_alpha;
		}

		//--------------------------------------------------------------------------
		// Text
		//--------------------------------------------------------------------------
		internal void draw_text(int x, int y, int width, int height, string text, int align = 0) {
			contents.draw_text(new Rect(x, y, width, height), text ?? "", align);
		}
		internal void draw_text(int x, int y, int width, int height, int value, int align = 0) {
			draw_text(x, y, width, height, value.ToString(), align);
		}
		internal void draw_text(Rect rect, string text, int align = 0) {
			contents.draw_text(rect, text ?? "", align);
		}
		/// <summary>
		/// (rect, text[, align]) or (x, y, width, height, text[, align]), as Bitmap.draw_text takes them.
		/// </summary>
		internal void draw_text(params object[] args) {
			contents.draw_text(args);
		}
		internal TextSize text_size(string str) {
			return contents.text_size(str);
		}
		internal void reset_font_settings() {
			change_color(normal_color);
			contents.font.size = Font.default_size;
			contents.font.bold = Font.default_bold;
			contents.font.italic = Font.default_italic;
		}
		internal void make_font_bigger() {
			if (contents.font.size <= 64) contents.font.size += 8;
		}
		internal void make_font_smaller() {
			if (contents.font.size >= 16) contents.font.size -= 8;
		}

		/// <summary>
		/// Where draw_text_ex draws the next character: x, y, the x a new line starts at, and the
		/// current line's height.
		/// </summary>
		internal class TextPos {
			internal int x, y, new_x, height;
		}
		const char ESC = '\x1b';
		/// <summary>
		/// Draws text with escape codes: \C[n] colour, \I[n] icon, \{ \} font size, and those that
		/// convert_escape_characters replaces.
		/// </summary>
		internal void draw_text_ex(int x, int y, string text) {
			reset_font_settings();
			text = convert_escape_characters(text);
			TextPos pos = new TextPos { x = x, y = y, new_x = x, height = calc_line_height(text) };
			while (text.Length > 0) {
				string c = text.Substring(0, 1);
				text = text.Substring(1);
				process_character(c, ref text, pos);
			}
		}
		/// <summary>
		/// Marks each backslash as an escape (a doubled one stays a backslash), then puts in
		/// \V[n] variable n, \N[n] actor n's name, \P[n] party member n's name, \G the currency unit.
		/// </summary>
		internal virtual string convert_escape_characters(string text) {
			string result = (text ?? "").Replace('\\', ESC);
			result = result.Replace(new string(ESC, 2), "\\");
			for (int i = 0; i < 2; i++) {
				result = Regex.Replace(result, ESC + @"V\[(\d+)\]", m => Globals.game_variables[int.Parse(m.Groups[1].Value)].ToString(), RegexOptions.IgnoreCase);
			}
			result = Regex.Replace(result, ESC + @"N\[(\d+)\]", m => actor_name(int.Parse(m.Groups[1].Value)), RegexOptions.IgnoreCase);
			result = Regex.Replace(result, ESC + @"P\[(\d+)\]", m => party_member_name(int.Parse(m.Groups[1].Value)), RegexOptions.IgnoreCase);
			result = Regex.Replace(result, ESC + "G", m => Vocab.currency_unit, RegexOptions.IgnoreCase);
			return result;
		}
		internal string actor_name(int n) {
			Game_Actor actor = n >= 1 && n < Globals.data_actors.Length ? Globals.game_actors[n] : null;
			return actor != null ? actor.name : "";
		}
		internal string party_member_name(int n) {
			var members = Globals.game_party.members;
			return n >= 1 && n <= members.Count ? members[n - 1].name : "";
		}
		internal virtual void process_character(string c, ref string text, TextPos pos) {
			switch (c) {
				case "\n": process_new_line(ref text, pos); break;
				case "\f": process_new_page(ref text, pos); break;
				case "\x1b": process_escape_character(obtain_escape_code(ref text), ref text, pos); break;
				default: process_normal_character(c, pos); break;
			}
		}
		internal virtual void process_normal_character(string c, TextPos pos) {
			int text_width = text_size(c).width;
			draw_text(pos.x, pos.y, text_width * 2, pos.height, c);
			pos.x += text_width;
		}
		internal virtual void process_new_line(ref string text, TextPos pos) {
			pos.x = pos.new_x;
			pos.y += pos.height;
			pos.height = calc_line_height(text);
		}
		/// <summary>
		/// A form feed starts a new page only where pages exist (the message window); here it is
		/// skipped.
		/// </summary>
		internal virtual void process_new_page(ref string text, TextPos pos) {
		}
		internal string obtain_escape_code(ref string text) {
			Match m = Regex.Match(text, @"^([\$\.\|\^!><\{\}\\]|[A-Z]+)", RegexOptions.IgnoreCase);
			text = text.Substring(m.Length);
			return m.Value;
		}
		/// <summary>
		/// The number in a following [n], or 0 without one.
		/// </summary>
		internal int obtain_escape_param(ref string text) {
			Match m = Regex.Match(text, @"^\[(\d+)\]");
			if (!m.Success) return 0;
			text = text.Substring(m.Length);
			return int.Parse(m.Groups[1].Value);
		}
		internal virtual void process_escape_character(string code, ref string text, TextPos pos) {
			switch (code.ToUpper()) {
				case "C": change_color(text_color(obtain_escape_param(ref text))); break;
				case "I": process_draw_icon(obtain_escape_param(ref text), pos); break;
				case "{": make_font_bigger(); break;
				case "}": make_font_smaller(); break;
			}
		}
		internal virtual void process_draw_icon(int icon_index, TextPos pos) {
			draw_icon(icon_index, pos.x, pos.y);
			pos.x += 24;
		}
		/// <summary>
		/// Height of the first line of text: the line height or the largest font size that its \{
		/// and \} reach.
		/// </summary>
		internal int calc_line_height(string text, bool restore_font_size = true) {
			int result = Math.Max(line_height, contents.font.size);
			int last_font_size = contents.font.size;
			int eol = text.IndexOf('\n');
			string line = eol < 0 ? text : text.Substring(0, eol);
			foreach (Match m in Regex.Matches(line, ESC + @"[\{\}]")) {
				if (m.Value[1] == '{') make_font_bigger(); else make_font_smaller();
				result = Math.Max(result, contents.font.size);
			}
			if (restore_font_size) contents.font.size = last_font_size;
			return result;
		}

		//--------------------------------------------------------------------------
		// Graphics
		//--------------------------------------------------------------------------
		/// <summary>
		/// Draws a 24-pixel icon from the Iconset, 16 icons a row.
		/// </summary>
		internal void draw_icon(int icon_index, int x, int y, bool enabled = true) {
			Bitmap bitmap = Cache.system("Iconset");
			Rect rect = new Rect(icon_index % 16 * 24, icon_index / 16 * 24, 24, 24);
			contents.blt(x, y, bitmap, rect, (byte)(enabled ? 255 : translucent_alpha));
		}
		/// <summary>
		/// Draws a 96-pixel face; face sheets hold four faces a row.
		/// </summary>
		public virtual void draw_face(string face_name, int face_index, int dx, int dy, bool enabled = true) {
			Bitmap bitmap = Cache.face(face_name);
			Rect rect = new Rect(face_index % 4 * 96, face_index / 4 * 96, 96, 96);
			contents.blt(dx, dy, bitmap, rect, (byte)(enabled ? 255 : translucent_alpha));
			bitmap.dispose();
		}
		/// <summary>
		/// Draws a character's first standing frame with its feet at (x, y). A sheet whose name holds
		/// '$' after an optional '!' is one character (3 x 4 frames); others hold eight.
		/// </summary>
		internal void draw_character(string character_name, int character_index, int x, int y) {
			if (string.IsNullOrEmpty(character_name)) return;
			Bitmap bitmap = Cache.character(character_name);
			bool single = Regex.IsMatch(character_name, @"^!?\$");
			int cw = bitmap.width / (single ? 3 : 12);
			int ch = bitmap.height / (single ? 4 : 8);
			int n = character_index;
			Rect src_rect = new Rect((n % 4 * 3 + 1) * cw, (n / 4 * 4) * ch, cw, ch);
			contents.blt(x - cw / 2, y - ch, bitmap, src_rect);
		}
		/// <summary>
		/// A 6-pixel gauge at the bottom of the line: background, then the filled part from color1
		/// to color2.
		/// </summary>
		internal void draw_gauge(int x, int y, int width, float rate, Color color1, Color color2) {
			int fill_w = (int)(width * rate);
			int gauge_y = y + line_height - 8;
			contents.fill_rect(x, gauge_y, width, 6, gauge_back_color);
			if (fill_w > 0) contents.gradient_fill_rect(x, gauge_y, fill_w, 6, color1, color2);
		}
		internal void draw_actor_graphic(Game_Actor actor, int x, int y) {
			draw_character(actor.character_name, actor.character_index, x, y);
		}
		internal void draw_actor_face(Game_Actor actor, int x, int y, bool enabled = true) {
			draw_face(actor.face_name, actor.face_index, x, y, enabled);
		}
		public virtual void draw_actor_name(Game_Actor actor, int dx, int dy, int dw = 112) {
			change_color(hp_color(actor));
			draw_text(dx, dy, dw, line_height, actor.name);
		}
		internal void draw_actor_class(Game_Actor actor, int x, int y, int width = 112) {
			change_color(normal_color);
			draw_text(x, y, width, line_height, actor.@class.name);
		}
		internal void draw_actor_nickname(Game_Actor actor, int x, int y, int width = 180) {
			change_color(normal_color);
			draw_text(x, y, width, line_height, actor.nickname);
		}
		internal void draw_actor_level(Game_Actor actor, int x, int y) {
			change_color(system_color);
			draw_text(x, y, 32, line_height, Vocab.level_a);
			change_color(normal_color);
			draw_text(x + 32, y, 24, line_height, actor.level, 2);
		}
		/// <summary>
		/// State icons, then buff icons, as many as fit in width.
		/// </summary>
		internal void draw_actor_icons(Game_Battler actor, int x, int y, int width = 96) {
			RList<int> icons = actor.state_icons;
			icons.AddRange(actor.buff_icons);
			for (int i = 0; i < Math.Min(icons.Count, width / 24); i++) {
				draw_icon(icons[i], x + 24 * i, y);
			}
		}
		/// <summary>
		/// current / max right-aligned in width; narrower than 96 shows current only.
		/// </summary>
		internal virtual void draw_current_and_max_values(int dx, int dy, int dw, int current, int max, Color color1, Color color2) {
			change_color(color1);
			int xr = dx + dw;
			if (dw < 96) {
				draw_text(xr - 40, dy, 42, line_height, current, 2);
			} else {
				draw_text(xr - 92, dy, 42, line_height, current, 2);
				change_color(color2);
				draw_text(xr - 52, dy, 12, line_height, "/", 2);
				draw_text(xr - 42, dy, 42, line_height, max, 2);
			}
		}
		public virtual void draw_actor_hp(Game_Actor actor, int dx, int dy, int width = 124) {
			draw_gauge(dx, dy, width, actor.hp_rate, hp_gauge_color1, hp_gauge_color2);
			change_color(system_color);
			draw_text(dx, dy, 30, line_height, Vocab.hp_a);
			draw_current_and_max_values(dx, dy, width, actor.hp, actor.mhp, hp_color(actor), normal_color);
		}
		public virtual void draw_actor_mp(Game_Actor actor, int dx, int dy, int width = 124) {
			draw_gauge(dx, dy, width, actor.mp_rate, mp_gauge_color1, mp_gauge_color2);
			change_color(system_color);
			draw_text(dx, dy, 30, line_height, Vocab.mp_a);
			draw_current_and_max_values(dx, dy, width, actor.mp, actor.mmp, mp_color(actor), normal_color);
		}
		internal virtual void draw_actor_tp(Game_Actor actor, int dx, int dy, int width = 124) {
			draw_gauge(dx, dy, width, actor.tp_rate, tp_gauge_color1, tp_gauge_color2);
			change_color(system_color);
			draw_text(dx, dy, 30, line_height, Vocab.tp_a);
			change_color(tp_color(actor));
			draw_text(dx + width - 42, dy, 42, line_height, (int)actor.tp, 2);
		}
		/// <summary>
		/// Name, level and icons in the left column; class, HP and MP 120 pixels to the right.
		/// </summary>
		internal void draw_actor_simple_status(Game_Actor actor, int x, int y) {
			draw_actor_name(actor, x, y);
			draw_actor_level(actor, x, y + line_height * 1);
			draw_actor_icons(actor, x, y + line_height * 2);
			draw_actor_class(actor, x + 120, y);
			draw_actor_hp(actor, x + 120, y + line_height * 1);
			draw_actor_mp(actor, x + 120, y + line_height * 2);
		}
		internal void draw_actor_param(Game_Actor actor, int x, int y, int param_id) {
			change_color(system_color);
			draw_text(x, y, 120, line_height, Vocab.param(param_id));
			change_color(normal_color);
			draw_text(x + 120, y, 36, line_height, actor.param(param_id), 2);
		}
		/// <summary>
		/// Icon and name; nothing for no item.
		/// </summary>
		internal void draw_item_name(BaseItem item, int x, int y, bool enabled = true, int width = 172) {
			if (item == null) return;
			draw_icon(item.icon_index, x, y, enabled);
			change_color(normal_color, enabled);
			draw_text(x + 24, y, width, line_height, item.name);
		}
		/// <summary>
		/// The value right-aligned left of its unit, the unit in the system colour.
		/// </summary>
		internal void draw_currency_value(int value, string unit, int x, int y, int width) {
			int cx = text_size(unit).width;
			change_color(normal_color);
			draw_text(x, y, width - cx - 2, line_height, value, 2);
			change_color(system_color);
			draw_text(x, y, width, line_height, unit, 2);
		}
	}
}
