/*
 * The tests run the game's start inside Game, the first time with steam set to false, then with a
 * new hero and finally across a quit and a fresh start. Without Steam the Steam dialog is shown
 * instead of the login screen, and Return ends the run. Otherwise a new offline hero named Aria
 * stands at its own spot in area index 0. The last test quits to write a profile*.herodata file
 * under the users folder of its own home, checks its checksum, then starts a second Game on that
 * home to load the hero.
 */
using System;
using System.IO;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Xunit;

namespace Rogue.Tests {

    /// <summary>The start, as the host driver runs it.</summary>
    public class StartTests {

        [Fact]
        public void WithoutSteamTheStartShowsTheSteamDialogAndReturnQuits() {
            using (Game game = new Game(steam: false)) {
                Assert.Contains("Steam must be running to play this game.", game.screen());
                Assert.DoesNotContain("LoginScreen", game.screen());
                game.run("key Return", "frames 5");
                Assert.True(game.player.hasEnded());
            }
        }
    
        [Fact]
        public void BehindTheCheckAnOfflineHeroIsCreatedAndPlaysInTheFirstArea() {
            using (Game game = new Game()) {
                Assert.Contains("LoginScreen", game.screen());
                string screen = game.newHero();
                Assert.Contains("GameScreen", screen);
                Assert.Contains("AreaAnim", screen);
                Assert.Equal("Aria", Singletons.player.getName());
                // The area must hold the player at the player's own coordinates, so the hero was
                // placed in the area and not only created.
                Assert.Same(Singletons.player, Singletons.area.getCreature(Singletons.player.getX(), Singletons.player.getY()));
                Assert.Equal(0, Singletons.area.getAreaIndex());
            }
        }

        [Fact]
        public void QuittingWritesTheHeroWithAValidChecksumAndTheLoginLoadsItAgain() {
            // A fresh folder per run keeps other heroes out, so Assert.Single can expect exactly
            // one profile; the finally block deletes it even when an assert fails.
            string home = Path.Combine(Path.GetTempPath(), "rogue-home-" + Guid.NewGuid().ToString("N"));
            try {
                using (Game game = new Game(home: home)) {
                    game.newHero();
                    game.run("quit");
                    Assert.True(game.player.hasEnded());
                    string[] heroes = Directory.GetFiles(game.file("users"), "profile*.herodata");
                    Assert.Single(heroes);
                    Assert.True(Singletons.verifyChecksum(new XMLTree(File.ReadAllText(heroes[0]))));
                }
                using (Game game = new Game(home: home)) {
                    // Singletons are static, so the first game's player would still be there;
                    // clearing it means the name checked below can only come from the loaded file.
                    Singletons.player = null;
                    // The click on the login screen must bring back the saved hero; the 30 frames
                    // give the screen time to switch before it is checked.
                    game.run("click 960 604", "frames 30");
                    Assert.Contains("GameScreen", game.screen());
                    Assert.Equal("Aria", Singletons.player.getName());
                }
            } finally {
                Directory.Delete(home, true);
            }
        }
    }
}
