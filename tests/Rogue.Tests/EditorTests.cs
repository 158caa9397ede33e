using System.Text.RegularExpressions;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// The three editors as a user drives them from the login screen through the host driver:
    /// Left Alt held shows the editor buttons, the tree rows take double clicks and right-click
    /// menus, and each job ends on files under BASE_PATH/mods.
    /// </summary>
    public class EditorTests
    {
        /// <summary>Holds Left Alt while the editor button at y (from the top) is clicked.</summary>
        private static void openEditor(Game game, int y)
        {
            game.run("hold LeftAlt", "frames 30", "click 1700 " + y, "frames 5", "release LeftAlt", "frames 30");
        }

        private static void rightClick(Game game, int x, int y)
        {
            game.run("move " + x + " " + y, "hold Mouse1", "release Mouse1", "frames 5");
        }

        private static void ctrl(Game game, string key)
        {
            game.run("hold LeftControl", "key " + key, "release LeftControl");
        }

        /// <summary>From the file list: the file at row y exported under a new name (Mod) through the menu item at menuY, and the copy opened.</summary>
        private static void exportAndOpen(Game game, int y, int menuY)
        {
            rightClick(game, 620, y);
            game.run("click 660 " + menuY, "frames 5", "type Mod", "key Return", "frames 15");
            game.run("click 640 397", "click 640 397", "frames 30");
        }

        [Fact]
        public void ATranslationExportedByTheLocaleEditorIsReadBackByLocalization()
        {
            using Game game = new Game();
            openEditor(game, 35);
            // Create new writes the strings in use as a new locale file.
            rightClick(game, 560, 300);
            game.run("click 640 320", "frames 5", "key Return", "frames 5");
            Assert.Contains("text=\"Newlandish\"", game.screen());

            // The file, its Buttons category and its Return entry, each opened by a double click.
            game.run("click 600 333", "click 600 333", "frames 15");
            game.run("click 600 397", "click 600 397", "frames 15");
            game.run("click 600 397", "click 600 397", "frames 15");
            Assert.Contains("TextInputLabel0 [336,484 78x33] text=\"Return\"", game.screen());
            game.run("type Zurueck", "key Return", "frames 5");
            ctrl(game, "S");

            // Back to the file list, where Set locale switches the game to the file and restarts it.
            game.run("click 960 880", "frames 15", "click 960 880", "frames 15");
            rightClick(game, 600, 333);
            game.run("click 650 575", "frames 120");

            Assert.Contains("LoginScreen", game.screen());
            Assert.True(Localization.isCustomLocale());
            Assert.Equal("Zurueck", Localization.getString(StrCat.Buttons, "Return"));
        }

        [Fact]
        public void ADialogueSavedByTheDialogueEditorOpensInTheDialogueWindow()
        {
            using Game game = new Game();
            openEditor(game, 85);
            // The shipped dialogues are listed from the fileManifest; one is exported under a new name.
            game.run("click 510 333", "frames 15");
            Assert.Contains("text=\"npcHumanArcher\"", game.screen());
            // The copy opens for editing: the intro entry's text and its first choice.
            exportAndOpen(game, 429, 435);
            rightClick(game, 640, 333);
            game.run("click 680 353", "frames 5");
            ctrl(game, "A");
            game.run("type Halt, stranger!", "key Return", "frames 5");
            rightClick(game, 660, 365);
            game.run("click 700 385", "frames 5");
            ctrl(game, "A");
            game.run("type Who are you?", "key Return", "frames 5");
            ctrl(game, "S");

            // Back to the file list: the file is renamed, then the editor is left.
            game.run("click 960 880", "frames 15");
            rightClick(game, 640, 397);
            game.run("click 680 461", "frames 5");
            ctrl(game, "A");
            game.run("type archerTwo", "key Return", "frames 15");
            Assert.Contains("text=\"archerTwo\"", game.screen());
            game.run("click 960 880", "frames 30");
            Assert.Contains("LoginScreen", game.screen());
            Assert.Null(Singletons.player);

            Assert.NotNull(Singletons.readModableData("archerTwo", "dialogues"));
            Player player = new Player("Aria", new System.Collections.Generic.List<Heritage>(), Player.HeroType.NormalRogue);
            Singletons.player = player;
            player.setDialogue(new Dialogue("archerTwo"));
            Singletons.dialogueWindow.showDialogue(player);
            Assert.Equal("Halt, stranger!", ((TextAnim)Singletons.dialogueWindow.findChild("TextAnim0")).getText());
            Assert.Equal("Who are you?", ((TextAnim)Singletons.dialogueWindow.findChild("TextAnim1")).getText());
        }

        [Fact]
        public void AnEntryIdTheDialogueAlreadyHasIsRefused()
        {
            using Game game = new Game();
            openEditor(game, 85);
            game.run("click 510 333", "frames 15");
            exportAndOpen(game, 429, 435);

            // The cabinet's menu: Collapse, so that each entry is one row, then Add entry twice with one id.
            rightClick(game, 620, 301);
            game.run("click 660 365", "frames 5");
            for (int i = 0; i < 2; i++)
            {
                rightClick(game, 620, 301);
                game.run("click 660 320", "frames 5");
                ctrl(game, "A");
                game.run("type greet", "key Return", "frames 15");
            }
            Assert.Single(Regex.Matches(game.screen(), "text=\"\\[greet\\] "));
        }

        [Fact]
        public void ADungeonPaintedWithTheTileWindowLoadsAndTheEditorTakesClicksAfterATestPlay()
        {
            using Game game = new Game();
            openEditor(game, 135);
            game.run("click 510 333", "frames 15");
            exportAndOpen(game, 365, 387);
            Location center = Singletons.areaAnim.getCenterPosition();

            // Select tile from the map menu, the boulder cell of the tile window, then a click two
            // tiles right of and one below the centre paints it.
            rightClick(game, 900, 500);
            game.run("click 950 520", "frames 30", "click 850 449", "frames 30");
            game.run("click 1088 604", "frames 10");
            ctrl(game, "S");
            Area area = MapUtils.loadCustomArea("sideQuestArtificerMod", false, false);
            Assert.IsType<Boulder>(area.getTile(center.x + 2, center.y + 1));

            // Test play, left through the menu icon while the first tutorial tip is up.
            ctrl(game, "R");
            game.run("frames 60");
            Assert.Contains("TutorialText", game.screen());
            game.run("click 35 1045", "frames 30");
            Assert.Contains("MapShadow", game.screen());

            game.run("click 960 880", "frames 30");
            Assert.Contains("text=\"sideQuestArtificerMod\"", game.screen());
            game.run("click 960 880", "frames 30");
            Assert.Contains("LoginScreen", game.screen());
            Assert.Null(Singletons.area);
        }
    }
}
