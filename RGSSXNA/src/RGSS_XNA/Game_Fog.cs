/*
 * Holds the state of a scrolling fog layer and moves its tone and opacity toward target values one
 * frame at a time. The constructor calls initialize for defaults, and setup loads a new fog while
 * clearing the scroll offset and any pending fades. start_tone_change and start_opacity_change
 * store a target and a frame count, and update uses up that count step by step. binary_write and
 * binary_read save and restore every field in one fixed order, so the two must always change
 * together.
 */
using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
	internal class Game_Fog: IBinarizable
	{
		public Tone tone;
		private Tone tone_target;
		public int blend_type;
		private int tone_duration;
		public string name;
		public int sx;
		public int sy;
		public int ox;
		public int oy;
		public float opacity;
		public float zoom;
		public int hue;
		public bool visible;
		private int opacity_duration;
		private float opacity_target;
		
		/// <summary>
		/// The field order here must match binary_read exactly, so a new field has to go in at the
		/// same position in both methods.
		/// </summary>
		public void binary_write(BinaryWriter bw)
		{
			bw.Write<Tone>(tone);
			bw.Write<Tone>(tone_target);
			bw.Write(blend_type);
			bw.Write(tone_duration);
			bw.Write(name);
			bw.Write(sx);
			bw.Write(sy);
			bw.Write(ox);
			bw.Write(oy);
			bw.Write(opacity);
			bw.Write(zoom);
			bw.Write(hue);
			bw.Write(visible);
			bw.Write(opacity_duration);
			bw.Write(opacity_target);
		}
		
		public void binary_read(BinaryReader br)
		{
			br.Read<Tone>(ref tone);
			br.Read<Tone>(ref tone_target);
			blend_type = br.ReadInt32();
			tone_duration = br.ReadInt32();
			name = br.ReadString();
			sx = br.ReadInt32();
			sy = br.ReadInt32();
			ox = br.ReadInt32();
			oy = br.ReadInt32();
			opacity = br.ReadSingle();
			zoom = br.ReadSingle();
			hue = br.ReadInt32();
			visible = br.ReadBoolean();
			opacity_duration = br.ReadInt32();
			opacity_target = br.ReadSingle();
		}
		
		public Game_Fog():base()
		{
			initialize();
		}
		
		internal void initialize()
		{
			name = "";
			hue = 0;
			opacity = 255;
			blend_type = 0;
			zoom = 100;
			sx = 0;
			sy = 0;
			ox = 0;
			oy = 0;
			visible = true;
			tone = new Tone(0, 0, 0, 0);
			tone_target = new Tone(0, 0, 0, 0);
			tone_duration = 0;
			opacity_duration = 0;
			opacity_target = 0;
		}

		internal void setup(string name, int hue, float opacity, int blend_type, float zoom, int sx, int sy, bool visible)
		{
			this.name = name;
			this.hue = hue;
			this.opacity = opacity;
			this.blend_type = blend_type;
			this.zoom = zoom;
			this.sx = sx;
			this.sy = sy;
			this.visible = visible;
			ox = 0;
			oy = 0;
			tone = new Tone(0, 0, 0, 0);
			tone_target = new Tone(0, 0, 0, 0);
			tone_duration = 0;
			opacity_duration = 0;
			opacity_target = 0;
		}
		
		/// <summary>
		/// A duration of 0 applies the target at once; any larger value lets update blend toward it
		/// over that many frames.
		/// </summary>
		internal void start_tone_change(Tone tone, int duration)
		{
			tone_target = tone.Clone();
			tone_duration = duration;
			if (tone_duration == 0)
			{
				this.tone = tone_target.Clone();
			}
		}
		
		internal void start_opacity_change(int opacity, int duration)
		{
			opacity_target = opacity*1f;
			opacity_duration = duration;
			if (opacity_duration == 0)
			{
				this.opacity = opacity_target;
			}
		}
		
		/// <summary>
		/// Each fade step sets value = (value*(d-1)+target)/d. For example, opacity 255 with target
		/// 0 over 3 frames gives 170, then 85, then 0; when d is 1 the value lands exactly on the
		/// target.
		/// </summary>
		internal void update()
		{
			// The offsets drop by sx and sy every frame, so the fog scrolls by that amount per
			// frame for as long as update is called.
			ox -= sx;
			oy -= sy;
			int d;
			if (tone_duration >= 1)
			{
				d = tone_duration;
				Tone target = tone_target;
				tone.set(
					(tone.red * (d - 1) + target.red) / d,
					(tone.green * (d - 1) + target.green) / d,
					(tone.blue * (d - 1) + target.blue) / d,
					(tone.gray * (d - 1) + target.gray) / d
					);
				tone_duration--;
			}
			if (opacity_duration >= 1)
			{
				d = opacity_duration;
				opacity = (opacity * (d - 1) + opacity_target) / d;
				opacity_duration--;
			}
		}
	} 
}
