namespace Rogue
{
	public static partial class Localization
	{
		/// <summary>
		/// Builds the English strings: one category node per StrCat member, in the enum's order (getString
		/// takes the category by child index), each holding the ids of ENGLISH as their own text, and the
		/// pronoun keys with their words. When locale.xml names a locale file, its "local" texts are laid
		/// over the English ones. The knowledge tables are refreshed last, since they cache their texts.
		/// </summary>
		public static void initialize(string version)
		{
			Jaldalin.Utils.Debugger.debug("Localization.initialize(" + version + ");");
			Jaldalin.XML.XMLNode root = new Jaldalin.XML.XMLNode("strings");
			root.addAttribute("version", version);
			strings = new Jaldalin.XML.XMLTree(root);
			localeFile = null;
			for (int i = 0; i < ENGLISH.Length; i++)
			{
				Jaldalin.XML.XMLNode node = new Jaldalin.XML.XMLNode(((StrCat)i).ToString());
				strings.getRoot().addChild(node);
				foreach (string id in ENGLISH[i])
				{
					addString(node, id);
				}
			}
			// Each pronoun key carries the words its name gives: PRONOUN_a_man is "a man", and the
			// neuter subject and object keys (_sub, _obj) both read "it".
			Jaldalin.XML.XMLNode grammar = strings.getRoot().getChild((int)StrCat.Grammar);
			foreach (string key in PRONOUNS)
			{
				addString(grammar, key, key.Substring(8).Replace("_sub", "").Replace("_obj", "").Replace('_', ' '));
			}
			// The item name keys only join their parts: a prefix before the name, and a suffix that
			// brings its own leading space (" of Legends").
			Jaldalin.XML.XMLNode itemNames = strings.getRoot().getChild((int)StrCat.ItemNames);
			addString(itemNames, "PrefixedItem", "%s %s");
			addString(itemNames, "SingleEnchant", "%s%s");
			addString(itemNames, "DoubleEnchant", "%s %s%s");
			// The locale file is matched as the locale editor writes it: categories by name and
			// entries by id. Entries it lacks, or leaves untranslated, keep the English text.
			string? data = Jaldalin.Utils.FileManager.readFile("locale.xml");
			string? file = data != null ? new Jaldalin.XML.XMLTree(data).getRoot()?.getAttribute("file") : null;
			Jaldalin.XML.XMLTree? locale = file != null ? Singletons.readModableData(file, "locales") : null;
			if (locale != null)
			{
				localeFile = file;
				Jaldalin.XML.XMLNode category = strings.getRoot().getChild();
				for (int i = 0; i < ENGLISH.Length; i++)
				{
					Jaldalin.XML.XMLNode? localCategory = locale.getRoot().findChild(category.getName());
					Jaldalin.XML.XMLNode node = category.getChild();
					int count = localCategory != null ? category.countChildren() : 0;
					for (int j = 0; j < count; j++)
					{
						string? local = localCategory!.findChildByAttribute("id", node.getAttribute("id"))?.getAttribute("local");
						if (local != null)
						{
							node.addAttribute("local", local);
						}
						node = node.getNext();
					}
					category = category.getNext();
				}
			}
			initStaticData();
		}

		/// <summary>
		/// The pronoun for the player's hero.
		/// </summary>
		public static string getPronounString(Pronoun pronoun)
		{
			return getPronounString(pronoun, Singletons.player);
		}

		/// <summary>
		/// The PRONOUNS row is the creature's gender: feminine for a female, neuter for anything not
		/// humanoid (beasts, monsters, shapeshifted or polymorphed creatures), else masculine. The column
		/// is the Pronoun value.
		/// </summary>
		public static string getPronounString(Pronoun pronoun, Logic.Creatures.Creature creature)
		{
			int gender = !creature.isHumanoid() ? 2 : creature.isFemale() ? 1 : 0;
			return getString(StrCat.Grammar, PRONOUNS[gender, (int)pronoun])!;
		}
	}
}
