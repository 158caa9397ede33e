/*
 * Holds a corridor as an entry and an exit grid position; each constructor builds new Location
 * objects, so a corridor shares none with its inputs.
 */
using System;

namespace Rogue.Logic.Dungeons {
    public class Corridor {
        public Location entry;
        public Location exit;
        
        public Corridor(int x0, int y0, int x1, int y1) {
            this.entry = new Location(x0, y0);
            this.exit = new Location(x1, y1);
        }

        public Corridor(Location entry, Location exit) {
            this.entry = new Location(entry);
            this.exit = new Location(exit);
        }

        public Corridor(Corridor corridor) {
            this.entry = new Location(corridor.entry);
            this.exit = new Location(corridor.exit);
        }

        public override string ToString() {
            return "Corridor [entry=" + entry + ", exit=" + exit + "]";
        }

        /// <summary>
        /// Straight-line distance: from (0,0) to (3,4) it is sqrt(9+16) = 5.
        /// </summary>
        public double getDistance() {
            double dx = Math.Abs(exit.x - entry.x);
            double dy = Math.Abs(exit.y - entry.y);

            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
