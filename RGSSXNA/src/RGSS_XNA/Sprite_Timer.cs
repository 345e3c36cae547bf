/*
 * Sprite that shows the game timer as mm:ss in a 96x48 bitmap in the top-right corner. The text is
 * redrawn only when the timer's seconds change, and visibility follows the timer's working flag.
 */
namespace RGSS_XNA
{
	internal class Sprite_Timer:Sprite
	{
		private int total_sec;
		internal Sprite_Timer(Viewport viewport):base(viewport)
		{
			initialize();
		}
		
		internal void initialize()
		{
			create_bitmap();
			update();
		}
		
		public override void dispose()
		{
			bitmap.dispose();
			base.dispose();
		}
		
		public void create_bitmap()
		{
			bitmap = new Bitmap(96, 48);
			bitmap.font.size = 32;
			bitmap.font.color.set(255, 255, 255);
		}

		public override void update()
		{
			base.update();
			update_bitmap();
			update_position();
			update_visibility();
		}
		
		/// <summary>
		/// total_sec starts at 0, so the first redraw waits until the timer reports a value other
		/// than 0.
		/// </summary>
		public void update_bitmap()
		{
			if (Globals.game_timer.sec != total_sec)
			{
				total_sec = Globals.game_timer.sec;
				redraw();
			}
		}
		
		public void redraw()
		{
			bitmap.clear();
			bitmap.draw_text(bitmap.rect, timer_text, 1);
		}
		
		/// <summary>
		/// Minutes and seconds are zero-padded; for example, 125 seconds gives "02:05".
		/// </summary>
		internal string timer_text
		{
			get{
				return string.Format("{0:00}:{1:00}", total_sec / 60, total_sec % 60);
			}
		}
		
		public void update_position()
		{
			x = Graphics.width - bitmap.width;
			y = 0;
			z = 200;
		}
		
		public void update_visibility()
		{
			visible = Globals.game_timer.working;
		}
	} 
}
