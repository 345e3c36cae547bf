/*
 * Four-line window whose width is the screen width minus 160; it shows one actor's face and simple
 * status. Assigning the same actor again skips the redraw, and a null actor leaves the window
 * blank.
 */
namespace RGSS_XNA
{
	internal class Window_SkillStatus : Window_Base
	{
		
		Game_Actor _actor;
		
		internal Window_SkillStatus (int x, int y)
		{
			initialize(x, y);
		}
		
		public void initialize (int x, int y)
		{
			initialize(x, y, window_width, fitting_height(4));
			actor = null;
		}

        internal int window_width { get { return Graphics.width - 160; } }
		
		internal Game_Actor actor {
			set {
				if (_actor == value) {
					return;
				}
				_actor = value;
				refresh ();
			}
		}
		
		public override void refresh ()
		{
			contents.clear ();
			
			if (_actor == null) {
				return;
			}
			
			draw_actor_face (_actor, 0, 0);
			draw_actor_simple_status (_actor, 108, line_height / 2);
		}
	}
}
