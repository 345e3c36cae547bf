/*
 * Holds the state of one pending message window: lines of text, face, window background and
 * position, choice list, number-input and item-choice targets, and scroll settings. Callers fill
 * it through add and new_page. The busy check reports whether any text, choices, number input or
 * item choice is still pending, and clear resets the content. All of this state except choice_proc
 * can be written to and read back from a binary stream.
 */
using System;
using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
	public class Game_Message : IBinarizable
	{
		public RList<string> texts;
		public static int MAX_LINE = 4;
		public string face_name = "";
		public int face_index;
		public int background;
		public int position;
		internal Action<int> choice_proc;
		public RList<string> choices;
		public int choice_cancel_type;
		public int num_input_variable_id;
		public int num_input_digits_max;
		public int item_choice_variable_id;
		public bool scroll_mode;
		public int scroll_speed;
		public bool scroll_no_fast;
		public bool visible;
		/// <summary>
		/// visible is set after clear because clear leaves it untouched, so a new instance starts
		/// hidden.
		/// </summary>
		public Game_Message()
		{
			clear();
			visible = false;
		}
		/// <summary>
		/// Resets content and input settings to their defaults, with position 2 and scroll speed 2;
		/// visible keeps whatever value it had.
		/// </summary>
		public void clear()
		{
			texts = new RList<string>();
			face_name = "";
			face_index = 0;
			background = 0;
			position = 2;
			choice_cancel_type = 0;
			choice_proc = null;
			num_input_variable_id = 0;
			num_input_digits_max = 0;

			choices = new RList<string>();
			choice_cancel_type = 0;
			choice_proc = null;
			num_input_variable_id = 0;
			num_input_digits_max = 0;
			item_choice_variable_id = 0;
			scroll_mode = false;
			scroll_speed = 2;
			scroll_no_fast = false;
		}
		public void add(string text)
		{
			texts.push(text);
		}	
		internal bool has_text
		{
			get { return this.texts.Count > 0; }
		}
		internal bool choice
		{
			get { return (this.choices.Count > 0); }
		}
		internal bool num_input
		{
			get { return (this.num_input_variable_id > 0); }
		}
		internal bool item_choice
		{
			get { return (this.item_choice_variable_id > 0); }
		}
		/// <summary>
		/// True while any text, choice list, number input target or item choice target is still
		/// pending.
		/// </summary>
		internal bool busy
		{
			get { return (this.has_text || this.choice || this.num_input || this.item_choice); }
		}
		/// <summary>
		/// Marks a page break by appending a form feed to the last line, so ["a"] becomes ["a" plus
		/// form feed]; with no lines it does nothing.
		/// </summary>
		public void new_page()
		{
			if (this.texts.Count > 0)
			{
				this.texts[texts.Count - 1] += "\f";
			}
		}
		/// <summary>
		/// Appends a newline after every line, so ["a","b"] gives "a", newline, "b", newline, and
		/// an empty list gives an empty string.
		/// </summary>
		internal string all_text
		{
			get
			{
				string text = "";
				foreach (string tx in texts)
				{
					text += tx + "\n";
				}
				return text;
			}
		}
		#region save / load
		/// <summary>
		/// Fields are read in exactly the order binary_write writes them, so changing one method
		/// without the other misreads saved data. choice_proc is not stored, so after loading it
		/// keeps whatever value it held before.
		/// </summary>
		public void binary_read(BinaryReader br)
		{
			br.Read(ref this.texts);
			br.Read(ref this.choices);
			this.face_name = br.ReadString();
			this.face_index = br.ReadInt32();
			this.background = br.ReadInt32();
			this.position = br.ReadInt32();
			this.choice_cancel_type = br.ReadInt32();
			this.num_input_variable_id = br.ReadInt32();
			this.num_input_digits_max = br.ReadInt32();
			this.item_choice_variable_id = br.ReadInt32();
			this.scroll_mode = br.ReadBoolean();
			this.scroll_speed = br.ReadInt32();
			this.scroll_no_fast = br.ReadBoolean();
			this.visible = br.ReadBoolean();
		}
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(this.texts);
			bw.Write(this.choices);
			bw.Write(this.face_name);
			bw.Write(this.face_index);
			bw.Write(this.background);
			bw.Write(this.position);
			bw.Write(this.choice_cancel_type);
			bw.Write(this.num_input_variable_id);
			bw.Write(this.num_input_digits_max);
			bw.Write(this.item_choice_variable_id);
			bw.Write(this.scroll_mode);
			bw.Write(this.scroll_speed);
			bw.Write(this.scroll_no_fast);
			bw.Write(this.visible);
		}
		#endregion
	}
}
