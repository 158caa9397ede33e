/*
 * Plays a new hero through the dungeon by feeding the game driver key, mouse, typing and
 * frame-wait commands. Each test then checks the shared static game state (Singletons, Statistics,
 * Achievements, highscores and save files) and the text list that game.screen() returns. The
 * helpers share one coordinate scheme: a 1920x1080 screen with the hero centred, 64-pixel map
 * cells and 66-pixel backpack cells. Screen positions are parsed from the screen list with regular
 * expressions rather than fixed in the code. Most tests must call enter first, because the
 * Singletons the other helpers read (player, area) are only filled once a hero is in the dungeon.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Xunit;

namespace Rogue.Tests {

    /// <summary>Playing in the dungeon, from the hero's first turn, through the driver's keys and clicks.</summary>
    public class DungeonTests {

        /// <summary>
        /// A new offline casual hero of the class (1 warrior, 2 archer ... 5 wizard) on the game
        /// screen, the tutorial dog sent away. The hero stands on the way up to town.
        /// </summary>
        static Game enter(int heroClass = 1) {
            // The commands run in order. The hero's name is typed between the first clicks, so the
            // highscore test below can expect "Aria" back.
            Game game = new Game();
            game.run("click 960 604", "frames 10", "type Aria", "click 960 552");
            // Each RightArrow steps the class choice one place, so heroClass presses pick the
            // class numbered in the summary; the default of 1 gives one press.
            for (int i = 0; i < heroClass; i++) {
                game.run("key RightArrow");
            }
            game.run("click 960 760", "frames 60");
            // Marks every tutorial step from the first up to and including GAIN_HERITAGE as done,
            // through the enum's integer order, so those tips don't open windows that would take
            // the keys.
            for (int i = 0; i <= (int) Tutorial.GAIN_HERITAGE; i++) {
                Achievements.setCompleted((Tutorial) i, true);
            }
            // The assertion makes each test start with the game waiting for a key; without it, the
            // keys sent next could be lost during the screen change.
            game.run("key Escape", "frames 30");
            Assert.Equal(GameState.WaitForInput, GameLogic.getGameState());
            return game;
        }

        /// <summary>The driver's command for the key that moves the hero by dx, dy (default bindings).</summary>
        static string key(int dx, int dy) {
            // A 3x3 grid read row by row, with dy = -1 as the top row and the middle entry as the
            // rest key.
            string[] keys = { "Home", "UpArrow", "PageUp", "LeftArrow", "Keypad5", "RightArrow", "End", "DownArrow", "PageDown" };
            // Math.Sign clamps each offset to one step. For dx = 1, dy = -1 the index is (−1+1)*3
            // + 1 + 1 = 2, giving PageUp. For 0, 0 it is 4, giving Keypad5. key(3, -2) also gives
            // PageUp.
            return "key " + keys[(Math.Sign(dy) + 1) * 3 + Math.Sign(dx) + 1];
        }

        /// <summary>The key towards the creature, with Ctrl held (use).</summary>
        static void use(Game game, Creature hero, int x, int y) {
            // The direction is the target's offset from the hero's current cell, so the hero must
            // already stand next to the target. The 20 frames let the action and its messages
            // finish before the caller checks.
            game.run("hold LeftControl", key(x - hero.getX(), y - hero.getY()), "release LeftControl", "frames 20");
        }

        /// <summary>A free cell next to the hero, its items taken away: a use there would loot them first.</summary>
        static Location nextToHero() {
            // Clearing the cell keeps a later use or step there from turning into a pickup that
            // takes the turn instead.
            Location cell = Singletons.area.getRandomAdjacentLocation(Singletons.player.getX(), Singletons.player.getY(), false);
            Singletons.area.removeAllItems(cell.x, cell.y);
            return cell;
        }

        /// <summary>A creature of the name on a free cell next to the hero, held in place (paralysed).</summary>
        static Creature monsterNextToHero(string name) {
            Location cell = nextToHero();
            Creature creature = Creature.createNamedCreature(name);
            Singletons.area.addCreature(creature, cell.x, cell.y);
            // The effect keeps the creature on its cell, so helpers that aim at its stored
            // position stay correct across several turns.
            creature.getEffects().addStatusEffect(61, 100, 1, null, true);
            return creature;
        }

        static int turns() {
            // The turns counter read here lets tests check that an action took exactly the
            // expected number of turns.
            return Statistics.get(Statistic.TURNS_PLAYED);
        }

        /// <summary>The screen position of the first anim of that name, from the driver's screen list.</summary>
        static int[] where(Game game, string name) {
            // Only the first match counts. The line must look like " name [x,y " with integers
            // that may be negative; for example " Backpack [100,200 " yields {100, 200}.
            Match m = Regex.Match(game.screen(), " " + name + @" \[(-?\d+),(-?\d+) ");
            Assert.True(m.Success, name + " not on screen");
            return new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) };
        }

        /// <summary>Clicks the backpack cell that holds the item (the pack is open): a click in place uses it.</summary>
        static void clickItem(Game game, Item item) {
            int[] pack = where(game, "Backpack");
            // Each pack cell is 66 pixels wide, with a 1-pixel border and +33 to reach the cell's
            // centre. A pack at (100,200) with the item at tempX 2, tempY 1 gives a click at
            // (100+1+132+33, 200+1+66+33) = (266, 300).
            game.run("click " + (pack[0] + 1 + item.getTempX() * 66 + 33) + " " + (pack[1] + 1 + item.getTempY() * 66 + 33), "frames 20");
        }

        /// <summary>Presses the left button at one point and lets it go at another.</summary>
        static void drag(Game game, int x, int y, int toX, int toY) {
            // The extra move to the midpoint, with frames between, lets the game see the pointer
            // travel while the button is down, so the action registers as a drag rather than a
            // click. Integer division rounds the midpoint down.
            game.run("move " + x + " " + y, "hold Mouse0", "move " + (x + toX) / 2 + " " + (y + toY) / 2, "frames 2",
                "move " + toX + " " + toY, "frames 2", "release Mouse0", "frames 10");
        }

        /// <summary>Clicks the map cell of the creature (64 pixels a cell around the hero at the screen's centre).</summary>
        static string clickAt(Creature hero, Creature target) {
            // The hero's cell is drawn at the screen centre (960, 540). A hero at (10,10) and a
            // target at (11,9) give "click 1024 476".
            return "click " + (960 + (target.getX() - hero.getX()) * 64) + " " + (540 + (target.getY() - hero.getY()) * 64);
        }

        [Fact]
        public void AnArrowKeyMovesTheHeroOneCellAndRestAndSearchTakeATurnEach() {
            // The using block disposes the game at the end of each test, including one that fails.
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Location cell = nextToHero();
                int turn = turns();
                // Starting on a free, empty cell next to the hero keeps the step a plain move.
                game.run(key(cell.x - hero.getX(), cell.y - hero.getY()), "frames 20");
                Assert.Equal(cell.x, hero.getX());
                Assert.Equal(cell.y, hero.getY());
                Assert.Equal(turn + 1, turns());
                // Rest (Keypad5) and search (S) each add one turn to the one turn the move took,
                // so the total rises by three.
                game.run("key Keypad5", "frames 10", "key S", "frames 10");
                Assert.Equal(turn + 3, turns());
                // Later lines (a find, a foe's noise) can push it out of the last three: the history keeps it
                Singletons.combatLog.showHistory();
                Assert.Contains("You search your surroundings.", game.screen());
            }
        }

        [Fact]
        public void BumpingIntoAMonsterUntilItDiesLeavesItsCorpseAndGivesExperience() {
            using (Game game = enter()) {
                Creature rat = monsterNextToHero("Giant rat");
                Player hero = Singletons.player;
                int experience = hero.getExperience().getValue();
                // At most 40 bumps, so a rat that never dies ends the loop instead of hanging the
                // test. The rat is held in place, so each key still points at it.
                for (int i = 0; i < 40 && !rat.isDead(); i++) {
                    game.run(key(rat.getX() - hero.getX(), rat.getY() - hero.getY()), "frames 20");
                }
                // The extra frames let the death, the corpse and the experience gain finish before
                // they are checked.
                game.run("frames 30");
                Assert.True(rat.isDeadened());
                // Same checks identity: the corpse at the rat's cell must be the very rat object,
                // not a copy.
                Assert.Same(rat, Singletons.area.getDeadCreature(rat.getX(), rat.getY()));
                Assert.True(hero.getExperience().getValue() > experience);
            }
        }

        [Fact]
        public void CtrlAndADirectionOpensTheDoorThereAndClosesItAgain() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Location cell = nextToHero();
                Door door = new Door(0);
                // The door replaces the tile on the free cell next to the hero, so the use key
                // lands on it.
                Singletons.area.addTile(door, cell.x, cell.y, true);
                Assert.True(door.isClosed());
                use(game, hero, cell.x, cell.y);
                Assert.False(door.isClosed());
                Assert.Contains("You open the door.", game.screen());
                // A second use on the now-open door closes it again.
                use(game, hero, cell.x, cell.y);
                Assert.True(door.isClosed());
            }
        }

        [Fact]
        public void EnterOnTheWayDownLeadsToANewLevelTheWayUpBackAndTravelToTown() {
            using (Game game = enter()) {
                Area first = Singletons.area;
                // The hero is placed directly on the way down instead of walking there, so the
                // test doesn't depend on the level's layout.
                Location down = first.getEntranceDown(false);
                Singletons.player.setLocation(down.x, down.y);
                game.run("key Return", "frames 30");
                Area second = Singletons.area;
                Assert.NotSame(first, second);
                // The new level keeps a link to the level it was entered from; the way back up
                // relies on that link.
                Assert.Same(first, second.getPrevArea());
                // Enter takes one use every two seconds
                game.run("frames 130", "key Return", "frames 30");
                Assert.Same(first, Singletons.area);
                // Going down again returns to the same second level object rather than generating
                // a new one.
                game.run("frames 130", "key Return", "frames 30");
                Assert.Same(second, Singletons.area);
                // Travel is refused while a foe sees the hero: the level's own monsters are sent away
                foreach (Creature creature in Singletons.area.getCreaturesWithin(Singletons.player.getX(), Singletons.player.getY(), 8, false, false)) {
                    if (creature != Singletons.player) {
                        Singletons.area.removeCreature(creature);
                    }
                }
                // T starts travel, and Return confirms the prompt it raises.
                game.run("key T", "frames 10", "key Return", "frames 30");
                Assert.True(Singletons.townWindow.isShown());
                Assert.Contains("You leave the dungeon and enter the town.", game.screen());
            }
        }

        [Fact]
        public void AClickRightOfTheMapOpensTheLootWindowAndEnterTakesTheItem() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Item dagger = Item.createItem("Dagger", true);
                Singletons.area.addItem(dagger, hero.getX(), hero.getY());
                // The dagger lies under the hero, so the click opens the loot window for that
                // cell.
                game.run("click 1800 540", "frames 20");
                Assert.True(Singletons.lootWindow.isShown());
                game.run("key Return", "frames 20");
                Assert.True(hero.getItemArray().contains(dagger));
                // A second item dragged from the loot window onto the pack (the button held while the pointer moves)
                Item mace = Item.createItem("Mace", true);
                Singletons.area.addItem(mace, hero.getX(), hero.getY());
                // Escape closes the loot window so the click can open it again with the mace
                // listed.
                game.run("key Escape", "frames 20", "click 1800 540", "frames 20");
                // Finds the loot window's top-left corner by its fixed size in the screen list.
                // The drag starts 34 and 66 pixels in from that corner and ends over the pack at
                // (1600, 800).
                Match loot = Regex.Match(game.screen(), @" LootWindow \[(\d+),(\d+) 792x198\]");
                drag(game, int.Parse(loot.Groups[1].Value) + 34, int.Parse(loot.Groups[2].Value) + 66, 1600, 800);
                Assert.True(hero.getItemArray().contains(mace));
                Assert.Contains("You pick up a mace.", game.screen());
            }
        }

        [Fact]
        public void APotionClickedInThePackIsDrunkAndHeals() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Item potion = Item.createItem("Potion of Healing", true);
                Assert.True(hero.getItemArray().addItem(potion));
                // The hero is hurt first so that the healing can show as a rise in health.
                hero.adjustHealth(-5, null);
                int health = hero.getHealth(), turn = turns();
                // E opens the pack, which clickItem needs before it can click a cell.
                game.run("key E", "frames 20");
                clickItem(game, potion);
                Assert.False(hero.getItemArray().contains(potion));
                Assert.True(hero.getHealth() > health);
                // Drinking costs exactly one turn.
                Assert.Equal(turn + 1, turns());
            }
        }

        [Fact]
        public void AWeaponClickedInThePackIsWieldedAndDropClickedPutsTheOldOneOnTheFloor() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Item dagger = Item.createItem("Dagger", true);
                Assert.True(hero.getItemArray().addItem(dagger));
                // The weapon the hero already holds is kept so it can be found back in the pack
                // after the swap.
                Item old = hero.getMainHandItem();
                game.run("key E", "frames 20");
                clickItem(game, dagger);
                Assert.Same(dagger, hero.getMainHandItem());
                Assert.True(hero.getItemArray().contains(old));
                // D switches the pack to dropping, so the next click puts the item on the floor
                // under the hero instead of using it.
                game.run("key D", "frames 20");
                clickItem(game, old);
                Assert.False(hero.getItemArray().contains(old));
                Assert.Contains(old, Singletons.area.getItems(hero.getX(), hero.getY()));
            }
        }

        [Fact]
        public void AScrollOfIdentifyReadFromThePackIdentifiesTheItemClickedNext() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Item scroll = Item.createItem("Scroll of Identify", true);
                Item ring = Item.createItem("Ring of Accuracy", true);
                // The ring is forced unidentified, so the check below can only pass because of the
                // scroll.
                ring.setIdentified(false);
                Assert.True(hero.getItemArray().addItem(scroll));
                Assert.True(hero.getItemArray().addItem(ring));
                game.run("key E", "frames 20");
                clickItem(game, scroll);
                // Reading the scroll leaves it waiting for a second click on the item to identify.
                Assert.Contains("Select an item to cast a scroll on", game.screen());
                clickItem(game, ring);
                Assert.True(ring.isIdentified());
                // The scroll is used up once it is cast.
                Assert.False(hero.getItemArray().contains(scroll));
            }
        }

        [Fact]
        public void AFlamingOrbCastFromTheSpellbookAtAMonsterHurtsIt() {
            using (Game game = enter(5)) {
                Player hero = Singletons.player;
                Creature rat = monsterNextToHero("Giant rat");
                int health = rat.getHealth(), turn = turns();
                // The wizard's spells are on the third tab
                game.run("key C", "frames 20", "key RightArrow", "key RightArrow", "frames 5");
                Assert.Contains("text=\"Flaming Orb\"", game.screen());
                // Return picks the highlighted spell and shows the targeting cursor, which the map
                // click then aims.
                game.run("key Return", "frames 10");
                Assert.True(Singletons.cursorAnim.isVisible());
                game.run(clickAt(hero, rat), "frames 60");
                // Only the first cast is counted; it must take exactly one turn whether or not it
                // hits.
                Assert.Equal(turn + 1, turns());
                // A spell may miss: cast again until it hits. A miss scatters the orb to a cell
                // next to the rat, which may be the hero's own, and kill the wizard.
                for (int i = 0; i < 10 && rat.getHealth() == health && !hero.isDead(); i++) {
                    game.run("key C", "frames 20", "key Return", "frames 10", clickAt(hero, rat), "frames 60");
                }
                // The hero's death is accepted as an outcome, because a scattered orb can land on
                // the hero.
                Assert.True(rat.getHealth() < health || hero.isDead());
            }
        }

        [Fact]
        public void AHotkeyBoundInTheSpellbookFiresItsSpell() {
            using (Game game = enter(5)) {
                Player hero = Singletons.player;
                Creature rat = monsterNextToHero("Giant rat");
                int health = rat.getHealth();
                // Flaming Orb highlighted, then bound to the fifth hotkey
                game.run("key C", "frames 20", "key RightArrow", "key RightArrow", "key Alpha5", "key Escape", "frames 20");
                Assert.False(Singletons.spellbookWindow.isShown());
                // Hotkey slots are counted from zero, so the fifth key is slot 4.
                Assert.Equal(Rogue.Logic.Knowledge.Spells.FLAMING_ORB, KeyConfig.getHotkeySpell(4));
                // The bound key alone brings up the targeting cursor, skipping the spellbook.
                game.run("key Alpha5", "frames 10");
                Assert.True(Singletons.cursorAnim.isVisible());
                game.run(clickAt(hero, rat), "frames 60");
                // A missed orb may scatter onto the hero, as above
                for (int i = 0; i < 10 && rat.getHealth() == health && !hero.isDead(); i++) {
                    game.run("key Alpha5", "frames 10", clickAt(hero, rat), "frames 60");
                }
                Assert.True(rat.getHealth() < health || hero.isDead());
            }
        }

        [Fact]
        public void TheArchersRangedAttackKeyAimsAtTheNearestFoeAndEnterShoots() {
            using (Game game = enter(2)) {
                Player hero = Singletons.player;
                Creature rat = monsterNextToHero("Giant rat");
                // The rat is made hostile to the hero, so the ranged attack key finds it as the
                // nearest foe to aim at.
                rat.addEnemy(hero);
                int health = rat.getHealth();
                game.run("key A", "frames 10");
                Assert.Contains("Select a target to shoot at", game.screen());
                // Return fires at the target that was picked automatically.
                game.run("key Return", "frames 60");
                // The hit, a death and the experience can push the shot out of the last three lines
                Singletons.combatLog.showHistory();
                Assert.Contains("You shoot", game.screen());
                // Either the rat lost health or the screen reports a miss; both show that the shot
                // was taken.
                Assert.True(rat.getHealth() < health || game.screen().Contains("miss"));
            }
        }

        [Fact]
        public void ADoorKickedOpenStandsOpenForTheNextStepAndWontClose() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                // The starting cell is saved so the hero's position can be checked while kicking
                // and used to step back later.
                int x = hero.getX(), y = hero.getY();
                Location cell = nextToHero();
                Door door = new Door(0);
                Singletons.area.addTile(door, cell.x, cell.y, true);
                // Walking into a closed door kicks it (difficulty 6)
                for (int i = 0; i < 30 && !door.isBroken(); i++) {
                    game.run(key(cell.x - x, cell.y - y), "frames 20");
                }
                Assert.True(door.isBroken());
                Assert.False(door.isClosed());
                // Kicking never moves the hero, even on the kick that breaks the door.
                Assert.Equal(x, hero.getX());
                // The broken door no longer blocks movement, so the same key now walks into its
                // cell.
                game.run(key(cell.x - x, cell.y - y), "frames 20");
                Assert.Equal(cell.x, hero.getX());
                Assert.Equal(cell.y, hero.getY());
                // The hero steps back so the door can be used from its neighbouring cell again.
                game.run(key(x - cell.x, y - cell.y), "frames 20");
                use(game, hero, cell.x, cell.y);
                Assert.False(door.isClosed());
                // The refusal shows as its untranslated string key in the screen text.
                Assert.Contains("BROKEN_DOOR_WONT_CLOSE", game.screen());
            }
        }

        [Fact]
        public void ALevelGainedOpensTheAbilityWindowAndAcceptRaisesTheChosenAbility() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                int strength = hero.getStrength();
                // Ten experience is enough for one level, which opens the ability window after the
                // frames below.
                hero.gainExperience(10);
                game.run("frames 30");
                Assert.Contains("text=\"Select ability to increase:\"", game.screen());
                int[] accept = where(game, "AcceptButton");
                // The window's Accept button is clicked 150 and 24 pixels in from its top-left
                // corner. With the choice moved one step right, accepting raises strength by
                // exactly one.
                game.run("key RightArrow", "click " + (accept[0] + 150) + " " + (accept[1] + 24), "frames 30");
                Assert.Equal(strength + 1, hero.getStrength());
            }
        }

        [Fact]
        public void TalkingToAMarksmanOpensItsDialogueNoThanksClosesItAndOneDownAndReturnPickTheSecondChoice() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                Creature marksman = monsterNextToHero("Marksman");
                // A marksman may wear what hides him, or stand on a tile that is used before him
                while (marksman.isInvisible() || Singletons.area.getVisibleTile(marksman.getX(), marksman.getY()) != null) {
                    Singletons.area.removeCreature(marksman);
                    marksman = monsterNextToHero("Marksman");
                }
                use(game, hero, marksman.getX(), marksman.getY());
                Assert.True(Singletons.dialogueWindow.isShown());
                // The shipped dialogue's first page: its title and three choices
                Assert.Contains("text=\"STR_INTRO_1\"", game.screen());
                Assert.Contains("text=\"STR_NO_THANKS\"", game.screen());
                // The "no thanks" choice is clicked 20 and 19 pixels in from its label's corner.
                int[] no = where(game, "TextAnim3");
                game.run("click " + (no[0] + 20) + " " + (no[1] + 19), "frames 30");
                Assert.False(Singletons.dialogueWindow.isShown());
                // Closing the dialogue writes the marksman's answer to the combat log, shown as
                // its string key.
                Assert.Contains("- STR_WHATEVER", game.screen());
                // A key acts once: its release neither moves the pointer nor picks again
                use(game, hero, marksman.getX(), marksman.getY());
                // DownArrow moves to the second choice and Return picks it. The checks show the
                // second line was picked and the first was not.
                game.run("key DownArrow", "frames 5", "key Return", "frames 30");
                Singletons.combatLog.showHistory();
                Assert.Contains("- STR_TAUNT_1", game.screen());
                Assert.DoesNotContain("- STR_TELL_NAME_1", game.screen());
            }
        }

        [Fact]
        public void DownAndSpaceAtATrainerPickTheSecondTalentAndAcceptTeachesIt() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                // One talent point. A warrior knows Crushing Blow, so the dummy's second talent is Killing Blow
                hero.getExperience().setLevel(3 * (hero.getNumberOfKnownTalents() + 1));
                Location cell = nextToHero();
                // The trainer is placed as a tile on a free cell next to the hero, so use reaches
                // it.
                Singletons.area.addTile(new Trainer(Trainer.TRAINING_DUMMY), cell.x, cell.y, true);
                // The use may fail (difficulty 2)
                for (int i = 0; i < 20 && !game.screen().Contains("TalentGainWindow"); i++) {
                    use(game, hero, cell.x, cell.y);
                }
                game.run("frames 30", "key DownArrow", "frames 5", "key Space", "frames 5");
                // The Accept button is found as the text line right after the cancel button's
                // line. It is clicked 100 and 24 pixels in from the cancel button's corner.
                Match accept = Regex.Match(game.screen(), @"CancelButton \[(\d+),(\d+) .*\n.*text=""Accept""");
                game.run("click " + (int.Parse(accept.Groups[1].Value) + 100) + " " + (int.Parse(accept.Groups[2].Value) + 24), "frames 30");
                Assert.True(hero.isTalentKnown(256L));
                // Neither of the other two talents may be learned by the same accept.
                Assert.False(hero.isTalentKnown(16L) || hero.isTalentKnown(512L));
                Singletons.combatLog.showHistory();
                Assert.Contains("You have learned a new talent.", game.screen());
            }
        }

        [Fact]
        public void TheFunctionKeysOpenTheirWindowsAndTheChatConsoleAnswersScore() {
            using (Game game = enter()) {
                game.run("key F1", "frames 20");
                Assert.Contains("ManualWindow", game.screen());
                game.run("key Escape", "frames 20", "key F2", "frames 20");
                Assert.Contains("HighscoreWindow", game.screen());
                // G opens the chat console, where the typed /score command, sent with Return,
                // prints the current score.
                game.run("key Escape", "frames 20", "key G", "frames 10", "type /score", "key Return", "frames 10");
                Assert.Contains("Your current score is", game.screen());
            }
        }

        [Fact]
        public void TheTutorialDogGreetsANewHeroAndOkayBringsItsNextTip() {
            using (Game game = new Game()) {
                // The hero is made without enter, so the tutorial is not marked done and the dog
                // appears.
                game.newHero();
                Assert.Contains("Woof! I am the tutorial dog", game.screen());
                int[] okay = where(game, "CloseButton");
                game.run("click " + (okay[0] + 60) + " " + (okay[1] + 24), "frames 30");
                // The dog's Okay button is clicked 60 and 24 pixels in from its corner; the next
                // tutorial step is then marked done.
                Assert.True(Achievements.isCompleted(Tutorial.INTRODUCTION_2));
                Assert.DoesNotContain("Woof! I am the tutorial dog", game.screen());
                Assert.Contains("TutorialText", game.screen());
            }
        }

        [Fact]
        public void TheTestHeroOfAQuestMapDiesBackIntoTheMapEditor() {
            using (Game game = new Game()) {
                // The dungeon editor (Left Alt shows its button), a copy of the first quest map, opened and test played
                game.run("hold LeftAlt", "frames 30", "click 1700 135", "frames 5", "release LeftAlt", "frames 30", "click 510 333", "frames 15",
                    "move 620 365", "hold Mouse1", "release Mouse1", "frames 5", "click 660 387", "frames 5", "type Mod", "key Return", "frames 15",
                    "click 640 397", "click 640 397", "frames 30", "hold LeftControl", "key R", "release LeftControl", "frames 60", "key Escape", "frames 30");
                // The test-played hero carries this name, set apart from a normal hero.
                Assert.Equal("[DungeonTester]", Singletons.player.getName());
                // Damage far beyond the hero's health kills it at once.
                Singletons.player.adjustHealth(-1000, null);
                // After the death, Return leads back to the map editor (its MapShadow) instead of
                // the death screen.
                game.run("frames 60", "key Return", "frames 30");
                Assert.Contains("MapShadow", game.screen());
                Assert.DoesNotContain("DeathScreen", game.screen());
            }
        }

        [Fact]
        public void DeathShowsTheDeathScreenAndBurialWritesTheHighscore() {
            using (Game game = enter()) {
                Singletons.player.adjustHealth(-1000, null);
                game.run("frames 60");
                // After a death, the game waits on the death prompt instead of on player input.
                Assert.Equal(GameState.WaitForDeath, GameLogic.getGameState());
                int[] okay = where(game, "CloseButton");
                game.run("click " + (okay[0] + 60) + " " + (okay[1] + 24), "frames 30");
                Assert.Contains("DeathScreen", game.screen());
                int[] rest = where(game, "DeleteButton");
                // The button is clicked 150 and 24 pixels in from its corner; this buries the hero
                // and writes its highscore.
                game.run("click " + (rest[0] + 150) + " " + (rest[1] + 24), "frames 30");
                Assert.Contains("properly buried", game.screen());
                // Exactly one highscore file must exist under the test's users folder.
                string[] files = Directory.GetFiles(game.file("users"), "*.highscores");
                Assert.Single(files);
                // The table is cleared first, so entry 0 can only come from the file just read.
                Highscores.clear();
                Highscores.fromXMLNode(Singletons.readData("users/" + Path.GetFileName(files[0])).getRoot());
                // The name matches the one typed in enter.
                Assert.Equal("Aria", Highscores.get(0).name);
            }
        }

        [Fact]
        public void EveryTwoHundredthTurnSavesTheHero() {
            using (Game game = enter()) {
                // Entering the dungeon has already saved the hero once. That single file is
                // deleted so that a new save can be seen.
                string[] files = Directory.GetFiles(game.file("users"), "*.herodata");
                Assert.Single(files);
                File.Delete(files[0]);
                // The counter is set two turns short of 200.
                Statistics.set(Statistic.TURNS_PLAYED, 198);
                game.run("key Keypad5", "frames 10");
                // The rest makes turn 199, which does not save.
                Assert.False(File.Exists(files[0]));
                game.run("key Keypad5", "frames 10");
                // Turn 200 saves, and the file reappears at the same path.
                Assert.True(File.Exists(files[0]));
            }
        }

        [Fact]
        public void LevelsGainedAtOnceOpenTheAbilityWindowOncePerPointAndThenGiveTheKeysBack() {
            using (Game game = enter()) {
                Player hero = Singletons.player;
                int score = hero.getAbilityScore();
                // Level 5 at once: two ability points, one window each
                hero.gainExperience(100);
                game.run("frames 90");
                // The Accept position is read once and reused, because each window for the next
                // point opens at the same place.
                int[] accept = where(game, "AcceptButton");
                for (int i = 1; i <= 2; i++) {
                    Assert.Contains("text=\"Select ability to increase:\"", game.screen());
                    // Each accept raises the ability total by one. The 90 frames give the next
                    // window time to open.
                    game.run("key RightArrow", "click " + (accept[0] + 150) + " " + (accept[1] + 24), "frames 90");
                    Assert.Equal(score + i, hero.getAbilityScore());
                }
                Assert.DoesNotContain("AbilityGainWindow", game.screen());
                int turn = turns();
                // With no ability window left, a rest key is taken as a turn again.
                game.run("key Keypad5", "frames 10");
                Assert.Equal(turn + 1, turns());
            }
        }
    }
}
