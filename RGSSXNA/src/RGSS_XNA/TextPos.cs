/*
 * Plain holder for a text position: x, y, new_x and height, either set together by the constructor
 * or left at 0.
 */
using xna = Microsoft.Xna.Framework;
namespace RGSS_XNA {
    public class TextPos
    {
        public int x, y, new_x, height;
        public TextPos(int x, int y, int new_x, int height)
        {
            this.x = x;
            this.y = y;
            this.new_x = new_x;
            this.height = height;
        }
        public TextPos()
        {}
    }
}
