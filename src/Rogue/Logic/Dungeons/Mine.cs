/*
 * Builds a cave-like grid of ints by random digging, filling it once in the constructor and
 * exposing it through getters. generateMap runs a weighted random walk from the centre for a step
 * budget of width * height / 5. Moves lean toward the side with more room, and the walk jumps to a
 * wall cell from MapUtils when boxed in. carveEntrance then adds one entrance block at the middle
 * of a random side, and optionally a second on the opposite side. It links each block to the dug
 * area by a corridor. Finally MapUtils places features in a fixed order, passing the floor count
 * from call to call.
 */
using Jaldalin.Utils;

namespace Rogue.Logic.Dungeons
{
    public class Mine
    {
        /// <summary>
        /// Default threshold; generateMap scales it by 2, 4 or 5 for the different feature calls.
        /// </summary>
        private const int THRESHOLD = 30;

        private int width;
        private int height;

        private int entrances;
        private int[,] array;

        /// <summary>
        /// The size switch gives the same four odd dimensions as Maze; entrances is compared with 2
        /// to decide whether a second entrance is carved.
        /// </summary>
        public Mine(MapSize size, int entrances, int threshold = THRESHOLD)
        {
            switch (size)
            {
                case MapSize.Small:
                    this.width = 31;
                    this.height = 31;
                    break;
                case MapSize.Wide:
                    this.width = 63;
                    this.height = 31;
                    break;
                case MapSize.Tall:
                    this.width = 31;
                    this.height = 63;
                    break;
                case MapSize.Large:
                    this.width = 63;
                    this.height = 63;
                    break;
            }

            this.entrances = entrances;

            this.array = generateMap(threshold);
        }

        private int[,] generateMap(int threshold)
        {
            int[,] map = new int[this.width, this.height];

            // The walk starts at the centre, e.g. (15, 15) for a 31 by 31 map; the fallback
            // corridors in carveEntrance aim at this same cell.
            int x = this.width / 2;
            int y = this.height / 2;

            map[x, y] = 1;

            int luck;
            // Step budget: for 31 by 31, 961 / 5 = 192 iterations at most. Extra steps inside a
            // move spend the budget too.
            for (luck = (this.width * this.height) / 5; luck > 0; luck--)
            {
                // Each weight is the distance to the cell just inside the border in that
                // direction. For example, at x = 5 with width 31, left = 4 and right = 24, so
                // moves toward the larger open side are more likely.
                int up = y - 1;
                int down = this.height - y - 2;
                int right = this.width - x - 2;
                int left = x - 1;

                // A direction's weight drops to 0 when the next cell in it is already non-zero, so
                // the walk prefers fresh rock.
                if (y - 1 > 0 && map[x, y - 1] != 0) up = 0;
                if(y + 1 < (this.height) - 1 && map[x, y + 1] != 0) down = 0;
                if(x + 1 < (this.width) - 1 && map[x + 1, y] != 0) right = 0;
                if(x - 1 > 0 && map[x - 1, y] != 0) left = 0;

                int direction = up + down + right + left;

                if (direction > 0)
                {
                    // Weighted choice over the four ranges: with up 3, down 5, right 0, left 2,
                    // rolls 0 to 2 go up, 3 to 7 go down and 8 to 9 go left.
                    int roll = RNG.random(direction);

                    if (roll < up)
                    {
                        // When far from the edge (more than a third, then more than a fifth, of
                        // the dimension), up to two extra cells are dug in the same direction if
                        // still 0. A single move can then cover three cells, each extra cell
                        // costing one step of the budget.
                        if(up > this.height / 3 && map[x, y - 1] == 0)
                        {
                            y--;
                            luck--;
                            map[x, y] = 1;
                        }
                        if (up > this.height / 5 && map[x, y - 1] == 0)
                        {
                            y--;
                            luck--;
                            map[x, y] = 1;
                        }
                        // The final step of the move is taken whether or not the extra steps
                        // happened; the cell reached is set to 1 after the branch.
                        y--;
                    }
                    else if (roll < up + down)
                    {
                        if (down > this.height / 3 && map[x, y + 1] == 0)
						{
                            y++;
                            luck--;
                            map[x, y] = 1;
                        }
                        if (down > this.height / 5 && map[x, y + 1] == 0)
                        {
                            y++;
                            luck--;
                            map[x, y] = 1;
                        }
                        y++;
                    }
                    else if (roll < up + down + right)
                    {
                        if (right > this.width / 3 && map[x + 1, y] == 0)
                        {
                            x++;
                            luck--;
                            map[x, y] = 1;
                        }
                        if (right > this.width / 5 && map[x + 1, y] == 0)
                        {
                            x++;
                            luck--;
                            map[x, y] = 1;
                        }
                        x++;
                    }
                    else
                    {
                        if (left > this.width / 3 && map[x - 1, y] == 0)
                        {
                            x--;
                            luck--;
                            map[x, y] = 1;
                        }
                        if (left > this.width / 5 && map[x - 1, y] == 0)
                        {
                            x--;
                            luck--;
                            map[x, y] = 1;
                        }
                        x--;
                    }
                    
                    map[x, y] = 1;
                }
                else
                {
                    // When no direction has weight, the walk restarts from a wall cell given by
                    // getRandomThickWall, used only if it is non-null and strictly inside the
                    // border. Otherwise this iteration is spent without digging.
                    Location wall = MapUtils.getRandomThickWall(map);
                    if(wall != null && wall.x > 0 && wall.x < this.width - 1 && wall.y > 0 && wall.y < this.height - 1)
                    {
                        x = wall.x;
                        y = wall.y;
                        map[x, y] = 1;
                    }
                }
            }

            

            // The first entrance, called with entranceUp true, goes on a random side; a second,
            // called with false, goes on the opposite side only when entrances is 2.
            Direction upEntranceSide = (Direction)RNG.random(4);
            carveEntrance(map, upEntranceSide, true);

            if(this.entrances == 2)
            {
                switch (upEntranceSide)
                {
                    case (Direction.North):
                        carveEntrance(map, Direction.South, false);
                        break;
                    case (Direction.South):
                        carveEntrance(map, Direction.North, false);
                        break;
                    case (Direction.East):
                        carveEntrance(map, Direction.West, false);
                        break;
                    case (Direction.West):
                        carveEntrance(map, Direction.East, false);
                        break;
                }
            }

            // Each add call takes the count returned by the previous one, so reordering them
            // changes the counts each call sees; addShrooms runs twice.
            int floors = MapUtils.clearFloors(map);

            // Runs after clearFloors and before the feature calls, passing 53 and 1 to
            // replaceValues.
            MapUtils.replaceValues(map, 53, 1);
            floors = MapUtils.addTraps(map, floors, 2 * threshold);
            floors = MapUtils.addGraves(map, floors, 5 * threshold);
            floors = MapUtils.addBoulders(map, floors, 2 * threshold);
            floors = MapUtils.addTrainers(map, floors, 5 * threshold);
            floors = MapUtils.addTriggers(map, floors, 4 * threshold);
            floors = MapUtils.addStorages(map, floors, 5 * threshold);
            floors = MapUtils.addShrooms(map, floors);
            floors = MapUtils.addShrooms(map, floors);

            return map;
        }

