/*
 * Holds a rectangle's position, size, rotation angle and alignment as plain mutable fields. Both
 * constructors start the angle at 0, and isInside tests points against the size only.
 */
using Jaldalin.Gfx.Anims;

namespace Jaldalin.Gfx
{
    /* 
     * struct for simple but convenient AnimRect class
     */
    public struct AnimRect
    {
        public int x;
        public int y;
        public int w;
        public int h;
        public int angle;
        public AnimObject.Align align;



        /* constructor */
        public AnimRect(int x, int y, int w, int h, AnimObject.Align align = AnimObject.Align.Center)
        {
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.angle = 0;
            this.align = align;
        }

        public AnimRect(AnimRect rect)
        {
            x = rect.x;
            y = rect.y;
            w = rect.w;
            h = rect.h;
            // The angle is not taken from the source rect, so the copy always starts unrotated.
            angle = 0;
            align = rect.align;
        }

        /* @return whether point is within rect */
        public bool isInside(int x, int y)
        {
            // Coordinates are tested against 0..w-1 and 0..h-1 and the rect's own x and y are
            // ignored; with w 100 and h 40, (99, 39) is inside and (100, 0) is not.
            return (x >= 0 && x < w && y >= 0 && y < h);
        }
    }
}
