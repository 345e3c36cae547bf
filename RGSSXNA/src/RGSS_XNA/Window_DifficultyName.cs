/*
 * Shows the difficulty heading text in a one-line window whose width, half the screen plus 20,
 * matches the selection window's width.
 */
using System;
using System.Drawing;
using RGSS_XNA;

namespace RGSS_XNA
{
	class Window_DifficultyName : Window_Base
	{
		public Window_DifficultyName() {
			initialize();
		}
		/// <summary>
		/// Object Initialization
		/// </summary>
		internal void initialize() {
			initialize(0, 0, window_width(), fitting_height(1));
			refresh();
		}
		internal int window_width() {
			return Graphics.width / 2 + 20;
		}
		/// <summary>
		/// Refresh
		/// </summary>
		public override void refresh() {
			contents.clear();
			draw_text(15, -27, 400, 80, TODDDIFFICULTY.TEXT);
		}
	}
}
