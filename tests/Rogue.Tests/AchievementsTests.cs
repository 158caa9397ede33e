/*
 * Checks Achievements in two ways. First, a completed heritage and challenge are written to a
 * profile file and read back. Second, an item is crafted from a schematic once it is known. Each
 * test calls Achievements.initialize first, which leaves nothing completed, as both tests' first
 * assertions show.
 */
using System;
using System.IO;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Items;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// The store of what the player has completed across heroes. The tests move
    /// FileManager.BASE_PATH and rebuild the strings table, so they share the collection of the
    /// other tests that do.
    /// </summary>
    [Collection("BASE_PATH")]
    public class AchievementsTests
    {
        [Fact]
        public void CompletedHeritageAndChallengeSurviveASavedProfileFile()
        {
            string old = FileManager.BASE_PATH;
            // A fresh directory for each run under the temp path. Its users folder is made first
            // to hold the profile file.
            FileManager.BASE_PATH = Path.Combine(Path.GetTempPath(), "rogue-ach-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(FileManager.BASE_PATH + "users");
            try
            {
                Singletons.client = new Main.Rogue();
                Achievements.initialize();
                Achievements.setCompleted(Heritage.RUNE_COLLECTOR, true, false);
                Achievements.setCompleted(Challenge.BINDING_RITUAL, true, false);

                // The offline save and load of the profile part: written with its checksum and
                // read back only if the checksum matches.
                Assert.True(Singletons.writeData("users/profile1.achievements", Achievements.toXMLTree()));
                // Initialize clears the completions, so the true results below can only come from
                // the file.
                Achievements.initialize();
                Assert.False(Achievements.isCompleted(Heritage.RUNE_COLLECTOR, false));
                XMLTree data = Singletons.readData("users/profile1.achievements");
                Assert.NotNull(data);
                Achievements.fromXMLNode(data.getRoot());

                Assert.True(Achievements.isCompleted(Heritage.RUNE_COLLECTOR, false));
                Assert.True(Achievements.isCompleted(Challenge.BINDING_RITUAL));
                // Entries that were never set stay false after loading.
                Assert.False(Achievements.isCompleted(Heritage.WIZARD_STAFF, false));
                Assert.False(Achievements.isCompleted(Challenge.BOTTLED_RAGE));
            }
            finally
            {
                FileManager.BASE_PATH = old;
            }
        }

        [Fact]
        public void CraftingFromAKnownSchematicSpendsTheStoredMaterials()
        {
            Localization.initialize("test");
            Item.createItemLists();
            Singletons.client = new Main.Rogue();
            Achievements.initialize();
            Statistics.initialize();
            // Five tithril and one hardwood are in store. The recipe's own amounts are read, so
            // the expected stock after crafting follows from them, such as 5 - recipe.tithril.
            Statistics.set(Statistic.TITHRIL_STORED, 5);
            Statistics.set(Statistic.HARDWOOD_STORED, 1);
            SchemaData recipe = Achievements.getSchemaData(Schematic.FINE_DAGGER);

            Assert.Equal(0, Achievements.getCraftables(Craftable.OneHanders).getItemCount());
            Achievements.setCompleted(Schematic.FINE_DAGGER, true, false);
            ItemArray offer = Achievements.getCraftables(Craftable.OneHanders);
            Assert.Equal(1, offer.getItemCount());

            // The offered item serves as a pattern. Crafting returns a new item, spends the
            // recipe's materials and counts one dagger and one item crafted.
            Item crafted = Achievements.craftItem(offer.getItem(0));

            Assert.Equal("Fine Dagger", crafted.getName());
            Assert.NotSame(offer.getItem(0), crafted);
            Assert.Equal(5 - recipe.tithril, Statistics.get(Statistic.TITHRIL_STORED));
            Assert.Equal(1 - recipe.hardwood, Statistics.get(Statistic.HARDWOOD_STORED));
            Assert.Equal(1, Statistics.get(Statistic.DAGGERS_CRAFTED));
            Assert.Equal(1, Statistics.get(Statistic.ITEMS_CRAFTED));
        }
    }
}
