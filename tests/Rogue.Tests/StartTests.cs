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
    }
}