        /// <summary>
        /// Carves a 3 by 3 block centred on the middle of the given side, one cell in from the
        /// border. It tries to reach the dug area with a corridor from either flank, and otherwise
        /// digs straight toward the centre. It then writes 54 or 55 into the block's middle cell
        /// depending on entranceUp.
        /// </summary>
        private void carveEntrance(int[,] map, Direction direction, bool entranceUp)
        {
            bool connected = false;
            switch (direction)
            {
                case (Direction.North):
                    // For width 31 this covers columns 14 to 16 and rows 1 to 3, so the middle
                    // cell is (15, 2).
                    MapUtils.carveRectangle(map, width / 2 - 1, 1, 3, 3, 1);
                    // The left flank is tried only while the cells beside the block's top and
                    // bottom rows are still 0.
                    if(map[width / 2 - 2, 1] == 0 && map[width / 2 - 2, 3] == 0)
                    {
                        // Scans column width / 2 - 5 (10 for width 31) downward from row 2 to just
                        // above the centre row. A corridor is carved to the first cell equal to 1
                        // only, and the scan stops there.
                        for (int i = 2; i < height / 2; i++)
                        {
                            if (map[width / 2 - 5, i] == 1)
                            {
                                MapUtils.carveCorridor(map, width / 2 - 2, 2, width / 2 - 5, i);
                                connected = true;
                                break;
                            }
                        }
                    }
                    // The right flank is tried independently, so both sides may get a corridor.
                    if (map[width / 2 + 2, 1] == 0 && map[width / 2 + 2, 3] == 0)
                    {
                        for (int i = 2; i < height / 2; i++)
                        {
                            if (map[width / 2 + 5, i] == 1)
                            {
                                MapUtils.carveCorridor(map, width / 2 + 2, 2, width / 2 + 5, i);
                                connected = true;
                                break;
                            }
                        }
                    }
                    // With neither flank connected, a straight corridor runs from just below the
                    // block to the centre where the walk began.
                    if (!connected)
                    {
                        MapUtils.carveCorridor(map, width / 2, 4, width / 2, height / 2);
                    }

                    // Writes 54 into the middle cell when entranceUp is true, else 55.
                    if (entranceUp)
                    {
                        map[width / 2, 2] = 54;
                    }
                    else
                    {
                        map[width / 2, 2] = 55;
                    }

                    break;
                case (Direction.South):
                    // Mirror of the north case: the block spans rows height - 4 to height - 2, and
                    // the scans run upward from row height - 3.
                    MapUtils.carveRectangle(map, width / 2 - 1, height - 4, 3, 3, 1);
                    if (map[width / 2 - 2, height - 2] == 0 && map[width / 2 - 2, height - 4] == 0)
                    {
                        for (int i = 2; i < height / 2; i++)
                        {
                            if (map[width / 2 - 5, height - 1 - i] == 1)
                            {
                                MapUtils.carveCorridor(map, width / 2 - 5, height - 1 - i, width / 2 - 2, height - 3);
                                connected = true;
                                break;
                            }
                        }
                    }
                    if (map[width / 2 + 2, height - 2] == 0 && map[width / 2 + 2, height - 4] == 0)
                    {
                        for (int i = 2; i < height / 2; i++)
                        {
                            if (map[width / 2 + 5, height - 1 - i] == 1)
                            {
                                MapUtils.carveCorridor(map, width / 2 + 5, height - 1 - i, width / 2 + 2, height - 3);
                                connected = true;
                                break;
                            }
                        }
                    }
                    if (!connected)
                    {
                        MapUtils.carveCorridor(map, width / 2, height / 2, width / 2, height - 5);
                    }

                    if (entranceUp)
                    {
                        map[width / 2, height - 3] = 54;
                    }
                    else
                    {
                        map[width / 2, height - 3] = 55;
                    }
                    break;

                case (Direction.East):
                    // Same pattern rotated: the block spans columns width - 4 to width - 2 around
                    // the centre row, and the scans run leftward along rows height / 2 - 5 and
                    // height / 2 + 5.
                    MapUtils.carveRectangle(map, width - 4, height / 2 - 1, 3, 3, 1);
                    if (map[width - 2, height / 2 - 2] == 0 && map[width - 4, height / 2 - 2] == 0)
                    {
                        for (int i = 2; i < width / 2; i++)
                        {
                            if (map[width - 1 - i, height / 2 - 5] == 1)
                            {
                                MapUtils.carveCorridor(map, width - 1 - i, height / 2 - 5, width - 3, height / 2 - 2);
                                connected = true;
                                break;
                            }
                        }
                    }
                    if (map[width - 2, height / 2 + 2] == 0 && map[width - 4, height / 2 + 2] == 0)
                    {
                        for (int i = 2; i < width / 2; i++)
                        {
                            if (map[width - 1 - i, height / 2 + 5] == 1)
                            {
                                MapUtils.carveCorridor(map, width - 1 - i, height / 2 + 5, width - 3, height / 2 + 2);
                                connected = true;
                                break;
                            }
                        }
                    }
                    if (!connected)
                    {
                        MapUtils.carveCorridor(map, width - 5, height / 2, width / 2, height / 2);
                    }

                    if (entranceUp)
                    {
                        map[width - 3, height / 2] = 54;
                    }
                    else
                    {
                        map[width - 3, height / 2] = 55;
                    }
                    break;
                case (Direction.West):
                    // The block spans columns 1 to 3 around the centre row; the scans move
                    // rightward from column 2, and the fallback digs from column 4 to the centre.
                    MapUtils.carveRectangle(map, 1, height / 2 - 1, 3, 3, 1);
                    if (map[1, height / 2 - 2] == 0 && map[3, height / 2 - 2] == 0)
                    {
                        for (int i = 2; i < width / 2; i++)
                        {
                            if (map[i, height / 2 - 5] == 1)
                            {
                                MapUtils.carveCorridor(map, 2, height / 2 - 2, i, height / 2 - 5);
                                connected = true;
                                break;
                            }
                        }
                    }
                    if (map[1, height / 2 + 2] == 0 && map[3, height / 2 + 2] == 0)
                    {
                        for (int i = 2; i < width / 2; i++)
                        {
                            if (map[i, height / 2 + 5] == 1)
                            {
                                MapUtils.carveCorridor(map, 2, height / 2 + 2, i, height / 2 + 5);
                                connected = true;
                                break;
                            }
                        }
                    }
                    if (!connected)
                    {
                        MapUtils.carveCorridor(map, 4, height / 2, width / 2, height / 2);
                    }

                    if (entranceUp)
                    {
                        map[2, height / 2] = 54;
                    }
                    else
                    {
                        map[2, height / 2] = 55;
                    }

                    break;
            }
        }

        public override string ToString()
        {
            return MapUtils.toString(this.array, this.width, this.height);
        }

        public int getWidth() => this.width;

        public int getHeight() => this.height;

        public int getEntrances() => this.entrances;

        /// <summary>
        /// Returns the stored grid itself, not a copy, so edits by callers affect this mine and its
        /// ToString output.
        /// </summary>
        public int[,] getArray() => this.array;


    }
}
