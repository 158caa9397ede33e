/*
 * Holds separate horizontal and vertical scale factors; the single-value constructor applies one
 * factor to both axes, so Scale(2) equals Scale(2, 2).
 */
namespace Jaldalin.Gfx
{
    /* 
     * struct for simple but convenient scaling class
     */
    public struct Scale
    {
        public float x;
        public float y;



        /* constructor */
        public Scale(float xy)
        {
            x = xy;
            y = xy;
        }

        /* constructor */
        public Scale(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public Scale(Scale scale)
        {
            x = scale.x;
            y = scale.y;
        }
    }
}
