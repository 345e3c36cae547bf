/*
 * A particle sprite whose origin is taken once, in screen coordinates, from a character's screen
 * position, so unlike the map-anchored variant it does not follow map scrolling. Each frame
 * gravity changes its velocity, the velocity moves it, and its opacity fades by fade_speed. Its
 * layer depends on whether the character is the airship, a follower or something else.
 */
namespace RGSS_XNA
{
	internal class Particle_Screen:Sprite
	{
		private Game_Character @object;
		private int[] origin;
		private float[] acceleration;
		private float[] gravity;
		private float[] coords;
		private int fade_speed;
		internal Particle_Screen(Viewport viewport,Game_Character @object = null,int x = 0,int y = 0,string sprite = "",float[] acc = null,float[] grav = null,int[] opacity = null,int blend = 0):base()
		{
			initialize(viewport,@object,x,y,sprite,acc,grav,opacity,blend);
		}
 	
		/// <summary>
		/// Defaults are an 800x600 viewport, the player, zero acceleration and gravity, and opacity
		/// {255, 3}. The origin is the character's screen_x + x and screen_y - 16 + y, fixed when
		/// the particle is created.
		/// </summary>
		internal void initialize(Viewport viewport,Game_Character @object = null,int x = 0,int y = 0,string sprite = "",float[] acc = null,float[] grav = null,int[] opacity = null,int blend = 0)
		{
			if( viewport == null)
			{
				viewport = new Viewport(0,0,800,600);
			}
			if( @object == null)
			{
				@object = Globals.game_player;
			}
			if( acc == null)
			{
				acc = new float[]{0,0};
			}
			if( grav == null)
			{
				grav = new float[]{0,0};
			}
			if( opacity == null)
			{
				opacity = new int[]{255,3};
			}
			if( @object != null)
			{
				base.initialize(viewport);
				bitmap = Cache.picture("Particles/" + sprite);
				this.x = @object.screen_x + x;
				this.y = @object.screen_y - 16 + y;
				ox = oy = (int) (bitmap.width/2f);
				blend_type = blend;
				this.opacity = opacity[0];
				this.@object = @object;
				origin = new int[]{this.x,this.y};
				acceleration = acc;
				gravity = grav;
				this.coords = new float[]{0,0};
				this.fade_speed = opacity[1];
				update();
			}
		}
 
		/// <summary>
		/// Velocity drops by gravity, then the offset grows by velocity, then opacity falls by
		/// fade_speed. With the default fade of 3, an opacity of 255 reaches 0 after 85 frames.
		/// </summary>
		public override void update()
		{
			if( @object != null)
			{
				if( this.gravity[0] != 0)
				{
					acceleration[0] -= this.gravity[0];
				}
				if( this.gravity[1] != 0)
				{
					acceleration[1] -= this.gravity[1];
				}
				this.coords[0] += acceleration[0];
				this.coords[1] += acceleration[1];
				this.opacity -= this.fade_speed;
				this.x = (int) (this.origin[0] + this.coords[0]);
				this.y = (int) (this.origin[1] + this.coords[1]);
				// Below the character's reference line the particle sits 32 above its z; above the
				// line it sits 120 above for the airship, 1 above for a follower, and 32 below for
				// anything else.
				if( this.y > @object.screen_y - 16)
				{
					z = @object.screen_z + 32;
				}
				else
				{
					if( @object == Globals.game_map.airship)
					{
						z = @object.screen_z + 120;
					}
					else
					{
						if( @object is Game_Follower)
						{
							z = @object.screen_z + 1;
						}
						else
						{
							z = @object.screen_z - 32;
						}
					}
				}
			}
		}
	}
 
}
