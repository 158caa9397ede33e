/*
 * Models a wearable ring whose kind is an effect flag and whose extra bonuses come from a separate
 * enchant bit set. The stat, resistance, health, energy, luck and radius getters each take a base
 * value from the effect and, for several, from blessing, then add a point when their own enchant
 * bit is set. Naming and description depend on whether the player knows the effect or the ring is
 * identified. An enchant with its four low bits set turns any ring into the Ring of Ebbin. Both
 * fields are saved through toXMLTree and fromXMLNode, and createRingList builds one template per
 * Rings entry.
 */
using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Logic.Knowledge;

using System;

namespace Rogue.Logic.Items
{
	public class Ring : Item, Enchantable
	{
		/// <summary>
		/// Effect flag that gives the ring kind; the getters and switches compare it against single
		/// named flags.
		/// </summary>
		private long effect;
		/// <summary>
		/// Enchant bit set; each getter tests its own bit, and isRingOfEbbin tests the low four
		/// bits together.
		/// </summary>
		private long enchant;

		public
		Ring()
			: base(ItemType.Ring)
		{
		}

		public
		Ring(Ring ring)
			: base(ring)
		{
			this.effect = ring.effect;
			this.enchant = ring.enchant;
		}

		public
		Ring(XMLNode node)
			: base(ItemType.Ring)
		{
			this.fromXMLNode(node);
		}

		public override Item
		duplicate()
		{
			return new Ring(this);
		}

		public override XMLTree
		toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			tree.getRoot().addAttribute("effect", ("" + effect));

			// A zero enchant is left out, and fromXMLNode then leaves the field at 0.
			if (this.enchant > 0)
			{
				tree.getRoot().addAttribute("enchant", ("" + enchant));
			}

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

