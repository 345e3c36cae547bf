/*
 * A particle sprite fixed to a map position near a character. Each frame gravity changes its
 * velocity, the velocity moves it, and its opacity drops by a fixed step. Its map-pixel origin has
 * the map's display offset taken away every frame, so it stays in place on the map while the view
 * scrolls. Tiles are treated as 32 pixels.
 */
using System;
namespace RGSS_XNA
{
	internal class Particle_Event:Sprite
	{
		public Game_Character @object;
		private int[] _origin;
		private float[] _acceleration;
		private float[] _gravity;
		private float[] _coords;
		private int __opacity;
		internal Particle_Event(Viewport viewport = null,Game_Character @object = null,int x = 0,int y = 0,string sprite = "",float[] acc = null,float[] grav = null,int[] opacity = null,int blend = 0):base()
		{
			initialize(viewport,@object,x,y,sprite,acc,grav,opacity,blend);
		}
 
		/// <summary>
		/// Defaults are an 800x600 viewport, the player as the character, zero acceleration and
		/// gravity, and opacity {255, 3}: start value, then the drop per frame. If there is no
		/// character at all, the sprite is not set up.
		/// </summary>
		internal void initialize(Viewport viewport,Game_Character @object,int x,int y,string sprite,float[] acc,float[] grav,int[] opacity,int blend)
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
				initialize(viewport);
				bitmap = Cache.picture("Particles/" + sprite);
				this.x = (int) (@object.x * 32 + 16 - Globals.game_map.display_x * 32f + x);
				this.y = (int) (@object.y * 32 + 32 - Globals.game_map.display_y * 32f + y);
				ox = oy = (int) (bitmap.width/2f);
				blend_type = blend;
				this.opacity = opacity[0];
				this.@object = @object;
				// The origin in map pixels is tile*32 plus the offset, with +16 to centre on the
				// tile horizontally and +32 to reach the tile's bottom edge.
				this._origin = new int[]{ @object.x * 32 + x + 16, @object.y * 32 + y + 32 };
				this._acceleration = acc;
				this._gravity = grav;
				this._coords = new float[]{ 0,0 };
				this.__opacity = opacity[1];
				update();
			}
		}

		public override void update()
		{
			if( @object != null)
			{
				// Gravity is taken away from velocity before the move. With acc {0,0} and grav
				// {0,0.5}, the velocity runs -0.5, -1.0, … and the y offset runs -0.5, -1.5, …, so
				// the particle rises faster each frame.
				if( this._gravity[0] != 0)
				{
					this._acceleration[0] -= this._gravity[0];
				}
				if( this._gravity[1] != 0)
				{
					this._acceleration[1] -= this._gravity[1];
				}
				this._coords[0] += this._acceleration[0];
				this._coords[1] += this._acceleration[1];
				this.opacity -= this.__opacity;
				this.x = (int) (this._origin[0] + this._coords[0] - Globals.game_map.display_x * 32f);
				this.y = (int) (this._origin[1] + this._coords[1] - Globals.game_map.display_y * 32f - 16);
				// A particle lower on screen than the character's reference line is drawn 40 above
				// the character's z; otherwise it goes 40 below, but never below 5.
				if( this.y > @object.screen_y - 16)
				{
					z = @object.screen_z + 40;
				}
				else
				{
					z = Math.Max(5,@object.screen_z - 40);
				}
			}
		}
	}
 
}
