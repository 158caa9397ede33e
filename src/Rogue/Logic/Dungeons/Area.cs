using System;
using System.Collections.Generic;

using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
	/// <summary>
	/// The Area class is one level of the dungeon: the Room layers (floor, chasm, known, hidden,
	/// overlay) plus the chasm type, the tiles, the creatures (living and dead, the player
	/// included while on this level), the item stacks, the spawn markers and the link to the
	/// levels above and below. Cells hold at most one tile of each kind that matters: getTile
	/// answers the last feature added there, before any blood; decals are asked for apart.
	/// </summary>
	public class Area : Room
	{
		/// <summary>
		/// Shape index 1..47 of each 8-neighbour mask (bit 0 north, then clockwise to bit 7
		/// north-west). Corners count only with both sides beside them, leaving 47 shapes in
		/// mask order, so an isolated cell is 1 and a fully surrounded one 47.
		/// </summary>
		private static int[] SHAPES = createShapes();

		private const int SHADOW = 47;

		private ChasmType			chasmType;
		private List<Tile>			tiles = new List<Tile>();
		private List<Creature>		creatures = new List<Creature>();
		private List<Item>			items = new List<Item>();
		private Location			playerSpawn;
		private Area				prevArea;
		private Area				nextArea;

		// caches rebuilt from the layers
		private int[,]				wallTiles;
		private int[,]				chasmTiles;
		private int[,]				overlayTiles;
		private int[,]				shadowTiles;
		private int[,]				fogTiles;

		/// <summary>
		/// Area constructor: solid wall of the given size
		/// </summary>
		/// <param name="size">size of the area</param>
		public Area(MapSize size) : base(size)
		{
			rebuild();
		}

		/// <summary>
		/// Area constructor
		/// </summary>
		/// <param name="node">area node as toXMLTree writes it</param>
		public Area(XMLNode node) : base(node)
		{
			if (node != null)
			{
				if (node.getAttribute("chasmtype") != null)
				{
					chasmType = (ChasmType)node.getIntAttribute("chasmtype");
				}
				if (node.getAttribute("spawnx") != null && node.getAttribute("spawny") != null)
				{
					playerSpawn = new Location(node.getIntAttribute("spawnx"), node.getIntAttribute("spawny"));
				}

				XMLNode child = node.getChild();
				for (int i = 0, n = node.countChildren(); i < n; ++i)
				{
					XMLNode current = child.getChild();
					for (int j = 0, m = child.countChildren(); j < m; ++j)
					{
						if (child.getName().CompareTo("tiles") == 0)
						{
							Tile tile = Tile.createSubClass(current);
							if (tile != null)
							{
								tiles.Add(tile);
							}
						}
						else if (child.getName().CompareTo("creatures") == 0)
						{
							Creature creature = Creature.createSubClass(current);
							if (creature != null)
							{
								creatures.Add(creature);
							}
						}
						else if (child.getName().CompareTo("items") == 0)
						{
							// Saved items keep their ids, so references to them still hold.
							Item item = Item.createSubClass(current, false);
							if (item != null)
							{
								items.Add(item);
							}
						}
						current = current.getNext();
					}
					child = child.getNext();
				}
			}
			rebuild();
		}

		// interface methods /////////////////////////////////////////////////

		/// <summary>
		/// creates an XMLTree of this Area: the room element renamed to area, with the chasm
		/// type and player spawn as attributes and tiles, creatures and items as children. The
		/// player is saved on its own and is left out; revealed is a view flag, as in Room.
		/// </summary>
		/// <returns>XMLTree containing this Area</returns>
		public new XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			XMLNode root = tree.getRoot();
			root.setName("area");
			root.addAttribute("chasmtype", "" + (int)chasmType);
			if (playerSpawn != null)
			{
				root.addAttribute("spawnx", "" + playerSpawn.x);
				root.addAttribute("spawny", "" + playerSpawn.y);
			}

			XMLNode node = new XMLNode("tiles");
			for (int i = 0; i < tiles.Count; ++i)
			{
				node.addChild(new XMLNode(tiles[i].toXMLTree().getRoot()));
			}
			root.addChild(node);

			node = new XMLNode("creatures");
			for (int i = 0; i < creatures.Count; ++i)
			{
				if (!(creatures[i] is Player))
				{
					node.addChild(new XMLNode(creatures[i].toXMLTree().getRoot()));
				}
			}
			root.addChild(node);

			node = new XMLNode("items");
			for (int i = 0; i < items.Count; ++i)
			{
				node.addChild(new XMLNode(items[i].toXMLTree().getRoot()));
			}
			root.addChild(node);

			return tree;
		}

		// chain methods /////////////////////////////////////////////////////

		public Area getPrevArea()
		{
			return prevArea;
		}

		public Area getNextArea()
		{
			return nextArea;
		}

		public void setPrevArea(Area area)
		{
			prevArea = area;
		}

		public void setNextArea(Area area)
		{
			nextArea = area;
		}

		/// <summary>
		/// gets the top level of the chain this Area belongs to
		/// </summary>
		public Area getFirstArea()
		{
			Area area = this;
			while (area.prevArea != null)
			{
				area = area.prevArea;
			}
			return area;
		}

		/// <summary>
		/// gets the depth of this Area, 0 for the top level
		/// </summary>
		public int getAreaIndex()
		{
			int index = 0;
			for (Area area = prevArea; area != null; area = area.prevArea)
			{
				index++;
			}
			return index;
		}

		/// <summary>
		/// gets the number of levels in the chain this Area belongs to
		/// </summary>
		public int getAreaCount()
		{
			int count = 0;
			for (Area area = getFirstArea(); area != null; area = area.nextArea)
			{
				count++;
			}
			return count;
		}

		// map methods ///////////////////////////////////////////////////////

		public int getWidth()
		{
			return width;
		}

		public int getHeight()
		{
			return height;
		}

		public bool isRevealed()
		{
			return revealed;
		}

		public ChasmType getChasmType()
		{
			return chasmType;
		}

		public void setChasmType(ChasmType chasmType)
		{
			this.chasmType = chasmType;
		}

		/// <summary>
		/// determines if location is inside the map
		/// </summary>
		public bool isInside(int x, int y)
		{
			return x >= 0 && y >= 0 && x < width && y < height;
		}

		/// <summary>
		/// determines if location is the undiggable outer wall
		/// </summary>
		public bool isGranite(int x, int y)
		{
			return x <= 0 || y <= 0 || x >= width - 1 || y >= height - 1;
		}

		/// <summary>
		/// determines if a bridge spans the location
		/// </summary>
		public bool isBridge(int x, int y)
		{
			for (int i = 0; i < tiles.Count; ++i)
			{
				if (tiles[i] is Bridge && tiles[i].getX() == x && tiles[i].getY() == y)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// determines if location can be entered: visible floor without a visible closed or
		/// impassable tile. ignoreDoors lets doors pass, ignoreTiles lets every tile pass.
		/// Creatures are not looked at.
		/// </summary>
		public bool isPassable(int x, int y, bool ignoreDoors = false, bool ignoreTiles = false)
		{
			if (!isInside(x, y) || !isVisibleFloor(x, y))
			{
				return false;
			}
			if (!ignoreTiles)
			{
				for (int i = 0; i < tiles.Count; ++i)
				{
					Tile tile = tiles[i];
					if (tile.getX() == x && tile.getY() == y && tile.isVisible() &&
						(tile.isImpassable() || (tile.isClosable() && tile.isClosed())) &&
						!(ignoreDoors && tile is Door))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// determines if location is a chasm not spanned by a bridge, or holds a visible trap
		/// </summary>
		private bool isHazard(int x, int y)
		{
			if (isChasm(x, y) && !isBridge(x, y))
			{
				return true;
			}
			Tile tile = getVisibleTile(x, y);
			return tile is Trap;
		}

		/// <summary>
		/// determines if location stops sight: anything but visible floor, or a closed door or a
		/// boulder on it
		/// </summary>
		private bool blocksSight(int x, int y)
		{
			if (!isVisibleFloor(x, y))
			{
				return true;
			}
			for (int i = 0; i < tiles.Count; ++i)
			{
				Tile tile = tiles[i];
				if (tile.getX() == x && tile.getY() == y && tile.isVisible() &&
					((tile is Door && tile.isClosed()) || tile is Boulder))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// reveals the hidden room that location belongs to
		/// </summary>
		public void revealHiddenRoom(int x, int y)
		{
			revealHidden(x, y);
			rebuild();
		}

		/// <summary>
		/// reveals every hidden room of the map
		/// </summary>
		public void revealHiddenRooms()
		{
			for (int y = 0; y < height; ++y)
			{
				setHidden(y, 0L);
			}
			rebuild();
		}

		/// <summary>
		/// recomputes the wall, chasm and overlay shapes; must follow every terrain change
		/// </summary>
		public void rebuild()
		{
			wallTiles = new int[width, height];
			chasmTiles = new int[width, height];
			overlayTiles = new int[width, height];
			if (shadowTiles == null)
			{
				shadowTiles = new int[width, height];
				fogTiles = new int[width, height];
			}

			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					if (isWallShape(x, y))
					{
						wallTiles[x, y] = SHAPES[getMask(x, y, isWallShape)];
						if (!isOverlay(x, y))
						{
							int mask = getMask(x, y, isOverlayCell);
							overlayTiles[x, y] = mask != 0 ? SHAPES[mask] : 0;
						}
					}
					if (isChasm(x, y))
					{
						chasmTiles[x, y] = SHAPES[getMask(x, y, isChasmCell)];
					}
				}
			}
		}

		/// <summary>
		/// a wall shape 1..47, or 0 for floor; hidden floor shows as wall until revealed
		/// </summary>
		public int getWallTile(int x, int y)
		{
			return wallTiles[x, y];
		}

		/// <summary>
		/// the shape 1..46 of an overlay edge on a wall beside overlay, else 0
		/// </summary>
		public int getOverlayTile(int x, int y)
		{
			return overlayTiles[x, y];
		}

		/// <summary>
		/// the chasm shape 1..47, or 0 where there is no chasm
		/// </summary>
		public int getChasmTile(int x, int y)
		{
			return chasmTiles[x, y];
		}

		/// <summary>
		/// the darkness of location from createShadows: 0 lit, 47 dark, between for dark cells
		/// at the edge of the light
		/// </summary>
		public int getShadowTile(int x, int y)
		{
			return shadowTiles[x, y];
		}

		/// <summary>
		/// the fog edge 1..46 of an unknown cell beside known ones, else 0
		/// </summary>
		public int getFogOfWarTile(int x, int y)
		{
			return fogTiles[x, y];
		}

		/// <summary>
		/// works out light and darkness for every cell, and marks as known the lit cells the
		/// player can see
		/// </summary>
		public void createShadows()
		{
			Player player = Singletons.player;
			bool seeing = player != null && creatures.Contains(player) && !player.isBlinded();
			List<int[]> sources = getLightSources();
			bool[,] lit = new bool[width, height];

			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					lit[x, y] = isLitBy(sources, x, y);
					if (lit[x, y] && seeing && canBeSeen(player.getX(), player.getY(), x, y))
					{
						setKnown(x, y, true);
					}
				}
			}

			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					shadowTiles[x, y] = lit[x, y] ? 0 : SHAPES[getMask(x, y, (i, j) => !isInside(i, j) || !lit[i, j])];
				}
			}
		}

		/// <summary>
		/// works out the soft edge of the unexplored part of the map
		/// </summary>
		public void createFogOfWar()
		{
			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					int shape = isKnown(x, y) ? 0 : SHAPES[getMask(x, y, (i, j) => !isInside(i, j) || !isKnown(i, j))];
					fogTiles[x, y] = shape < SHADOW ? shape : 0;
				}
			}
		}

		/// <summary>
		/// determines if location is within the light of a creature (the player always counts),
		/// a tile or a torch's lamp that can see it
		/// </summary>
		public bool isLit(int x, int y)
		{
			return isLitBy(getLightSources(), x, y);
		}

		/// <summary>
		/// the lights of the area as x, y and radius
		/// </summary>
		private List<int[]> getLightSources()
		{
			List<int[]> sources = new List<int[]>();
			for (int i = 0; i < creatures.Count; ++i)
			{
				Creature creature = creatures[i];
				int radius = creature.getLightRadius();
				if (radius > 0 || creature == Singletons.player)
				{
					sources.Add(new int[] { creature.getX(), creature.getY(), radius });
				}
			}
			for (int i = 0; i < tiles.Count; ++i)
			{
				Tile tile = tiles[i] is Torch ? ((Torch)tiles[i]).getLamp() : tiles[i];
				int radius = tile.getLightRadius();
				if (radius > 0)
				{
					sources.Add(new int[] { tile.getX(), tile.getY(), radius });
				}
			}
			return sources;
		}

		private bool isLitBy(List<int[]> sources, int x, int y)
		{
			for (int i = 0; i < sources.Count; ++i)
			{
				int[] source = sources[i];
				int dx = x - source[0];
				int dy = y - source[1];
				if (dx * dx + dy * dy <= source[2] * source[2] + source[2] && canBeSeen(source[0], source[1], x, y))
				{
					return true;
				}
			}
			return false;
		}

		private bool isWallShape(int x, int y)
		{
			return !isInside(x, y) || isWall(x, y) || (!revealed && isHidden(x, y));
		}

		private bool isOverlayCell(int x, int y)
		{
			return isInside(x, y) && isOverlay(x, y);
		}

		private bool isChasmCell(int x, int y)
		{
			return isInside(x, y) && isChasm(x, y);
		}

		private static int getMask(int x, int y, Func<int, int, bool> test)
		{
			int mask = 0;
			if (test(x, y - 1)) mask |= 1;
			if (test(x + 1, y - 1)) mask |= 2;
			if (test(x + 1, y)) mask |= 4;
			if (test(x + 1, y + 1)) mask |= 8;
			if (test(x, y + 1)) mask |= 16;
			if (test(x - 1, y + 1)) mask |= 32;
			if (test(x - 1, y)) mask |= 64;
			if (test(x - 1, y - 1)) mask |= 128;
			return mask;
		}

		private static int[] createShapes()
		{
			int[] canonical = new int[256];
			SortedSet<int> set = new SortedSet<int>();
			for (int mask = 0; mask < 256; ++mask)
			{
				int value = mask & (1 | 4 | 16 | 64);
				if ((mask & 2) != 0 && (mask & 1) != 0 && (mask & 4) != 0) value |= 2;
				if ((mask & 8) != 0 && (mask & 4) != 0 && (mask & 16) != 0) value |= 8;
				if ((mask & 32) != 0 && (mask & 16) != 0 && (mask & 64) != 0) value |= 32;
				if ((mask & 128) != 0 && (mask & 64) != 0 && (mask & 1) != 0) value |= 128;
				canonical[mask] = value;
				set.Add(value);
			}
			List<int> order = new List<int>(set);
			int[] shapes = new int[256];
			for (int mask = 0; mask < 256; ++mask)
			{
				shapes[mask] = order.IndexOf(canonical[mask]) + 1;
			}
			return shapes;
		}

		// sight methods /////////////////////////////////////////////////////

		/// <summary>
		/// determines if (x1, y1) can be seen from (x0, y0): no cell between them stops sight
		/// along the straight line either way. The end cells themselves may be walls.
		/// </summary>
		public bool canBeSeen(int x0, int y0, int x1, int y1)
		{
			if (!isInside(x0, y0) || !isInside(x1, y1))
			{
				return false;
			}
			return isLineClear(x0, y0, x1, y1) || isLineClear(x1, y1, x0, y0);
		}

		private bool isLineClear(int x0, int y0, int x1, int y1)
		{
			List<Location> line = getLine(x0, y0, x1, y1);
			for (int i = 1; i < line.Count - 1; ++i)
			{
				if (blocksSight(line[i].x, line[i].y))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// the cells of the straight line from (x0, y0) to (x1, y1), both included
		/// </summary>
		private static List<Location> getLine(int x0, int y0, int x1, int y1)
		{
			List<Location> line = new List<Location>();
			int dx = Math.Abs(x1 - x0);
			int dy = -Math.Abs(y1 - y0);
			int sx = x0 < x1 ? 1 : -1;
			int sy = y0 < y1 ? 1 : -1;
			int error = dx + dy;

			while (true)
			{
				line.Add(new Location(x0, y0));
				if (x0 == x1 && y0 == y1)
				{
					break;
				}
				int e2 = 2 * error;
				if (e2 >= dy)
				{
					error += dy;
					x0 += sx;
				}
				if (e2 <= dx)
				{
					error += dx;
					y0 += sy;
				}
			}
			return line;
		}

		/// <summary>
		/// determines if the creature sees the wall at location: the wall itself or a floor cell
		/// beside it is in sight
		/// </summary>
		public bool wallCanBeSeen(Creature creature, int x, int y)
		{
			if (creature == null || !isInside(x, y))
			{
				return false;
			}
			if (canBeSeen(creature.getX(), creature.getY(), x, y))
			{
				return true;
			}
			for (int j = y - 1; j <= y + 1; ++j)
			{
				for (int i = x - 1; i <= x + 1; ++i)
				{
					if (isInside(i, j) && !blocksSight(i, j) && canBeSeen(creature.getX(), creature.getY(), i, j))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// the living creatures other than creature that it can see
		/// </summary>
		public List<Creature> getCreaturesWithinLineOfSight(Creature creature, bool includeDead = false)
		{
			List<Creature> list = new List<Creature>();
			for (int i = 0; i < creatures.Count; ++i)
			{
				Creature other = creatures[i];
				if (other != creature && (includeDead || !other.isDead()) &&
					canBeSeen(creature.getX(), creature.getY(), other.getX(), other.getY()))
				{
					list.Add(other);
				}
			}
			return list;
		}

		// text methods //////////////////////////////////////////////////////

		/// <summary>
		/// the message of the tile entered at location, or null
		/// </summary>
		public string onEntry(int x, int y)
		{
			Tile tile = getTile(x, y) ?? getDecalTile(x, y);
			return tile != null ? tile.onEntry() : null;
		}

		/// <summary>
		/// the description of the visible tile at location, or null for bare terrain
		/// </summary>
		public string onLook(int x, int y)
		{
			Tile tile = getVisibleTile(x, y) ?? getDecalTile(x, y);
			return tile != null ? tile.onLook() : null;
		}

		/// <summary>
		/// what is hit at location, with the indefinite article: "a door", "a wall"
		/// </summary>
		public string onHit(int x, int y)
		{
			Tile tile = getVisibleTile(x, y);
			if (tile != null)
			{
				return tile.getPrefixedName(false);
			}
			string name = getTerrainName(x, y);
			string word = Localization.getString(StrCat.Grammar, "a");
			if ("AEIOUaeiou".IndexOf(name[0]) >= 0)
			{
				word = Localization.getString(StrCat.Grammar, "an");
			}
			return word.Length > 0 ? word + " " + name.ToLower() : name.ToLower();
		}

		/// <summary>
		/// what is hit at location, with the definite article: "the door", "the wall"
		/// </summary>
		public string onTheHit(int x, int y)
		{
			Tile tile = getVisibleTile(x, y);
			if (tile != null)
			{
				return tile.getTheName(false);
			}
			string name = getTerrainName(x, y);
			string word = Localization.getString(StrCat.Grammar, "the");
			return word.Length > 0 ? word + " " + name.ToLower() : name.ToLower();
		}

		private string getTerrainName(int x, int y)
		{
			string name = "floor";
			if (!isInside(x, y) || !isVisibleFloor(x, y))
			{
				name = "wall";
			}
			else if (isChasm(x, y) && chasmType == ChasmType.Lava)
			{
				name = "lava";
			}
			else if (isChasm(x, y) && chasmType == ChasmType.Water)
			{
				name = "water";
			}
			return Localization.getString(StrCat.TileNames, name);
		}

		// tile methods //////////////////////////////////////////////////////

		/// <summary>
		/// places the tile at location; replace removes every tile there first
		/// </summary>
		public void addTile(Tile tile, int x, int y, bool replace = false)
		{
			if (tile != null)
			{
				if (replace)
				{
					removeAllTiles(x, y);
				}
				tile.setLocation(x, y);
				if (!tiles.Contains(tile))
				{
					tiles.Add(tile);
				}
			}
		}

		public void removeTile(Tile tile)
		{
			if (tile != null && tiles.Remove(tile))
			{
				tile.setPrefab(null);
			}
		}

		public void removeAllTiles(int x, int y)
		{
			for (int i = tiles.Count - 1; i >= 0; --i)
			{
				if (tiles[i].getX() == x && tiles[i].getY() == y)
				{
					removeTile(tiles[i]);
				}
			}
		}

		public int getTileCount()
		{
			return tiles.Count;
		}

		public Tile getTile(int index)
		{
			return tiles[index];
		}

		/// <summary>
		/// the feature at location: the last added tile that is neither decal nor blood, else
		/// the blood, else null
		/// </summary>
		public Tile getTile(int x, int y)
		{
			return findTile(x, y, false);
		}

		/// <summary>
		/// as getTile, among the tiles that are not hidden
		/// </summary>
		public Tile getVisibleTile(int x, int y)
		{
			return findTile(x, y, true);
		}

		public Tile getDecalTile(int x, int y)
		{
			for (int i = tiles.Count - 1; i >= 0; --i)
			{
				if (tiles[i] is Decal && tiles[i].getX() == x && tiles[i].getY() == y)
				{
					return tiles[i];
				}
			}
			return null;
		}

		private Tile findTile(int x, int y, bool visible)
		{
			Tile blood = null;
			for (int i = tiles.Count - 1; i >= 0; --i)
			{
				Tile tile = tiles[i];
				if (tile.getX() == x && tile.getY() == y && !(tile is Decal) && (!visible || tile.isVisible()))
				{
					if (!(tile is Blood))
					{
						return tile;
					}
					if (blood == null)
					{
						blood = tile;
					}
				}
			}
			return blood;
		}

		public int getBloodCount()
		{
			int count = 0;
			for (int i = 0; i < tiles.Count; ++i)
			{
				if (tiles[i] is Blood)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// the nearest tile of the type within radius of the creature, that it can see unless
		/// lineOfSight is false
		/// </summary>
		public Tile getNearestTile(TileType type, Creature creature, int radius, bool lineOfSight = true)
		{
			Tile nearest = null;
			int best = int.MaxValue;
			for (int i = 0; i < tiles.Count; ++i)
			{
				Tile tile = tiles[i];
				if (tile.getType() == type && tile.isVisible())
				{
					int distance = getDistance(creature, tile.getX(), tile.getY(), radius);
					if (distance < best && (!lineOfSight || canBeSeen(creature.getX(), creature.getY(), tile.getX(), tile.getY())))
					{
						best = distance;
						nearest = tile;
					}
				}
			}
			return nearest;
		}

		// entrance methods //////////////////////////////////////////////////

		/// <summary>
		/// the location of the way up, or null
		/// </summary>
		public Location getEntranceUp()
		{
			for (int i = 0; i < tiles.Count; ++i)
			{
				if (tiles[i] is Entrance && ((Entrance)tiles[i]).goingUp())
				{
					return new Location(tiles[i].getX(), tiles[i].getY());
				}
			}
			return null;
		}

		/// <summary>
		/// the location of the way down, or null; visibleOnly skips a hidden one
		/// </summary>
		public Location getEntranceDown(bool visibleOnly)
		{
			for (int i = 0; i < tiles.Count; ++i)
			{
				if (tiles[i] is Entrance && ((Entrance)tiles[i]).goingDown() && (!visibleOnly || tiles[i].isVisible()))
				{
					return new Location(tiles[i].getX(), tiles[i].getY());
				}
			}
			return null;
		}

		/// <summary>
		/// determines if the player stands on an entrance
		/// </summary>
		public bool isEnterPossible()
		{
			Player player = Singletons.player;
			return player != null && getTile(player.getX(), player.getY()) is Entrance;
		}

		/// <summary>
		/// determines if the player may travel back to town: the chain holds more than this one
		/// level, and with checkEnemies no living foe within 8 cells sees the player
		/// </summary>
		public bool isTravelPossible(bool checkEnemies)
		{
			if (getAreaCount() <= 1)
			{
				return false;
			}
			Player player = Singletons.player;
			if (checkEnemies && player != null)
			{
				List<Creature> list = getCreaturesWithin(player.getX(), player.getY(), 8, true, false);
				for (int i = 0; i < list.Count; ++i)
				{
					if (list[i] != player && (list[i].isEnemy(player) || list[i].isHostileTowards(player)))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// the marked spawn location of the type (the Decal SPAWN_1..3 placed in the editor), or
		/// null
		/// </summary>
		public Location getSpawnLocation(SpawnType type)
		{
			for (int i = 0; i < tiles.Count; ++i)
			{
				if (tiles[i] is Decal && tiles[i].getSubType() == Decal.SPAWN_1 + (int)type)
				{
					return new Location(tiles[i].getX(), tiles[i].getY());
				}
			}
			return null;
		}

		/// <summary>
		/// the player's start on a map without a way up, or null
		/// </summary>
		public Location getPlayerSpawn()
		{
			return playerSpawn;
		}

		public void setPlayerSpawn(Location location)
		{
			playerSpawn = location;
		}

		// creature methods //////////////////////////////////////////////////

		/// <summary>
		/// places the creature at location, adding it to the area if it is not there yet
		/// </summary>
		public void addCreature(Creature creature, int x, int y)
		{
			if (creature != null)
			{
				if (!creatures.Contains(creature))
				{
					creatures.Add(creature);
				}
				creature.setLocation(x, y);
			}
		}

		public void removeCreature(Creature creature)
		{
			creatures.Remove(creature);
		}

		public void removeAllDeadCreatures(int x, int y)
		{
			for (int i = creatures.Count - 1; i >= 0; --i)
			{
				if (creatures[i].isDead() && creatures[i].isAt(x, y))
				{
					creatures.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// the number of creatures, dead ones included
		/// </summary>
		public int getCreatureCount()
		{
			return creatures.Count;
		}

		/// <summary>
		/// the number of living creatures of that name
		/// </summary>
		public int getCreatureCount(string name)
		{
			int count = 0;
			for (int i = 0; i < creatures.Count; ++i)
			{
				if (!creatures[i].isDead() && name != null && name.CompareTo(creatures[i].getName()) == 0)
				{
					count++;
				}
			}
			return count;
		}

		public bool containsNamedCreature(string name)
		{
			return getCreatureCount(name) > 0;
		}

		public Creature getCreature(int index)
		{
			return creatures[index];
		}

		/// <summary>
		/// the creature with that id, dead or alive, or null
		/// </summary>
		public Creature getCreature(string id)
		{
			if (id != null)
			{
				for (int i = 0; i < creatures.Count; ++i)
				{
					if (id.CompareTo(creatures[i].getID()) == 0)
					{
						return creatures[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// the living creature at location (a boss covers every cell of its body), or null
		/// </summary>
		public Creature getCreature(int x, int y)
		{
			for (int i = creatures.Count - 1; i >= 0; --i)
			{
				Creature creature = creatures[i];
				if (!creature.isDead() && (creature is Boss ? ((Boss)creature).isLocatedOver(x, y) : creature.isAt(x, y)))
				{
					return creature;
				}
			}
			return null;
		}

		/// <summary>
		/// the last dead creature at location, or null
		/// </summary>
		public Creature getDeadCreature(int x, int y)
		{
			for (int i = creatures.Count - 1; i >= 0; --i)
			{
				if (creatures[i].isDead() && creatures[i].isAt(x, y))
				{
					return creatures[i];
				}
			}
			return null;
		}

		/// <summary>
		/// the boss of this level, or null
		/// </summary>
		public Boss getBoss()
		{
			for (int i = 0; i < creatures.Count; ++i)
			{
				if (creatures[i] is Boss)
				{
					return (Boss)creatures[i];
				}
			}
			return null;
		}

		/// <summary>
		/// the creatures in drawing order: the dead below the living
		/// </summary>
		public List<Creature> getCreatureRepaintList()
		{
			List<Creature> list = new List<Creature>();
			for (int i = 0; i < creatures.Count; ++i)
			{
				if (creatures[i].isDead())
				{
					list.Add(creatures[i]);
				}
			}
			for (int i = 0; i < creatures.Count; ++i)
			{
				if (!creatures[i].isDead())
				{
					list.Add(creatures[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// the creatures within radius of location, the living ones only unless includeDead, and
		/// only those seen from location when lineOfSight
		/// </summary>
		public List<Creature> getCreaturesWithin(int x, int y, int radius, bool lineOfSight, bool includeDead)
		{
			List<Creature> list = new List<Creature>();
			for (int i = 0; i < creatures.Count; ++i)
			{
				Creature creature = creatures[i];
				if ((includeDead || !creature.isDead()) && isWithin(x, y, radius, creature.getX(), creature.getY()) &&
					(!lineOfSight || canBeSeen(x, y, creature.getX(), creature.getY())))
				{
					list.Add(creature);
				}
			}
			return list;
		}

		public Creature getNearestCreature(Creature creature, int radius)
		{
			return getNearestCreature(creature, radius, other => !other.isDead());
		}

		public Creature getNearestDeadCreature(Creature creature, int radius)
		{
			return getNearestCreature(creature, radius, other => other.isDead());
		}

		public Creature getNearestEnemy(Creature creature, int radius)
		{
			return getNearestCreature(creature, radius, other => !other.isDead() &&
				(creature.isEnemy(other) || other.isEnemy(creature) || creature.isHostileTowards(other)));
		}

		/// <summary>
		/// the nearest living creature of the other gender when opposite, else of the same one
		/// </summary>
		public Creature getNearestCreatureOfGender(Creature creature, bool opposite, int radius)
		{
			return getNearestCreature(creature, radius, other => !other.isDead() &&
				(other.isFemale() != creature.isFemale()) == opposite);
		}

		/// <summary>
		/// the nearest visible foe of the player within radius, for the cursor to start on
		/// </summary>
		public Creature getNearestPlayerTarget(int radius)
		{
			Player player = Singletons.player;
			if (player == null)
			{
				return null;
			}
			return getNearestCreature(player, radius, other => !other.isDead() && !other.isInvisible() &&
				isKnown(other.getX(), other.getY()) && shadowTiles[other.getX(), other.getY()] != SHADOW &&
				(other.isEnemy(player) || player.isEnemy(other) || other.isHostileTowards(player)));
		}

		private Creature getNearestCreature(Creature creature, int radius, Func<Creature, bool> test)
		{
			Creature nearest = null;
			int best = int.MaxValue;
			for (int i = 0; i < creatures.Count; ++i)
			{
				Creature other = creatures[i];
				if (other != creature && test(other))
				{
					int distance = getDistance(creature, other.getX(), other.getY(), radius);
					if (distance < best && canBeSeen(creature.getX(), creature.getY(), other.getX(), other.getY()))
					{
						best = distance;
						nearest = other;
					}
				}
			}
			return nearest;
		}

		/// <summary>
		/// the squared distance from the creature, or int.MaxValue beyond radius
		/// </summary>
		private static int getDistance(Creature creature, int x, int y, int radius)
		{
			int dx = x - creature.getX();
			int dy = y - creature.getY();
			if (Math.Abs(dx) > radius || Math.Abs(dy) > radius)
			{
				return int.MaxValue;
			}
			return dx * dx + dy * dy;
		}

		/// <summary>
		/// determines if (x, y) is within the round radius of (cx, cy); radius 1 takes in the
		/// diagonals
		/// </summary>
		private static bool isWithin(int cx, int cy, int radius, int x, int y)
		{
			int dx = x - cx;
			int dy = y - cy;
			return dx * dx + dy * dy <= radius * radius + radius;
		}

		/// <summary>
		/// moves the player's living friends from the old area to free cells within 3 of the
		/// player here; false when some found no room and stayed behind
		/// </summary>
		public bool transferFriendsFrom(Area area, Player player)
		{
			bool success = true;
			if (area != null && area != this && player != null)
			{
				for (int i = 0, n = player.getFriendCount(); i < n; ++i)
				{
					Creature friend = area.getCreature(player.getFriend(i));
					if (friend != null && !friend.isDead())
					{
						Location location = getRandomLocationWithin(player.getX(), player.getY(), 3, false, false);
						if (location != null)
						{
							area.removeCreature(friend);
							addCreature(friend, location.x, location.y);
						}
						else
						{
							success = false;
						}
					}
				}
			}
			return success;
		}

		public bool playerDogExists()
		{
			return getPlayerDog() != null;
		}

		/// <summary>
		/// calls the player's dog to a free cell beside the player; false when there is a dog
		/// already, no player or no room
		/// </summary>
		public bool spawnPlayerDog()
		{
			Player player = Singletons.player;
			if (player == null || playerDogExists())
			{
				return false;
			}
			Location location = getRandomAdjacentLocation(player.getX(), player.getY());
			if (location == null)
			{
				return false;
			}
			Creature dog = new Beast("Woof");
			addCreature(dog, location.x, location.y);
			player.addFriend(dog);
			return true;
		}

		/// <summary>
		/// sends the player's dog away; false when there is none
		/// </summary>
		public bool storePlayerDog()
		{
			Creature dog = getPlayerDog();
			if (dog == null)
			{
				return false;
			}
			if (Singletons.player != null)
			{
				Singletons.player.removeFriend(dog);
			}
			removeCreature(dog);
			return true;
		}

		private Creature getPlayerDog()
		{
			for (int i = 0; i < creatures.Count; ++i)
			{
				if (!creatures[i].isDead() && creatures[i].isPlayerDog())
				{
					return creatures[i];
				}
			}
			return null;
		}

		// item methods //////////////////////////////////////////////////////

		/// <summary>
		/// drops the item at location; a stackable item first fills the stacks already there
		/// </summary>
		public void addItem(Item item, int x, int y)
		{
			if (item == null)
			{
				return;
			}
			if (item is Stackable)
			{
				Stackable stack = (Stackable)item;
				for (int i = 0; i < items.Count && stack.getItemCount() > 0; ++i)
				{
					Item other = items[i];
					if (other != item && other.getX() == x && other.getY() == y && other is Stackable && ((Stackable)other).stacksWith(stack))
					{
						Stackable target = (Stackable)other;
						int moved = Math.Min(stack.getItemCount(), target.getStackSize() - target.getItemCount());
						if (moved > 0)
						{
							target.setItemCount(target.getItemCount() + moved);
							stack.setItemCount(stack.getItemCount() - moved);
						}
					}
				}
				if (stack.getItemCount() <= 0)
				{
					return;
				}
			}
			addStack(item, x, y);
		}

		/// <summary>
		/// drops the item at location as a stack of its own
		/// </summary>
		public void addStack(Item item, int x, int y)
		{
			if (item != null)
			{
				item.setLocation(x, y);
				if (!items.Contains(item))
				{
					items.Add(item);
				}
			}
		}

		public bool removeItem(Item item)
		{
			return items.Remove(item);
		}

		public void removeAllItems(int x, int y)
		{
			for (int i = items.Count - 1; i >= 0; --i)
			{
				if (items[i].getX() == x && items[i].getY() == y)
				{
					items.RemoveAt(i);
				}
			}
		}

		public int getItemCount()
		{
			return items.Count;
		}

		public Item getItem(int index)
		{
			return items[index];
		}

		/// <summary>
		/// the items at location, the first dropped first
		/// </summary>
		public List<Item> getItems(int x, int y)
		{
			List<Item> list = new List<Item>();
			for (int i = 0; i < items.Count; ++i)
			{
				if (items[i].getX() == x && items[i].getY() == y)
				{
					list.Add(items[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// the last item dropped at location, or null
		/// </summary>
		public Item getTopItem(int x, int y)
		{
			for (int i = items.Count - 1; i >= 0; --i)
			{
				if (items[i].getX() == x && items[i].getY() == y)
				{
					return items[i];
				}
			}
			return null;
		}

		/// <summary>
		/// one location for every cell holding items
		/// </summary>
		public List<Location> getItemRepaintList()
		{
			List<Location> list = new List<Location>();
			for (int i = 0; i < items.Count; ++i)
			{
				Item item = items[i];
				if (list.FindIndex(l => l.x == item.getX() && l.y == item.getY()) < 0)
				{
					list.Add(new Location(item.getX(), item.getY()));
				}
			}
			return list;
		}

		public Item getNearestItem(Creature creature, int radius)
		{
			return getNearestItem(creature, radius, item => true);
		}

		public Item getNearestItem(ItemType type, Creature creature, int radius)
		{
			return getNearestItem(creature, radius, item => item.getType() == type);
		}

		public Item getNearestMeleeWeapon(Creature creature, int radius)
		{
			return getNearestItem(creature, radius, item => item is Weapon && ((Weapon)item).isMelee());
		}

		private Item getNearestItem(Creature creature, int radius, Func<Item, bool> test)
		{
			Item nearest = null;
			int best = int.MaxValue;
			for (int i = 0; i < items.Count; ++i)
			{
				Item item = items[i];
				if (test(item))
				{
					int distance = getDistance(creature, item.getX(), item.getY(), radius);
					if (distance < best && canBeSeen(creature.getX(), creature.getY(), item.getX(), item.getY()))
					{
						best = distance;
						nearest = item;
					}
				}
			}
			return nearest;
		}

		// location methods //////////////////////////////////////////////////

		/// <summary>
		/// determines if a creature may be put at location: passable, no living creature there
		/// unless includeOccupied, and no chasm or visible trap unless allowHazards
		/// </summary>
		private bool isFree(int x, int y, bool allowHazards, bool includeOccupied)
		{
			return isPassable(x, y) && (includeOccupied || getCreature(x, y) == null) && (allowHazards || !isHazard(x, y));
		}

		/// <summary>
		/// the passable locations within the round radius of (x, y), the center included; only
		/// those seen from the center when lineOfSight, and only those without a living creature
		/// unless includeOccupied
		/// </summary>
		public List<Location> getLocationsWithinRadius(int x, int y, int radius, bool lineOfSight, bool includeOccupied = false)
		{
			List<Location> list = new List<Location>();
			for (int j = y - radius; j <= y + radius; ++j)
			{
				for (int i = x - radius; i <= x + radius; ++i)
				{
					if (isWithin(x, y, radius, i, j) && isPassable(i, j) &&
						(includeOccupied || getCreature(i, j) == null) &&
						(!lineOfSight || canBeSeen(x, y, i, j)))
					{
						list.Add(new Location(i, j));
					}
				}
			}
			return list;
		}

		/// <summary>
		/// a random location of getLocationsWithinRadius, or null
		/// </summary>
		public Location getRandomLocationWithin(int x, int y, int radius, bool lineOfSight = false, bool includeOccupied = false)
		{
			List<Location> list = getLocationsWithinRadius(x, y, radius, lineOfSight, includeOccupied);
			return list.Count > 0 ? list[RNG.random(list.Count)] : null;
		}

		/// <summary>
		/// a random free cell of the map, or null
		/// </summary>
		public Location getRandomLocation(bool allowHazards = false, bool includeOccupied = false)
		{
			return getRandomLocation(0, 0, Math.Max(width, height), allowHazards, includeOccupied);
		}

		/// <summary>
		/// a random free cell within radius of (x, y) along both axes, or null
		/// </summary>
		public Location getRandomLocation(int x, int y, int radius)
		{
			return getRandomLocation(x, y, radius, false, false);
		}

		private Location getRandomLocation(int x, int y, int radius, bool allowHazards, bool includeOccupied)
		{
			int left = Math.Max(0, x - radius);
			int top = Math.Max(0, y - radius);
			int right = Math.Min(width - 1, x + radius);
			int bottom = Math.Min(height - 1, y + radius);

			// Random tries first, which keeps every free cell equally likely; only a crowded
			// range is searched cell by cell.
			for (int tries = 0; tries < 64 && left <= right && top <= bottom; ++tries)
			{
				int i = left + RNG.random(right - left + 1);
				int j = top + RNG.random(bottom - top + 1);
				if (isFree(i, j, allowHazards, includeOccupied))
				{
					return new Location(i, j);
				}
			}

			List<Location> list = new List<Location>();
			for (int j = top; j <= bottom; ++j)
			{
				for (int i = left; i <= right; ++i)
				{
					if (isFree(i, j, allowHazards, includeOccupied))
					{
						list.Add(new Location(i, j));
					}
				}
			}
			return list.Count > 0 ? list[RNG.random(list.Count)] : null;
		}

		/// <summary>
		/// a random free cell next to (x, y), diagonals included, or null; hazards only when
		/// allowHazards
		/// </summary>
		public Location getRandomAdjacentLocation(int x, int y, bool allowHazards = false)
		{
			List<Location> list = new List<Location>();
			for (int j = y - 1; j <= y + 1; ++j)
			{
				for (int i = x - 1; i <= x + 1; ++i)
				{
					if ((i != x || j != y) && isFree(i, j, allowHazards, false))
					{
						list.Add(new Location(i, j));
					}
				}
			}
			return list.Count > 0 ? list[RNG.random(list.Count)] : null;
		}

		/// <summary>
		/// the free cell next to (x, y) that leads farthest along (dx, dy), away from a threat;
		/// null when no step leads away
		/// </summary>
		public Location getRunAwayLocation(int x, int y, int dx, int dy, bool ignoreTraps)
		{
			Location location = null;
			int best = 0;
			for (int j = -1; j <= 1; ++j)
			{
				for (int i = -1; i <= 1; ++i)
				{
					int score = i * dx + j * dy;
					if (score > best && isFree(x + i, y + j, ignoreTraps, false))
					{
						best = score;
						location = new Location(x + i, y + j);
					}
				}
			}
			return location;
		}

		/// <summary>
		/// the cell one step from the creature along (dx, dy) when it is free, else the
		/// creature's own cell
		/// </summary>
		public Location getKnockBackLocation(Creature creature, int dx, int dy)
		{
			int x = creature.getX() + Math.Sign(dx);
			int y = creature.getY() + Math.Sign(dy);
			if ((dx != 0 || dy != 0) && isPassable(x, y) && getCreature(x, y) == null)
			{
				return new Location(x, y);
			}
			return creature.getLocation();
		}

		/// <summary>
		/// the cells a bolt crosses from (x0, y0) to (x1, y1), the start included, up to what
		/// stops sight; width widens the path by that many cells around each one
		/// </summary>
		public List<Location> getLocationsWithinPath(int x0, int y0, int x1, int y1, int width)
		{
			List<Location> list = new List<Location>();
			List<Location> line = getLine(x0, y0, x1, y1);
			for (int i = 0; i < line.Count; ++i)
			{
				Location location = line[i];
				if (!isInside(location.x, location.y) || (i > 0 && blocksSight(location.x, location.y)))
				{
					break;
				}
				for (int y = location.y - width; y <= location.y + width; ++y)
				{
					for (int x = location.x - width; x <= location.x + width; ++x)
					{
						if ((x == location.x && y == location.y) || (isInside(x, y) && !blocksSight(x, y)))
						{
							if (list.FindIndex(l => l.x == x && l.y == y) < 0)
							{
								list.Add(new Location(x, y));
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// the shortest walk from (x1, y1) to (x2, y2) in steps to any of the eight neighbours,
		/// staying within radius of the start; the list holds both ends, or is null when there is
		/// no way or no step (start and goal are one cell). Locked doors, visible traps, chasms and living creatures bar the way unless
		/// ignored; the goal itself is always allowed.
		/// </summary>
		public List<Location> getShortestPath(int x1, int y1, int x2, int y2, int radius, bool ignoreDoors, bool ignoreTraps, bool ignoreFriends, bool ignoreHazard)
		{
			if (!isInside(x1, y1) || !isInside(x2, y2) || Math.Abs(x2 - x1) > radius || Math.Abs(y2 - y1) > radius || (x1 == x2 && y1 == y2))
			{
				return null;
			}

			int[,] from = new int[width, height];
			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					from[x, y] = -1;
				}
			}

			Queue<Location> queue = new Queue<Location>();
			queue.Enqueue(new Location(x1, y1));
			from[x1, y1] = y1 * width + x1;

			while (queue.Count > 0)
			{
				Location current = queue.Dequeue();
				if (current.x == x2 && current.y == y2)
				{
					List<Location> path = new List<Location>();
					int index = y2 * width + x2;
					while (true)
					{
						Location step = new Location(index % width, index / width);
						path.Insert(0, step);
						if (step.x == x1 && step.y == y1)
						{
							return path;
						}
						index = from[step.x, step.y];
					}
				}

				for (int j = -1; j <= 1; ++j)
				{
					for (int i = -1; i <= 1; ++i)
					{
						int x = current.x + i;
						int y = current.y + j;
						if (isInside(x, y) && from[x, y] < 0 && Math.Abs(x - x1) <= radius && Math.Abs(y - y1) <= radius &&
							((x == x2 && y == y2) || isWalkable(x, y, ignoreDoors, ignoreTraps, ignoreFriends, ignoreHazard)))
						{
							from[x, y] = current.y * width + current.x;
							queue.Enqueue(new Location(x, y));
						}
					}
				}
			}

			return null;
		}

		private bool isWalkable(int x, int y, bool ignoreDoors, bool ignoreTraps, bool ignoreFriends, bool ignoreHazard)
		{
			if (!isVisibleFloor(x, y))
			{
				return false;
			}
			for (int i = 0; i < tiles.Count; ++i)
			{
				Tile tile = tiles[i];
				if (tile.getX() == x && tile.getY() == y && tile.isVisible())
				{
					if (tile is Door)
					{
						if (!ignoreDoors && tile.isLocked())
						{
							return false;
						}
					}
					else if (tile.isImpassable() || (tile.isClosable() && tile.isClosed()))
					{
						return false;
					}
					else if (tile is Trap && !ignoreTraps)
					{
						return false;
					}
				}
			}
			if (!ignoreHazard && isChasm(x, y) && !isBridge(x, y))
			{
				return false;
			}
			return ignoreFriends || getCreature(x, y) == null;
		}

	} // class Area
} // namespace Rogue.Logic.Dungeons
