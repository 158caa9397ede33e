/*
 * Builds a random cave grid: a wavy band of cells set to 1 runs across the columns, round blasts
 * are carved against its upper or lower edge, two marker values go at its ends, and the MapUtils
 * helpers then populate it in a chain that threads a running count. The constructor sets the size
 * and generates once, so each getter reports that single run. Half the time the finished grid is
 * rotated, with the direction tied to which marker sits on the left.
 */
using System;
using Jaldalin.Utils;
using static Rogue.Logic.Dungeons.MapUtils;


namespace Rogue.Logic.Dungeons {

    public class Cavern {
        /// <summary>
        /// Default base for the threshold argument; generateMap hands multiples of it (2x to 5x) to
        /// the placement helpers.
        /// </summary>
        private const int THRESHOLD = 30;

        private int width;
        private int height;
        private int entrances;

        private int[,] array;

        public Cavern(MapSize size, int entrances, int threshold = THRESHOLD) {
            switch(size) {
                case MapSize.Small:
                    width = 31;
                    height = 31;
                    break;
                case MapSize.Wide:
                    width = 63;
                    height = 31;
                    break;
                case MapSize.Tall:
                    width = 31;
                    height = 63;
                    break;
                case MapSize.Large:
                    width = 63;
                    height = 63;
                    break;
            }

            // Must be set before generateMap, which reads it to decide whether the second marker
            // is placed.
            this.entrances = entrances;

            this.array = generateMap(threshold);
        }

        private int[,] generateMap(int threshold) {
            int[,] map = new int[width, height];

            // thickness stays within 3..5: it only drops when above 3, only rises when below 5,
            // and the +2 jump is only taken from 3.
            int thickness = 3;
            int adjust = 0;
            // After a change to thickness or adjust, the next column skips changing it, so each
            // changes at most every other column.
            bool bypassThickness = false;
            bool bypassAdjust = false;

            for (int x = 1; x < width - 1; x++) {
                int randomResult = RNG.random(100);

                if (!bypassThickness) {
                    if (randomResult < 25 && thickness > 3) {
                        thickness--;
                        bypassThickness = true;
                    } else if (randomResult >= 75 && thickness < 5) {
                        if (RNG.random(100) < 33 && thickness <= 3) {
                            thickness += 2;
                        } else {
                            thickness++;
                        }
                        bypassThickness = true;
                    }
                } else {
                    bypassThickness = false;
                }

                randomResult = RNG.random(100);

                // adjust stays 0 through column 3, is frozen from column width-4 on, and is held
                // within plus or minus height/4.
                if (!bypassAdjust && x > 3 && x < width - 4) {
                    if (randomResult < 25 && adjust > -(height / 4)) {
                        adjust--;
                        bypassAdjust = true;
                    } else if (randomResult >= 75 && adjust < height / 4) {
                        adjust++;
                        bypassAdjust = true;
                    }
                } else {
                    bypassAdjust = false;
                }

                // Writes rows height/2+adjust-1 through height/2+adjust+thickness-2; for height 31
                // (adjust -7..7, thickness 3..5) that is at most rows 7..25, inside the grid.
                for (int y = 0; y < thickness; y++) {
                    map[x, height / 2 + adjust + y - 1] = 1;
                }
            }

            int explosions = RNG.random(6) + 6;

            for (int i = 0; i < explosions; i++) {
                // Picks a column from the middle half; for width 31 that is 7 plus RNG.random(15).
                int centerX = RNG.random(width / 2) + width / 4;
                int centerY = -1;

                // The blast centre goes one row above the first 1 found scanning down, or one row
                // below the first found scanning up; a column with none leaves centerY at -1,
                // which explodeWalls ignores.
                if (RNG.random(100) < 50) {
                    for (int y = 0; y < height; y++) {
                        if (map[centerX, y] == 1) {
                            centerY = y - 1;
                            break;
                        }
                    }
                } else {
                    for (int y = height - 1; y >= 0; y--) {
                        if (map[centerX, y] == 1) {
                            centerY = y + 1;
                            break;
                        }
                    }
                }

                explodeWalls(map, centerX, centerY);
            }

            // True when 54 went on the left end; it picks the rotation direction at the end.
            bool passingRight = false;

            if (RNG.random(100) < 50) {
                // Row height/2 at column 2 is inside the band because adjust was still 0 there;
                // the right marker uses the final adjust, frozen over the last columns, so it also
                // lands in the band.
                map[2, height / 2] = 54;

                if (entrances == 2) {
                    map[width - 3, height / 2 + adjust] = 55;
                }

                passingRight = true;
            } else {
                map[2, height / 2] = 55;

                if (entrances == 2) {
                    map[width - 3, height / 2 + adjust] = 54;
                }
            }

            // Each helper takes the count returned by the one before, so the calls depend on this
            // order.
            int count = clearFloors(map);
            count = addTraps(map, count, 2 * threshold);
            count = addGraves(map, count, 5 * threshold);
            count = addBoulders(map, count, 2 * threshold);
            count = addTrainers(map, count, 5 * threshold);
            count = addTriggers(map, count, 4 * threshold);
            count = addStorages(map, count, 5 * threshold);
            count = addShrooms(map, count);
            count = addTorches(map, count);

            // Cells equal to 1 in the top ten and bottom ten rows of each column become 75 on a 10
            // percent roll.
            for (int x = 0; x < width; x++) {
                for (int i = 0; i < 10; i++) {
                    if (map[x, i] == 1 && RNG.random(100) < 10) {
                        map[x, i] = 75;
                    }

                    if (map[x, height - 1 - i] == 1 && RNG.random(100) < 10) {
                        map[x, height - 1 - i] = 75;
                    }
                }
            }

            // rotateLeft when 54 is on the left, rotateRight otherwise.
            if (RNG.random(100) < 50) {
                if (passingRight) {
                    rotateLeft(map);
                } else {
                    rotateRight(map);
                }
            }

            return map;
        }
        
        /// <summary>
        /// Sets a 5x5 square around (x, y), minus its four corners, to 1 (21 cells). The centre
        /// must lie within 3..width-5 and 3..height-5, which keeps each written cell at least one
        /// in from the edge; otherwise nothing changes.
        /// </summary>
        private void explodeWalls(int[,] map, int x, int y) {
            if (map != null) {
                if (x >= 3 && x < width - 4 && y >= 3 && y < height - 4) {
                    for (int i = y - 2; i <= y + 2; i++) {
                        for (int j = x - 2; j <= x + 2; j++) {
                            int xDistance = Math.Abs(j - x);
                            int yDistance = Math.Abs(i - y);

                            if (xDistance != 2 || yDistance != 2) {
                                map[j, i] = 1;
                            }
                        }
                    }
                }
            }
        }

        public override string ToString() {
            return toString(array, width, height);
        }

        /**
         * @return the width
         */
        public int getWidth() {
            return width;
        }

        /**
         * @return the height
         */
        public int getHeight() {
            return height;
        }

        /**
         * @return the entrances
         */
        public int getEntrances() {
            return entrances;
        }

        /**
         * @return the array
         */
        public int[,] getArray() {
            // Returns the grid itself, not a copy, so a caller's edits change this cavern's map.
            return array;
        }
    }
}
