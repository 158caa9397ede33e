using System.Collections.Generic;
using System.Text;

namespace Rogue.Logic.Dungeons {
    /// <summary>
    /// A mutable grid position; the copy constructor makes a separate object, so changing one does
    /// not change the other.
    /// </summary>
    public class Location {
        public int x;
        public int y;

        public Location(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public Location(Location location) {
            this.x = location.x;
            this.y = location.y;
        }

        public override string ToString() {
            return "Location [" + x + ", " + y + "]";
        }

        /// <summary>
        /// Useful to print paths in debug mode. 
        /// Note that they can be printed just once or inside a loop.
        /// </summary>
        /// <returns>String of path for console.</returns>
        /// <param name="path">Path of location to be printed.</param>
        public static string pathToString(List<Location> path) {
            // A null or empty path gives an empty string; otherwise the result reads like "[1,2],
            // [3,4]", with no outer brackets.
            StringBuilder builder = new StringBuilder();

            if(path != null && path.Count > 0) {
                builder.Append("[" + path[0].x + "," + path[0].y + "]");
                
                for(int i = 1; i < path.Count; i++) {
                    Location location = path[i];

                    builder.Append(", [" + location.x + "," + location.y + "]");
                }
            }

            return builder.ToString();
        }
    }

}
