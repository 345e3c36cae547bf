using GenericsPlus;

namespace RPGX.Undef_Scripts
{
    public class FyxLFX_data
    {
        //Function Variables
        public string filename;// name of the light bitmap in Graphics/Lights
        /// <summary>
        /// delay,altitude
        /// </summary>
        public int[] flicker;// delay,altitude
        public int? zx; public int? zy;// zoom
        public int? blend; // 0+ -> normal, additive, subtractive
        public int[] color;// RGB -1 can give a random one
        /// <summary>
        /// Light layer relative to the character.
        /// </summary>
        public bool? z;// placement below(T) or above(F) the character, default above
        public int[] offset; // x,y
        public bool? @switch;//uses the Global switch(T) or independant of it(0)
        /// <summary>
        /// Opacity cap; 170 is used when this is unset.
        /// </summary>
        public int? opacity;//0-255 peak
        public int[] wave;// amp, length, speed [ ,phase ]
        public bool? fadein;//Fade the entire thing in?
    }
}
