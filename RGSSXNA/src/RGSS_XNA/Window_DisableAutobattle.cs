namespace RGSS_XNA
{
	/// <summary>
	/// One-line notice at the top of the battle screen, shown while continuous auto-battle runs, that
	/// tells how to stop it (the scene closes it when cancel is held).
	/// </summary>
	class Window_DisableAutobattle : Window_Base
	{
		internal Window_DisableAutobattle() {
			initialize(0, 0, Graphics.width, fitting_height(1));
			z = 200;
			visible = false;
			refresh();
		}
		internal string text { get { return "Hold Cancel to stop Auto Battle"; } }
		public override void refresh() {
			contents.clear();
			change_color(system_color);
			draw_text(0, 0, contents.width, line_height, text, 1);
		}
		public override void update() {
			base.update();
			if (Globals.game_temp.continous_autobattle && !visible) show();
		}
	}
}
