/*
 * Models on-screen pictures. Each one holds its image name, position, zoom, opacity, blend, tone
 * and angle, plus target values that per-frame updates approach. show sets the values at once and
 * resets any running motion; move and start_tone_change set targets and frame counts; rotate sets
 * a steady spin; update advances all three by one frame. Game_Pictures keeps pictures by number,
 * creates one on first access, and saves its dictionary. Each picture saves its fields in a fixed
 * order.
 */
using System;
using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
	public class Game_Picture : IBinarizable
	{
		public int number;
		public string name;
		public float origin;
		public float x;
		public float y;
		public float zoom_x;
		public float zoom_y;
		public float opacity;
		public int blend_type;
		public Tone tone;
		public float angle;
		public float target_x;
		public float target_y;
		public float target_zoom_y;
		public float target_zoom_x;
		public float target_opacity;
        public int duration;
		public Tone tone_target;
		public int tone_duration;
		public int rotate_speed;
		public Game_Picture() { }
		public Game_Picture(int number)
		{
			this.number = number;
			init_basic();
			init_target();
			init_tone();
			init_rotate();
		}
		public void init_basic()
		{
			name = "";
	        // Zoom starts at 100, opacity at 255 and blend type at 1.
	        origin = x = y = 0;
	        zoom_x = zoom_y = 100;
	        opacity = 255;
	        blend_type = 1;
		}
		public void init_target()
		{
	        // With targets equal to the current values and duration 0, update_move does nothing
	        // until move is called.
	        target_x = x;
	        target_y = y;
	        target_zoom_x = zoom_x;
	        target_zoom_y = zoom_y;
	        target_opacity = opacity;
	        duration = 0;
		}
		public void init_tone()
		{
	        tone = new Tone();
	        tone_target = new Tone();
	        tone_duration = 0;
		}
		public void init_rotate()
		{
	        angle = 0;
	        rotate_speed = 0;
		}
		public void show(string name, int origin, int x, int y,
			int zoom_x, int zoom_y, int opacity, int blend_type)
		{
	        this.name = name;
	        this.origin = origin;
	        this.x = x;
	        this.y = y;
	        this.zoom_x = zoom_x;
	        this.zoom_y = zoom_y;
	        this.opacity = opacity;
	        this.blend_type = blend_type;
	        // The resets stop any earlier move, tone change or spin from carrying over to the new
	        // image.
	        init_target();
	        init_tone();
	        init_rotate();
		}
		public void move(int origin, int x, int y, int zoom_x, int zoom_y,
			int opacity, int blend_type, int duration)
		{
	        // Origin and blend type change at once; position, zoom and opacity reach their targets
	        // over duration frames.
	        this.origin = origin;
	        target_x = x;
	        target_y = y;
	        target_zoom_x = zoom_x;
	        target_zoom_y = zoom_y;
	        target_opacity = opacity;
	        this.blend_type = blend_type;
	        this.duration = duration;
		}
		public void rotate(int speed)
		{
	        rotate_speed = speed;
		}
		public void start_tone_change(Tone tone, int duration)
		{
            tone_target = tone.Clone();
            tone_duration = duration;
            // At duration 0 the target applies at once, because update_tone_change stops when
            // tone_duration is 0.
            if (tone_duration == 0)
            {
                this.tone = tone_target.Clone();
            }
        }
		public void erase()
		{
	        // Only the name is cleared; position, zoom and the other fields keep their values.
	        name = "";
		}
		public void update()
		{
	        update_move();
	        update_tone_change();
	        update_rotate();
		}
		public void update_move()
		{
	        if (duration == 0)
	            return;
	        // Each frame moves 1/num of the remaining distance, which gives a linear path. With x
	        // 0, target 100 and duration 4: 25, then 50, then 75, then 100 when num is 1.
	        int num = duration;
	        x       = (x * (num - 1) + target_x) / num;
	        y       = (y * (num - 1) + target_y) / num;
	        zoom_x  = (zoom_x * (num - 1) + target_zoom_x) / num;
	        zoom_y  = (zoom_y * (num - 1) + target_zoom_y) / num;
	        opacity = (opacity * (num - 1) + target_opacity) / num;
	        duration -= 1;
		}
		public void update_tone_change()
		{
	        if (tone_duration == 0)
	            return;
	        // Tone channels use the same 1/num step as update_move.
	        int num = tone_duration;
			this.tone.red 	= (this.tone.red  	* (num - 1) + this.tone_target.red)   / num;
			this.tone.green = (this.tone.green 	* (num - 1) + this.tone_target.green) / num;
			this.tone.blue 	= (this.tone.blue 	* (num - 1) + this.tone_target.blue)  / num;
			this.tone.gray 	= (this.tone.gray 	* (num - 1) + this.tone_target.gray)  / num;
	        tone_duration -= 1;		
        }
		public void update_rotate()
		{
	        if (rotate_speed == 0)
	            return;
	        // Half of rotate_speed in degrees per frame. The loop lifts negative angles and the
	        // modulo keeps the result in 0..360. Angle 10 with speed -30 becomes -5, then 355.
	        angle += (float)( rotate_speed / 2f);
	        while (angle < 0)
	        {
	            angle += 360;
	        }
	        angle %= 360;
		}
        public void binary_write(BinaryWriter bw)
        {
            // This order must match binary_read field for field. Note that target_zoom_y comes
            // before target_zoom_x in both.
            bw.Write(tone);
            bw.Write(tone_target);
            bw.Write(blend_type);
            bw.Write(duration);
            bw.Write(tone_duration);
            bw.Write(rotate_speed);
            bw.Write(number);
            bw.Write(name);
			bw.Write(origin);
	        bw.Write(x);
	        bw.Write(y);
	        bw.Write(zoom_x);
	        bw.Write(zoom_y);
	        bw.Write(opacity);
			bw.Write(angle);
	        bw.Write(target_x);
	        bw.Write(target_y);
	        bw.Write(target_zoom_y);
	        bw.Write(target_zoom_x);
	        bw.Write(target_opacity);
        }
        public void binary_read(BinaryReader br)
        {
            br.Read(ref tone);
            br.Read(ref tone_target);
            blend_type = br.ReadInt32();
            duration = br.ReadInt32();
            tone_duration = br.ReadInt32();
            rotate_speed = br.ReadInt32();
            number = br.ReadInt32();
            name = br.ReadString();
			origin = br.ReadSingle();
	        x = br.ReadSingle();
	        y = br.ReadSingle();
	        zoom_x = br.ReadSingle();
	        zoom_y = br.ReadSingle();
	        opacity = br.ReadSingle();
			angle = br.ReadSingle();
	        target_x = br.ReadSingle();
	        target_y = br.ReadSingle();
	        target_zoom_y = br.ReadSingle();
	        target_zoom_x = br.ReadSingle();
	        target_opacity = br.ReadSingle();
        }
	}
	public class Game_Pictures : IBinarizable
	{
		public SDictionary<int, Game_Picture> data;
		public Game_Pictures()
		{
			data = new SDictionary<int, Game_Picture>();
		}
		internal Game_Picture this[int number]
		{
			get
			{
                // An unseen number gets a new default picture that is also stored, so the indexer
                // never returns null.
                if (!data.ContainsKey(number))
		            data[number] = new Game_Picture(number);
		        return data[number];
			}
		}
        public void Each(Action<Game_Picture> block)
        {
            // A null block does nothing; otherwise pictures are visited in the dictionary's order.
            if (block == null)
                return;
            foreach (Game_Picture picture in data.Values)
            {
                block(picture);
            }
        }
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(data);
        }
        public void binary_read(BinaryReader br)
        {
            br.Read(ref data);
        }
	}
}
