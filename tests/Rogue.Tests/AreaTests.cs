/*
 * Tests Area on small hand-built rooms and on generated maps. They cover round trips through XML,
 * line of sight, shortest paths past walls and doors, tile and item stacking, and loading a quest
 * map whose placeholders are resolved. createRoom sets floor cells and then calls rebuild once.
 * Each test that changes floor afterwards calls rebuild again before querying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// The dungeon level: generation, saving, sight, paths and the quest map file. The quest map
    /// test moves FileManager.BASE_PATH, so the class shares that collection.
    /// </summary>
    [Collection("BASE_PATH")]
    public class AreaTests
    {
        /// <summary>
        /// xUnit builds the class anew for each test. Every test therefore starts with the test
        /// strings, item lists, singletons, a client and achievements set up afresh.
        /// </summary>
        public AreaTests()
        {
            Localization.initialize("test");
            Item.createItemLists();
            Singletons.initialize();
            Singletons.client = new Main.Rogue();
            Achievements.initialize();
        }

        /// <summary>
        /// A small area with floor on the inner cells of the rectangle (1, 1) to (w, h).
        /// </summary>
        private static Area createRoom(int w, int h)
        {
            Area area = new Area(MapSize.Small);
            for (int y = 1; y <= h; y++)
            {
                for (int x = 1; x <= w; x++)
                {
                    area.setFloor(x, y, true);
                }
            }
            // Rebuild runs once after all floor is set. Cells on row 0, column 0 and past w or h
            // stay non-floor; the save test reads the wall tile at (3, 0).
            area.rebuild();
            return area;
        }

        [Theory]
        [InlineData(MapType.CellMap)]
        [InlineData(MapType.Cavern)]
        [InlineData(MapType.Mine)]
        [InlineData(MapType.Maze)]
        public void CreateAreaJoinsTheWayUpToTheWayDown(MapType type)
        {
            Area area = MapUtils.createArea(type, MapSize.Small, 2, true);

            Location up = area.getEntranceUp();
            Location down = area.getEntranceDown(true);
            Assert.NotNull(up);
            Assert.NotNull(down);
            Assert.True(((Entrance)area.getTile(up.x, up.y)).isStairs());
            Assert.Null(area.getBoss());

            // The path's ends must be the two entrances. Each step moves at most one cell on each
            // axis, diagonals included, onto a passable cell.
            List<Location> path = area.getShortestPath(up.x, up.y, down.x, down.y, 63, true, true, true, false);
            Assert.NotNull(path);
            Assert.Equal(up.x, path[0].x);
            Assert.Equal(up.y, path[0].y);
            Assert.Equal(down.x, path[path.Count - 1].x);
            Assert.Equal(down.y, path[path.Count - 1].y);
            for (int i = 1; i < path.Count; i++)
            {
                Assert.True(Math.Abs(path[i].x - path[i - 1].x) <= 1 && Math.Abs(path[i].y - path[i - 1].y) <= 1);
                Assert.True(area.isPassable(path[i].x, path[i].y, true));
            }
        }

        [Fact]
        public void AnAreaSavedToXMLLoadsBackTheSame()
        {
            Area area = createRoom(9, 7);
            area.setChasmType(ChasmType.Water);
            area.setChasm(8, 6, true);
            area.setHidden(9, 7, true);
            area.addTile(new Door(0), 3, 1);
            area.addTile(new Trap(Trap.SPIKE_TRAP), 4, 4);
            area.addTile(new Blood(), 4, 4);
            area.addTile(new Entrance(Entrance.LADDER_UP), 1, 1);
            Creature snail = Creature.createNamedCreature("Giant snail");
            area.addCreature(snail, 5, 5);
            Coin coins = (Coin)Item.createItem("Gold Coin");
            coins.setItemCount(12);
            area.addItem(coins, 2, 6);
            area.rebuild();

            XMLTree saved = area.toXMLTree();
            // The XML is printed to text and parsed again, so loading goes through the same text a
            // file would hold.
            Area loaded = new Area(new XMLTree(saved.ToString()).getRoot());
            XMLTree again = loaded.toXMLTree();

            // Layers, tiles and items come back as written. A creature's own gear gets ids on
            // loading, so creatures are compared by what the area keeps of them.
            Assert.Equal(1, again.getRoot().findChild("creatures").countChildren());
            // With creatures removed from both trees, everything else must print identically.
            saved.getRoot().removeChild("creatures");
            again.getRoot().removeChild("creatures");
            Assert.Equal(saved.ToString(), again.ToString());
            Assert.Equal(ChasmType.Water, loaded.getChasmType());
            Assert.True(loaded.isHidden(9, 7));
            Creature creature = loaded.getCreature(5, 5);
            Assert.Equal(snail.getID(), creature.getID());
            Assert.Equal(snail.getName(), creature.getName());
            Assert.Equal(snail.getHealth(), creature.getHealth());
            Assert.IsType<Trap>(loaded.getTile(4, 4));
            Assert.Equal(12, ((Coin)loaded.getTopItem(2, 6)).getItemCount());
            Assert.Equal(area.getWallTile(3, 0), loaded.getWallTile(3, 0));
        }

        [Fact]
        public void AWallBlocksTheLineOfSight()
        {
            Area area = createRoom(9, 1);
            Assert.True(area.canBeSeen(1, 1, 9, 1));

            // Turning cell 5 of the one-row room into wall cuts the room in two. Rebuild applies
            // the change before sight and paths are checked.
            area.setFloor(5, 1, false);
            area.rebuild();

            Assert.False(area.canBeSeen(1, 1, 9, 1));
            Assert.False(area.canBeSeen(9, 1, 1, 1));
            Assert.True(area.canBeSeen(1, 1, 4, 1));
            // The wall itself is seen, the floor behind it is not.
            Assert.True(area.canBeSeen(1, 1, 5, 1));
            // No path either, since the single row is the only way across.
            Assert.Null(area.getShortestPath(1, 1, 9, 1, 63, true, true, true, true));
        }

        [Fact]
        public void ALockedDoorBarsThePathUnlessDoorsAreIgnored()
        {
            Area area = createRoom(9, 1);
            Door door = new Door(0);
            door.setLocked(true);
            area.addTile(door, 5, 1);

            Assert.False(area.isPassable(5, 1));
            Assert.Null(area.getShortestPath(1, 1, 9, 1, 63, false, false, false, false));
            // With the first option on, the locked door is crossed: 9 cells, from x 1 to x 9
            // inclusive.
            Assert.Equal(9, area.getShortestPath(1, 1, 9, 1, 63, true, false, false, false).Count);

            // A closed door that is not locked can be opened on the way.
            door.setLocked(false);
            Assert.NotNull(area.getShortestPath(1, 1, 9, 1, 63, false, false, false, false));
        }

        [Fact]
        public void TheFeatureOfACellComesBeforeBloodAndHiddenTilesAreNotVisible()
        {
            Area area = createRoom(5, 5);
            Trap trap = new Trap(Trap.BEAR_TRAP);
            area.addTile(trap, 2, 2);
            Blood blood = new Blood();
            area.addTile(blood, 2, 2);

            // The trap stays the cell's tile though the blood came later. getVisibleTile reports
            // the blood, which is counted apart from tiles.
            Assert.Same(trap, area.getTile(2, 2));
            Assert.Same(blood, area.getVisibleTile(2, 2));
            Assert.Equal(1, area.getBloodCount());

            // With the extra true argument the shroom takes the trap's place rather than adding a
            // tile, so the count stays 1.
            area.addTile(new Shroom(), 2, 2, true);
            Assert.IsType<Shroom>(area.getTile(2, 2));
            Assert.Equal(1, area.getTileCount());
        }

        [Fact]
        public void DroppedCoinsJoinTheStackThereButAStackStaysApart()
        {
            Area area = createRoom(5, 5);
            Coin first = (Coin)Item.createItem("Gold Coin");
            first.setItemCount(40);
            area.addItem(first, 3, 3);
            Coin second = (Coin)Item.createItem("Gold Coin");
            second.setItemCount(20);
            area.addItem(second, 3, 3);

            // 10 fill the first stack up to its size of 50, the other 10 lie beside it.
            Assert.Equal(2, area.getItems(3, 3).Count);
            Assert.Equal(50, first.getItemCount());
            Assert.Equal(10, second.getItemCount());

            Coin third = (Coin)Item.createItem("Gold Coin");
            third.setItemCount(5);
            // addStack puts the third coin down as its own item without merging, making three, and
            // the repaint list holds one entry.
            area.addStack(third, 3, 3);
            Assert.Equal(3, area.getItems(3, 3).Count);
            Assert.Single(area.getItemRepaintList());
        }

        [Fact]
        public void AQuestMapResolvesItsPlaceholdersAndAFileWithABadChecksumIsRefused()
        {
            string old = FileManager.BASE_PATH;
            FileManager.BASE_PATH = Path.Combine(Path.GetTempPath(), "rogue-area-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(FileManager.BASE_PATH);
            try
            {
                // A map as the dungeon editor writes it: the placeholders stand for what the
                // game puts there when the quest starts.
                Area map = createRoom(9, 9);
                map.addTile(new Extra(Extra.PLAYER_SPAWN), 2, 2);
                map.addTile(new Extra(Extra.RANDOM_EXIT_UP), 1, 1);
                map.addTile(new Extra(Extra.RANDOM_EXIT_UP), 9, 9);
                map.addTile(new Extra(Extra.RANDOM_DOOR), 5, 5);
                map.addTile(new Decal(Decal.SPAWN_2), 7, 3);
                // The map is written under mods/dungeons, where the last step reads it back as
                // text.
                Assert.True(Singletons.createCustomAsset("testQuest", "dungeons", map.toXMLTree()));

                // With the first flag false the placeholders are replaced. The spawn stays at (2,
                // 2), one of the two random exits becomes the way up, the random door becomes a
                // Door, and the decal gives the second spawn location.
                Area area = MapUtils.loadCustomArea("testQuest", false, false);

                Assert.NotNull(area);
                Assert.Equal(2, area.getPlayerSpawn().x);
                Assert.Equal(2, area.getPlayerSpawn().y);
                Location up = area.getEntranceUp();
                Assert.True((up.x == 1 && up.y == 1) || (up.x == 9 && up.y == 9));
                Assert.IsType<Door>(area.getTile(5, 5));
                Assert.Equal(7, area.getSpawnLocation(SpawnType.Second).x);
                // No Extra may remain among any of the tiles.
                for (int i = 0; i < area.getTileCount(); i++)
                {
                    Assert.IsNotType<Extra>(area.getTile(i));
                }

                // The editor loads the placeholders as they are.
                Assert.IsType<Extra>(MapUtils.loadCustomArea("testQuest", true, false).getTile(5, 5));

                string text = FileManager.readFile("mods/dungeons/testQuest.xml");
                // Changing the chasm type alters the content while the stored checksum stays the
                // same, so loading must refuse the file and return null.
                FileManager.writeFile("mods/dungeons/testQuest.xml", text.Replace("chasmtype=\"0\"", "chasmtype=\"1\""));
                Assert.Null(MapUtils.loadCustomArea("testQuest", false, false));
            }
            finally
            {
                FileManager.BASE_PATH = old;
            }
        }
    }
}
