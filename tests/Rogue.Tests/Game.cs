using System;
using System.Collections.Generic;
using System.IO;
using Jaldalin.Utils;
using Rogue.Logic.Dungeons;
using UnityPlayer;
using Xunit;

// The game keeps its state in static classes, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rogue.Tests {

    /// <summary>
    /// The program as the host driver (stubs/UnityPlayer) joins it, in a home folder of its own, so
    /// that its profiles, settings and mods start empty. With steam, the test begins behind the
    /// game's Steam check by setting the stand-in's flag with its own call.
    /// </summary>
    public sealed class Game : IDisposable {

        public readonly Player player = new Player();
        public readonly string home;
        private readonly bool ownHome;
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

        /// <summary>A start in a new home folder, or in the given one (which stays after the game).</summary>
        public Game(bool steam = true, string home = null) {
            ownHome = home == null;
            this.home = home ?? Path.Combine(Path.GetTempPath(), "rogue-home-" + Guid.NewGuid().ToString("N"));
            // The game keeps its files under the documents folder, which must exist
            Directory.CreateDirectory(Path.Combine(this.home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", this.home);
            SteamManager.Initialized = steam;
            player.loadScene();
            // The loading sequence takes a frame a state, then waits 500 ms
            player.frames(90);
        }

        /// <summary>Runs the driver's commands; returns what they printed.</summary>
        public string run(params string[] commands) {
            StringWriter output = new StringWriter();
            foreach (string command in commands) {
                Assert.True(player.command(command, output), "unknown command: " + command);
            }
            return output.ToString();
        }

        public string screen() {
            return player.screen();
        }

        /// <summary>
        /// From the login screen: Offline and the first save slot, Play game, then a casual hero of the
        /// first class named name, up to the game screen.
        /// </summary>
        public string newHero(string name = "Aria") {
            run("click 960 604", "frames 10", "type " + name, "click 960 552", "key RightArrow", "click 960 760", "frames 60");
            return screen();
        }

        /// <summary>A small room of 5 by 5 floor cells as the current area, with a casual warrior at 1,1 as the hero.</summary>
        public void smallRoom() {
            Singletons.area = new Area(MapSize.Small);
            for (int y = 1; y <= 5; y++) {
                for (int x = 1; x <= 5; x++) {
                    Singletons.area.setFloor(x, y, true);
                }
            }
            Singletons.area.rebuild();
            Singletons.player = new Rogue.Logic.Creatures.Player("Tester", new List<Heritage>(), Rogue.Logic.Creatures.Player.HeroType.CasualWarrior);
            Singletons.area.addCreature(Singletons.player, 1, 1);
        }

        /// <summary>A file under the game's BASE_PATH.</summary>
        public string file(string name) {
            return FileManager.BASE_PATH + name;
        }

        public void Dispose() {
            player.close();
            SteamManager.Initialized = false;
            Environment.SetEnvironmentVariable("HOME", oldHome);
            if (ownHome) {
                Directory.Delete(home, true);
            }
        }
    }
}
