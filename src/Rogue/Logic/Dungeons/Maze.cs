/*
 * Builds a fixed-size grid of ints as a maze, filling it in the constructor and exposing it
 * through getters. generateMap first places one or two 3 by 3 blocks near opposite edges. It then
 * grows passages from the first block's corners with a randomised frontier list. getTargetLocation
 * picks an unvisited neighbour two cells away, and carvePathTo opens the two cells toward it.
 * Afterwards the second block gets one opening, and MapUtils places features in a fixed order that
 * threads the running floor count through each call.
 */
using System.Collections.Generic;
using Jaldalin.Utils;

namespace Rogue.Logic.Dungeons
{
    public class Maze
    {
        /// <summary>
        /// Default for the constructor's threshold parameter; generateMap passes it unchanged to
        /// addTraps and multiplied by 5 to addTriggers.
        /// </summary>
        private const int THRESHOLD = 30;

        private int width;
        private int height;

        private int entrances;
        /// <summary>
        /// The generated grid, indexed [x, y] with x below width and y below height; set once by
        /// the constructor.
        /// </summary>
        private int[,] array;

        public Maze(MapSize size, int entrances, int threshold = THRESHOLD)
        {
            // All four sizes give odd dimensions, so the border rows and columns (0 and width-1,
            // e.g. 30 for 31) are even. The passage cells reached in steps of two from odd
            // starting coordinates therefore stay odd.
            switch(size)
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

			// Frontier of cells that may still have unvisited neighbours; items are taken from
			// random positions, not only the end.
			List<Location> stack = new List<Location>();

			int x = 0, y = 0;
            int x2 = 0, y2 = 0;

            // The random side sets where the first block goes; the second block, if any, goes on
            // the opposite side.
            Direction direction = (Direction)RNG.random(4);
			switch (direction)
			{
				case Direction.North:
					// Gives an odd column: if RNG.random returns 5, x = 5 * 2 + 3 = 13, which
					// keeps the block's corners on the odd lattice the maze walks.
					x = (RNG.random((this.width / 2) - 4) * 2) + 3;
					y = 3;
					MapUtils.carveRectangle(map, x, y, 3, 3, 1);
					// Marks the block's middle cell with 54; the second block's middle gets 55.
					map[x + 1, y + 1] = 54;

					if (this.entrances == 2)
					{
						// The second block is written as 1 before the maze grows, and
						// getTargetLocation only accepts cells still 0. So passages never enter
						// it, and it stays sealed until the opening step below.
						x2 = (RNG.random((this.width / 2) - 4) * 2) + 3;
						y2 = this.height - 6;
						MapUtils.carveRectangle(map, x2, y2, 3, 3, 1);
						map[x2 + 1, y2 + 1] = 55;
					}
					break;
				case Direction.South:
					x = (RNG.random((this.width / 2) - 4) * 2) + 3;
					y = this.height - 6;
					MapUtils.carveRectangle(map, x, y, 3, 3, 1);
					map[x + 1, y + 1] = 54;

					if (this.entrances == 2)
					{
						x2 = (RNG.random((this.width / 2) - 4) * 2) + 3;
						y2 = 3;
						MapUtils.carveRectangle(map, x2, y2, 3, 3, 1);
						map[x2 + 1, y2 + 1] = 55;
					}
					break;
				case Direction.East:
					x = this.width - 6;
					y = (RNG.random((this.height / 2) - 4) * 2) + 3;
					MapUtils.carveRectangle(map, x, y, 3, 3, 1);
					map[x + 1, y + 1] = 54;

					if (this.entrances == 2)
					{
						x2 = 3;
						y2 = (RNG.random((this.height / 2) - 4) * 2) + 3;
						MapUtils.carveRectangle(map, x2, y2, 3, 3, 1);
						map[x2 + 1, y2 + 1] = 55;
					}
					break;
				case Direction.West:
					x = 3;
					y = (RNG.random((this.height / 2) - 4) * 2) + 3;
					MapUtils.carveRectangle(map, x, y, 3, 3, 1);
					map[x + 1, y + 1] = 54;

					if (this.entrances == 2)
					{
						x2 = this.width - 6;
						y2 = (RNG.random((this.height / 2) - 4) * 2) + 3;
						MapUtils.carveRectangle(map, x2, y2, 3, 3, 1);
						map[x2 + 1, y2 + 1] = 55;
					}
					break;
			}
			
			// Seeds the frontier with the first block's four corner cells, all on the odd lattice,
			// so passages can start from any side of it.
			stack.Add(new Location(x, y));
            stack.Add(new Location(x + 2, y));
            stack.Add(new Location(x + 2, y + 2));
            stack.Add(new Location(x, y + 2));

            while(stack.Count > 0)
            {
                // A source keeps its place in the list after a successful carve and is removed
                // only once getTargetLocation finds nothing. The loop therefore ends only when no
                // listed cell has an unvisited neighbour.
                int index = RNG.random(stack.Count);
                Location source = stack[index];

                Location target = getTargetLocation(map, source);

                if(target != null)
                {
                    carvePathTo(map, source, target);
                    stack.Add(target);
                }
                else
                    stack.RemoveAt(index);
            }

			// Opens one of eight cells bordering the second block's corners. For example, case 0
			// sets (x2, y2 - 1), the wall cell above the block's top-left corner, so the otherwise
			// closed block gets a single gap. With one entrance, x2 and y2 stay 0 and this is
			// skipped.
			if (this.entrances == 2)
			{
				switch (RNG.random(8))
				{
					case (0):
						map[x2 + 0, y2 - 1] = 1;
						break;
					case (1):
						map[x2 + 2, y2 - 1] = 1;
						break;
					case (2):
						map[x2 + 3, y2 + 0] = 1;
						break;
					case (3):
						map[x2 + 3, y2 + 2] = 1;
						break;
					case (4):
						map[x2 + 2, y2 + 3] = 1;
						break;
					case (5):
						map[x2 + 0, y2 + 3] = 1;
						break;
					case (6):
						map[x2 - 1, y2 + 0] = 1;
						break;
					case (7):
						map[x2 - 1, y2 + 2] = 1;
						break;
				}
			}

			// Each add call receives the floor count returned by the previous one, so their order
			// changes what each sees.
			int floors = MapUtils.clearFloors(map);
            floors = MapUtils.addTraps(map, floors, threshold);
            floors = MapUtils.addTriggers(map, floors, 5 * threshold);
            floors = MapUtils.addShrooms(map, floors);

			// Marks 3 or more dead ends with 70; a null from getRandomDeadEnd just skips that
			// mark.
			int count = RNG.random(3) + 3;
			for (int i = 0; i < count; i++)
			{
				Location dead = MapUtils.getRandomDeadEnd(map);
				if (dead != null)
				{
					map[dead.x, dead.y] = 70;
				}
			}

			return map;
        }

