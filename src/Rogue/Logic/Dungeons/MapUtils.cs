using System;
using System.Collections.Generic;
using System.Text;

using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons {
    /// <summary>
    /// Helpers on the generators' int maps (indexed [x, y], values from MapTile: 0 wall, 1 floor,
    /// negative values are unjoined room labels), and the builders that turn such a map, a
    /// traveler hunt or a quest file into an Area.
    /// </summary>
    public static class MapUtils {
        /// <summary>
        /// Names of the monsters hunted in a traveler area, in Traveler order.
        /// </summary>
        private static string[] TRAVELER_NAMES = {
            "Cave bear", "Drake", "Floater", "Glutopod", "Infernal", "Mamalob", "Wraith", "Banshee",
            "Air elemental", "Earth elemental", "Fire elemental", "Water elemental", "Troll", "Demonrat"
        };

        // area builders ///////////////////////////////////////////////////

        /// <summary>
        /// Builds a generated level. Random type and size are resolved first; entrances is 2 for a
        /// level with a way down and 1 for the last level, which gets a boss; stairs picks stairs
        /// over ladders for the entrances.
        /// </summary>
        public static Area createArea(MapType type, MapSize size, int entrances, bool stairs) {
            Area area = createPlainArea(type, size, entrances, stairs);

            if (entrances == 1) {
                Location location = getFarLocation(area);
                if (location != null) {
                    area.addCreature(new Boss(), location.x, location.y);
                }
            }

            return area;
        }

        /// <summary>
        /// Builds the one-level hunt for the traveler told of in the tavern: a random level with a
        /// single way up and the named monster as the quest boss, away from the entrance.
        /// </summary>
        public static Area createTravelerArea(Traveler traveler) {
            Area area = createPlainArea(MapType.Random, MapSize.Random, 1, false);

            if (traveler >= 0 && traveler < Traveler.Entries) {
                Creature creature = Creature.createNamedCreature(TRAVELER_NAMES[(int)traveler]);
                Location location = getFarLocation(area);
                if (creature != null && location != null) {
                    creature.setQuestBoss(true);
                    area.addCreature(creature, location.x, location.y);
                }
            }

            return area;
        }

        /// <summary>
        /// Loads a quest map from the "dungeons" data (a mod file overrides the built-in one; the
        /// checksum must hold, or null is returned). The file's root is an area element as
        /// Area.toXMLTree writes it. Unless editable, the Extra placeholders are resolved into
        /// real tiles and creatures, and the player spawn is taken from its marker. Revealed
        /// shows the hidden rooms as floor.
        /// </summary>
        public static Area loadCustomArea(string file, bool editable, bool revealed) {
            XMLTree tree = Singletons.readModableData(file, "dungeons");
            if (tree == null || tree.getRoot() == null) {
                return null;
            }

            Area area = new Area(tree.getRoot());

            if (!editable) {
                resolveExtras(area);
            }

            // Revealed is a view flag that is not saved, so an editor can show hidden rooms as
            // floor without writing them back revealed.
            area.revealed = revealed;

            area.rebuild();
            return area;
        }

        /// <summary>
        /// Runs the generator for the type and turns its map into an Area with tiles, creatures
        /// and items.
        /// </summary>
        private static Area createPlainArea(MapType type, MapSize size, int entrances, bool stairs) {
            if (type == MapType.Random) {
                type = (MapType)RNG.random(4);
            }
            if (size == MapSize.Random) {
                size = (MapSize)RNG.random(4);
            }

            int[,] map;
            switch (type) {
                case MapType.Cavern:
                    map = new Cavern(size, entrances).getArray();
                    break;
                case MapType.Mine:
                    map = new Mine(size, entrances).getArray();
                    break;
                case MapType.Maze:
                    map = new Maze(size, entrances).getArray();
                    break;
                default:
                    map = new CellMap(size, entrances).getArray();
                    break;
            }

            Area area = new Area(size);
            area.setName(type.ToString());
            fillArea(area, map, stairs);

            // Creatures and items scale with the map: 6 and 3 on a small map, 25 and 12 on a
            // large one. Creatures keep 6 cells away from the way up.
            int cells = area.getWidth() * area.getHeight();
            Location entrance = area.getEntranceUp();
            for (int i = area.getCreatureCount(), n = cells / 160; i < n; i++) {
                Location location = area.getRandomLocation();
                if (location != null && (entrance == null || Math.Abs(location.x - entrance.x) > 5 || Math.Abs(location.y - entrance.y) > 5)) {
                    Creature creature = Creature.createRandomCreature();
                    if (creature != null) {
                        area.addCreature(creature, location.x, location.y);
                    }
                }
            }
            for (int i = 0, n = cells / 320; i < n; i++) {
                Location location = area.getRandomLocation();
                if (location != null) {
                    Item item = Item.createRandomItem();
                    if (item != null) {
                        area.addItem(item, location.x, location.y);
                    }
                }
            }

            area.rebuild();
            return area;
        }

        /// <summary>
        /// Copies the int map into the area: the layers first, then one tile or creature per
        /// marker value (see MapTile). Torches sit on walls and face a floor neighbour.
        /// </summary>
        private static void fillArea(Area area, int[,] map, bool stairs) {
            int width = Math.Min(area.getWidth(), map.GetLength(0));
            int height = Math.Min(area.getHeight(), map.GetLength(1));

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    int value = map[x, y];
                    area.setFloor(x, y, value != (int)MapTile.WALL && value != (int)MapTile.TORCH);
                    area.setChasm(x, y, value == (int)MapTile.CHASM || value == (int)MapTile.BRIDGE);
                }
            }

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    Tile tile = null;
                    switch ((MapTile)map[x, y]) {
                        case MapTile.DOOR:
                            tile = new Door();
                            break;
                        case MapTile.EXIT_UP:
                            tile = new Entrance(stairs ? Entrance.STAIRS_UP : Entrance.LADDER_UP);
                            break;
                        case MapTile.EXIT_DN:
                            tile = new Entrance(stairs ? Entrance.STAIRS_DOWN : Entrance.LADDER_DOWN);
                            break;
                        case MapTile.TRAP:
                            tile = new Trap();
                            break;
                        case MapTile.SIGN:
                            tile = new Sign();
                            break;
                        case MapTile.GATE:
                            tile = new Gate();
                            break;
                        case MapTile.LEVER:
                            tile = new Lever();
                            break;
                        case MapTile.TORCH:
                            tile = createTorch(map, x, y);
                            break;
                        case MapTile.GRAVE:
                            tile = new Grave();
                            break;
                        case MapTile.BLOOD:
                            tile = new Blood();
                            break;
                        case MapTile.DECAL:
                            tile = new Decal(RNG.random(Decal.SYMBOLS));
                            break;
                        case MapTile.PILLAR:
                            tile = new Pillar(Direction.North);
                            break;
                        case MapTile.BRIDGE:
                            tile = new Bridge(Bridge.HORIZONTAL);
                            break;
                        case MapTile.SHROOM:
                            tile = new Shroom();
                            break;
                        case MapTile.BOULDER:
                            tile = new Boulder();
                            break;
                        case MapTile.TRAINER:
                            tile = new Trainer();
                            break;
                        case MapTile.SPAWNER:
                            tile = new Spawner();
                            break;
                        case MapTile.STORAGE:
                            tile = new Storage();
                            break;
                        case MapTile.TRIGGER:
                            tile = new Trigger(RNG.random(2));
                            break;
                        case MapTile.ALARMER:
                            tile = new Trigger(Trigger.ALARM_TRIGGER);
                            break;
                        case MapTile.CRUSHER:
                            tile = new Trigger(Trigger.CRUSH_TRIGGER);
                            break;
                        case MapTile.CLOSER:
                            tile = new Trigger(Trigger.GATE_TRIGGER);
                            break;
                        case MapTile.CREATURE:
                            Creature creature = Creature.createRandomCreature();
                            if (creature != null) {
                                area.addCreature(creature, x, y);
                            }
                            break;
                    }

                    if (tile != null) {
                        area.addTile(tile, x, y);
                    }
                }
            }
        }

        /// <summary>
        /// A torch faces its first floor neighbour in the order north, south, east, west, so its
        /// lamp lands on that floor; half of them start lit.
        /// </summary>
        private static Torch createTorch(int[,] map, int x, int y) {
            Direction direction = Direction.North;
            if (y > 0 && map[x, y - 1] != 0) {
                direction = Direction.North;
            } else if (y < map.GetLength(1) - 1 && map[x, y + 1] != 0) {
                direction = Direction.South;
            } else if (x < map.GetLength(0) - 1 && map[x + 1, y] != 0) {
                direction = Direction.East;
            } else if (x > 0 && map[x - 1, y] != 0) {
                direction = Direction.West;
            }

            Torch torch = new Torch(direction);
            if (RNG.random(100) < 50) {
                torch.setLightRadius(2);
            }
            return torch;
        }

        /// <summary>
        /// Turns the editor's Extra placeholders into what they stand for. Of several exit
        /// markers of one direction a single random one becomes the entrance.
        /// </summary>
        private static void resolveExtras(Area area) {
            List<Tile> exitsUp = new List<Tile>();
            List<Tile> exitsDown = new List<Tile>();

            for (int i = area.getTileCount() - 1; i >= 0; i--) {
                Tile tile = area.getTile(i);
                if (tile is Extra) {
                    int x = tile.getX();
                    int y = tile.getY();
                    Tile replacement = null;

                    switch (tile.getSubType()) {
                        case Extra.PLAYER_SPAWN:
                            area.setPlayerSpawn(new Location(x, y));
                            break;
                        case Extra.RANDOM_CREATURE:
                            Creature creature = Creature.createRandomCreature();
                            if (creature != null) {
                                area.addCreature(creature, x, y);
                            }
                            break;
                        case Extra.RANDOM_DOOR:
                            replacement = new Door();
                            break;
                        case Extra.RANDOM_STORAGE:
                            replacement = new Storage();
                            break;
                        case Extra.RANDOM_TRAINER:
                            replacement = new Trainer();
                            break;
                        case Extra.RANDOM_TRAP:
                            replacement = new Trap();
                            break;
                        case Extra.RANDOM_GATE:
                            replacement = new Gate(RNG.random(100) < 50);
                            break;
                        case Extra.RANDOM_EXIT_UP:
                            exitsUp.Add(tile);
                            break;
                        case Extra.RANDOM_EXIT_DN:
                            exitsDown.Add(tile);
                            break;
                    }

                    area.removeTile(tile);
                    if (replacement != null) {
                        area.addTile(replacement, x, y);
                    }
                }
            }

            if (exitsUp.Count > 0) {
                Tile tile = exitsUp[RNG.random(exitsUp.Count)];
                area.addTile(new Entrance(Entrance.STAIRS_UP), tile.getX(), tile.getY());
            }
            if (exitsDown.Count > 0) {
                Tile tile = exitsDown[RNG.random(exitsDown.Count)];
                area.addTile(new Entrance(Entrance.STAIRS_DOWN), tile.getX(), tile.getY());
            }
        }

        /// <summary>
        /// A free location, preferring one at least a third of the map away from the way up; null
        /// when the map has no free cell.
        /// </summary>
        private static Location getFarLocation(Area area) {
            Location entrance = area.getEntranceUp();
            Location location = null;
            int distance = Math.Min(area.getWidth(), area.getHeight()) / 3;

            for (int i = 0; i < 50; i++) {
                location = area.getRandomLocation();
                if (location == null || entrance == null ||
                    Math.Abs(location.x - entrance.x) >= distance || Math.Abs(location.y - entrance.y) >= distance) {
                    break;
                }
            }

            return location;
        }

        // carving ///////////////////////////////////////////////////////////

        /// <summary>
        /// Sets every cell of the rectangle at (x, y) of w by h cells to value.
        /// </summary>
        public static void carveRectangle(int[,] map, int x, int y, int w, int h, int value) {
            for (int j = y; j < y + h; j++) {
                for (int i = x; i < x + w; i++) {
                    map[i, j] = value;
                }
            }
        }

        public static void carveCorridor(int[,] map, Corridor corridor) {
            carveCorridor(map, corridor.entry.x, corridor.entry.y, corridor.exit.x, corridor.exit.y);
        }

        /// <summary>
        /// Carves an L-shaped corridor, both ends included: along the row of the first point, then
        /// along the column of the second. Only walls are carved, so markers on the way stay. When
        /// two or more walls were carved, the first one becomes a door (53).
        /// </summary>
        public static void carveCorridor(int[,] map, int x0, int y0, int x1, int y1) {
            Location door = null;
            int carved = 0;

            int x = x0;
            int y = y0;
            int dx = Math.Sign(x1 - x0);
            int dy = Math.Sign(y1 - y0);

            while (true) {
                if (map[x, y] == (int)MapTile.WALL) {
                    map[x, y] = (int)MapTile.FLOOR;
                    if (carved++ == 0) {
                        door = new Location(x, y);
                    }
                }

                if (x != x1) {
                    x += dx;
                } else if (y != y1) {
                    y += dy;
                } else {
                    break;
                }
            }

            if (carved >= 2) {
                map[door.x, door.y] = (int)MapTile.DOOR;
            }
        }

        /// <summary>
        /// Finds the shortest straight link from a cell holding from to a cell holding to; only
        /// cells touching a wall are tried. Null when either value is missing.
        /// </summary>
        public static Corridor findShortestCorridor(int[,] map, int from, int to) {
            List<Location> sources = getEdgeCells(map, from);
            List<Location> targets = getEdgeCells(map, to);
            Corridor shortest = null;
            int best = int.MaxValue;

            for (int i = 0; i < sources.Count; i++) {
                Location source = sources[i];
                for (int j = 0; j < targets.Count; j++) {
                    Location target = targets[j];
                    int dx = target.x - source.x;
                    int dy = target.y - source.y;
                    int distance = dx * dx + dy * dy;
                    if (distance < best) {
                        best = distance;
                        shortest = new Corridor(source, target);
                    }
                }
            }

            return shortest;
        }

        private static List<Location> getEdgeCells(int[,] map, int value) {
            List<Location> cells = new List<Location>();
            int width = map.GetLength(0);
            int height = map.GetLength(1);

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    if (map[x, y] == value && (
                        x == 0 || y == 0 || x == width - 1 || y == height - 1 ||
                        map[x - 1, y] == 0 || map[x + 1, y] == 0 || map[x, y - 1] == 0 || map[x, y + 1] == 0)) {
                        cells.Add(new Location(x, y));
                    }
                }
            }

            return cells;
        }

        /// <summary>
        /// Replaces the 4-connected region of equal values at (x, y) with value.
        /// </summary>
        public static void floodFill(int[,] map, int x, int y, int value) {
            int width = map.GetLength(0);
            int height = map.GetLength(1);
            if (x < 0 || y < 0 || x >= width || y >= height) {
                return;
            }

            int old = map[x, y];
            if (old == value) {
                return;
            }

            Stack<Location> stack = new Stack<Location>();
            stack.Push(new Location(x, y));

            while (stack.Count > 0) {
                Location cell = stack.Pop();
                if (cell.x >= 0 && cell.y >= 0 && cell.x < width && cell.y < height && map[cell.x, cell.y] == old) {
                    map[cell.x, cell.y] = value;
                    stack.Push(new Location(cell.x + 1, cell.y));
                    stack.Push(new Location(cell.x - 1, cell.y));
                    stack.Push(new Location(cell.x, cell.y + 1));
                    stack.Push(new Location(cell.x, cell.y - 1));
                }
            }
        }

        public static void replaceValues(int[,] map, int from, int to) {
            for (int y = 0; y < map.GetLength(1); y++) {
                for (int x = 0; x < map.GetLength(0); x++) {
                    if (map[x, y] == from) {
                        map[x, y] = to;
                    }
                }
            }
        }

        public static int countValues(int[,] map, int value) {
            int count = 0;
            for (int y = 0; y < map.GetLength(1); y++) {
                for (int x = 0; x < map.GetLength(0); x++) {
                    if (map[x, y] == value) {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Turns every room label (negative value) into floor and returns the number of floor
        /// cells, which the add* passes then spend.
        /// </summary>
        public static int clearFloors(int[,] map) {
            for (int y = 0; y < map.GetLength(1); y++) {
                for (int x = 0; x < map.GetLength(0); x++) {
                    if (map[x, y] < 0) {
                        map[x, y] = (int)MapTile.FLOOR;
                    }
                }
            }
            return countValues(map, (int)MapTile.FLOOR);
        }

        /// <summary>
        /// Four passes of the cave rule on the inner cells: a cell becomes wall with five or more
        /// wall neighbours and floor otherwise. The outer ring stays wall.
        /// </summary>
        public static void smoothenWalls(int[,] map, int width, int height) {
            for (int pass = 0; pass < 4; pass++) {
                int[,] copy = (int[,])map.Clone();
                for (int y = 1; y < height - 1; y++) {
                    for (int x = 1; x < width - 1; x++) {
                        map[x, y] = countWallNeighbours(copy, x, y, width, height) >= 5 ? 0 : 1;
                    }
                }
            }
        }

        /// <summary>
        /// Two passes that wall up floor cells with fewer than two floor cells beside them (north,
        /// south, east, west), removing one-cell spurs.
        /// </summary>
        public static void smoothenFloors(int[,] map, int width, int height) {
            for (int pass = 0; pass < 2; pass++) {
                for (int y = 1; y < height - 1; y++) {
                    for (int x = 1; x < width - 1; x++) {
                        if (map[x, y] == 1) {
                            int floors = (map[x - 1, y] == 1 ? 1 : 0) + (map[x + 1, y] == 1 ? 1 : 0) +
                                         (map[x, y - 1] == 1 ? 1 : 0) + (map[x, y + 1] == 1 ? 1 : 0);
                            if (floors < 2) {
                                map[x, y] = 0;
                            }
                        }
                    }
                }
            }
        }

        private static int countWallNeighbours(int[,] map, int x, int y, int width, int height) {
            int count = 0;
            for (int j = y - 1; j <= y + 1; j++) {
                for (int i = x - 1; i <= x + 1; i++) {
                    if ((i != x || j != y) && (i < 0 || j < 0 || i >= width || j >= height || map[i, j] == 0)) {
                        count++;
                    }
                }
            }
            return count;
        }

        // transforms ////////////////////////////////////////////////////////

        /// <summary>
        /// Turns the map upside down in place.
        /// </summary>
        public static void flip(int[,] map) {
            int width = map.GetLength(0);
            int height = map.GetLength(1);
            for (int y = 0; y < height / 2; y++) {
                for (int x = 0; x < width; x++) {
                    int temp = map[x, y];
                    map[x, y] = map[x, height - 1 - y];
                    map[x, height - 1 - y] = temp;
                }
            }
        }

        /// <summary>
        /// Swaps left and right in place.
        /// </summary>
        public static void mirror(int[,] map) {
            int width = map.GetLength(0);
            int height = map.GetLength(1);
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width / 2; x++) {
                    int temp = map[x, y];
                    map[x, y] = map[width - 1 - x, y];
                    map[width - 1 - x, y] = temp;
                }
            }
        }

        /// <summary>
        /// Turns a square map a quarter counter-clockwise in place; a map that is not square
        /// cannot turn in place and is left as it is.
        /// </summary>
        public static void rotateLeft(int[,] map) {
            int size = map.GetLength(0);
            if (size != map.GetLength(1)) {
                return;
            }
            int[,] copy = (int[,])map.Clone();
            for (int y = 0; y < size; y++) {
                for (int x = 0; x < size; x++) {
                    map[x, y] = copy[size - 1 - y, x];
                }
            }
        }

        /// <summary>
        /// Turns a square map a quarter clockwise in place; other maps stay as they are.
        /// </summary>
        public static void rotateRight(int[,] map) {
            int size = map.GetLength(0);
            if (size != map.GetLength(1)) {
                return;
            }
            int[,] copy = (int[,])map.Clone();
            for (int y = 0; y < size; y++) {
                for (int x = 0; x < size; x++) {
                    map[x, y] = copy[y, size - 1 - x];
                }
            }
        }

        // searches //////////////////////////////////////////////////////////

        /// <summary>
        /// A random floor cell with exactly one open cell beside it (north, south, east, west);
        /// null when there is none.
        /// </summary>
        public static Location getRandomDeadEnd(int[,] map) {
            List<Location> list = new List<Location>();
            int width = map.GetLength(0);
            int height = map.GetLength(1);

            for (int y = 1; y < height - 1; y++) {
                for (int x = 1; x < width - 1; x++) {
                    if (map[x, y] == 1) {
                        int open = (map[x - 1, y] != 0 ? 1 : 0) + (map[x + 1, y] != 0 ? 1 : 0) +
                                   (map[x, y - 1] != 0 ? 1 : 0) + (map[x, y + 1] != 0 ? 1 : 0);
                        if (open == 1) {
                            list.Add(new Location(x, y));
                        }
                    }
                }
            }

            return list.Count > 0 ? list[RNG.random(list.Count)] : null;
        }

        /// <summary>
        /// A random inner wall cell with floor on one side and more wall behind it on the other,
        /// so carving it extends a tunnel without breaking into another; null when there is none.
        /// </summary>
        public static Location getRandomThickWall(int[,] map) {
            List<Location> list = new List<Location>();
            int width = map.GetLength(0);
            int height = map.GetLength(1);

            for (int y = 2; y < height - 2; y++) {
                for (int x = 2; x < width - 2; x++) {
                    if (map[x, y] == 0 && (
                        (map[x - 1, y] != 0 && map[x + 1, y] == 0) || (map[x + 1, y] != 0 && map[x - 1, y] == 0) ||
                        (map[x, y - 1] != 0 && map[x, y + 1] == 0) || (map[x, y + 1] != 0 && map[x, y - 1] == 0))) {
                        list.Add(new Location(x, y));
                    }
                }
            }

            return list.Count > 0 ? list[RNG.random(list.Count)] : null;
        }

        // placers ///////////////////////////////////////////////////////////

        /// <summary>
        /// Places the way up (54) and, with two entrances, the way down (55) on floor cells; the
        /// way down goes to the floor cell farthest from the way up of a few random tries.
        /// </summary>
        public static int addEntrances(int[,] map, int count, int entrances) {
            List<Location> floors = getCells(map, false);
            if (floors.Count == 0) {
                return count;
            }

            Location up = floors[RNG.random(floors.Count)];
            map[up.x, up.y] = (int)MapTile.EXIT_UP;
            floors.Remove(up);
            count--;

            if (entrances == 2 && floors.Count > 0) {
                Location down = null;
                int best = -1;
                for (int i = 0; i < 20; i++) {
                    Location candidate = floors[RNG.random(floors.Count)];
                    int distance = Math.Abs(candidate.x - up.x) + Math.Abs(candidate.y - up.y);
                    if (distance > best) {
                        best = distance;
                        down = candidate;
                    }
                }
                map[down.x, down.y] = (int)MapTile.EXIT_DN;
                count--;
            }

            return count;
        }

        /// <summary>
        /// One trap for every threshold floor cells, on any floor.
        /// </summary>
        public static int addTraps(int[,] map, int count, int threshold) {
            return place(map, count, count / threshold, (int)MapTile.TRAP, false);
        }

        /// <summary>
        /// One trigger for every threshold floor cells, on any floor.
        /// </summary>
        public static int addTriggers(int[,] map, int count, int threshold) {
            return place(map, count, count / threshold, (int)MapTile.TRIGGER, false);
        }

        /// <summary>
        /// One grave for every threshold floor cells. Graves block the way, so like every
        /// blocking feature they only go where all eight neighbours are floor.
        /// </summary>
        public static int addGraves(int[,] map, int count, int threshold) {
            return place(map, count, count / threshold, (int)MapTile.GRAVE, true);
        }

        public static int addBoulders(int[,] map, int count, int threshold) {
            return place(map, count, count / threshold, (int)MapTile.BOULDER, true);
        }

        public static int addTrainers(int[,] map, int count, int threshold) {
            return place(map, count, count / threshold, (int)MapTile.TRAINER, true);
        }

        public static int addStorages(int[,] map, int count, int threshold) {
            return place(map, count, count / threshold, (int)MapTile.STORAGE, true);
        }

        /// <summary>
        /// Up to one mushroom patch for every 100 floor cells, at least one.
        /// </summary>
        public static int addShrooms(int[,] map, int count) {
            return place(map, count, RNG.random(count / 100 + 1) + 1, (int)MapTile.SHROOM, false);
        }

        /// <summary>
        /// One torch for every 100 floor cells, on inner walls beside a floor cell.
        /// </summary>
        public static int addTorches(int[,] map, int count) {
            List<Location> walls = new List<Location>();
            int width = map.GetLength(0);
            int height = map.GetLength(1);

            for (int y = 1; y < height - 1; y++) {
                for (int x = 1; x < width - 1; x++) {
                    if (map[x, y] == 0 && (map[x - 1, y] == 1 || map[x + 1, y] == 1 || map[x, y - 1] == 1 || map[x, y + 1] == 1)) {
                        walls.Add(new Location(x, y));
                    }
                }
            }

            for (int i = count / 100; i > 0 && walls.Count > 0; i--) {
                int index = RNG.random(walls.Count);
                map[walls[index].x, walls[index].y] = (int)MapTile.TORCH;
                walls.RemoveAt(index);
            }

            return count;
        }

        /// <summary>
        /// Puts value on up to number random floor cells and returns count less the cells used.
        /// </summary>
        private static int place(int[,] map, int count, int number, int value, bool open) {
            List<Location> cells = getCells(map, open);

            for (int i = 0; i < number && cells.Count > 0; i++) {
                int index = RNG.random(cells.Count);
                Location cell = cells[index];
                cells.RemoveAt(index);

                // An open cell may have lost its open ring to an earlier placement.
                if (open && !isOpen(map, cell.x, cell.y)) {
                    i--;
                    continue;
                }

                map[cell.x, cell.y] = value;
                count--;
            }

            return count;
        }

        /// <summary>
        /// The floor cells of the map; with open, only those whose eight neighbours are floor.
        /// </summary>
        private static List<Location> getCells(int[,] map, bool open) {
            List<Location> cells = new List<Location>();
            for (int y = 1; y < map.GetLength(1) - 1; y++) {
                for (int x = 1; x < map.GetLength(0) - 1; x++) {
                    if (map[x, y] == 1 && (!open || isOpen(map, x, y))) {
                        cells.Add(new Location(x, y));
                    }
                }
            }
            return cells;
        }

        private static bool isOpen(int[,] map, int x, int y) {
            for (int j = y - 1; j <= y + 1; j++) {
                for (int i = x - 1; i <= x + 1; i++) {
                    if ((i != x || j != y) && map[i, j] != 1) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// One text row per map row: '#' wall, '.' floor, '<' and '>' the ways up and down, '~'
        /// chasm, '+' door, '?' any other marker.
        /// </summary>
        public static string toString(int[,] map, int width, int height) {
            StringBuilder builder = new StringBuilder();
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    int value = map[x, y];
                    if (value == (int)MapTile.WALL) {
                        builder.Append('#');
                    } else if (value == (int)MapTile.FLOOR || value < 0) {
                        builder.Append('.');
                    } else if (value == (int)MapTile.EXIT_UP) {
                        builder.Append('<');
                    } else if (value == (int)MapTile.EXIT_DN) {
                        builder.Append('>');
                    } else if (value == (int)MapTile.CHASM) {
                        builder.Append('~');
                    } else if (value == (int)MapTile.DOOR) {
                        builder.Append('+');
                    } else {
                        builder.Append('?');
                    }
                }
                builder.Append('\n');
            }
            return builder.ToString();
        }
    }
}
