using System;
using System.Text.RegularExpressions;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using Xunit;
using Xunit.Abstractions;

namespace Rogue.Tests {

    /// <summary>Playing in the dungeon, from the hero's first turn, through the driver's keys and clicks.</summary>
    public class DungeonTests {

        private readonly ITestOutputHelper log;

        public DungeonTests(ITestOutputHelper log) {
            this.log = log;
        }

        /// <summary>
        /// A new offline casual hero of the class (1 warrior ... 5 wizard) on the game screen, the
        /// tutorial dog sent away.
        /// </summary>
        static Game enter(int heroClass = 1) {
            Game game = new Game();
            game.run("click 960 604", "frames 10", "type Aria", "click 960 552");
            for (int i = 0; i < heroClass; i++) {
                game.run("key RightArrow");
            }
            game.run("click 960 760", "frames 60");
            for (int i = 0; i <= (int) Tutorial.GAIN_HERITAGE; i++) {
                Achievements.setCompleted((Tutorial) i, true);
            }
            game.run("key Escape", "frames 30");
            Assert.Equal(GameState.WaitForInput, GameLogic.getGameState());
            return game;
        }

        /// <summary>The key that moves the hero by dx, dy (the default bindings).</summary>
        static string key(int dx, int dy) {
            string[] keys = { "Home", "UpArrow", "PageUp", "LeftArrow", "Keypad5", "RightArrow", "End", "DownArrow", "PageDown" };
            return "key " + keys[(Math.Sign(dy) + 1) * 3 + Math.Sign(dx) + 1];
        }

        /// <summary>A monster of the name on a free cell next to the hero, held in place.</summary>
        static Creature monsterNextToHero(string name) {
            Player hero = Singletons.player;
            Location cell = Singletons.area.getRandomAdjacentLocation(hero.getX(), hero.getY(), false);
            Creature creature = Creature.createNamedCreature(name);
            Singletons.area.addCreature(creature, cell.x, cell.y);
            creature.getEffects().addStatusEffect(61, 100, 1, null, true);
            return creature;
        }

        static int turns() {
            return Statistics.get(Statistic.TURNS_PLAYED);
        }

        /// <summary>The screen position of the anim of that name, from the driver's screen list.</summary>
        static int[] where(Game game, string name) {
            Match m = Regex.Match(game.screen(), " " + name + @" \[(-?\d+),(-?\d+) ");
            Assert.True(m.Success, name + " not on screen");
            return new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) };
        }

        /// <summary>Clicks the middle of the backpack cell that holds the item (the pack is open).</summary>
        static void clickItem(Game game, Item item) {
            int[] pack = where(game, "Backpack");
            game.run("click " + (pack[0] + 1 + item.getTempX() * 66 + 33) + " " + (pack[1] + 1 + item.getTempY() * 66 + 33));
        }

        [Fact]
        public void AnArrowKeyMovesTheHeroOneCellAndTheTurnCounterAdvances() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Location cell = Singletons.area.getRandomAdjacentLocation(hero.getX(), hero.getY(), false);
                int x = hero.getX(), y = hero.getY(), turn = turns();
                game.run(key(cell.x - x, cell.y - y), "frames 20");
                Assert.Equal(cell.x, hero.getX());
                Assert.Equal(cell.y, hero.getY());
                Assert.Equal(turn + 1, turns());
                // Keypad 5 rests and S searches, a turn each
                game.run("key Keypad5", "frames 10", "key S", "frames 10");
                Assert.Equal(turn + 3, turns());
                Assert.Contains("You search your surroundings.", game.screen());
            }
        }

        [Fact]
        public void BumpingIntoAMonsterUntilItDiesLeavesItsCorpseAndGivesExperience() {
            using (Game game = enter()) {
                Creature rat = monsterNextToHero("Giant rat");
                Player hero = Singletons.player;
                int experience = hero.getExperience().getValue();
                for (int i = 0; i < 40 && !rat.isDead(); i++) {
                    game.run(key(rat.getX() - hero.getX(), rat.getY() - hero.getY()), "frames 20");
                }
                game.run("frames 30");
                Assert.True(rat.isDeadened());
                Assert.True(hero.getExperience().getValue() > experience);
            }
        }

        [Fact]
        public void EnterOnTheWayDownLeadsToANewLevelAndTheWayUpBack() {
            using (Game game = enter()) {
                Area first = Singletons.area;
                Location down = first.getEntranceDown(false);
                Singletons.player.setLocation(down.x, down.y);
                game.run("key Return", "frames 30");
                log.WriteLine(game.screen());
                Assert.NotSame(first, Singletons.area);
                Assert.Same(first, Singletons.area.getPrevArea());
                game.run("frames 130", "key Return", "frames 30");
                Assert.Same(first, Singletons.area);
            }
        }

        [Fact]
        public void AClickRightOfTheMapOpensTheLootWindowAndEnterTakesTheItem() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Item dagger = Item.createItem("Dagger", true);
                Singletons.area.addItem(dagger, hero.getX(), hero.getY());
                game.run("click 1800 540", "frames 20");
                log.WriteLine(game.screen());
                Assert.True(Singletons.lootWindow.isShown());
                game.run("key Return", "frames 20");
                Assert.True(hero.getItemArray().contains(dagger));
            }
        }

        [Fact]
        public void APotionDrunkFromTheInventoryHeals() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Item potion = Item.createItem("Potion of Healing", true);
                Assert.True(hero.getItemArray().addItem(potion));
                hero.adjustHealth(-5, null);
                int health = hero.getHealth();
                game.run("key E", "frames 20");
                clickItem(game, potion);
                game.run("key Return", "frames 30");
                log.WriteLine(game.screen());
                Assert.False(hero.getItemArray().contains(potion));
                Assert.True(hero.getHealth() > health);
            }
        }

        [Fact]
        public void AFlamingOrbCastFromTheSpellbookAtAMonsterHurtsIt() {
            using (Game game = enter(5)) {
                Player hero = Singletons.player;
                Creature rat = monsterNextToHero("Giant rat");
                int health = rat.getHealth(), turn = turns();
                game.run("key C", "frames 20", "key RightArrow", "key RightArrow", "frames 5");
                log.WriteLine(game.screen());
                game.run("key Return", "frames 10");
                log.WriteLine(game.screen());
                game.run("click " + (960 + (rat.getX() - hero.getX()) * 64) + " " + (540 + (rat.getY() - hero.getY()) * 64), "frames 60");
                log.WriteLine(game.screen());
                Assert.True(rat.getHealth() < health);
                Assert.Equal(turn + 1, turns());
            }
        }

        [Fact]
        public void DeathShowsTheDeathScreenAndBurialWritesTheHighscore() {
            using (Game game = enter()) {
                Singletons.player.adjustHealth(-1000, null);
                game.run("frames 60");
                Assert.Equal(GameState.WaitForDeath, GameLogic.getGameState());
                int[] okay = where(game, "CloseButton");
                game.run("click " + (okay[0] + 60) + " " + (okay[1] + 24), "frames 30");
                Assert.Contains("DeathScreen", game.screen());
                int[] rest = where(game, "DeleteButton");
                game.run("click " + (rest[0] + 150) + " " + (rest[1] + 24), "frames 30");
                Assert.Contains("properly buried", game.screen());
                string[] files = System.IO.Directory.GetFiles(game.file("users"), "*.highscores");
                Assert.Single(files);
                Highscores.clear();
                Highscores.fromXMLNode(Singletons.readData("users/" + System.IO.Path.GetFileName(files[0])).getRoot());
                Assert.Equal("Aria", Highscores.get(0).name);
            }
        }
    }
}
