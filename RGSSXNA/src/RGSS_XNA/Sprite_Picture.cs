/*
 * Sprite that mirrors one Game_Picture. Every update reloads the bitmap from Cache by the
 * picture's name, then copies origin, position, zoom, opacity, blend type, angle and tone from it.
 * z is set to the picture number.
 */
namespace RGSS_XNA
{
	internal class Sprite_Picture:Sprite
	{
		private Game_Picture picture;
		internal Sprite_Picture(Viewport viewport,Game_Picture picture):base(viewport)
		{
			initialize(picture);
		}
		public void initialize(Game_Picture picture)
		{
			this.picture = picture;
			update();
		} 
		public override void dispose()
		{
			if (bitmap != null)
			{
				bitmap.dispose();
			}
			base.dispose();
		} 
		public override void update()
		{
			base.update();
			update_bitmap();
			update_origin();
			update_position();
			update_zoom();
			update_other();
		} 
		public void update_bitmap()
		{
			bitmap = Cache.picture(picture.name);
		} 
		/// <summary>
		/// Origin 0 anchors the image at its top-left corner; any other value centres it, so a
		/// 200x100 bitmap gets ox 100 and oy 50.
		/// </summary>
		public void update_origin()
		{
			if (picture.origin == 0)
			{
				ox = 0;
				oy = 0;
				return;
			}
			ox = (int) (bitmap.width/2f);
			oy = (int) (bitmap.height/2f);
		} 
		public void update_position()
		{
			x = (int) picture.x;
			y = (int) picture.y;
			z = picture.number;
		} 
		/// <summary>
		/// The picture's zoom is a percentage, so 150 becomes a scale of 1.5.
		/// </summary>
		public void update_zoom()
		{
			zoom_x = picture.zoom_x/100f;
			zoom_y = picture.zoom_y/100f;
		} 
		public void update_other()
		{
			opacity = (byte) picture.opacity;
			blend_type = picture.blend_type;
			angle = (int) picture.angle;
			tone.set(picture.tone);
		}
	} 
}
