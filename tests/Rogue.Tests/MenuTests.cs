using System;
using System.IO;
using Jaldalin.Gfx;
using Jaldalin.Utils;
using Jaldalin.XML;
using UnityEngine;
using Xunit;

namespace Rogue.Tests {

    /// <summary>The menus and screens, run from their buttons and keys as the host driver plays them.</summary>
    public class MenuTests {

        /// <summary>Escape through the tutorial dog's tips until its window is gone.</summary>
        private static void dismissTutorial(Game game) {
            for (int i = 0; i < 40 && game.screen().Contains("TutorialText"); i++) {
                game.run("key Escape", "frames 10");
            }
            Assert.DoesNotContain("TutorialText", game.screen());
        }

        /// <summary>The main menu from the game screen's menu icon.</summary>
        private static string openMenu(Game game) {
            game.run("click 35 1045", "frames 30");
            Assert.Contains("MenuScreen", game.screen());
            return game.screen();
        }

        [Fact]
        public void EscapeOpensTheMainMenuFromTheGameScreenAndItStaysOpen() {
            using (Game game = new Game()) {
                game.newHero();
                dismissTutorial(game);
                // The press opens the menu; its release reaches the focused button and must not close it
                game.run("key Escape", "frames 30");
                Assert.Contains("MenuScreen", game.screen());
                game.run("key Escape", "frames 30");
                Assert.DoesNotContain("MenuScreen", game.screen());
            }
        }

        [Fact]
        public void SettingsAreWrittenAndTheRestartedSceneReadsThemBack() {
            using (Game game = new Game()) {
                Main.Rogue first = game.player.getRogue();
                // Settings, one step down on the sound volume, windowed, save: a windowed change restarts
                game.run("click 1760 994", "frames 20", "key Tab", "key LeftArrow", "click 875 620", "click 960 700");
                game.run("frames 90");
                Assert.NotSame(first, game.player.getRogue());
                XMLNode settings = new XMLTree(File.ReadAllText(game.file("settings.xml"))).getRoot();
                Assert.Equal(9, settings.getIntAttribute("soundvolume"));
                Assert.True(settings.getBooleanAttribute("windowed"));
                Assert.False(Screen.fullScreen);
                game.run("click 1760 994", "frames 20");
                Assert.Matches("SoundVolume \\[.*\\n *TextAnim \\[.* text=\"9\"", game.screen());
            }
        }

        [Fact]
        public void RetiringIsRefusedBeforeAHundredTurnsAndKillsTheHeroAfter() {
            using (Game game = new Game()) {
                game.newHero();
                dismissTutorial(game);
                // 99 turns played: the menu's retire button refuses
                Statistics.set(Statistic.TURNS_PLAYED, 99);
                openMenu(game);
                game.run("click 960 320", "frames 30");
                Assert.DoesNotContain("RetireScreen", game.screen());
                // One rest more makes 100
                game.run("click 960 705", "frames 30", "key Keypad5", "frames 2");
                Assert.Equal(100, Statistics.get(Statistic.TURNS_PLAYED));
                openMenu(game);
                game.run("click 960 320", "frames 30", "type RETIRE", "click 960 540", "frames 30");
                Assert.Contains("DeathScreen", game.screen());
                Assert.True(Singletons.player.isDead());
            }
        }

        [Fact]
        public void AKeyReboundInTheKeyBindingsMovesTheHero() {
            using (Game game = new Game()) {
                game.newHero();
                dismissTutorial(game);
                // A free neighbour: east, south, west or north (Move E, S, W, N are rows 26, 25, 27, 24)
                int[,] moves = { { 1, 0, 490 }, { 0, 1, 440 }, { -1, 0, 540 }, { 0, -1, 390 } };
                int x = Singletons.player.getX(), y = Singletons.player.getY(), m = 0;
                while (!Singletons.area.isPassable(x + moves[m, 0], y + moves[m, 1]) || Singletons.area.getCreature(x + moves[m, 0], y + moves[m, 1]) != null) {
                    m++;
                }
                openMenu(game);
                game.run("click 960 375", "frames 30", "click 1300 " + moves[m, 2]);
                // A key held on the focused binding becomes its new key
                game.run("hold L", "frames 39", "release L", "frames 1");
                Assert.Contains("text=\"L\"", game.screen());
                game.run("click 960 880", "frames 30", "click 960 705", "frames 30");
                Assert.Contains("primary=\"" + (int) KeyCode.L + "\"", File.ReadAllText(game.file("users/profile0.keyconfig")));
                game.run("key L", "frames 20");
                Assert.Equal(x + moves[m, 0], Singletons.player.getX());
                Assert.Equal(y + moves[m, 1], Singletons.player.getY());
            }
        }

