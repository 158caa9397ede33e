namespace Jaldalin.Gfx
{
    /* 
     * struct for simple but convenient position class
     */
    public struct Position
    {
        public int x;
        public int y;


        /* constructor */
        public Position(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Field-by-field copy; Position is a struct, so plain assignment gives the same result.
        /// </summary>
        public Position(Position point)
        {
            x = point.x;
            y = point.y;
        }
    }
}
