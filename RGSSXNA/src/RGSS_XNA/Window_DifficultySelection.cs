using System;
using System.Drawing;
using RGSS_XNA;
using RPG;

namespace RGSS_XNA
{
	/// <summary>
	/// Four-option difficulty bar; each symbol must match a handler set by Scene_Difficulty.
	/// </summary>
	class Window_DifficultySelection : Window_HorzCommand
	{
		public Window_DifficultySelection() {
			initialize();
		}
		/// <summary>
		/// Object initialization
		/// </summary>
		internal void initialize() {
			initialize(0, 0);
		}
		/// <summary>
		/// Get Window Width
		/// </summary>
		internal override int window_width {
			get {
				
				// Half the screen width plus 20 pixels, matching the name window above it.
				return Graphics.width / 2 +20;
			}
		}
		/// <summary>
		/// Get Number of Columns
		/// </summary>
		internal override int col_max {
			get {
				return 4;
			}
		}
		/// <summary>
		/// set up command list
		/// </summary>
		internal override void make_command_list() {

			add_command(TODDDIFFICULTY.EASYT, ":easy");
			add_command(TODDDIFFICULTY.NORMALT, ":normal");
			add_command(TODDDIFFICULTY.HEROICT, ":heroic");
			add_command(TODDDIFFICULTY.HARDT, ":hard");

		}

	}
}