				if (node.getAttribute("enchant") != null)
				{
					this.enchant = node.getIntAttribute("enchant");
				}
			}
		}

		public bool
		isEnchanted()
		{
			return (enchant > 0);
		}

		public bool
		isRingOfEbbin()
		{
			// Needs all four low bits: an enchant of 15 or 31 qualifies, 7 does not.
			if ((enchant & 15L) == 15L)
			{
				return true;
			}

			return false;
		}

		public override string
		getLocalizedName()
		{
			// Unique rings show their stored name unchanged, ahead of the Ebbin and identification
			// rules.
			if (this.isUnique())
			{
				return this.getName();
			}

			if (this.isRingOfEbbin())
			{
				return Localization.getString(StrCat.RingNames, "Ring of Ebbin");
			}

			// A known effect or identification reveals the real name; otherwise the generic ring
			// name is used.
			string name = (Singletons.player.isRingKnown(this.effect) || this.isIdentified()) ?
				Localization.getString(StrCat.RingNames, this.getName()) : Localization.getString(StrCat.RingNames, "Ring");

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

				// An identified tradable ring whose effect the player has not learned gets the
				// Unidentified suffix.
				if (this.isTradable() && !Singletons.player.isRingKnown(this.effect))
				{
					return name + Localization.getString(StrCat.ItemNames, "Unidentified");
				}

				return name;
			}

			// Before identification, only an inspected curse shows.
			if (this.isInspected() && this.isCursed())
			{
				name = Localization.getString(StrCat.ItemNames, "PrefixedItem", new object[] { Localization.getString(StrCat.LootTips, "Cursed"), name });
			}

			return name;
		}

		public override string
		getDesc()
		{
			bool isEbbin = this.isRingOfEbbin();

			// Ebbin is checked before any description set on the item, and Achievements.isPrecious
			// picks which of two texts appears.
			if (isEbbin)
			{
				if (!Achievements.isPrecious())
				{
					return Localization.getString(StrCat.RingDescs, "InvisibleEbbin");
				}
				return Localization.getString(StrCat.RingDescs, "Ring of Ebbin");
			}

			if (base.getDesc() != null)
			{
				return base.getDesc();
			}

			if (Singletons.player.isRingKnown(this.effect) || this.isIdentified())
			{
				// Only identified blessed rings with one of the listed effects get a blessed text;
				// other effects fall through to the Rings table.
				if (this.isIdentified() && this.isBlessed())
				{
					switch (this.effect)
					{
						case 128L: return Localization.getString(StrCat.RingDescs, "BlessedEvasion");
						case CURSED: return Localization.getString(StrCat.RingDescs, "BlessedFamiliar");
						case UNIQUE: return Localization.getString(StrCat.RingDescs, "BlessedHaste");
						case IDENTIFIED: return Localization.getString(StrCat.RingDescs, "BlessedOutcasts");
						case BURNABLE: return Localization.getString(StrCat.RingDescs, "BlessedScholars");
						case SHOCKABLE: return Localization.getString(StrCat.RingDescs, "BlessedSustenance");
						case FRAGILE: return Localization.getString(StrCat.RingDescs, "BlessedBloodlust");
						case SHOOTABLE: return Localization.getString(StrCat.RingDescs, "BlessedConversion");
						case THROWABLE: return Localization.getString(StrCat.RingDescs, "BlessedCracking");
						case STACKABLE: return Localization.getString(StrCat.RingDescs, "BlessedNoobery");
						case WIELDABLE: return Localization.getString(StrCat.RingDescs, "BlessedShadows");
						case WEARABLE: return Localization.getString(StrCat.RingDescs, "BlessedShielding");
						case READABLE: return Localization.getString(StrCat.RingDescs, "BlessedUnderdog");
					}
				}

				return Rogue.Logic.Knowledge.Rings.getDesc(this.effect);
			}

			return Localization.getString(StrCat.RingDescs, "RingDesc");
		}

		public override int
		getBaseCost()
		{
			// Only a blessed ring whose effect equals CURSED costs triple; for example, base 40
			// gives 120.
			if (this.effect == CURSED && this.isBlessed())
			{
				return base.getBaseCost() * 3;
			}

			return base.getBaseCost();
		}

		public long
		getEffect()
		{
			return this.effect;
		}

		public long
		getEnchant()
		{
			return this.enchant;
		}

		public int
		getStrength()
		{
			// The result is 0 to 2: one point for the strength mark in the enchant and one for a
			// blessed ring with the brutality effect. Agility, stamina and charisma below follow
			// the same pattern with their own mark and effect.
			int modifier = 0;

			if ((this.enchant & Enchants.MARK_OF_STRENGTH) > 0)
			{
				++modifier;
			}

			if (this.isBlessed() && (this.effect & Rings.BRUTALITY) > 0)
			{
				++modifier;
			}

			return modifier;
		}

		public int
		getAgility()
		{
			int modifier = 0;

			if ((this.enchant & Enchants.MARK_OF_AGILITY) > 0)
			{
				++modifier;
			}

			if (this.isBlessed() && (this.effect & Rings.ACCURACY) > 0)
			{
				++modifier;
			}

			return modifier;
		}

		public int
		getStamina()
		{
			int modifier = 0;

			if ((this.enchant & Enchants.MARK_OF_STAMINA) > 0)
			{
				++modifier;
			}

			if (this.isBlessed() && (this.effect & Rings.CLARITY) > 0)
			{
				++modifier;
			}

			return modifier;
		}

		public int
		getCharisma()
		{
			int modifier = 0;

			if ((this.enchant & Enchants.MARK_OF_CHARISMA) > 0)
			{
				++modifier;
			}

			if (this.isBlessed() && (this.effect & Rings.CONTROL) > 0)
			{
				++modifier;
			}

			return modifier;
		}

		public int
		getPhysicalResistance(bool critical)
		{
			if ((this.enchant & WIELDABLE) > 0)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		public int
		getDiseaseResistance(bool critical)
		{
			// The base level is 1, or 2 when blessed, for the INSPECTED effect bit. A blessed ring
			// with the UNBREAKABLE effect bit then sets it to 1, replacing the earlier value, and
			// the enchant bit adds 1 at the end. Example: a blessed ring with only the INSPECTED
			// effect and the enchant bit gives 3.
			int level = 0;

			if ((this.effect & INSPECTED) > 0)
			{
				level = this.isBlessed() ? 2 : 1;
			}

			if (this.isBlessed() && (this.effect & UNBREAKABLE) > 0)
			{
				level = 1;
			}

			if ((this.enchant & UNBREAKABLE) > 0)
			{
				return (level + 1);
			}
			else
			{
				return level;
			}
		}

		public int
		getPoisonResistance(bool critical)
		{
			// Uses the same effect rules as disease resistance; only the enchant bit that adds 1
			// differs.
			int level = 0;

			if ((this.effect & INSPECTED) > 0)
			{
				level = this.isBlessed() ? 2 : 1;
			}

			if (this.isBlessed() && (this.effect & UNBREAKABLE) > 0)
			{
				level = 1;
			}

			if ((this.enchant & BURNABLE) > 0)
			{
				return (level + 1);
			}
			else
			{
				return level;
			}
		}

		public int
		getFireResistance(bool critical)
		{
			// Fire, frost and shock share the same effect rules and differ only in the enchant bit
			// that adds 1. Example: a blessed ELEMENTS ring with the FREEZABLE enchant has fire
			// resistance 3.
			int level = 0;

			if ((this.effect & Rings.ELEMENTS) > 0)
			{
				level = this.isBlessed() ? 2 : 1;
			}

			if (this.isBlessed() && (this.effect & DAMAGED) > 0)
			{
				level = 1;
			}

			if ((this.enchant & FREEZABLE) > 0)
			{
				return (level + 1);
			}
			else
			{
				return level;
			}
		}

		public int
		getFrostResistance(bool critical)
		{
			int level = 0;

			if ((this.effect & Rings.ELEMENTS) > 0)
			{
				level = this.isBlessed() ? 2 : 1;
			}

			if (this.isBlessed() && (this.effect & DAMAGED) > 0)
			{
				level = 1;
			}

			if ((this.enchant & SHOCKABLE) > 0)
			{
				return (level + 1);
			}
			else
			{
				return level;
			}
		}

		public int
		getShockResistance(bool critical)
		{
			int level = 0;

			if ((this.effect & Rings.ELEMENTS) > 0)
			{
				level = this.isBlessed() ? 2 : 1;
			}

			if (this.isBlessed() && (this.effect & DAMAGED) > 0)
			{
				level = 1;
			}

			if ((this.enchant & DECURSABLE) > 0)
			{
				return (level + 1);
			}
			else
			{
				return level;
			}
		}

		public int
		getHealthMultiplier()
		{
			// The BLESSED effect bit gives 1, or 2 when the ring is also blessed, and the
			// SHOOTABLE enchant bit adds 1, so the range is 0 to 3.
			int multiplier = 0;

			if ((this.effect & BLESSED) > 0)
			{
				multiplier = this.isBlessed() ? 2 : 1;
			}

			if ((this.enchant & SHOOTABLE) > 0)
			{
				return multiplier + 1;
			}
			else
			{
				return multiplier;
			}
		}

		public int
		getEnergyModifier()
		{
			return ((this.enchant & READABLE) > 0) ? 1 : 0;
		}

		public int
		getLuckModifier()
		{
			return ((this.enchant & STACKABLE) > 0) ? 1 : 0;
		}

		public int
		getLightRadius()
		{
			// A blessed ring with the FREEZABLE effect gives 1, and the THROWABLE enchant adds 1;
			// getSearchRadius uses only the first part.
			int radius = 0;

			if (this.isBlessed() && (this.effect & FREEZABLE) > 0)
			{
				radius = 1;
			}

			if ((this.enchant & THROWABLE) > 0)
			{
				return radius + 1;
			}
			else
			{
				return radius;
			}
		}

		public int
		getSearchRadius()
		{
			return (this.isBlessed() && (this.effect & FREEZABLE) > 0) ? 1 : 0;
		}

		public void
		setEffect(long effect)
		{
			this.effect = effect;
		}

		public void
		setEnchant(long enchant)
		{
			this.enchant = enchant;
		}

		public override void
		setCursed(bool state)
		{
			// Ring effects that share any bit with this mask ignore both curse and blessing
			// changes.
			if ((this.effect & 6301698L) == 0)
			{
				base.setCursed(state);
			}
		}

		public override void
		setBlessed(bool state)
		{
			if ((this.effect & 6301698L) == 0)
			{
				base.setBlessed(state);
			}
		}

		public override string
		getLootTipString()
		{
			// Unidentified rings have no loot tip.
			if (this.isIdentified())
			{
				switch (this.effect)
				{
					// These effects show a bonus of 2 when blessed and 1 otherwise. Health instead
					// shows the player's base health multiplier, doubled when blessed.
					// Regeneration adds 1 or 2 to the player's regeneration modifier, which is
					// also doubled when blessed: a modifier of 3 on a blessed ring shows 2 + 6 =
					// 8.
					case Rings.DEFLECTION: return Localization.getString(StrCat.LootTips, "Max Parry Modifier: +%d", new object[] { (this.isBlessed() ? 2 : 1) });
					case Rings.ELEMENTS: return Localization.getString(StrCat.LootTips, "Fire Resistance: %d", new object[] { (this.isBlessed() ? 2 : 1) }) +
						"\n" + Localization.getString(StrCat.LootTips, "Frost Resistance: %d", new object[] { (this.isBlessed() ? 2 : 1) }) +
						"\n" + Localization.getString(StrCat.LootTips, "Shock Resistance: %d", new object[] { (this.isBlessed() ? 2 : 1) });
					case Rings.EVASION: return Localization.getString(StrCat.LootTips, "Max Block Modifier: +%d", new object[] { (this.isBlessed() ? 2 : 1) }) +
						"\n" + Localization.getString(StrCat.LootTips, "Max Dodge Modifier: +%d", new object[] { (this.isBlessed() ? 2 : 1) }) +
						"\n" + Localization.getString(StrCat.LootTips, "Max Parry Modifier: +%d", new object[] { (this.isBlessed() ? 2 : 1) });
					case BLESSED: return Localization.getString(StrCat.LootTips, "Increase Health: %d", new object[] { (this.isBlessed() ?
						2 * Singletons.player.getBaseHealthMultiplier() : Singletons.player.getBaseHealthMultiplier()) });
					case BROKEN: return Localization.getString(StrCat.LootTips, "Random: Drop Melee Weapon");
					case INSPECTED: return Localization.getString(StrCat.LootTips, "Disease Resistance: %d", new object[] { (this.isBlessed() ? 2 : 1) }) +
						"\n" + Localization.getString(StrCat.LootTips, "Poison Resistance: %d", new object[] { (this.isBlessed() ? 2 : 1) });
					case DAMAGABLE: return Localization.getString(StrCat.LootTips, "Regeneration: %d", new object[] { (this.isBlessed() ? 2 : 1) +
						(this.isBlessed() ? 2 * Singletons.player.getRegenerationModifier() : Singletons.player.getRegenerationModifier()) });
				}

				// These effects have a tip only when the ring is blessed, always with a value of
				// 1, matching the getters above.
				if (this.isBlessed())
				{
					switch (this.effect)
					{
						case Rings.ACCURACY: return Localization.getString(StrCat.LootTips, "+%d Agility", new object[] { 1 });
						case Rings.BRUTALITY: return Localization.getString(StrCat.LootTips, "+%d Strength", new object[] { 1 });
						case Rings.CLARITY: return Localization.getString(StrCat.LootTips, "+%d Stamina", new object[] { 1 });
						case Rings.CONTROL: return Localization.getString(StrCat.LootTips, "+%d Charisma", new object[] { 1 });
						case DAMAGED: return Localization.getString(StrCat.LootTips, "Fire Resistance: %d", new object[] { 1 }) +
							"\n" + Localization.getString(StrCat.LootTips, "Frost Resistance: %d", new object[] { 1 }) +
							"\n" + Localization.getString(StrCat.LootTips, "Shock Resistance: %d", new object[] { 1 });
						case UNBREAKABLE: return Localization.getString(StrCat.LootTips, "Disease Resistance: %d", new object[] { 1 }) +
							"\n" + Localization.getString(StrCat.LootTips, "Poison Resistance: %d", new object[] { 1 });
						case FREEZABLE: return Localization.getString(StrCat.LootTips, "+%d Light Radius", new object[] { 1 }) +
							"\n" + Localization.getString(StrCat.LootTips, "+%d Search Radius", new object[] { 1 });
					}
				}
			}

			// Identified rings with any other effect also return null.
			return null;
		}

		public static XMLTree
		createRingList()
		{
			XMLTree tree = new XMLTree("<list name=\"Ring list\" probability=\"1\"/>");

			// Each template takes its name, probability and base cost from the Rings tables, keyed
			// by its single effect bit.
			for (int i = 0; i < Rings.ENTRIES; ++i)
			{
				long effect = BitDefines.BITSL[i];
				Ring ring = new Ring();
				ring.setEffect(effect);
				ring.setName(Rings.getName(effect));
				ring.setProbability(Rings.getProbability(effect));
				ring.setBaseCost(Rings.getBaseCost(effect));
				ring.setProperties(Item.WEARABLE);
				ring.setSize(1, 1);

				// Effects that overlap this mask are marked dispellable.
				if ((effect & 6301696L) > 0)
				{
					ring.setDispellable(true);
				}

				tree.getRoot().addChild(ring.toXMLTree().getRoot());
			}

			return tree;
		}
	}
}
