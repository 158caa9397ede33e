/*
 * Builds a cave map by splitting the grid into a lattice of cells with one-cell gaps, growing
 * random caves in each, and joining the rooms found with carved corridors. The rooms field is
 * shared state: generateCell labels each accepted region -(rooms+1) and then increments it, so
 * labels are unique across the map and generateMap later uses them as corridor targets. The
 * MapUtils helpers then populate the map in a chain that threads a running count.
 */
using Jaldalin.Utils;
using static Rogue.Logic.Dungeons.MapUtils;

namespace Rogue.Logic.Dungeons {
    public class CellMap {
        private const int THRESHOLD = 30;
        private int width;
        private int height;
        private int entrances;
        private int[,] array;
        private int rooms;

        public CellMap(MapSize size, int entrances, int threshold = THRESHOLD) {
            // Small maps test this roll against the class constant: below 10 gives 1x2 cells,
            // 10..19 gives 2x1, 20..29 gives 1x1, anything else keeps 2x2. Wide and Tall use it
            // for a 20 percent chance of a single row or column.
            int percentage = RNG.random(100);
            
            int horizontalCells = 2;
            int verticalCells = 2;

            switch(size) {
                case MapSize.Small:
                    width = 31;
                    height = 31;

                    if(percentage < THRESHOLD) {
                        if(percentage < 10) {
                            horizontalCells = 1;

                        } else if(percentage < 20) {
                            verticalCells = 1;

                        } else {
                            horizontalCells = 1;
                            verticalCells = 1;
                        }
                    }

                    break;
                case MapSize.Wide:
                    width = 63;
                    height = 31;

                    horizontalCells = RNG.random(3) + 2;
                    verticalCells = percentage < 20 ? 1 : 2;
                    break;
                case MapSize.Tall:
                    width = 31;
                    height = 63;

                    horizontalCells = percentage < 20 ? 1 : 2;
                    verticalCells = RNG.random(3) + 2;
                    break;
                case MapSize.Large:
                    width = 63;
                    height = 63;

                    horizontalCells = RNG.random(3) + 2;
                    verticalCells = RNG.random(3) + 2;
                    break;
            }

            this.entrances = entrances;

            // Only generateCell raises rooms, so the map is rebuilt until at least one room was
            // accepted.
            while(rooms == 0) {
                this.array = generateMap(horizontalCells, verticalCells, threshold);
            }

        }

        private int[,] generateMap(int hrzCells, int vrtCells, int threshold) {
            int[,] map = new int[width, height];

            // One column and row separates neighbouring cells: for width 63 and 3 cells, cellWidth
            // is (63-2)/3 = 20, giving x ranges 0..19, 21..40 and 42..61, with column 62 unused.
            int cellWidth = (width - (hrzCells - 1)) / hrzCells;
            int cellHeight = (height - (vrtCells - 1)) / vrtCells;

            // randoming empty cell spaces since not every
            // cell has to be connected or used 
            int emptyCells = 0;

            bool[] emptyCellsArray = new bool[hrzCells * vrtCells];
            
            // Each cell is left empty on a 15 percent roll; if all are empty, one random cell is
            // restored so something is generated.
            for(int i = 0; i < emptyCellsArray.Length; i++) {
                if(RNG.random(100) < 15) {
                    emptyCellsArray[i] = true;
                    emptyCells++;
                }
            }

            if(emptyCells == emptyCellsArray.Length) {
                emptyCellsArray[RNG.random(emptyCellsArray.Length)] = false;
            }

            for(int y = 0; y < vrtCells; y++) {
                for(int x = 0; x < hrzCells; x++) {
                    if(!emptyCellsArray[y * hrzCells + x]) {
                        int[,] cell = null;
                        
                        // generateCell returns null when no region reaches the threshold, so it is
                        // retried until the cell holds a room.
                        do {
                            int[,] cellToCheck = generateCell(cellWidth, cellHeight, threshold);
                            cell = cellToCheck;
                        } while(cell == null);
                        
                        for(int y2 = 0; y2 < cell.GetLength(1); y2++) {
                            for(int x2 = 0; x2 < cell.GetLength(0); x2++) {
                                // The extra +x and +y skip the gap column or row before each cell.
                                int xPos = (x * cellWidth) + x + x2;
                                int yPos = (y * cellHeight) + y + y2;

                                map[xPos, yPos] = cell[x2, y2];
                            }
                        }
                    }
                }
            }

            // Room -1 becomes 1 and each later room is joined in label order: the region at the
            // corridor's exit is relabelled 1 before carving, so the next search starts from the
            // grown set. A lone room keeps label -1.
            if(rooms > 1) {
                replaceValues(map, -1, 1);

                for(int i = 1; i < rooms; i++) {
                    Corridor corridor = findShortestCorridor(map, 1, -(i + 1));
                    
                    // A null corridor leaves that room unjoined, still carrying its negative
                    // label.
                    if(corridor != null) {
                        int value = map[corridor.exit.x, corridor.exit.y];

                        replaceValues(map, value, 1);
                        carveCorridor(map, corridor);
                    }
                }
            }            

            // Unlike Cavern, entrance markers come from addEntrances here.
            int count = clearFloors(map);
            count = addEntrances(map, count, entrances);
            count = addTraps(map, count, 3 * threshold);
            count = addGraves(map, count, 5 * threshold);
            count = addBoulders(map, count, 2 * threshold);
            count = addTrainers(map, count, 4 * threshold);
            count = addTriggers(map, count, 5 * threshold);
            count = addStorages(map, count, 4 * threshold);
            count = addShrooms(map, count);
            count = addTorches(map, count);

            return map;
        }

        /// <summary>
        /// Fills the interior at 50 percent, leaving a zero border, smooths it, then flood-labels
        /// each region reached from a 1 cell with -(rooms+1). Regions with fewer cells than
        /// threshold (30 by default) are reset to 0; larger ones are kept and counted in rooms.
        /// </summary>
        private int[,] generateCell(int width, int height, int threshold) {
            int[,] cell = new int[width, height];

            for(int y = 1; y < height - 1; y++) {
                for(int x = 1; x < width - 1; x++) {
                    if(RNG.random(100) < 50) {
                        cell[x, y] = 1;
                    }
                }
            }
            
            smoothenWalls(cell, width, height);
            smoothenFloors(cell, width, height);

            bool valid = false;

            for(int y = 1; y < height - 1; y++) {
                for(int x = 1; x < width - 1; x++) {
                    if(cell[x, y] == 1) {
                        floodFill(cell, x, y, -(rooms + 1));

                        if(countValues(cell, -(rooms + 1)) < threshold) {
                            replaceValues(cell, -(rooms + 1), 0);
                        
                        } else {
                            valid = true;
                            rooms++;
                        }
                    }
                }
            }

            if(!valid) {
                return null;
            }

            return cell;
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
            // Returns the stored grid itself, not a copy.
            return array;
        }
    }
}