        [Fact]
        public void LootingTheCrownCrownsTheHeroAndNewGameLeadsToANewHero() {
            using (Game game = new Game()) {
                game.newHero();
                dismissTutorial(game);
                // The King's crown, under the hero: hold the loot key and take it
                Singletons.area.addItem(Logic.Items.Item.createItem("Crown", true), Singletons.player.getX(), Singletons.player.getY());
                game.run("hold LeftAlt", "frames 19", "key Return", "frames 5", "release LeftAlt", "frames 4");
                Assert.Contains("KingScreen", game.screen());
                // The portrait, the story and the verdict take some 45 seconds
                game.player.frameStep = 0.1f;
                // Return picks the first answer, then Yes to the verdict
                game.run("frames 460", "key Return", "frames 10", "key Return", "frames 10");
                Assert.Contains("NewGameButton", game.screen());
                game.run("click 1760 1044", "frames 30");
                Assert.Contains("HeroScreen", game.screen());
                Assert.False(File.Exists(game.file("users/profile0.herodata")));
                Assert.Contains("name=\"Aria\"", File.ReadAllText(game.file("users/profile0.highscores")));
            }
        }

        [Fact]
        public void ChoosingALocaleRestartsTheSceneWithItsTableAndEnglishDeletesIt() {
            using (Game game = new Game()) {
                // A locale as the locale editor leaves it in the mods folder
                XMLTree locale = new XMLTree("<strings><Buttons><str id=\"Settings\" value=\"Settings\" local=\"Shezhi\"/></Buttons></strings>");
                Singletons.createChecksum(locale);
                File.WriteAllText(game.file("mods/locales/Chinese.xml"), locale.ToString());
                Main.Rogue first = game.player.getRogue();
                game.run("click 1886 84", "frames 90");
                Assert.NotSame(first, game.player.getRogue());
                Assert.True(File.Exists(game.file("locale.xml")));
                Assert.True(Localization.isChinese());
                Assert.Contains("text=\"Shezhi\"", game.screen());
                game.run("click 1886 36", "frames 90");
                Assert.False(File.Exists(game.file("locale.xml")));
                Assert.True(Localization.isEnglish());
                Assert.Contains("text=\"Settings\"", game.screen());
            }
        }

        [Fact]
        public void GamepadCalibrationWritesTheMappingTheNextStartReads() {
            string home = Path.Combine(Path.GetTempPath(), "rogue-home-" + Guid.NewGuid().ToString("N"));
            try {
                using (Game game = new Game(home: home)) {
                    // Settings: gamepad on, saved; then in the game the chat command
                    game.run("click 1760 994", "frames 20", "click 1045 620", "click 960 700", "frames 20", "click 960 820", "frames 30");
                    game.newHero();
                    dismissTutorial(game);
                    game.run("key G", "frames 20", "type /gamepad", "key Return", "frames 10", "key Return", "frames 10");
                    Assert.Contains("Press the left trigger (L2)...", game.screen());
                    // One button a control, 24 in all; a step refuses only the button of the step before
                    for (int i = 0; i < 24; i++) {
                        game.run("key Joystick1Button" + (i % 20));
                    }
                    game.run("key Return", "frames 10");
                    Assert.True(File.Exists(game.file("gamepad.xml")));
                }
                // Nothing mapped until a start reads the file again
                FileManager.BASE_PATH = home + "/";
                Gamepad.initialize();
                Assert.Equal(KeyCode.None, Gamepad.getKeyCode(Gamepad.A));
                using (Game game = new Game(home: home)) {
                    Assert.Equal(KeyCode.Joystick1Button0, Gamepad.getKeyCode(Gamepad.A));
                    Assert.Equal(KeyCode.Joystick1Button3, Gamepad.getKeyCode(Gamepad.START));
                    Assert.Equal(GamepadType.Custom, game.player.getSequencer().getGamepadType());
                }
            } finally {
                Directory.Delete(home, true);
            }
        }
    }
}
