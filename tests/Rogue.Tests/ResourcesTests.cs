using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using UnityEngine;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// Assets/Resources: every asset the code loads is there, and the data files the jobs read
    /// (dialogues, quest maps, the Chinese locale) load through the game's own readers with the
    /// checksum they verify. The data tests move FileManager.BASE_PATH to a folder without mods,
    /// so the built-in resources are read; they share that collection.
    /// </summary>
    [Collection("BASE_PATH")]
    public class ResourcesTests
    {
        private static readonly string REPO = findRepo();
        private static readonly string RESOURCES = Path.Combine(REPO, "Assets", "Resources");

        /// <summary>
        /// The checkout above the test's build folder, else above this source file.
        /// </summary>
        private static string findRepo([CallerFilePath] string source = "")
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(source) })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "src")) && Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
                    {
                        return dir.FullName;
                    }
                }
            }
            throw new DirectoryNotFoundException("repository root");
        }

        private static string[] readManifest(string folder)
        {
            return File.ReadAllText(Path.Combine(RESOURCES, "rogue", folder, "fileManifest.txt")).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        private static void withoutMods(Action test)
        {
            string old = FileManager.BASE_PATH;
            FileManager.BASE_PATH = Path.Combine(Path.GetTempPath(), "rogue-res-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(FileManager.BASE_PATH);
            try
            {
                Localization.initialize("test");
                Item.createItemLists();
                Singletons.initialize();
                test();
            }
            finally
            {
                FileManager.deleteFile("locale.xml");
                Localization.initialize("test");
                Directory.Delete(FileManager.BASE_PATH, true);
                FileManager.BASE_PATH = old;
            }
        }

        /// <summary>
        /// Every path written in src/ loads: plain literals, literal folders joined to a literal
        /// name, numbered families (loadTextures counts, a prefix whose files start at 0,
        /// {RNG.random(n)} suffixes), the sound table's clips, and every particle prefab.
        /// </summary>
        [Fact]
        public void EveryPathTheCodeLoadsResolvesUnderResources()
        {
            List<string> missing = new List<string>();
            void expect(string path, string where)
            {
                if (Resources.Load(path) == null)
                {
                    missing.Add(path + " (" + where + ")");
                }
            }

            int literals = 0;
            foreach (string file in Directory.GetFiles(Path.Combine(REPO, "src"), "*.cs", SearchOption.AllDirectories))
            {
                string text = File.ReadAllText(file);
                string where = Path.GetFileName(file);
                foreach (Match m in Regex.Matches(text, "loadTextures\\(\"([^\"]+)\",\\s*(\\d+)\\)"))
                {
                    for (int i = 0; i < int.Parse(m.Groups[2].Value); i++)
                    {
                        expect(m.Groups[1].Value + i, where);
                    }
                }
                foreach (Match m in Regex.Matches(text, "\"((?:rogue|jaldalin)/[^\"]*/)\"\\s*\\+\\s*\"([^\"]+)\""))
                {
                    expect(m.Groups[1].Value + m.Groups[2].Value, where);
                }
                foreach (Match m in Regex.Matches(text, "\"((?:rogue|jaldalin)/[^\"]*)\""))
                {
                    string path = m.Groups[1].Value;
                    Match random = Regex.Match(path, "^(.*)\\{RNG\\.random\\((\\d+)\\)\\}$");
                    if (path.EndsWith("/"))
                    {
                        continue;
                    }
                    literals++;
                    if (random.Success)
                    {
                        for (int i = 0; i < int.Parse(random.Groups[2].Value); i++)
                        {
                            expect(random.Groups[1].Value + i, where);
                        }
                    }
                    else if (Resources.Load(path) == null)
                    {
                        expect(path + "0", where);
                    }
                }
            }
            Assert.True(literals > 100);

            // SoundDefines: one clip is the bare name, n clips are name0 .. name(n-1), for the male
            // and the female file of a gendered entry alike; music by its name.
            string sounds = File.ReadAllText(Path.Combine(REPO, "src", "Rogue", "SoundDefines.cs"));
            foreach (Match m in Regex.Matches(sounds, "new SoundData\\(Rogue\\.Sound\\.\\w+,\\s*\"([^\"]+)\",\\s*(?:\"([^\"]+)\",\\s*)?(\\d+),"))
            {
                int clips = int.Parse(m.Groups[3].Value);
                foreach (Group name in new[] { m.Groups[1], m.Groups[2] })
                {
                    for (int i = 0; name.Success && i < clips; i++)
                    {
                        expect("rogue/sounds/" + name.Value + (clips > 1 ? i.ToString() : ""), "SoundDefines");
                    }
                }
            }
            foreach (Match m in Regex.Matches(sounds, "new MusicData\\(Rogue\\.Music\\.\\w+,\\s*\"([^\"]+)\"\\)"))
            {
                expect("rogue/sounds/" + m.Groups[1].Value, "SoundDefines");
            }

            foreach (PrefabEffect effect in Enum.GetValues<PrefabEffect>())
            {
                foreach (PrefabColor color in Enum.GetValues<PrefabColor>())
                {
                    foreach (Variation variation in Enum.GetValues<Variation>())
                    {
                        expect(ParticleEffects.getPrefab(color, effect, variation), "ParticleEffects");
                    }
                }
            }

            Assert.Empty(missing);
        }

        /// <summary>
        /// Every shipped data file passes the check readModableData makes, and the Chinese locale
        /// is what the language switch loads: with locale.xml naming it, the game reads Chinese.
        /// </summary>
        [Fact]
        public void EveryDataFilePassesTheChecksumAndTheChineseLocaleSwitchesTheLanguage()
        {
            string[] files = Directory.GetFiles(Path.Combine(RESOURCES, "rogue"), "*.xml", SearchOption.AllDirectories);
            Assert.True(files.Length >= 38);
            foreach (string file in files)
            {
                Assert.True(Singletons.verifyChecksum(new XMLTree(File.ReadAllText(file))), file);
            }

            withoutMods(() =>
            {
                Assert.False(Localization.isChinese());
                FileManager.writeFile("locale.xml", "<locale file=\"Chinese\"/>\n");
                Localization.initialize("test");
                Assert.True(Localization.isChinese());
                Assert.Equal("Return", Localization.getString(StrCat.Buttons, "Return"));
            });
        }

        /// <summary>
        /// Each quest map loads as Singletons.startQuest loads it, with a way in and the spawn marks
        /// and quest foes that the quest looks up.
        /// </summary>
        [Fact]
        public void EveryQuestMapLoadsWithWhatItsQuestLooksUp()
        {
            Dictionary<string, string> foes = new Dictionary<string, string>
            {
                { "sideQuestArtificer", "Leo Noerde" }, { "sideQuestBalthar", "Balthar" }, { "sideQuestStealer", "Ch'Ri" },
                { "sideQuestMarksman", "Boarstone" }, { "sideQuestGurmur", "Gurmur" }, { "sideQuestNabon", "Dreadlord Nabon" }
            };
            string[] spawns = { "sideQuestEqualizer", "sideQuestSpiderCave", "sideQuestWorshippers", "sideQuestBalthar", "mainQuestCastle" };
            withoutMods(() =>
            {
                string[] maps = readManifest("dungeons");
                Assert.Equal(10, maps.Length);
                foreach (string map in maps)
                {
                    Area area = MapUtils.loadCustomArea(map, false, false);
                    Assert.NotNull(area);
                    Assert.NotNull(area.getEntranceUp());
                    if (Array.IndexOf(spawns, map) >= 0)
                    {
                        Assert.NotNull(area.getSpawnLocation(SpawnType.First));
                        Assert.NotNull(area.getSpawnLocation(SpawnType.Second));
                        Assert.NotNull(area.getSpawnLocation(SpawnType.Third));
                    }
                    if (foes.ContainsKey(map))
                    {
                        Assert.True(area.containsNamedCreature(foes[map]), map);
                    }
                }
            });
        }

        /// <summary>
        /// Every dialogue the code names is shipped and listed for the dialogue editor; each opens
        /// at its entry, keeps to the three choice lines the window has, and leads only to entries
        /// it holds.
        /// </summary>
        [Fact]
        public void EveryDialogueTheCodeNamesOpensAndLeadsOnlyToItsOwnEntries()
        {
            HashSet<string> named = new HashSet<string>();
            foreach (string file in Directory.GetFiles(Path.Combine(REPO, "src"), "*.cs", SearchOption.AllDirectories))
            {
                foreach (Match m in Regex.Matches(File.ReadAllText(file), "(?:new Dialogue\\(|\"dialogue\",\\s*)\"(\\w+)\""))
                {
                    named.Add(m.Groups[1].Value);
                }
            }
            withoutMods(() =>
            {
                string[] listed = readManifest("dialogues");
                Assert.Subset(new HashSet<string>(listed), named);
                foreach (string name in listed)
                {
                    Dialogue dialogue = new Dialogue(name);
                    XMLTree data = dialogue.getData();
                    Assert.NotNull(data);
                    Assert.Equal("intro", dialogue.getEntry());
                    XMLNode root = data.getRoot();
                    Assert.NotNull(root.findChildByAttribute("id", "intro"));
                    XMLNode entry = root.getChild();
                    for (int i = 0; i < root.countChildren(); i++, entry = entry.getNext())
                    {
                        Assert.True(entry.countChildren() <= 3, name + "/" + entry.getAttribute("id"));
                        XMLNode choice = entry.getChild();
                        for (int j = 0; j < entry.countChildren(); j++, choice = choice.getNext())
                        {
                            Assert.NotNull(choice.getAttribute("title"));
                            string next = choice.getAttribute("next");
                            Assert.True(string.IsNullOrEmpty(next) || dialogue.contains(next), name + " -> " + next);
                        }
                    }
                    XMLNode outro = root.findChildByAttribute("id", "outro");
                    Assert.True(outro == null || dialogue.contains(outro.getAttribute("title")), name);
                }
            });
        }
    }
}
