/*
 * Defines charm items, each identified by name and optionally carrying a long effect code. The
 * effect selects the description text and, for a few named charms, the loot-tip text. Charms load
 * from and save to XML like other items, override the curse and bless setters, and are catalogued
 * as XML entries by createCharmList. Several texts read the global player object and the item's
 * sub-data.
 */
using System;
using Jaldalin.XML;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items
{
	public class Charm : Item
	{
		/// <summary>
		/// Effect code compared by exact equality against Rings constants and constants available
		/// to this class. Zero means no effect.
		/// </summary>
		private long effect;

		///	
		///	<summary> * Constructors/destructors
		/// </summary>
		public Charm() : base(ItemType.Charm)
		{
		}

		public Charm(Charm charm) : base(charm)
		{
			this.effect = charm.effect;
		}

		/// <summary>
		/// Unlike ammo and coins, loading does not force identification, so the saved state decides
		/// how the charm is shown.
		/// </summary>
		public Charm(XMLNode node) : base(ItemType.Charm)
		{
			fromXMLNode(node);
		}

		public override Item duplicate()
		{
			return new Charm(this);
		}

		///	
		///	<summary> * File assignment functions
		/// </summary>
		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			// Only a positive effect is written, so zero or a negative value is dropped on save
			// and reloads as whatever the field already held.
			if (effect > 0)
			{
				tree.getRoot().addAttribute("effect", "" + effect);
			}
			return tree;
		}

		public override void fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);
			// A missing attribute leaves effect untouched.
			if (node != null && node.getAttribute("effect") != null)
			{
				effect = node.getLongAttribute("effect");
			}
		}

		///	
		///	<summary> * Getters
		/// </summary>
		public override string getLocalizedName()
		{
			// Before identification every charm shares the generic "Charm" name key, hiding which
			// one it is.
			if (isIdentified())
			{
				return Localization.getString(StrCat.CharmNames, getName());
			}
			return Localization.getString(StrCat.CharmNames, "Charm");
		}

		public override string getDesc()
		{
			// Because the tests use ==, a value combining two flags matches no branch and falls
			// through to Rings.getDesc. The keys come from two tables, RingDescs and CharmEffects,
			// depending on the branch.
			if (isIdentified() && effect > 0)
			{
				if (effect == Rings.EVASION)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedEvasion");
				}
				else if (effect == CURSED)
				{
					return Localization.getString(StrCat.CharmEffects, "BlessedFamiliar");
				}
				else if (effect == UNIQUE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedHaste");
				}
				else if (effect == IDENTIFIED)
				{
					return Localization.getString(StrCat.CharmEffects, "BlessedOutcasts");
				}
				else if (effect == BURNABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedScholars");
				}
				else if (effect == SHOCKABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedSustenance");
				}
				else if (effect == FRAGILE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedBloodlust");
				}
				else if (effect == SHOOTABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedConversion");
				}
				else if (effect == THROWABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedCracking");
				}
				else if (effect == STACKABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedNoobery");
				}
				else if (effect == WIELDABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedShadows");
				}
				else if (effect == WEARABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedShielding");
				}
				else if (effect == READABLE)
				{
					return Localization.getString(StrCat.RingDescs, "BlessedUnderdog");
				}
				else
				{
					return Rings.getDesc(effect);
				}
			}
			// Reached when the charm is unidentified or has no positive effect. The key then comes
			// from the name, from CharmEffects if identified and CharmDescs if not.
			if (isIdentified())
			{
				return Localization.getString(StrCat.CharmEffects, getName());
			}
			else
			{
				return Localization.getString(StrCat.CharmDescs, getName());
			}
		}

		public long getEffect()
		{
			return effect;
		}

		///	
		///	<summary> * Setters
		/// </summary>
		public void setEffect(long effect)
		{
			this.effect = effect;
		}

		/// <summary>
		/// Ignores the argument and always passes false, so this setter can never mark a charm
		/// cursed.
		/// </summary>
		public override void setCursed(bool state)
		{
			base.setCursed(false);
		}

		/// <summary>
		/// Same as setCursed: any request clears the blessed state.
		/// </summary>
		public override void setBlessed(bool state)
		{
			base.setBlessed(false);
		}

		///	
		///	<summary> * Loot tips
		/// </summary>
		public override string getLootTipString()
		{
			// Returns null for unidentified charms, for charms with a null name, and for any name
			// other than the three handled below.
			if (getName() != null && isIdentified())
			{
				if (getName().CompareTo("Third Leg of the Imp") == 0)
				{
					// The effect picks one stat line. A Third Leg whose effect matches no branch
					// drops out of the block and also returns null.
					if (effect == Rings.ACCURACY)
					{
						return Localization.getString(StrCat.LootTips, "+%d Agility", 1);
					}
					if (effect == Rings.BRUTALITY)
					{
						return Localization.getString(StrCat.LootTips, "+%d Strength", 1);
					}
					if (effect == Rings.CLARITY)
					{
						return Localization.getString(StrCat.LootTips, "+%d Stamina", 1);
					}
					if (effect == Rings.CONTROL)
					{
						return Localization.getString(StrCat.LootTips, "+%d Charisma", 1);
					}
					if (effect == Rings.DEFLECTION)
					{
						return Localization.getString(StrCat.LootTips, "Max Parry Modifier: +%d", 2);
					}
					if (effect == Rings.ELEMENTS)
					{
						// ELEMENTS gives three resistance lines at 2, while DAMAGED further down
						// gives the same three at 1.
						return Localization.getString(StrCat.LootTips, "Fire Resistance: %d", 2) + "\n" + Localization.getString(StrCat.LootTips, "Frost Resistance: %d", 2) + "\n" + Localization.getString(StrCat.LootTips, "Shock Resistance: %d", 2);
					}
					if (effect == Rings.EVASION)
					{
						return Localization.getString(StrCat.LootTips, "Max Block Modifier: +%d", 2) + "\n" + Localization.getString(StrCat.LootTips, "Max Dodge Modifier: +%d", 2) + "\n" + Localization.getString(StrCat.LootTips, "Max Parry Modifier: +%d", 2);
					}
					if (effect == BLESSED)
					{
						// Scales with the player's multiplier; a multiplier of 5 shows "Increase
						// Health: 10".
						return Localization.getString(StrCat.LootTips, "Increase Health: %d", 2 * Singletons.player.getBaseHealthMultiplier());
					}
					if (effect == DAMAGED)
					{
						return Localization.getString(StrCat.LootTips, "Fire Resistance: %d", 1) + "\n" + Localization.getString(StrCat.LootTips, "Frost Resistance: %d", 1) + "\n" + Localization.getString(StrCat.LootTips, "Shock Resistance: %d", 1);
					}
					if (effect == INSPECTED)
					{
						return Localization.getString(StrCat.LootTips, "Disease Resistance: %d", 2) + "\n" + Localization.getString(StrCat.LootTips, "Poison Resistance: %d", 2);
					}
					if (effect == DAMAGABLE)
					{
						// A regeneration modifier of 1 yields 2 + 2 × 1 = 4.
						return Localization.getString(StrCat.LootTips, "Regeneration: %d", 2 + 2 * Singletons.player.getRegenerationModifier());
					}
					if (effect == UNBREAKABLE)
					{
						return Localization.getString(StrCat.LootTips, "Disease Resistance: %d", 1) + "\n" + Localization.getString(StrCat.LootTips, "Poison Resistance: %d", 1);
					}
					if (effect == FREEZABLE)
					{
						return Localization.getString(StrCat.LootTips, "+%d Light Radius", 1) + "\n" + Localization.getString(StrCat.LootTips, "+%d Search Radius", 1);
					}
				}
				else if (getName().CompareTo("Black Meistercard") == 0)
				{
					// Sub-data holds the remaining credits; createCharmList starts this card at 3.
					return Localization.getString(StrCat.LootTips, "Credits remaining: %d", getSubData());
				}
				else if (getName().CompareTo("Time Dilation Device") == 0)
				{
					// Only a sub-data of exactly 1 reads as Odd; 0, 2 or any other value reads as
					// Even.
					if (getSubData() == 1)
					{
						return Localization.getString(StrCat.LootTips, "Current setting: Odd");
					}
					else
					{
						return Localization.getString(StrCat.LootTips, "Current setting: Even");
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The list itself has probability 0, and every charm gets probability 1 and a 1×1 size. No
		/// charm here sets an effect, so none of the entries carries an effect attribute.
		/// </summary>
		public static XMLTree createCharmList()
		{
			XMLTree tree = new XMLTree("<list name=\"Charm list\" probability=\"0\"/>");
			Charm charm = null;

			// LUCKY_NUMBER_SEVEN
			charm = new Charm();
			charm.setName("Lucky Number Seven");
			charm.setImageIndex(128);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// FLUFFY_RABBIT_FOOT
			charm = new Charm();
			charm.setName("Fluffy Rabbit's Foot");
			charm.setImageIndex(129);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// FRAGMENT_OF_VOLCANUS
			charm = new Charm();
			charm.setName("Fragment of Volcanus");
			charm.setImageIndex(130);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// FRAGMENT_OF_AQUARIUS
			charm = new Charm();
			charm.setName("Fragment of Aquarius");
			charm.setImageIndex(131);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// FRAGMENT_OF_AETHERUS
			charm = new Charm();
			charm.setName("Fragment of Aetherus");
			charm.setImageIndex(132);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// FRAGMENT_OF_TERRANUS
			charm = new Charm();
			charm.setName("Fragment of Terranus");
			charm.setImageIndex(133);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// EYE_OF_THE_BEHOLDER
			charm = new Charm();
			charm.setName("Eye of the Beholder");
			charm.setImageIndex(134);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// GLASS_TEAR_OF_THE_MAIDEN
			charm = new Charm();
			charm.setName("Crystal Tear of a Maiden");
			charm.setImageIndex(135);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// MISPLACED_DRAGON_EGG
			charm = new Charm();
			charm.setName("Misplaced Dragon Egg");
			charm.setImageIndex(136);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// PULSATING_DAEMONS_HEART
			charm = new Charm();
			charm.setName("Pulsating Daemon's Heart");
			charm.setImageIndex(137);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// BOOK_OF_FADING_MEMORIES
			charm = new Charm();
			charm.setName("Book of Fading Memories");
			charm.setImageIndex(138);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// MANUSCRIPT_OF_KNOWLEDGE
			charm = new Charm();
			charm.setName("Manuscript of Knowledge");
			charm.setImageIndex(139);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// HIGH_CAPACITY_QUIVER
			charm = new Charm();
			charm.setName("High Capacity Quiver");
			charm.setImageIndex(140);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// THIRD_LEG_OF_THE_IMP
			charm = new Charm();
			charm.setName("Third Leg of the Imp");
			charm.setImageIndex(141);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// STONE_OF_ACRANE_ENERGIES
			charm = new Charm();
			charm.setName("Stone of Arcane Power");
			charm.setImageIndex(142);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// STAR_SPANGLE_CAP
			charm = new Charm();
			charm.setName("Star Spangled Cap");
			charm.setImageIndex(143);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// GLOVE_OF_LIBERALISM
			charm = new Charm();
			charm.setName("Glove of Liberalism");
			charm.setImageIndex(160);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// WRISTBAND_OF_LIBERALISM
			charm = new Charm();
			charm.setName("Wristband of Liberalism");
			charm.setImageIndex(161);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// BIG_BLACK_MEISTER_CARD
			charm = new Charm();
			charm.setName("Black Meistercard");
			charm.setImageIndex(162);
			charm.setProbability(1);
			charm.setSubData(3);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// DEADLY_GHOUL_TOOTH
			charm = new Charm();
			charm.setName("Deadly Ghoul Tooth");
			charm.setImageIndex(163);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// MAD_TORQUE_SLINGSHOT
			charm = new Charm();
			charm.setName("Mad Torque Slingshot");
			charm.setImageIndex(164);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// DUELISTS_WRISTBOW
			charm = new Charm();
			charm.setName("Duelist's Wristbow");
			charm.setImageIndex(165);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// UBERLYFTS_LOST_SHOE
			charm = new Charm();
			charm.setName("Uberlyft's Lost Shoe");
			charm.setImageIndex(166);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// CREEPY_STONE_FACE
			charm = new Charm();
			charm.setName("Creepy Stone Face");
			charm.setImageIndex(167);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// GOLDEN_CHASTITY_KEY
			charm = new Charm();
			charm.setName("Golden Chastity Key");
			charm.setImageIndex(168);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// LOOSE_WEAPON_CHAIN
			charm = new Charm();
			charm.setName("Loose Weapon Chain");
			charm.setImageIndex(169);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// TIME_DILATION_DEVICE
			charm = new Charm();
			charm.setName("Time Dilation Device");
			charm.setImageIndex(170);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// FISHING_HOOK_AND_LINE
			charm = new Charm();
			charm.setName("Fishing Hook and Line");
			charm.setImageIndex(171);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// FAIRY_JIZZED_BULL_HORN
			charm = new Charm();
			charm.setName("Fairy Jizzed Bull Horn");
			charm.setImageIndex(172);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// ENGRAVED_PYRAMIDION
			charm = new Charm();
			charm.setName("Engraved Pyramidion");
			charm.setImageIndex(173);
			charm.setProbability(1);
			charm.setSize(1, 1);
			tree.getRoot().addChild(charm.toXMLTree().getRoot());

			// The last two charms are added only when this global switch is on.
			if (Singletons.THE_HOARD)
			{
				// INFINITE_FLASK
				charm = new Charm();
				charm.setName("Infinite Flask");
				charm.setImageIndex(174);
				charm.setProbability(1);
				charm.setSize(1, 1);
				tree.getRoot().addChild(charm.toXMLTree().getRoot());

				// SCRIBES_TOOLS
				charm = new Charm();
				charm.setName("Scribe's Tools");
				charm.setImageIndex(175);
				charm.setProbability(1);
				charm.setSize(1, 1);
				tree.getRoot().addChild(charm.toXMLTree().getRoot());
			}
			return tree;

		}
	}

}