        /// <summary>
        /// Returns a random neighbour two cells away along an axis, provided both it and the cell
        /// between are still 0 and it stays off the border. Returns null when there is none.
        /// </summary>
        private Location getTargetLocation(int[,] map, Location source)
        {
            if (map != null && source != null)
            {
                bool n = false;
                bool s = false;
                bool e = false;
                bool w = false;
                int count = 0;
                // The strict bounds keep targets off the border: for height 31, a south move needs
                // source.y + 2 < 30, so targets reach at most row 29.
                if (source.y - 2 > 0
                    && map[source.x, source.y - 1] == 0
                    && map[source.x, source.y - 2] == 0)
                {
                    n = true;
                    count++;
                }
                if (source.y + 2 < (this.height) - 1
                    && map[source.x, source.y + 1] == 0
                    && map[source.x, source.y + 2] == 0)
                {
                    s = true;
                    count++;
                }
                if (source.x + 2 < (this.width) - 1
                    && map[source.x + 1, source.y] == 0
                    && map[source.x + 2, source.y] == 0)
                {
                    e = true;
                    count++;
                }
                if (source.x - 2 > 0
                    && map[source.x - 1, source.y] == 0
                    && map[source.x - 2, source.y] == 0)
                {
                    w = true;
                    count++;
                }

                if(count > 0)
                {
                    // Picks the roll-th available direction in the order n, s, e, w. For example,
                    // with only s and w open, count is 2 and a roll of 1 skips s (1 becomes 0) and
                    // returns the west cell.
                    int direction = RNG.random(count);
                    if (n)
                    {
                        if (direction == 0)
                            return new Location(source.x, source.y - 2);
                        else
                            direction--;
                    }
                    if (s)
                    {
                        if (direction == 0)
                            return new Location(source.x, source.y + 2);
                        else
                            direction--;
                    }
                    if (e)
                    {
                        if (direction == 0)
                            return new Location(source.x + 2, source.y);
                        else
                            direction--;
                    }
                    if (w)
                    {
                        if (direction == 0)
                            return new Location(source.x - 2, source.y);
                        else
                            direction--;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the two cells from source toward target to 1; it does nothing unless both points
        /// are strictly inside the border and target is exactly two cells away on one axis.
        /// </summary>
        private void carvePathTo(int[,] map, Location source, Location target)
        {
            if (map != null && source != null && target != null
                && source.x > 0 && source.x < this.width - 1
                && source.y > 0 && source.y < this.height - 1
                && target.x > 0 && target.x < this.width - 1
                && target.y > 0 && target.y < this.height - 1)
            {
                if (source.x == target.x || source.y == target.y)
                {
                    int x = target.x - source.x;
                    int y = target.y - source.y;

                    if (x == -2)
                    {
                        map[source.x - 1, source.y] = 1;
                        map[source.x - 2, source.y] = 1;
                    }
                    else if (x == 2)
                    {
                        map[source.x + 1, source.y] = 1;
                        map[source.x + 2, source.y] = 1;
                    }
                    else if (y == -2)
                    {
                        map[source.x, source.y - 1] = 1;
                        map[source.x, source.y - 2] = 1;
                    }
                    else if (y == 2)
                    {
                        map[source.x, source.y + 1] = 1;
                        map[source.x, source.y + 2] = 1;
                    }
                }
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
        /// Returns the field itself, not a copy, so changes made by a caller show up in this object
        /// and in ToString.
        /// </summary>
        public int[,] getArray() => this.array;
    }
}
