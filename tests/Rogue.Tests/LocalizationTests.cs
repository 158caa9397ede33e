/*
 * Each test points FileManager.BASE_PATH at a fresh temporary folder, writes a signed locale and a
 * locale.xml naming it, reruns Localization.initialize, and checks what the string lookups return.
 * useTempBase and restoreBase bracket every test inside try/finally, so the shared static path and
 * strings table are put back even when an assertion fails.
 */
using System;
using System.IO;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// The strings table: Localization.initialize builds it (and the knowledge tables from it), then
    /// lays the chosen locale file over it. Both tests move FileManager.BASE_PATH, so they share a
    /// collection and run one at a time.
    /// </summary>
    [Collection("BASE_PATH")]
    public class LocalizationTests
    {
        /// <summary>
        /// Returns the previous BASE_PATH, which the caller must later hand to restoreBase.
        /// </summary>
        private static string useTempBase()
        {
            string old = FileManager.BASE_PATH;
            // The trailing slash is needed because BASE_PATH is joined to file names by plain
            // concatenation, as Game.file does.
            FileManager.BASE_PATH = Path.Combine(Path.GetTempPath(), "rogue-loc-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(FileManager.BASE_PATH);
            return old;
        }

        private static void restoreBase(string old)
        {
            // Removing locale.xml first means the next initialize rebuilds the plain English table
            // rather than reloading the test's locale, and that has to happen while the folder
            // still exists.
            FileManager.deleteFile("locale.xml");
            Localization.initialize("test");
            Directory.Delete(FileManager.BASE_PATH, true);
            FileManager.BASE_PATH = old;
        }

        [Fact]
        public void InitializeReadsEnglishArgumentsPronounsAndTheLocaleOverIt()
        {
            string old = useTempBase();
            try
            {
                // A locale file as the locale editor writes it, signed by the game's own checksum;
                // its text reorders the arguments with positional %n.
                XMLTree locale = new XMLTree("<strings><ItemLogs><str id=\"You buy %s for %d gold coins.\" value=\"You buy %s for %d gold coins.\" local=\"%2 coins buy %1.\"/></ItemLogs></strings>");
                // The signed asset is written as mods/locales/Test.xml, the path the second test
                // reads back.
                Assert.True(Singletons.createCustomAsset("Test", "locales", locale));
                FileManager.writeFile("locale.xml", "<locale file=\"Test\"/>\n");
                Localization.initialize("test");

                Assert.Equal("Return", Localization.getString(StrCat.Buttons, "Return"));
                Assert.Equal("Save slot 3", Localization.getString(StrCat.Labels, "Save slot %d", 3));
                Assert.Equal("Black chain mail of Legends", Localization.getString(StrCat.ItemNames, "DoubleEnchant", "Black", "chain mail", " of Legends"));
                // The positional markers pick arguments by index: %2 is 3 and %1 is "a sword", so
                // "%2 coins buy %1." becomes "3 coins buy a sword.".
                Assert.Equal("3 coins buy a sword.", Localization.getString(StrCat.ItemLogs, "You buy %s for %d gold coins.", "a sword", 3));
                Human woman = new Human(new XMLTree("<human name=\"Human\"/>").getRoot());
                woman.setProperties(Creature.FEMALE | Creature.HUMANOID);
                // The FEMALE flag set above turns the "himself" pronoun into "herself".
                Assert.Equal("herself", Localization.getPronounString(Pronoun.himself, woman));
                Assert.True(Localization.isCustomLocale());
            }
            finally
            {
                restoreBase(old);
            }
        }

        [Fact]
        public void ALocaleFileWithABrokenChecksumLeavesTheGameInEnglish()
        {
            string old = useTempBase();
            try
            {
                XMLTree locale = new XMLTree("<strings><Buttons><str id=\"Return\" value=\"Return\" local=\"Zurueck\"/></Buttons></strings>");
                Assert.True(Singletons.createCustomAsset("Test", "locales", locale));
                // Changing the local text after signing leaves the stored checksum stale, so
                // initialize rejects the file and stays in English.
                FileManager.writeFile("mods/locales/Test.xml", FileManager.readFile("mods/locales/Test.xml")!.Replace("Zurueck", "Retour"));
                FileManager.writeFile("locale.xml", "<locale file=\"Test\"/>\n");
                Localization.initialize("test");

                Assert.Equal("Return", Localization.getString(StrCat.Buttons, "Return"));
                Assert.True(Localization.isEnglish());
            }
            finally
            {
                restoreBase(old);
            }
        }
    }
}
