using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Rogue.Tests {

    /// <summary>
    /// Online play through the client's own code against the stand-in server (stubs/GameServer), which
    /// the test starts on a free loopback port; the login screen's "Localhost" entry points at it.
    /// </summary>
    public sealed class OnlineTests : IDisposable {

        private readonly GameServer.Server server;
        private readonly Thread thread;
        private volatile bool running = true;
        private readonly string home = Path.Combine(Path.GetTempPath(), "rogue-home-" + Guid.NewGuid().ToString("N"));

        public OnlineTests() {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            server = new GameServer.Server(port);
            thread = new Thread(() => {
                while (running) {
                    server.poll();
                    Thread.Sleep(5);
                }
            });
            thread.Start();
            // The server list the login screen reads at the start, with Localhost chosen
            string basePath = Path.Combine(home, "Documents/.rogues_tale/2.0");
            Directory.CreateDirectory(basePath);
            File.WriteAllText(Path.Combine(basePath, "servers.xml"), "<list name=\"Server list\" index=\"1\">\n  <server name=\"Offline\"/>\n"
                + "  <server name=\"Localhost\" host=\"127.0.0.1\" port=\"" + port + "\"/>\n</list>\n");
        }

        public void Dispose() {
            running = false;
            thread.Join();
            server.stop();
            Directory.Delete(home, true);
        }

        /// <summary>Frames in real time until the screen shows text (the replies come over the socket).</summary>
        private static string until(Game game, string text) {
            DateTime end = DateTime.Now.AddSeconds(20);
            string screen;
            while (!(screen = game.screen()).Contains(text) && DateTime.Now < end) {
                game.player.frame();
                Thread.Sleep(10);
            }
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>Name and password typed into the login screen's fields (the password field keeps erase characters), then Login.</summary>
        private static void login(Game game, string name, string password, int erase = 0, bool newAccount = false) {
            game.run("click 960 380", "type " + name, "click 960 480");
            for (int i = 0; i < erase; i++) {
                game.run("key Backspace");
            }
            game.run("type " + password);
            if (newAccount) {
                game.run("click 960 620");
            }
            game.run("click 960 560");
        }

        /// <summary>From the hero screen: a hero of the first class named name, up to the game screen, the tutorial dog's tips walked through with Escape.</summary>
        private static void newHero(Game game, string name) {
            game.run("type " + name, "click 960 552", "key RightArrow", "click 960 760");
            until(game, "GameScreen");
            game.run("frames 60");
            for (int i = 0; i < 40 && game.screen().Contains("TutorialText"); i++) {
                game.run("key Escape", "frames 10");
            }
        }

        /// <summary>The menu's Logout: it saves the hero, then the session ends on the login screen.</summary>
        private static void logout(Game game) {
            game.run("click 35 1045", "frames 30", "click 960 540");
            until(game, "LoginScreen");
            game.run("frames 30");
        }

        [Fact]
        public void ANewAccountCreatesAHeroThatTheNextLoginLoads() {
            using (Game game = new Game(true, home)) {
                login(game, "alice", "secret1", 0, true);
                until(game, "HeroScreen");
                newHero(game, "Aria");
                logout(game);
                login(game, "alice", "secret1", 7);
                string screen = until(game, "GameScreen");
                Assert.Contains("NameText [734,20 64x40] text=\"Aria\"", screen);
                Assert.Equal("Aria", Singletons.player.getName());
            }
        }

        [Fact]
        public void PresteamMergesTheHeritagesThatTheOldAccountSaved() {
            using (Game game = new Game(true, home)) {
                // The old account sees every tip, so the dog's "/dog" grants The Interface Dog, then logs out
                login(game, "oldrogue", "0ldpass", 0, true);
                until(game, "HeroScreen");
                newHero(game, "Aria");
                game.run("frames 30", "key G", "frames 10", "type /dog", "key Return");
                until(game, "You have gained the heritage The Interface Dog.");
                logout(game);
                login(game, "newrogue", "n3wpass", 7, true);
                until(game, "HeroScreen");
                newHero(game, "Bria");
                Assert.False(Achievements.isCompleted(Heritage.THE_INTERFACE_DOG));
                game.run("frames 30", "key G", "frames 10", "type /presteam oldrogue 0ldpass", "key Return");
                Assert.DoesNotContain("text=\"0 achievements", until(game, "achievements were merged from your old account."));
                // The achievements window (F3) shows the heritage checked
                game.run("key F3", "frames 30");
                Assert.Contains("text=\"The Interface Dog\"", game.screen());
                Assert.True(((Jaldalin.Gfx.Anims.CheckBoxAnim) Singletons.achievementWindow.findChild("CheckBox8")).isChecked());
            }
        }

        [Fact]
        public void AChatLineWithEntitiesComesBackFromTheServerAsTyped() {
            using (Game game = new Game(true, home)) {
                login(game, "carol", "secret1", 0, true);
                until(game, "HeroScreen");
                newHero(game, "Cara");
                game.run("frames 30", "key G", "frames 10", "type Fish & chips <3", "key Return");
                // The server sends the line back to every client, the sender too
                until(game, "text=\"Cara: Fish & chips <3\"");
            }
        }

        [Fact]
        public void ClosingTheWindowOnTheHeroScreenLogsOutAndQuits() {
            using (Game game = new Game(true, home)) {
                login(game, "dave", "secret1", 0, true);
                until(game, "HeroScreen");
                game.run("quit");
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!game.player.hasEnded() && DateTime.Now < end) {
                    game.player.frame();
                    Thread.Sleep(10);
                }
                Assert.True(game.player.hasEnded());
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheServersText() {
            using (Game game = new Game(true, home)) {
                login(game, "bob", "secret1", 0, true);
                until(game, "HeroScreen");
                // The hero screen's Logout
                game.run("click 160 1044");
                until(game, "LoginScreen");
                game.run("frames 30");
                login(game, "bob", "secret2", 7);
                string screen = until(game, "DialogAnim");
                Assert.Contains("text=\"Wrong username or password. \"", screen);
                Assert.Null(Singletons.player);
            }
        }
    }
}
