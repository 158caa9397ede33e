/*
 * Models a drinkable potion whose kind is an effect flag and whose strength is a potency from
 * MIN_POTENCY to MAX_POTENCY, on top of the shared Item state for identification, blessing and
 * cursing. Both values are saved by toXMLTree and read back by fromXMLNode, and the copy
 * constructor carries them next to the base data. Shown names and descriptions depend on whether
 * the player already knows the effect or the item is identified. Drinking goes to
 * Potions.usePotion, and createPotionList builds the template list from the Potions tables.
 */
using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Logic.Creatures;
using Rogue.Logic.Knowledge;


namespace Rogue.Logic.Items
{
	public class Potion : Item, Consumable
	{
		public const int MIN_POTENCY = 0;
		public const int MAX_POTENCY = 5;

		/// <summary>
		/// Effect flag that picks the potion kind; createPotionList gives each template one flag
		/// from BitDefines.BITSL.
		/// </summary>
		private long effect;
		/// <summary>
		/// Stored potency; setPotency clamps it to 0..5, while getPotency reports 5 for any blessed
		/// potion.
		/// </summary>
		private int potency;

		public
		Potion()
			: base(ItemType.Potion)
		{
		}

		public
		Potion(Potion potion)
			: base(potion)
		{
			this.effect = potion.effect;
			this.potency = potion.potency;
		}

		public
		Potion(XMLNode node)
			: base(ItemType.Potion)
		{
			this.fromXMLNode(node);
		}

		public override Item
		duplicate()
		{
			return new Potion(this);
		}

		public override XMLTree
		toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			tree.getRoot().addAttribute("effect", ("" + effect));

			// A zero potency is left out; fromXMLNode then keeps the field at its default 0, so
			// the value still round-trips.
			if (potency > 0)
			{
				tree.getRoot().addAttribute("potency", ("" + potency));
			}

			return tree;
		}

		public override void
		fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);

			// An attribute missing from the node leaves its field unchanged.
			if (node != null)
			{
				if (node.getAttribute("effect") != null)
				{
					this.effect = node.getLongAttribute("effect");
				}

				if (node.getAttribute("potency") != null)
				{
					this.potency = node.getIntAttribute("potency");
				}
			}
		}

		public override string
		getLocalizedName()
		{
			// The real name shows once the player knows this effect or this item is identified;
			// otherwise the generic potion name is used.
			string name = (Singletons.player.isPotionKnown(this.effect) || this.isIdentified()) ?
				  Localization.getString(StrCat.PotionNames, this.getName()) : Localization.getString(StrCat.PotionNames, "Potion");

			// Only the first matching prefix applies, so a blessed potion with potency 1 reads as
			// Blessed, not Diluted.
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
				else if (this.isDiluted())
				{
					name = Localization.getString(StrCat.ItemNames, "PrefixedItem", new object[] { Localization.getString(StrCat.LootTips, "Diluted"), name });
				}
				else if (this.isPotent())
				{
					name = Localization.getString(StrCat.ItemNames, "PrefixedItem", new object[] { Localization.getString(StrCat.LootTips, "Potent"), name });
				}

				// An identified tradable potion whose effect the player has not learned still gets
				// the Unidentified suffix.
				if (this.isTradable() && !Singletons.player.isPotionKnown(this.effect))
				{
					return name + Localization.getString(StrCat.ItemNames, "Unidentified");
				}

				return name;
			}

			// Before identification, a curse shows only after inspection.
			if (this.isInspected() && this.isCursed())
			{
				name = Localization.getString(StrCat.ItemNames, "PrefixedItem", new object[] { Localization.getString(StrCat.LootTips, "Cursed"), name });
			}

			return name;
		}

		public override string
		getDesc()
		{
			if (base.getDesc() != null)
			{
				return base.getDesc();
			}

			if (Singletons.player.isPotionKnown(this.effect) || this.isIdentified())
			{
				return Potions.getDesc(this.effect);
			}

			return Localization.getString(StrCat.PotionDescs, "PotionDesc");
		}

		public bool
		isDiluted()
		{
			// Tests the stored potency, not getPotency, so blessing does not change the result; 0
			// and 1 count as diluted.
			return (this.potency < 2);
		}

		public bool
		isPotent()
		{
			// Potency 4 and 5 count as potent.
			return (this.potency > 3);
		}

		public long
		getEffect()
		{
			return this.effect;
		}

		public int
		getPotency()
		{
			return this.isBlessed() ? 5 : this.potency;
		}

		public override int
		getBaseCost()
		{
			double baseCost = base.getBaseCost();

			// Scales the base cost by stored potency, and potency 0 keeps it as is. Example: base
			// 100 at potency 3 gives 190, and base 7 at potency 1 gives 8.4, which the cast
			// truncates to 8.
			switch (this.potency)
			{
				case 1: baseCost *= 1.2; break;
				case 2: baseCost *= 1.5; break;
				case 3: baseCost *= 1.9; break;
				case 4: baseCost *= 2.4; break;
                case 5: baseCost *= 3.0; break;
			}

			return (int)baseCost;
		}

		public void
		setEffect(long effect)
		{
			this.effect = effect;
		}

		public void
		setPotency(int potency)
		{
			// Clamps instead of rejecting: -2 becomes 0 and 9 becomes 5.
			if (potency < MIN_POTENCY)
			{
				this.potency = MIN_POTENCY;
			}
			else if (potency > MAX_POTENCY)
			{
				this.potency = MAX_POTENCY;
			}
			else
			{
				this.potency = potency;
			}
		}

		public override void
		setCursed(bool state)
		{
			// Curse changes are ignored when the effect shares any bit with this mask; blessing
			// uses its own mask below.
			if ((this.effect & 1026556L) == 0)
			{
				base.setCursed(state);
			}
		}

		public override void
		setBlessed(bool state)
		{
			if ((this.effect & 1024500L) == 0)
			{
				base.setBlessed(state);
			}
		}

		public override string
		getLootTipString()
		{
			return null;
		}

		public bool
		consume(Creature creature)
		{
			// Passes null as the third argument to Potions.usePotion and returns its result.
			return Potions.usePotion(creature, this, null);
		}

		public static XMLTree
		createPotionList()
		{
			XMLTree tree = new XMLTree("<list name=\"Potion list\" probability=\"4\"/>");

			for (int i = 0; i < Potions.ENTRIES; ++i)
			{
				// Template i takes its name, probability and base cost from the Potions tables,
				// keyed by its single effect bit.
				long effect = BitDefines.BITSL[i];
				Potion potion = new Potion();
				potion.setEffect(effect);
				potion.setName(Potions.getName(effect));
				potion.setProbability(Potions.getProbability(effect));
				potion.setBaseCost(Potions.getBaseCost(effect));
				potion.setSize(1, 2);
				potion.setProperties(2190213120L);
				tree.getRoot().addChild(potion.toXMLTree().getRoot());
			}

			// With THE_HOARD set, one extra template is added whose effect stays 0 and whose data
			// comes from the Potions entries for 0.
			if (Singletons.THE_HOARD)
			{
				Potion theEgg = new Potion();
				theEgg.setName(Potions.getName(0L));
				theEgg.setProbability(Potions.getProbability(0L));
				theEgg.setBaseCost(Potions.getBaseCost(0L));
				theEgg.setSize(1, 2);
				theEgg.setProperties(2190213120L);
				tree.getRoot().addChild(theEgg.toXMLTree().getRoot());
			}

			return tree;
		}
	}
}
