/*
 * Models a rune item whose kind is a single effect bit, plus a static table of 31 rune names
 * indexed by that bit's position. initStaticData must fill the table before the static name
 * lookups run, since they read DATA directly; createRuneList fills it itself when it is still
 * null. Each instance saves its effect through toXMLTree and fromXMLNode. Its shown name depends
 * on whether the player knows the enchant or the rune is identified.
 */
using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Logic.Knowledge;

using System;

namespace Rogue.Logic.Items
{
	public class Rune : Item
	{
		/// <summary>
		/// Equals 1 shifted left by 30; index 30 is the last of the 31 table entries.
		/// </summary>
		public const long RUNE_OF_THE_IMP = 0x40000000;

		/// <summary>
		/// Cached name forms for one rune, built once from the localization table.
		/// </summary>
		private struct RuneData
		{
			public string name;
			public string localized;
			public string uppercase;
			public string lowercase;

			public
			RuneData(string name)
			{
				this.name = name;
				this.localized = Localization.getString(StrCat.RuneNames, name);
				// Keeps the first character as returned and lowercases the rest, so a localized
				// "RUNE OF FIRE" becomes "Rune of fire"; the localized string must have at least
				// one character.
				this.uppercase = localized[0] + localized.Substring(1).ToLower();
				this.lowercase = localized.ToLower();
			}
		}

		private static RuneData[] DATA;

		public static void
		initStaticData()
		{
			// Table order fixes each rune's effect bit and image index in createRuneList.
			DATA = new RuneData[] {
				new RuneData("Rune of Agility"),
				new RuneData("Rune of Charisma"),
				new RuneData("Rune of Stamina"),
				new RuneData("Rune of Strength"),
				new RuneData("Rune of Blinding"),
				new RuneData("Rune of Charming"),
				new RuneData("Rune of Confusion"),
				new RuneData("Rune of Deafening"),
				new RuneData("Rune of Draining"),
				new RuneData("Rune of Knocking"),
				new RuneData("Rune of Leeching"),
				new RuneData("Rune of Morphing"),
				new RuneData("Rune of Paralysis"),
				new RuneData("Rune of Silencing"),
				new RuneData("Rune of Sleeping"),
				new RuneData("Rune of Slowing"),
				new RuneData("Rune of Curse"),
				new RuneData("Rune of Disease"),
				new RuneData("Rune of Poison"),
				new RuneData("Rune of Fire"),
				new RuneData("Rune of Frost"),
				new RuneData("Rune of Shock"),
				new RuneData("Rune of Death"),
				new RuneData("Rune of Fear"),
				new RuneData("Rune of Life"),
				new RuneData("Rune of Light"),
				new RuneData("Rune of Luck"),
				new RuneData("Rune of Might"),
				new RuneData("Rune of Power"),
				new RuneData("Rune of Vigor"),
				new RuneData("Rune of the Imp")
			};
		}

		private long effect;

		public
		Rune()
			: base(ItemType.Rune)
		{
		}

		public
		Rune(Rune rune)
			: base(rune)
		{
			this.effect = rune.effect;
		}

		public
		Rune(XMLNode node)
			: base(ItemType.Rune)
		{
			this.fromXMLNode(node);
		}

		public override Item
		duplicate()
		{
			return new Rune(this);
		}

		public override XMLTree
		toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			tree.getRoot().addAttribute("effect", ("" + effect));

			return tree;
		}

		public override void
		fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);

			if (node != null)
			{
				if (node.getAttribute("effect") != null)
				{
					this.effect = node.getLongAttribute("effect");
				}
			}
		}

		public override string
		getLocalizedName()
		{
			// A known enchant or identification reveals the real name; otherwise the generic rune
			// name is used.
			string name = (Singletons.player.isEnchantKnown(this.effect) || this.isIdentified()) ?
				Localization.getString(StrCat.RuneNames, this.getName()) : Localization.getString(StrCat.RuneNames, "Rune");

			// Identified runes show a Blessed or Cursed prefix, with Blessed taking precedence,
			// and never get an Unidentified suffix.
			if (this.isIdentified())
			{
				if (this.isBlessed())
				{
					name = Localization.getString(StrCat.ItemNames, "PrefixedItem", new object[] { Localization.getString(StrCat.LootTips, "Blessed"), name });
				}
				else if (this.isCursed())
				{
					name = Localization.getString(StrCat.ItemNames, "PrefixedItem", new object[] { Localization.getString(StrCat.LootTips, "Cursed"), name });
				}

				return name;
			}

			if (this.isInspected() && this.isCursed())
			{
				name = Localization.getString(StrCat.ItemNames, "PrefixedItem", new object[] { Localization.getString(StrCat.LootTips, "Cursed"), name });
			}

			return name;
		}

		public override string
		getDesc()
		{
			// Only an identified Rune of the Imp has its own text; every other rune shares one
			// description.
			if (this.effect == Rune.RUNE_OF_THE_IMP && this.isIdentified())
			{
				return Localization.getString(StrCat.RuneDescs, "Rune of the Imp");
			}

			return Localization.getString(StrCat.RuneDescs, "RuneDesc");
		}

		public long
		getEffect()
		{
			return this.effect;
		}

		public void
		setEffect(long effect)
		{
			this.effect = effect;
		}

		public override string
		getLootTipString()
		{
			return null;
		}

		public static string
		getName(long effect)
		{
			// An effect whose bit position falls outside the table gives null; the three lookups
			// below use the same guard.
			int bit = BitDefines.getBit(effect);

			if (bit >= 0 && bit < DATA.Length)
			{
				return DATA[bit].name;
			}

			return null;
		}

		public static string
		getLocalizedName(long effect)
		{
			int bit = BitDefines.getBit(effect);

			if (bit >= 0 && bit < DATA.Length)
			{
				return DATA[bit].localized;
			}

			return null;
		}

		public static string
		getUpperCaseName(long effect)
		{
			int bit = BitDefines.getBit(effect);

			if (bit >= 0 && bit < DATA.Length)
			{
				return DATA[bit].uppercase;
			}

			return null;
		}

		public static string
		getLowerCaseName(long effect)
		{
			int bit = BitDefines.getBit(effect);

			if (bit >= 0 && bit < DATA.Length)
			{
				return DATA[bit].lowercase;
			}

			return null;
		}

		public static XMLTree
		createRuneList()
		{
			if (DATA == null)
			{
				initStaticData();
			}

			XMLTree tree = new XMLTree("<list name=\"Rune list\" probability=\"0\"/>");

			for (int i = 0; i < DATA.Length; ++i)
			{
				// Entry i gets effect bit i from BitDefines.BITSL and image index 96 + i, so the
				// 31 runes use images 96 to 126.
				long effect = BitDefines.BITSL[i];
				Rune rune = new Rune();
				rune.setImageIndex(96 + i);
				rune.setEffect(effect);
				rune.setName(Rune.getName(effect));

				// The Imp rune has weight 2 against 1 for every other rune, and all runes cost 0.
				if (effect == Rune.RUNE_OF_THE_IMP)
				{
					rune.setProbability(2);
				}
				else
				{
					rune.setProbability(1);
				}

				rune.setBaseCost(0);
				rune.setProperties(Item.READABLE);
				rune.setSize(1, 1);
				tree.getRoot().addChild(rune.toXMLTree().getRoot());
			}

			return tree;
		}
	}
}
