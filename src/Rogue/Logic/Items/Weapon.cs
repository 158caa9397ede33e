/*
 * Models a weapon item as a 64-bit flag set covering handling, size, combat specials, ammunition
 * and imbued spell, together with damage dice, a parry cap, enchant and poison masks, a
 * legendary-effect index and a cooldown. A weapon is built field by field through setters, copied
 * from another weapon, or read back from the XML that toXMLTree writes, so fromXMLNode must use
 * the same attribute names. getLocalizedName and getLootTipString turn the flags into display text
 * through Localization. createWeaponList builds the item catalogue as XML, one configured Weapon
 * per entry, while the create* factories make shared natural weapons that getStaticWeapon finds by
 * name.
 */
using System;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items
{
	/// <summary>
	/// Weapon implements Enchantable, Poisonable and Legendary itself, so the enchant mask, poison
	/// value and effect index all live in this class. The copy constructor and the XML round trip
	/// carry all three.
	/// </summary>
	public class Weapon : Item, Enchantable, Poisonable, Legendary
	{
		/// <summary>
		/// Labels for the combat specials, indexed by flag bit position minus FIRST_SPECIAL.
		/// getLootTipString relies on this order matching CONDUIT (2^8) through DIGGER (2^18) one
		/// to one, so a new special needs its label added here at the matching position.
		/// </summary>
		private static string[] SPECIALS = { "Conduit", "Crushing", "Durable", "Flailing", "Piercing", "Polearm", "Slashing",
											"Serrated", "Slow", "Puller", "Digger" };

		/// <summary>
		/// Each flag below is a distinct power of two in the attributes field. Getters test a flag
		/// with (attributes &amp; flag) &gt; 0, so flags combine freely with |.
		/// </summary>
		public const long MELEE				= 1L;
		public const long RANGED 			= 2L;
		public const long THROWN 			= 4L;

		/// <summary>
		/// Size flags are not exclusive. Claw sets both SMALL and MEDIUM, and the loot tip prints
		/// that as Small/Medium.
		/// </summary>
		public const long SMALL 			= 8L;
		public const long MEDIUM 			= 16L;
		public const long LARGE 			= 32L;

		/// <summary>
		/// Handedness flags. The catalogue sets exactly one of them on each hand-held entry, and
		/// the natural weapons set neither.
		/// </summary>
		public const long ONE_HANDED 		= 64L;
		public const long TWO_HANDED 		= 128L;

		/// <summary>
		/// CONDUIT through DIGGER fill bits 8 to 18 with no gaps. That unbroken run is what lets
		/// FIRST_SPECIAL and LAST_SPECIAL drive the loot-tip loop.
		/// </summary>
		public const long CONDUIT 			= 256L;
		public const long CRUSHING 			= 512L;
		public const long DURABLE 			= 1024L;
		public const long FLAILING 			= 2048L;
		public const long PIERCING 			= 4096L;
		public const long POLEARM 			= 8192L;
		public const long SLASHING 			= 16384L;
		public const long SERRATED 			= 32768L;
		public const long SLOW				= 65536L;
		public const long PULLER 			= 131072L;
		public const long DIGGER			= 262144L;

		/// <summary>
		/// Ammunition kind. arrowsMatch pairs USES_ARROWS with the ammunition's isArrow and
		/// USES_BOLTS with its isBolt.
		/// </summary>
		public const long USES_ARROWS		= 524288L;
		public const long USES_BOLTS		= 1048576L;

		/// <summary>
		/// SLOWED is bit 21, outside both SPECIAL_MASK and SPELL_MASK. It never appears in the
		/// loot-tip specials line, unlike SLOW.
		/// </summary>
		public const long SLOWED 			= 2097152L;

		/// <summary>
		/// Spell orb flags use bits 22 to 26. getImbuedSpell tests them in declaration order and
		/// stops at the first one that is set.
		/// </summary>
		public const long FLAMING_ORB		= 4194304L;
		public const long FROZEN_ORB		= 8388608L;
		public const long ELECTRIC_ORB		= 16777216L;
		public const long VENOMOUS_ORB		= 33554432L;
		public const long VIRULENT_ORB		= 67108864L;

		public const long RELEASE_SOUL		= 134217728L;

		/// <summary>
		/// Bit positions of CONDUIT (256 = 2^8) and DIGGER (262144 = 2^18). The loot-tip loop runs
		/// over 8..18 inclusive: eleven positions, one per SPECIALS entry.
		/// </summary>
		public const int FIRST_SPECIAL	= 8;
		public const int LAST_SPECIAL = 18;
		/// <summary>
		/// Union of the eleven special flags. getAttribute(SPECIAL_MASK) is true when any one of
		/// them is set, and that test gates the specials line in the loot tip.
		/// </summary>
		public const long SPECIAL_MASK = CONDUIT|
										 CRUSHING|
										 DURABLE|
										 FLAILING|
										 PIERCING|
										 POLEARM|
										 SLASHING|
										 SERRATED|
										 SLOW|
										 PULLER|
										 DIGGER;

		/// <summary>
		/// Bit positions of FLAMING_ORB (4194304 = 2^22) and RELEASE_SOUL (134217728 = 2^27).
		/// </summary>
		public const int FIRST_SPELL	= 22;
		public const int LAST_SPELL = 27;
		/// <summary>
		/// Union of the six spell flags, bits 22 through 27.
		/// </summary>
		public const long SPELL_MASK = FLAMING_ORB|
									   FROZEN_ORB|
									   ELECTRIC_ORB|
									   VENOMOUS_ORB|
									   VIRULENT_ORB|
									   RELEASE_SOUL;

		/// <summary>
		/// Legendary effect names, which setLegendaryEffect and hasLegendaryEffect compare against.
		/// These are mutable statics whose values are copied into LEGENDARIES when the type
		/// initialises, so reassigning one later leaves the table unchanged.
		/// </summary>
		public static string CHEESY_MUSK		= "Cheesy Musk";
		public static string DEATH_PROOF		= "Death Proof";
		public static string FLASHLIGHT			= "Flashlight";
		public static string HATEFUL_AURA		= "Hateful Aura";
		public static string LEAP_OF_FAITH		= "Leap of Faith";
		public static string MISINVISICAST		= "Misinvisicast";
		public static string NIGHTSHADE			= "Nightshade";
		public static string ORBUS_BOMBA		= "Orbus Bomba";
		public static string ZOMBIE_DOG			= "Zombie Dog";
		public static string BLOODY_CLUB		= "Bloody Club";

		/// <summary>
		/// Effect table indexed by the effect field. Index 0 holds the key used when no effect is
		/// chosen, so real effects run from 1 to 10. setLegendaryEffect searches from 1, and any
		/// stored effect must stay within 0..10 or the array lookups below throw
		/// IndexOutOfRangeException.
		/// </summary>
		private static string[] LEGENDARIES = { "EffectDesc", CHEESY_MUSK, DEATH_PROOF, FLASHLIGHT, HATEFUL_AURA,
												LEAP_OF_FAITH, MISINVISICAST, NIGHTSHADE, ORBUS_BOMBA, ZOMBIE_DOG,
												BLOODY_CLUB };

		/// <summary>
		/// Shared natural weapons, built once during static initialisation in the order listed.
		/// getStaticWeapon returns these same instances, so a change made to one is seen by every
		/// holder.
		/// </summary>
		public static Weapon FIST				= createFist();
		public static Weapon STONE				= createStone();
		public static Weapon BARBED_WHIP		= createBarbedWhip();
		public static Weapon SERRATED_ARM		= createSerratedArm();
		public static Weapon SERRATED_CLAW		= createSerratedClaw();
		public static Weapon MASSIVE_CLAW		= createMassiveClaw();
		public static Weapon CORROSIVE_BITE		= createCorrosiveBite();
		public static Weapon FEROCIOUS_BITE		= createFerociousBite();
		public static Weapon SPECTRAL_BITE		= createSpectralBite();
		public static Weapon INFECTIOUS_BITE	= createInfectiousBite();
		public static Weapon VAMPIRIC_BITE		= createVampiricBite();
		public static Weapon VENOMOUS_BITE		= createVenomousBite();
		public static Weapon VICIOUS_BITE		= createViciousBite();
		public static Weapon SKITTERING_BITE	= createSkitteringBite();
		public static Weapon FIRE_BREATH		= createFireBreath();
		public static Weapon FROST_BREATH		= createFrostBreath();
		public static Weapon GHOSTLY_TOUCH		= createGhostlyTouch();
		public static Weapon GIANT_TENTACLE		= createGiantTentacle();
		public static Weapon VENOMOUS_BRANCH	= createVenomousBranch();
		public static Weapon VIRULENT_FIST		= createVirulentFist();
		public static Weapon ELECTRIC_FIST		= createElectricFist();
		public static Weapon FLAMING_FIST		= createFlamingFist();
		public static Weapon FROZEN_FIST		= createFrozenFist();

		/// <summary>
		/// Images drawn for the weapon in the main hand and the off hand. The parameterless
		/// constructor sets both to -1. A weapon built from XML keeps 0 for any image attribute the
		/// node lacks, because that constructor does not chain to the parameterless one.
		/// </summary>
		private int mainHandImage;
		private int offhandImage;
		/// <summary>
		/// Bit set of the MELEE..RELEASE_SOUL flags. The is* getters and set* setters read and
		/// change it one flag at a time, and setAttributes replaces it whole.
		/// </summary>
		private long attributes;
		/// <summary>
		/// Parry cap. It is written to XML and shown in the loot tip only when positive.
		/// </summary>
		private int maxParryMod;
		private Damage damage;
		/// <summary>
		/// Enchants bit mask. Any positive value makes isEnchanted true, and the stat getters read
		/// single marks from it.
		/// </summary>
		private long enchant;
		/// <summary>
		/// Poison value built by the Poisons helpers. Unlike the other optional fields it is saved
		/// whenever it is nonzero, not only when positive, matching isPoisoned.
		/// </summary>
		private long poison;
		/// <summary>
		/// Index into LEGENDARIES. 0 means no legendary effect.
		/// </summary>
		private int effect;
		/// <summary>
		/// Cooldown count. setCooldown keeps it at zero or above.
		/// </summary>
		private int cooldown;

		//**********************************************************************
		//			Constructor functions
		//**********************************************************************
		public Weapon() : base(ItemType.Weapon)
		{
			// Weapons that never set an image keep -1. Bows, Branch, Rock and the natural weapons
			// all save offhandimage as -1.
			this.mainHandImage = -1;
			this.offhandImage = -1;
		}

		/// <summary>
		/// Copies every Weapon field after the Item base copies its own. Damage is the only
		/// reference field, and it gets a new Damage built from the source's, so the two weapons
		/// never hold the same Damage object. A null damage stays null.
		/// </summary>
		public Weapon(Weapon weapon) : base((Item)weapon)
		{
			this.mainHandImage = weapon.mainHandImage;
			this.offhandImage = weapon.offhandImage;
			this.attributes = weapon.attributes;
			this.maxParryMod = weapon.maxParryMod;

			if(weapon.damage != null)
			{
				this.damage = new Damage(weapon.damage);
			}

			this.enchant = weapon.enchant;
			this.poison = weapon.poison;
			this.effect = weapon.effect;
			this.cooldown = weapon.cooldown;
		}

		/// <summary>
		/// Reads every field from XML through fromXMLNode. Fields whose attributes are missing keep
		/// their default of zero, including both image indexes.
		/// </summary>
		public Weapon(XMLNode node) : base(ItemType.Weapon)
		{
			this.fromXMLNode(node);
		}

		//**********************************************************************
		//			Overridden from Item (or above Object) functions
		//**********************************************************************
		public override Item duplicate()
		{
			// Returns a separate Weapon through the copy constructor. Cloning a catalogue or
			// static weapon this way gives the caller its own Damage object and flag set.
			return new Weapon(this);
		}

		//**********************************************************************
		//			Implemented from XMLizable functions
		//**********************************************************************
		public override XMLTree toXMLTree()
		{
			// Starts from the Item serialisation and adds the weapon fields to its root. Images
			// and attributes are always written. maxparrymod, enchant, effect and cooldown are
			// written only when above zero, so a missing attribute reads back as zero. For
			// example, a catalogue Sword writes maxparrymod=2 and no enchant attribute.
			XMLTree tree = base.toXMLTree();
			tree.getRoot().addAttribute("mainhandimage", this.mainHandImage + "");
			tree.getRoot().addAttribute("offhandimage", this.offhandImage + "");
			tree.getRoot().addAttribute("attributes", this.attributes + "");
			if(this.maxParryMod > 0)
			{
				tree.getRoot().addAttribute("maxparrymod", this.maxParryMod + "");
			}
			if(this.enchant > 0)
			{
				tree.getRoot().addAttribute("enchant", this.enchant + "");
			}
			// Poison is tested with != 0 rather than > 0, the same test isPoisoned uses, so any
			// nonzero value survives the round trip.
			if(this.poison != 0)
			{
				tree.getRoot().addAttribute("poison", this.poison + "");
			}
			if(this.effect > 0)
			{
				tree.getRoot().addAttribute("effect", this.effect + "");
			}
			if(this.cooldown > 0)
			{
				tree.getRoot().addAttribute("cooldown", this.cooldown + "");
			}

			// Damage is stored as a child element. fromXMLNode looks only for children named
			// damage, so the root of the Damage tree must carry that name for it to be read back.
			if(this.damage != null)
			{
				XMLNode damageNode = this.damage.toXMLTree().getRoot();

				tree.getRoot().addChild(new XMLNode(damageNode));
			}

			return tree;
		}

		public override void fromXMLNode(XMLNode node)
		{
			// The Item part is read first, and it is passed the node even when the node is null.
			// Only the weapon fields sit behind the null check.
			base.fromXMLNode(node);
			if(node != null)
			{
				// Each attribute is read only when present. An absent one leaves its field as it
				// was: zero on a new weapon, or whatever an earlier call left if fromXMLNode runs
				// again on an existing object.
				if(node.getAttribute("mainhandimage") != null)
				{
					this.mainHandImage = node.getIntAttribute("mainhandimage");
				}
				if(node.getAttribute("offhandimage") != null)
				{
					this.offhandImage = node.getIntAttribute("offhandimage");
				}
				if(node.getAttribute("attributes") != null)
				{
					this.attributes = node.getLongAttribute("attributes");
				}
				if(node.getAttribute("maxparrymod") != null)
				{
					this.maxParryMod = node.getIntAttribute("maxparrymod");
				}
				if(node.getAttribute("enchant") != null)
				{
					this.enchant = node.getLongAttribute("enchant");
				}
				if(node.getAttribute("poison") != null)
				{
					this.poison = node.getLongAttribute("poison");
				}
				if(node.getAttribute("effect") != null)
				{
					this.effect = node.getIntAttribute("effect");
				}
				if(node.getAttribute("cooldown") != null)
				{
					this.cooldown = node.getIntAttribute("cooldown");
				}

				// Walks the children as a sibling chain, bounded by countChildren rather than by a
				// null next link. Every child named damage is parsed, so if several exist the last
				// one wins.
				if(node.getChild() != null)
				{
					XMLNode child = node.getChild();
					int countChildren = node.countChildren();
					int countChild = 0;

					while(countChild < countChildren)
					{
						// Children with any other name are skipped without error.
						if(child.getName().CompareTo("damage") == 0)// XMLNode is a damage
						{
							this.damage = new Damage(child);
						}

						countChild++;
						child = child.getNext();
					}
				}
			}
		}

		//**********************************************************************
		//				Item functions
		//**********************************************************************
		public bool isMelee()
		{
			// Every is* test below ANDs a single flag with attributes and checks for a positive
			// result, so each is true exactly when its bit is set.
			return (this.attributes & Weapon.MELEE) > 0L;
		}
		public bool isRanged()
		{
			return (this.attributes & Weapon.RANGED) > 0L;
		}
		public bool isThrown()
		{
			return (this.attributes & Weapon.THROWN) > 0L;
		}
		public bool isSmall()
		{
			return (this.attributes & Weapon.SMALL) > 0L;
		}
		public bool isMedium()
		{
			return (this.attributes & Weapon.MEDIUM) > 0L;
		}
		public bool isLarge()
		{
			return (this.attributes & Weapon.LARGE) > 0L;
		}
		public bool isOneHanded()
		{
			return (this.attributes & Weapon.ONE_HANDED) > 0L;
		}
		public bool isTwoHanded()
		{
			return (this.attributes & Weapon.TWO_HANDED) > 0L;
		}
		/// <summary>
		/// Tests for the eleven combat specials. Each one matches a SPECIALS label and a bit
		/// between FIRST_SPECIAL and LAST_SPECIAL.
		/// </summary>
		public bool isConduit()
		{
			return (this.attributes & Weapon.CONDUIT) > 0L;
		}
		public bool isCrushing()
		{
			return (this.attributes & Weapon.CRUSHING) > 0L;
		}
		public bool isDurable()
		{
			return (this.attributes & Weapon.DURABLE) > 0L;
		}
		public bool isFlailing()
		{
			return (this.attributes & Weapon.FLAILING) > 0L;
		}
		public bool isPiercing()
		{
			return (this.attributes & Weapon.PIERCING) > 0L;
		}
		public bool isPolearm()
		{
			return (this.attributes & Weapon.POLEARM) > 0L;
		}
		public bool isSlashing()
		{
			return (this.attributes & Weapon.SLASHING) > 0L;
		}
		public bool isSerrated()
		{
			return (this.attributes & Weapon.SERRATED) > 0L;
		}
		public bool isSlow()
		{
			return (this.attributes & Weapon.SLOW) > 0L;
		}
		public bool isPuller()
		{
			return (this.attributes & Weapon.PULLER) > 0L;
		}
		public bool isDigger()
		{
			return (this.attributes & Weapon.DIGGER) > 0L;
		}
		/// <summary>
		/// Ammunition tests, combined with isRanged in arrowsMatch.
		/// </summary>
		public bool usesArrows()
		{
			return (this.attributes & Weapon.USES_ARROWS) > 0L;
		}
		public bool usesBolts()
		{
			return (this.attributes & Weapon.USES_BOLTS) > 0L;
		}
		/// <summary>
		/// Reads the SLOWED bit, which is separate from SLOW. Nothing in getLootTipString displays
		/// it.
		/// </summary>
		public bool isSlowed()
		{
			return (this.attributes & Weapon.SLOWED) > 0L;
		}

		/// <summary>
		/// Builds the display name in stages. A unique item returns its raw name, with no
		/// localization or prefixes. Otherwise the localized base name may gain enchantment wording
		/// once identified, and then at most one Blessed, Cursed or Damaged prefix is added. The
		/// earlier branches return first, so an identified, blessed, damaged weapon shows Blessed
		/// but not Damaged.
		/// </summary>
		public override string getLocalizedName()
		{
			if(this.isUnique())
			{
				return this.getName();
			}

			// The weapon's stored name is the lookup key in the WeaponNames category.
			string locName = Localization.getString(StrCat.WeaponNames, this.getName());

			if(this.isIdentified())
			{
				// Death Star is excluded by name from enchant wording even though its catalogue
				// entry carries an enchant mask, so its name stays plain.
				if(this.isEnchanted() && this.getName().CompareTo("Death Star") != 0)
				{
					// With exactly two enchantments, the DoubleEnchant pattern places a prefix and
					// a suffix around the name. Any other count uses SingleEnchant, which adds a
					// suffix only.
					if(Enchants.getEnchantCount(this.enchant) == 2)
					{
						locName = Localization.getString(StrCat.ItemNames, "DoubleEnchant",
															Enchants.getItemPrefix(this.enchant), locName,
															Enchants.getWeaponSuffix(this.enchant));
					}
					else
					{
						locName = Localization.getString(StrCat.ItemNames, "SingleEnchant",
												locName, Enchants.getWeaponSuffix(this.enchant));
					}
				}

				if(this.isBlessed())
				{
					return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Blessed"), locName);
				}
				else if(this.isCursed())
				{
					return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), locName);
				}
			}
			else if(this.isInspected() && this.isCursed())
			{
				return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), locName);
			}

			// Reached only when no Blessed or Cursed prefix was returned above, which keeps every
			// name to a single prefix.
			if(this.isDamagable() && this.isDamaged())
			{
				return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Damaged"), locName);
			}

			return locName;
		}

		//**********************************************************************
		//				Weapon functions
		//**********************************************************************
		public override string getDesc()
		{
			// An explicit description set on the Item wins. Otherwise unbreakable weapons share
			// one legendary text, and the rest look up their text by weapon name.
			if(base.getDesc() != null)
			{
				return base.getDesc();
			}
			else if(this.isUnbreakable())
			{
				return Localization.getString(StrCat.LegendaryDescs, "WeaponDesc");
			}
			else
			{
				return Localization.getString(StrCat.WeaponDescs, this.getName());
			}
		}

		public int getMainHandImage()
		{
			return this.mainHandImage;
		}
		public int getOffhandImage()
		{
			return this.offhandImage;
		}
		public long getAttributes()
		{
			return this.attributes;
		}
		/// <summary>
		/// True when any bit of the argument is set. For a multi-bit mask such as SPECIAL_MASK it
		/// answers "has any of these", not "has all of these".
		/// </summary>
		public bool getAttribute(long attribute)
		{
			return (this.attributes & attribute) > 0L;
		}
		public int getMaxParryModifier()
		{
			return this.maxParryMod;
		}
		public Damage getDamage()
		{
			return this.damage;
		}

		// returns true if the weapon is ranged and fires the given kind of ammunition
		public bool arrowsMatch(Arrow arrow)
		{
			// A null arrow or a non-ranged weapon returns false before the ammunition flags are
			// read. For example, a Crossbow (RANGED|USES_BOLTS) matches a bolt and rejects an
			// arrow, while a melee weapon matches neither.
			if( arrow != null && this.isRanged() )
			{
				if( ( this.usesArrows() && arrow.isArrow() )
					|| ( this.usesBolts() && arrow.isBolt() ) )
				{
					 return true;
				}
			}

			return false;
		}

		public void setMainHandImage(int mainHandImage)
		{
			this.mainHandImage = mainHandImage;
		}
		public void setOffhandImage(int offhandImage)
		{
			this.offhandImage = offhandImage;
		}
		/// <summary>
		/// Replaces the whole flag set. Any flag not in the argument is cleared, including spell
		/// and SLOWED bits.
		/// </summary>
		public void setAttributes(long attributes)
		{
			this.attributes = attributes;
		}
		public void setAttribute(long attribute, bool state)
		{
			// Changes attributes only when BitDefines.getBit returns a non-negative result for the
			// value; otherwise the flags are left untouched. When it does apply, every bit in the
			// argument is set or cleared together.
			if(BitDefines.getBit(attribute) >= 0)
			{
				if(state)
				{
					this.attributes |= attribute;
				}
				else
				{
					this.attributes &= ~(attribute);
				}
			}
		}
		/// <summary>
		/// Each named setter from here on ORs its flag in for true and masks it out for false,
		/// leaving every other flag as it was.
		/// </summary>
		public void setMelee(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.MELEE;
			}
			else
			{
				this.attributes &= ~(Weapon.MELEE);
			}
		}
		public void setRanged(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.RANGED;
			}
			else
			{
				this.attributes &= ~(Weapon.RANGED);
			}
		}
		public void setThrown(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.THROWN;
			}
			else
			{
				this.attributes &= ~(Weapon.THROWN);
			}
		}
		public void setSmall(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.SMALL;
			}
			else
			{
				this.attributes &= ~(Weapon.SMALL);
			}
		}
		public void setMedium(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.MEDIUM;
			}
			else
			{
				this.attributes &= ~(Weapon.MEDIUM);
			}
		}
		public void setLarge(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.LARGE;
			}
			else
			{
				this.attributes &= ~(Weapon.LARGE);
			}
		}
		public void setOneHanded(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.ONE_HANDED;
			}
			else
			{
				this.attributes &= ~(Weapon.ONE_HANDED);
			}
		}
		public void setTwoHanded(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.TWO_HANDED;
			}
			else
			{
				this.attributes &= ~(Weapon.TWO_HANDED);
			}
		}
		public void setConduit(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.CONDUIT;
			}
			else
			{
				this.attributes &= ~(Weapon.CONDUIT);
			}
		}
		public void setCrushing(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.CRUSHING;
			}
			else
			{
				this.attributes &= ~(Weapon.CRUSHING);
			}
		}
		public void setDurable(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.DURABLE;
			}
			else
			{
				this.attributes &= ~(Weapon.DURABLE);
			}
		}
		public void setFlailing(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.FLAILING;
			}
			else
			{
				this.attributes &= ~(Weapon.FLAILING);
			}
		}
		public void setPiercing(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.PIERCING;
			}
			else
			{
				this.attributes &= ~(Weapon.PIERCING);
			}
		}
		public void setPolearm(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.POLEARM;
			}
			else
			{
				this.attributes &= ~(Weapon.POLEARM);
			}
		}
		public void setSlashing(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.SLASHING;
			}
			else
			{
				this.attributes &= ~(Weapon.SLASHING);
			}
		}
		public void setSerrated(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.SERRATED;
			}
			else
			{
				this.attributes &= ~(Weapon.SERRATED);
			}
		}
		public void setSlow(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.SLOW;
			}
			else
			{
				this.attributes &= ~(Weapon.SLOW);
			}
		}
		public void setPuller(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.PULLER;
			}
			else
			{
				this.attributes &= ~(Weapon.PULLER);
			}
		}
		public void setUsesArrows(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.USES_ARROWS;
			}
			else
			{
				this.attributes &= ~(Weapon.USES_ARROWS);
			}
		}
		public void setUsesBolts(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.USES_BOLTS;
			}
			else
			{
				this.attributes &= ~(Weapon.USES_BOLTS);
			}
		}
		/// <summary>
		/// Toggles SLOWED alone. It is separate from SLOW, so the Slow special shown in the loot
		/// tip is unaffected.
		/// </summary>
		public void setSlowed(bool state)
		{
			if(state)
			{
				this.attributes |= Weapon.SLOWED;
			}
			else
			{
				this.attributes &= ~(Weapon.SLOWED);
			}
		}
		/// <summary>
		/// Accepts any value. Only positive values are saved to XML or shown in the loot tip.
		/// </summary>
		public void setMaxParryModifier(int maxParryMod)
		{
			this.maxParryMod = maxParryMod;
		}
		/// <summary>
		/// Stores the given Damage itself. If the same object is passed to two weapons they share
		/// it until one is copied through the copy constructor.
		/// </summary>
		public void setDamage(Damage damage)
		{
			this.damage = damage;
		}

		//***************************************************************************************
		//									Item Functions
		//***************************************************************************************
		public override string getLootTipString()
		{
			// Builds a multi-line tip. It holds the damage expression, a Type line of size and use
			// words joined by '/', an optional specials line and an optional parry line. The
			// damage is read without a null check, so the weapon needs a Damage set; every weapon
			// built in this file has one.
			string tip = null;

			// A damaged weapon shows its expression with the text '-1' appended directly after it.
			if(this.isDamagable() && this.isDamaged())
			{
				tip = Localization.getString(StrCat.LootTips, "Damage: %s", this.damage.getExpression()) + "-1\n";
			}
			else
			{
				tip = Localization.getString(StrCat.LootTips, "Damage: %s", this.damage.getExpression()) + "\n";
			}
			tip += Localization.getString(StrCat.LootTips, "Type:") + " ";

			// Small may be followed by /Medium when both flags are set. Medium and Large are
			// reached only when Small is absent, and Large is never shown next to Medium.
			if(this.isSmall())
			{
				tip += Localization.getString(StrCat.LootTips, "Small");

				if(this.isMedium())
				{
					tip += "/" + Localization.getString(StrCat.LootTips, "Medium");
				}
			}
			else if(this.isMedium())
			{
				tip += Localization.getString(StrCat.LootTips, "Medium");
			}
			else if(this.isLarge())
			{
				tip += Localization.getString(StrCat.LootTips, "Large");
			}

			// Use words are appended with a leading '/', on the assumption that a size word came
			// first. Thrown drops its slash when the weapon is not melee. Rock, flagged THROWN
			// only, gives 'Type: Thrown', while Hatchet gives 'Type: Small/Melee/Thrown'.
			if(this.isMelee())
			{
				tip += "/" + Localization.getString(StrCat.LootTips, "Melee");
			}
			if(this.isRanged())
			{
				tip += "/" + Localization.getString(StrCat.LootTips, "Ranged");
			}
			if(this.isThrown())
			{
				if(!this.isMelee())
				{
					tip += Localization.getString(StrCat.LootTips, "Thrown");
				}
				else
				{
					tip += "/" + Localization.getString(StrCat.LootTips, "Thrown");
				}
			}

			// The specials line begins with a newline and '  - ', then lists names in bit order
			// separated by commas. Dagger gives '  - Piercing' and Mace gives '  - Crushing,
			// Durable'.
			if(this.getAttribute(SPECIAL_MASK))
			{
				tip += "\n  - ";

				int countShown = 0;
				// specCount is a bit position from 8 to 18. BitDefines.BITSL supplies the flag
				// tested at each position, and specCount - FIRST_SPECIAL indexes SPECIALS, so
				// position 8 maps to index 0, Conduit.
				for(int specCount = Weapon.FIRST_SPECIAL; specCount <= Weapon.LAST_SPECIAL; specCount++)
				{
					if(this.getAttribute(BitDefines.BITSL[specCount]))
					{
						// A separator goes before every shown name except the first.
						if(countShown > 0)
						{
							tip += ", " + Localization.getString(StrCat.LootTips, SPECIALS[specCount - Weapon.FIRST_SPECIAL]);
						}
						else
						{
							tip += Localization.getString(StrCat.LootTips, SPECIALS[specCount - Weapon.FIRST_SPECIAL]);
						}
						countShown++;
					}
				}
			}

			// The parry line appears only for a positive cap. Dagger shows 2 and Claw shows 3.
			if(this.maxParryMod > 0)
			{
				tip += "\n" + Localization.getString(StrCat.LootTips, "Max Parry Modifier: %d", this.maxParryMod);
			}

			return tip;
		}

		//***************************************************************************************
		//									Enchantable Functions
		//***************************************************************************************
		public bool isEnchanted()
		{
			// Enchanted means a positive mask. A zero mask is a plain weapon.
			return (this.enchant > 0L);
		}
		public long getEnchant()
		{
			return this.enchant;
		}
		public void setEnchant(long enchant)
		{
			this.enchant = enchant;
		}
		/// <summary>
		/// Each stat getter returns 1 when its Enchants mark is in the mask and 0 otherwise, so a
		/// weapon adds at most +1 per stat.
		/// </summary>
		public int getStrength()
		{
			return (this.enchant & Enchants.MARK_OF_STRENGTH) > 0L ? 1 : 0;
		}
		public int getAgility()
		{
			return (this.enchant & Enchants.MARK_OF_AGILITY) > 0L ? 1 : 0;
		}
		public int getStamina()
		{
			return (this.enchant & Enchants.MARK_OF_STAMINA) > 0L ? 1 : 0;
		}
		public int getCharisma()
		{
			return (this.enchant & Enchants.MARK_OF_CHARISMA) > 0L ? 1 : 0;
		}

		/// <summary>
		/// Weapons grant no resistances. All six getters return 0 whatever the critical argument
		/// is.
		/// </summary>
		public int getPhysicalResistance(bool critical)
		{
			return 0;
		}
		public int getDiseaseResistance(bool critical)
		{
			return 0;
		}
		public int getPoisonResistance(bool critical)
		{
			return 0;
		}
		public int getFireResistance(bool critical)
		{
			return 0;
		}
		public int getFrostResistance(bool critical)
		{
			return 0;
		}
		public int getShockResistance(bool critical)
		{
			return 0;
		}

		/// <summary>
		/// The symbol enchantments use the same 0-or-1 test against the enchant mask.
		/// </summary>
		public int getHealthMultiplier()
		{
			return (this.enchant & Enchants.SYMBOL_OF_LIFE) > 0L ? 1 : 0;
		}
		public int getEnergyModifier()
		{
			return (this.enchant & READABLE) > 0L ? 1 : 0;
		}
		public int getLuckModifier()
		{
			return (this.enchant & Enchants.SYMBOL_OF_LUCK) > 0L ? 1 : 0;
		}
		public int getLightRadius()
		{
			return (this.enchant & Enchants.SYMBOL_OF_LIGHT) > 0L ? 1 : 0;
		}
		/// <summary>
		/// Weapons never extend the search radius.
		/// </summary>
		public int getSearchRadius()
		{
			return 0;
		}

		//***************************************************************************************
		//									Imbued Functions
		//***************************************************************************************
		public override long getImbuedSpell()
		{
			// Checks the orb flags in a fixed order and returns a value for the first one set. A
			// weapon carrying two orbs reports only the earlier one, and the result is 0 when none
			// of the tested flags is set.
			if((this.attributes & Weapon.FLAMING_ORB) > 0L)
			{
				return Spells.FLAMING_ORB;
			}
			else if((this.attributes & Weapon.FROZEN_ORB) > 0L)
			{
				return Spells.FROZEN_ORB;
			}
			else if((this.attributes & Weapon.ELECTRIC_ORB) > 0L)
			{
				return Spells.ELECTRIC_ORB;
			}
			else if((this.attributes & Weapon.VENOMOUS_ORB) > 0L)
			{
				return WEARABLE;
			}
			else if((this.attributes & Weapon.VIRULENT_ORB) > 0L)
			{
				return READABLE;
			}

			return 0;
		}

		/// <summary>
		/// Compares with getImbuedSpell, so a weapon knows at most one spell. Asking about 0
		/// returns true for a weapon with no orb.
		/// </summary>
		public bool isSpellKnown(long spell)
		{
			return this.getImbuedSpell() == spell;
		}

		//***************************************************************************************
		//									Poisonable Functions
		//***************************************************************************************
		public bool isPoisoned()
		{
			// Any nonzero value counts as poisoned, matching the != 0 test toXMLTree uses when
			// saving.
			return this.poison != 0L;
		}

		public long getPoison()
		{
			return this.poison;
		}

		public int getPotency()
		{
			// Potency is decoded from the combined poison value by Poisons, not stored separately.
			return Poisons.getPotency(this.poison);
		}
		/// <summary>
		/// Replaces the whole poison value with the one Poisons.setPoison builds from the kind and
		/// potency, discarding earlier poisons, then checks the challenge.
		/// </summary>
		public void setPoison(long poison, int potency)
		{
			this.poison = Poisons.setPoison(poison, potency);

			// The challenge completes once the value counts 10 or more poisons. The isCompleted
			// check stops it from being set again on later calls.
			if(!Achievements.isCompleted(Challenge.POISON_BLADE) && Poisons.getPoisonCount(this.poison) >= 10)
			{
				Achievements.setCompleted(Challenge.POISON_BLADE, true, true);
			}
		}
		public void addPoison(long poison, int potency)
		{
			// Merges the new poison into the existing value through Poisons.addPoison, so repeated
			// applications can build up toward the 10-poison challenge.
			this.poison = Poisons.addPoison(this.poison, poison, potency);

			if(!Achievements.isCompleted(Challenge.POISON_BLADE) && Poisons.getPoisonCount(this.poison) >= 10)
			{
				Achievements.setCompleted(Challenge.POISON_BLADE, true, true);
			}
		}

		//***************************************************************************************
		//									Legendary Functions
		//***************************************************************************************
		public bool canInbueLegendaryEffect()
		{
			// A weapon may take an effect only when it has none yet, is unbreakable, and
			// DRAIN_THE_SWAMP is complete. All three conditions must hold.
			return this.effect == 0 && this.isUnbreakable() && Achievements.isCompleted(Challenge.DRAIN_THE_SWAMP);
		}

		public string getLegendaryEffectName()
		{
			// Returns null only when no effect is set and the challenge is incomplete. With no
			// effect but the challenge done, index 0 is looked up, giving the name stored under
			// the EffectDesc key. A set effect is named regardless of the challenge.
			if(this.effect == 0 && !Achievements.isCompleted(Challenge.DRAIN_THE_SWAMP))
			{
				return null;
			}

			return Localization.getString(StrCat.LegendaryNames, LEGENDARIES[this.effect]);
		}

		public string getLegendaryEffectDesc()
		{
			// This lookup has no guard, so effect 0 reads the EffectDesc entry.
			return Localization.getString(StrCat.LegendaryDescs, LEGENDARIES[this.effect]);
		}

		public bool hasLegendaryEffect(string name)
		{
			// The effect > 0 test stops index 0 from ever matching. Asking for EffectDesc on a
			// weapon with no effect returns false.
			return this.effect > 0 && LEGENDARIES[this.effect].CompareTo(name) == 0;
		}

		/// <summary>
		/// Stores the index of the matching name, or 0 for a null or unknown name, so passing null
		/// clears the effect. The search starts at 1, so the EffectDesc key can never be stored.
		/// For example, ZOMBIE_DOG gives effect 9.
		/// </summary>
		public void setLegendaryEffect(string name)
		{
			int legendaryEffect = 0;

			if(name != null)
			{
				for(int count = 1; count < LEGENDARIES.Length; count++)
				{
					if(LEGENDARIES[count].CompareTo(name) == 0)
					{
						legendaryEffect = count;
						// Stops at the first match. The table's names are all distinct, so a later
						// match could not give a different index.
						break;
					}
				}
			}

			this.effect = legendaryEffect;
		}

		public int getCooldown()
		{
			return this.cooldown;
		}
		public void setCooldown(int cooldown)
		{
			// Negative values are clamped, so -3 stores 0. A cooldown of 0 is also left out of the
			// XML.
			this.cooldown = cooldown >= 0 ? cooldown : 0;
		}

		//***************************************************************************************
		//									Static functions
		//***************************************************************************************
		public static XMLTree createWeaponList()
		{
			// Root list node carrying a name and a probability attribute. Each weapon below is
			// appended as a child in the order written.
			XMLTree tree = new XMLTree("<list name=\"Weapon list\" probability=\"24\"/>");
			// A fresh Weapon is created for every entry, so nothing set on one entry, such as a
			// parry cap or enchant, carries into the next.
			Weapon weapon = null;

			weapon = new Weapon();
			weapon.setName("Dagger");
			weapon.setImageIndex(390);
			weapon.setMainHandImage(0);
			weapon.setOffhandImage(1);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(10);
			weapon.setSize(1, 2);
			// Item properties are passed as a raw mask. Entries that pass the same number share
			// the same Item properties.
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.SMALL |
									Weapon.ONE_HANDED |
									Weapon.PIERCING);
			weapon.setBaseCost(25);
			// This value is saved as maxparrymod. Entries that never call setMaxParryModifier,
			// such as Mace, keep 0 and get no such attribute.
			weapon.setMaxParryModifier(2);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Talon");
			weapon.setImageIndex(392);
			weapon.setMainHandImage(2);
			weapon.setOffhandImage(3);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(1);
			weapon.setSize(1, 2);
			weapon.setProperties(8757772288L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.SMALL |
									Weapon.ONE_HANDED |
									Weapon.PIERCING);
			weapon.setBaseCost(50);
			weapon.setMaxParryModifier(3);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Hatchet");
			weapon.setImageIndex(394);
			weapon.setMainHandImage(4);
			weapon.setOffhandImage(5);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(5);
			weapon.setSize(1, 2);
			weapon.setProperties(167837696L);
			// Hatchet is both MELEE and THROWN, so its tip reads 'Small/Melee/Thrown' followed by
			// the Crushing special.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.THROWN |
									Weapon.SMALL |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING);
			weapon.setBaseCost(25);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Sword");
			weapon.setImageIndex(0);
			weapon.setMainHandImage(10);
			weapon.setOffhandImage(11);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(10);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.SLASHING);
			weapon.setBaseCost(75);
			weapon.setMaxParryModifier(2);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Claw");
			weapon.setImageIndex(2);
			weapon.setMainHandImage(12);
			weapon.setOffhandImage(13);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(1);
			weapon.setSize(1, 3);
			weapon.setProperties(8757772288L);
			// Claw carries both SMALL and MEDIUM, which the loot tip renders as
			// Small/Medium/Melee.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.SMALL |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.PIERCING);
			weapon.setBaseCost(100);
			weapon.setMaxParryModifier(3);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Axe");
			weapon.setImageIndex(4);
			weapon.setMainHandImage(14);
			weapon.setOffhandImage(15);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(10);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING);
			weapon.setBaseCost(50);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Club");
			weapon.setImageIndex(6);
			weapon.setMainHandImage(16);
			weapon.setOffhandImage(17);
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(10);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING);
			weapon.setBaseCost(10);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Mace");
			weapon.setImageIndex(8);
			weapon.setMainHandImage(18);
			weapon.setOffhandImage(19);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(10);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			// Mace sets no parry cap, so its tip has no parry line. Its specials read 'Crushing,
			// Durable'.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Hammer");
			weapon.setImageIndex(10);
			weapon.setMainHandImage(20);
			weapon.setOffhandImage(21);
			weapon.setDamage(new Damage("D6+1"));
			weapon.setProbability(5);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(100);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Flail");
			weapon.setImageIndex(12);
			weapon.setMainHandImage(22);
			weapon.setOffhandImage(23);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(5);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.FLAILING);
			weapon.setBaseCost(75);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Branch");
			weapon.setImageIndex(14);
			weapon.setMainHandImage(24);
			// Ranged two-handers set only a main-hand image, so offhandimage is saved as -1.
			weapon.setDamage(new Damage("D2"));
			weapon.setProbability(5);
			weapon.setSize(1, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.USES_ARROWS);
			weapon.setBaseCost(20);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Bow");
			weapon.setImageIndex(16);
			weapon.setMainHandImage(26);
			// Bow has no special flag, so its tip is just the damage line and 'Type:
			// Medium/Ranged'.
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(10);
			weapon.setSize(1, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.USES_ARROWS);
			weapon.setBaseCost(40);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Recurve");
			weapon.setImageIndex(18);
			weapon.setMainHandImage(28);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(2);
			weapon.setSize(1, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.USES_ARROWS);
			weapon.setBaseCost(60);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Mangler");
			weapon.setImageIndex(16);
			weapon.setMainHandImage(40);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(3);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.SLASHING);
			weapon.setBaseCost(100);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Chopper");
			weapon.setImageIndex(18);
			weapon.setMainHandImage(41);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(3);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(75);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Crusher");
			weapon.setImageIndex(20);
			weapon.setMainHandImage(42);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(3);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(75);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Digger");
			weapon.setImageIndex(22);
			weapon.setMainHandImage(43);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(5);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			// The specials print in bit order as 'Durable, Piercing, Digger'.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.PIERCING |
									Weapon.DIGGER);
			weapon.setBaseCost(75);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Spear");
			weapon.setImageIndex(24);
			weapon.setMainHandImage(44);
			weapon.setDamage(new Damage("D6+1"));
			weapon.setProbability(5);
			weapon.setSize(2, 3);
			weapon.setProperties(167837696L);
			// Spear is melee and thrown, showing 'Large/Melee/Thrown' with the specials 'Piercing,
			// Polearm'.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.THROWN |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.PIERCING |
									Weapon.POLEARM);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Staff");
			weapon.setImageIndex(26);
			weapon.setMainHandImage(45);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(10);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			// CONDUIT and POLEARM print as 'Conduit, Polearm'.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM);
			weapon.setBaseCost(25);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Crossbow");
			weapon.setImageIndex(28);
			weapon.setMainHandImage(46);
			weapon.setDamage(new Damage("2D3"));
			weapon.setProbability(5);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			// USES_BOLTS lets arrowsMatch accept bolts, and SLOW gives Crossbow a 'Slow' specials
			// line.
			weapon.setAttributes(Weapon.RANGED |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.SLOW |
									Weapon.USES_BOLTS);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Repeater");
			weapon.setImageIndex(30);
			weapon.setMainHandImage(48);
			weapon.setDamage(new Damage("2D3"));
			weapon.setProbability(1);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			// Unlike Crossbow, Repeater has no SLOW flag. None of its flags is a special, so its
			// tip has no specials line.
			weapon.setAttributes(Weapon.RANGED |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.USES_BOLTS);
			weapon.setBaseCost(100);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Rock");
			// 512+256 evaluates to 768. Throwing Star below uses 769, and Death Star uses 801.
			weapon.setImageIndex(512+256);
			weapon.setDamage(new Damage("1"));
			weapon.setProbability(75);
			weapon.setSize(1, 1);
			weapon.setProperties(33554432L);
			// THROWN is the only flag, with no size. The tip type reads 'Thrown' alone, without a
			// leading slash.
			weapon.setAttributes(Weapon.THROWN);
			weapon.setBaseCost(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Throwing Knife");
			weapon.setImageIndex(388);
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(10);
			weapon.setSize(1, 2);
			weapon.setProperties(33619968L);
			weapon.setAttributes(Weapon.THROWN);
			weapon.setBaseCost(10);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Throwing Star");
			weapon.setImageIndex(512+256+1);
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(2);
			weapon.setSize(1, 1);
			weapon.setProperties(33619968L);
			weapon.setAttributes(Weapon.THROWN);
			weapon.setBaseCost(20);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Dagger");
			weapon.setImageIndex(390);
			weapon.setMainHandImage(0);
			weapon.setOffhandImage(1);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(2);
			weapon.setSize(1, 2);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.SMALL |
									Weapon.ONE_HANDED |
									Weapon.DURABLE |
									Weapon.PIERCING);
			weapon.setBaseCost(35);
			weapon.setMaxParryModifier(2);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Talon");
			weapon.setImageIndex(392);
			weapon.setMainHandImage(2);
			weapon.setOffhandImage(3);
			weapon.setDamage(new Damage("D3+1"));
			// Several later entries carry probability 0, yet they are still added to the list like
			// the rest.
			weapon.setProbability(0);
			weapon.setSize(1, 2);
			weapon.setProperties(8757772288L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.SMALL |
									Weapon.ONE_HANDED |
									Weapon.DURABLE |
									Weapon.PIERCING);
			weapon.setBaseCost(70);
			weapon.setMaxParryModifier(3);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Hatchet");
			weapon.setImageIndex(394);
			weapon.setMainHandImage(4);
			weapon.setOffhandImage(5);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(1);
			weapon.setSize(1, 2);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.THROWN |
									Weapon.SMALL |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(35);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Sword");
			weapon.setImageIndex(0);
			weapon.setMainHandImage(10);
			weapon.setOffhandImage(11);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(2);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.DURABLE |
									Weapon.SLASHING);
			weapon.setBaseCost(105);
			weapon.setMaxParryModifier(2);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Claw");
			weapon.setImageIndex(2);
			weapon.setMainHandImage(12);
			weapon.setOffhandImage(13);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(1, 3);
			weapon.setProperties(8757772288L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.SMALL |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.DURABLE |
									Weapon.PIERCING);
			weapon.setBaseCost(140);
			weapon.setMaxParryModifier(3);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Axe");
			weapon.setImageIndex(4);
			weapon.setMainHandImage(14);
			weapon.setOffhandImage(15);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(2);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(70);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Club");
			weapon.setImageIndex(6);
			weapon.setMainHandImage(16);
			weapon.setOffhandImage(17);
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(4);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(15);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Mace");
			weapon.setImageIndex(8);
			weapon.setMainHandImage(18);
			weapon.setOffhandImage(19);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(2);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(70);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Hammer");
			weapon.setImageIndex(10);
			weapon.setMainHandImage(20);
			weapon.setOffhandImage(21);
			weapon.setDamage(new Damage("D6+1"));
			weapon.setProbability(1);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(140);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Flail");
			weapon.setImageIndex(12);
			weapon.setMainHandImage(22);
			weapon.setOffhandImage(23);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(1);
			weapon.setSize(1, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE |
									Weapon.FLAILING);
			weapon.setBaseCost(105);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Branch");
			weapon.setImageIndex(14);
			weapon.setMainHandImage(24);
			weapon.setDamage(new Damage("D2"));
			weapon.setProbability(2);
			weapon.setSize(1, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.USES_ARROWS);
			weapon.setBaseCost(30);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Bow");
			weapon.setImageIndex(16);
			weapon.setMainHandImage(26);
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(2);
			weapon.setSize(1, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.USES_ARROWS);
			weapon.setBaseCost(55);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Recurve");
			weapon.setImageIndex(18);
			weapon.setMainHandImage(28);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(0);
			weapon.setSize(1, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.USES_ARROWS);
			weapon.setBaseCost(80);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Mangler");
			weapon.setImageIndex(16);
			weapon.setMainHandImage(40);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.SLASHING);
			weapon.setBaseCost(140);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Chopper");
			weapon.setImageIndex(18);
			weapon.setMainHandImage(41);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(105);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Crusher");
			weapon.setImageIndex(20);
			weapon.setMainHandImage(42);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setBaseCost(105);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Digger");
			weapon.setImageIndex(22);
			weapon.setMainHandImage(43);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(1);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.PIERCING |
									Weapon.DIGGER);
			weapon.setBaseCost(105);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Spear");
			weapon.setImageIndex(24);
			weapon.setMainHandImage(44);
			weapon.setDamage(new Damage("D6+1"));
			weapon.setProbability(1);
			weapon.setSize(2, 3);
			weapon.setProperties(167837696L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.THROWN |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.PIERCING |
									Weapon.POLEARM);
			weapon.setBaseCost(70);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Staff");
			weapon.setImageIndex(26);
			weapon.setMainHandImage(45);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(2);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM);
			weapon.setBaseCost(35);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Crossbow");
			weapon.setImageIndex(28);
			weapon.setMainHandImage(46);
			weapon.setDamage(new Damage("2D3"));
			weapon.setProbability(1);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.SLOW |
									Weapon.USES_BOLTS);
			weapon.setBaseCost(70);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Repeater");
			weapon.setImageIndex(30);
			weapon.setMainHandImage(48);
			weapon.setDamage(new Damage("2D3"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.USES_BOLTS);
			weapon.setBaseCost(140);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Wizard Staff");
			weapon.setImageIndex(32);
			weapon.setMainHandImage(50);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			// FLAMING_ORB makes getImbuedSpell return Spells.FLAMING_ORB for this staff.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.FLAMING_ORB);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			// Wizard Staff 0 matches Wizard Staff in every field except its name. Staves 1 through
			// 5 each carry a different spell flag and image.
			weapon.setName("Wizard Staff 0");
			weapon.setImageIndex(32);
			weapon.setMainHandImage(50);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.FLAMING_ORB);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Wizard Staff 1");
			weapon.setImageIndex(34);
			weapon.setMainHandImage(51);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.FROZEN_ORB);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Wizard Staff 2");
			weapon.setImageIndex(36);
			weapon.setMainHandImage(52);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.ELECTRIC_ORB);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Wizard Staff 3");
			weapon.setImageIndex(38);
			weapon.setMainHandImage(53);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.VENOMOUS_ORB);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Wizard Staff 4");
			weapon.setImageIndex(40);
			weapon.setMainHandImage(54);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.VIRULENT_ORB);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Wizard Staff 5");
			weapon.setImageIndex(42);
			weapon.setMainHandImage(55);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134283264L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.RELEASE_SOUL);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			//Weapons under The Hoard
			if(Singletons.THE_HOARD)
			{
				// Entries in this block are added only when Singletons.THE_HOARD is set, so the
				// list's length and the position of every later entry depend on that flag. These
				// staves carry no spell flag, so getImbuedSpell returns 0 for them.
				weapon = new Weapon();
				weapon.setName("Celestial Staff");
				weapon.setImageIndex(44);
				weapon.setMainHandImage(56);
				weapon.setDamage(new Damage("D6"));
				weapon.setProbability(0);
				weapon.setSize(2, 3);
				weapon.setProperties(134283264L);
				weapon.setAttributes(Weapon.MELEE |
										Weapon.MEDIUM |
										Weapon.TWO_HANDED |
										Weapon.CONDUIT |
										Weapon.POLEARM);
				weapon.setBaseCost(50);
				tree.getRoot().addChild(weapon.toXMLTree().getRoot());

				weapon = new Weapon();
				weapon.setName("Draconic Staff");
				weapon.setImageIndex(46);
				weapon.setMainHandImage(57);
				weapon.setDamage(new Damage("D6"));
				weapon.setProbability(0);
				weapon.setSize(2, 3);
				weapon.setProperties(134283264L);
				weapon.setAttributes(Weapon.MELEE |
										Weapon.MEDIUM |
										Weapon.TWO_HANDED |
										Weapon.CONDUIT |
										Weapon.POLEARM);
				weapon.setBaseCost(50);
				tree.getRoot().addChild(weapon.toXMLTree().getRoot());

				weapon = new Weapon();
				weapon.setName("Infernal Staff");
				weapon.setImageIndex(48);
				weapon.setMainHandImage(58);
				weapon.setDamage(new Damage("D6"));
				weapon.setProbability(0);
				weapon.setSize(2, 3);
				weapon.setProperties(134283264L);
				weapon.setAttributes(Weapon.MELEE |
										Weapon.MEDIUM |
										Weapon.TWO_HANDED |
										Weapon.CONDUIT |
										Weapon.POLEARM);
				weapon.setBaseCost(50);
				tree.getRoot().addChild(weapon.toXMLTree().getRoot());

				weapon = new Weapon();
				weapon.setName("Arcane Staff");
				weapon.setImageIndex(50);
				weapon.setMainHandImage(59);
				weapon.setDamage(new Damage("D6"));
				weapon.setProbability(0);
				weapon.setSize(2, 3);
				weapon.setProperties(134283264L);
				weapon.setAttributes(Weapon.MELEE |
										Weapon.MEDIUM |
										Weapon.TWO_HANDED |
										Weapon.CONDUIT |
										Weapon.POLEARM);
				weapon.setBaseCost(50);
				tree.getRoot().addChild(weapon.toXMLTree().getRoot());

				weapon = new Weapon();
				weapon.setName("Bestial Staff");
				weapon.setImageIndex(52);
				weapon.setMainHandImage(60);
				weapon.setDamage(new Damage("D6"));
				weapon.setProbability(0);
				weapon.setSize(2, 3);
				weapon.setProperties(134283264L);
				weapon.setAttributes(Weapon.MELEE |
										Weapon.MEDIUM |
										Weapon.TWO_HANDED |
										Weapon.CONDUIT |
										Weapon.POLEARM);
				weapon.setBaseCost(50);
				tree.getRoot().addChild(weapon.toXMLTree().getRoot());

				weapon = new Weapon();
				weapon.setName("Abyssal Staff");
				weapon.setImageIndex(54);
				weapon.setMainHandImage(61);
				weapon.setDamage(new Damage("D6"));
				weapon.setProbability(0);
				weapon.setSize(2, 3);
				weapon.setProperties(134283264L);
				weapon.setAttributes(Weapon.MELEE |
										Weapon.MEDIUM |
										Weapon.TWO_HANDED |
										Weapon.CONDUIT |
										Weapon.POLEARM);
				weapon.setBaseCost(50);
				tree.getRoot().addChild(weapon.toXMLTree().getRoot());
			}

			weapon = new Weapon();
			weapon.setName("Fine Throwing Knife");
			weapon.setImageIndex(388);
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(0);
			weapon.setSize(1, 2);
			weapon.setProperties(33619968L);
			// THROWN with DURABLE gives 'Type: Thrown' followed by a 'Durable' specials line.
			weapon.setAttributes(Weapon.THROWN | Weapon.DURABLE);
			weapon.setBaseCost(15);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Fine Throwing Star");
			weapon.setImageIndex(512+256+1);
			weapon.setDamage(new Damage("D3"));
			weapon.setProbability(0);
			weapon.setSize(1, 1);
			weapon.setProperties(33619968L);
			weapon.setAttributes(Weapon.THROWN | Weapon.DURABLE);
			weapon.setBaseCost(30);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Gifin's Claw");
			weapon.setImageIndex(20);
			weapon.setMainHandImage(30);
			weapon.setOffhandImage(31);
			weapon.setDamage(new Damage("D6+1"));
			weapon.setProbability(0);
			weapon.setSize(1, 3);
			weapon.setProperties(8757776384L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.SMALL |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.DURABLE |
									Weapon.PIERCING);
			// Named entries store raw enchant masks as given. isEnchanted is true for any positive
			// value, and the Enchants getters above read single marks out of it.
			weapon.setEnchant(16778240L);
			weapon.setBaseCost(140);
			weapon.setMaxParryModifier(3);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Gareth's Axe");
			weapon.setImageIndex(22);
			weapon.setMainHandImage(32);
			weapon.setOffhandImage(33);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(1, 3);
			weapon.setProperties(167841792L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setEnchant(150994944L);
			weapon.setBaseCost(70);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Dawid's Hammer");
			// 4*4+8 evaluates to 24.
			weapon.setImageIndex(4*4+8);
			weapon.setMainHandImage(34);
			weapon.setOffhandImage(35);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(1, 3);
			weapon.setProperties(167841792L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setEnchant(134217736L);
			weapon.setBaseCost(140);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Royal Mace");
			weapon.setImageIndex(26);
			weapon.setMainHandImage(36);
			weapon.setOffhandImage(37);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(1, 3);
			weapon.setProperties(167841792L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.ONE_HANDED |
									Weapon.CONDUIT |
									Weapon.CRUSHING |
									Weapon.DURABLE);
			weapon.setEnchant(402653199L);
			weapon.setBaseCost(100);
			weapon.setMaxParryModifier(1);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Satyr's Sting");
			// 7*4 evaluates to 28.
			weapon.setImageIndex(7*4);
			weapon.setMainHandImage(70);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(1, 3);
			weapon.setProperties(134287360L);
			// USES_ARROWS makes this ranged weapon accept arrows in arrowsMatch.
			weapon.setAttributes(Weapon.RANGED |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.USES_ARROWS);
			weapon.setEnchant(134217729L);
			weapon.setBaseCost(140);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Logar's Blade");
			// 12*8 evaluates to 96.
			weapon.setImageIndex(12*8);
			weapon.setMainHandImage(71);
			weapon.setDamage(new Damage("2D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134287360L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.CRUSHING |
									Weapon.DURABLE |
									Weapon.SLASHING);
			weapon.setEnchant(134217736L);
			weapon.setBaseCost(140);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Altren's Kiss");
			weapon.setImageIndex(98);
			weapon.setMainHandImage(72);
			weapon.setDamage(new Damage("D6+D3"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134287360L);
			weapon.setAttributes(Weapon.RANGED |
									Weapon.LARGE |
									Weapon.TWO_HANDED |
									Weapon.DURABLE |
									Weapon.USES_BOLTS);
			weapon.setEnchant(134217729L);
			weapon.setBaseCost(140);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Staff of the Trickster");
			weapon.setImageIndex(56);
			weapon.setMainHandImage(62);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134287360L);
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.VIRULENT_ORB);
			weapon.setEnchant(335544324L);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Staff of the Archmage");
			weapon.setImageIndex(58);
			weapon.setMainHandImage(63);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134287360L);
			// FLAMING_ORB makes isSpellKnown(Spells.FLAMING_ORB) true for this staff.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.FLAMING_ORB);
			weapon.setEnchant(268435462L);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			weapon.setName("Staff of the Ice Queen");
			weapon.setImageIndex(60);
			weapon.setMainHandImage(64);
			weapon.setDamage(new Damage("D6"));
			weapon.setProbability(0);
			weapon.setSize(2, 3);
			weapon.setProperties(134287360L);
			// FROZEN_ORB makes getImbuedSpell return Spells.FROZEN_ORB.
			weapon.setAttributes(Weapon.MELEE |
									Weapon.MEDIUM |
									Weapon.TWO_HANDED |
									Weapon.CONDUIT |
									Weapon.POLEARM |
									Weapon.FROZEN_ORB);
			weapon.setEnchant(285212676L);
			weapon.setBaseCost(50);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			weapon = new Weapon();
			// getLocalizedName special-cases the name Death Star and skips enchant wording for it.
			// Renaming this entry would change how its name displays.
			weapon.setName("Death Star");
			weapon.setImageIndex(512+256+33);
			weapon.setDamage(new Damage("D3+1"));
			weapon.setProbability(0);
			weapon.setSize(1, 1);
			weapon.setProperties(33619968L);
			weapon.setAttributes(Weapon.THROWN | Weapon.DURABLE);
			weapon.setEnchant(4194304L);
			weapon.setBaseCost(30);
			tree.getRoot().addChild(weapon.toXMLTree().getRoot());

			// Torquemada is appended last, and only when THE_HOARD is set.
			if(Singletons.THE_HOARD)
			{
				weapon = new Weapon();
				weapon.setName("Torquemada");
				// 92+10 evaluates to 102.
				weapon.setImageIndex(92+10);
				weapon.setMainHandImage(74);
				weapon.setDamage(new Damage("2D3"));
				weapon.setProbability(0);
				weapon.setSize(2, 3);
				weapon.setProperties(134287360L);
				weapon.setAttributes(Weapon.RANGED |
										Weapon.LARGE |
										Weapon.TWO_HANDED |
										Weapon.SLOW |
										Weapon.USES_BOLTS);
				weapon.setBaseCost(40);
				tree.getRoot().addChild(weapon.toXMLTree().getRoot());
			}

			return tree;
		}

		/// <summary>
		/// The fist sets no attributes, so every flag test on it is false, and its images stay -1
		/// from the parameterless constructor.
		/// </summary>
		public static Weapon createFist()
		{
			Weapon fist = new Weapon();

			fist.setName("Fist");
			fist.setDamage(new Damage("1"));
			fist.setProperties(134225920L);

			return fist;
		}
		public static Weapon createStone()
		{
			Weapon stone = new Weapon();

			stone.setName("Stone");
			stone.setDamage(new Damage("D3+1"));
			stone.setProperties(134225920L);
			// Stone is the only shared natural weapon with no special flag besides Fist.
			stone.setAttributes(Weapon.MELEE | Weapon.SMALL);

			return stone;
		}
		public static Weapon createBarbedWhip()
		{
			Weapon barbedWhip = new Weapon();

			barbedWhip.setName("Barbed Whip");
			barbedWhip.setDamage(new Damage("D6"));
			barbedWhip.setProperties(134225920L);
			barbedWhip.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.POLEARM | Weapon.SERRATED);

			return barbedWhip;
		}
		public static Weapon createSerratedArm()
		{
			Weapon serratedArm = new Weapon();

			serratedArm.setName("Serrated Arm");
			serratedArm.setDamage(new Damage("D6"));
			serratedArm.setProperties(134225920L);
			serratedArm.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CONDUIT | Weapon.POLEARM | Weapon.SERRATED);

			return serratedArm;
		}
		public static Weapon createSerratedClaw()
		{
			Weapon serratedClaw = new Weapon();

			serratedClaw.setName("Serrated Claw");
			serratedClaw.setDamage(new Damage("D6"));
			serratedClaw.setProperties(134225920L);
			serratedClaw.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.SERRATED);

			return serratedClaw;
		}
		public static Weapon createMassiveClaw()
		{
			Weapon massiveClaw = new Weapon();

			massiveClaw.setName("Massive Claw");
			massiveClaw.setDamage(new Damage("D6"));
			massiveClaw.setProperties(134225920L);
			massiveClaw.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.SLASHING);

			return massiveClaw;
		}
		public static Weapon createCorrosiveBite()
		{
			Weapon corrosiveBite = new Weapon();

			corrosiveBite.setName("Corrosive Bite");
			corrosiveBite.setDamage(new Damage("D3", 2049));
			corrosiveBite.setProperties(134225920L);
			corrosiveBite.setAttributes(Weapon.MELEE | Weapon.SMALL | Weapon.CRUSHING);

			return corrosiveBite;
		}
		public static Weapon createFerociousBite()
		{
			Weapon ferociousBite = new Weapon();

			// getStaticWeapon matches on this exact string, so callers must pass 'Ferocius Bite'
			// spelled as written here.
			ferociousBite.setName("Ferocius Bite");
			ferociousBite.setDamage(new Damage("D6", 1));
			ferociousBite.setProperties(134225920L);
			ferociousBite.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CRUSHING);

			return ferociousBite;
		}
		public static Weapon createSpectralBite()
		{
			Weapon spectralBite = new Weapon();

			spectralBite.setName("Spectral Bite");
			spectralBite.setDamage(new Damage("D6", 64));
			spectralBite.setProperties(134225920L);
			spectralBite.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CRUSHING);

			return spectralBite;
		}
		public static Weapon createInfectiousBite()
		{
			Weapon infectiousBite = new Weapon();

			infectiousBite.setName("Infectious Bite");
			infectiousBite.setDamage(new Damage("D3+1", 33));
			infectiousBite.setProperties(134225920L);
			infectiousBite.setAttributes(Weapon.MELEE | Weapon.SMALL | Weapon.CRUSHING);

			return infectiousBite;
		}
		public static Weapon createVampiricBite()
		{
			Weapon vampiricBite = new Weapon();

			vampiricBite.setName("Vampiric Bite");
			vampiricBite.setDamage(new Damage("D3", 257));
			vampiricBite.setProperties(134225920L);
			vampiricBite.setAttributes(Weapon.MELEE | Weapon.SMALL | Weapon.FLAILING);

			return vampiricBite;
		}
		public static Weapon createVenomousBite()
		{
			Weapon venomousBite = new Weapon();

			venomousBite.setName("Venomous Bite");
			venomousBite.setDamage(new Damage("D3+1", 17));
			venomousBite.setProperties(134225920L);
			venomousBite.setAttributes(Weapon.MELEE | Weapon.SMALL | Weapon.CRUSHING);

			return venomousBite;
		}
		public static Weapon createViciousBite()
		{
			Weapon viciousBite = new Weapon();

			viciousBite.setName("Vicious Bite");
			viciousBite.setDamage(new Damage("D3+1", 1));
			viciousBite.setProperties(134225920L);
			viciousBite.setAttributes(Weapon.MELEE | Weapon.SMALL | Weapon.CRUSHING);

			return viciousBite;
		}
		public static Weapon createSkitteringBite()
		{
			Weapon skitteringBite = new Weapon();

			skitteringBite.setName("Skittering Bite");
			skitteringBite.setDamage(new Damage("1", 49));
			skitteringBite.setProperties(134225920L);
			skitteringBite.setAttributes(Weapon.MELEE | Weapon.SMALL | Weapon.PIERCING);

			return skitteringBite;
		}
		public static Weapon createFireBreath()
		{
			Weapon fireBreath = new Weapon();

			fireBreath.setName("Fire Breath");
			fireBreath.setDamage(new Damage("D6", 2));
			fireBreath.setProperties(134225920L);
			fireBreath.setAttributes(Weapon.MELEE | Weapon.SMALL);

			return fireBreath;
		}
		public static Weapon createFrostBreath()
		{
			Weapon frostBreath = new Weapon();

			frostBreath.setName("Frost Breath");
			frostBreath.setDamage(new Damage("D6", 4));
			frostBreath.setProperties(134225920L);
			frostBreath.setAttributes(Weapon.MELEE | Weapon.SMALL);

			return frostBreath;
		}
		public static Weapon createGhostlyTouch()
		{
			Weapon ghostlyTouch = new Weapon();

			ghostlyTouch.setName("Ghostly Touch");
			ghostlyTouch.setDamage(new Damage("D6", 64));
			ghostlyTouch.setProperties(134225920L);
			ghostlyTouch.setAttributes(Weapon.MELEE | Weapon.SMALL | Weapon.CONDUIT);

			return ghostlyTouch;
		}
		public static Weapon createGiantTentacle()
		{
			Weapon giantTentacle = new Weapon();

			giantTentacle.setName("Giant Tentacle");
			giantTentacle.setDamage(new Damage("D6"));
			giantTentacle.setProperties(134225920L);
			giantTentacle.setAttributes(Weapon.MELEE |
										Weapon.LARGE |
										Weapon.CRUSHING |
										Weapon.SERRATED);
			// Giant Tentacle is the only natural weapon with an enchant mask, so isEnchanted is
			// true for it.
			giantTentacle.setEnchant(512L);

			return giantTentacle;
		}
		public static Weapon createVenomousBranch()
		{
			Weapon venomousBranch = new Weapon();

			venomousBranch.setName("Venomous Branch");
			venomousBranch.setDamage(new Damage("D6", 16));
			venomousBranch.setProperties(134225920L);
			venomousBranch.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CRUSHING);

			return venomousBranch;
		}
		public static Weapon createVirulentFist()
		{
			Weapon virulentFist = new Weapon();

			virulentFist.setName("Virulent Fist");
			virulentFist.setDamage(new Damage("D6", 32));
			virulentFist.setProperties(134225920L);
			virulentFist.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CRUSHING);

			return virulentFist;
		}
		public static Weapon createElectricFist()
		{
			Weapon electricFist = new Weapon();

			electricFist.setName("Electric Fist");
			electricFist.setDamage(new Damage("D6", 8));
			electricFist.setProperties(134225920L);
			electricFist.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CRUSHING);

			return electricFist;
		}
		public static Weapon createFlamingFist()
		{
			Weapon flamingFist = new Weapon();

			flamingFist.setName("Flaming Fist");
			flamingFist.setDamage(new Damage("D6", 2));
			flamingFist.setProperties(134225920L);
			flamingFist.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CRUSHING);

			return flamingFist;
		}
		public static Weapon createFrozenFist()
		{
			Weapon frozenFist = new Weapon();

			frozenFist.setName("Frozen Fist");
			frozenFist.setDamage(new Damage("D6", 4));
			frozenFist.setProperties(134225920L);
			frozenFist.setAttributes(Weapon.MELEE | Weapon.MEDIUM | Weapon.CRUSHING);

			return frozenFist;
		}

		/// <summary>
		/// Linear search that compares the name with each shared natural weapon's getName(). The
		/// first match returns the shared instance itself, not a copy. A null or unknown name
		/// returns null, and so does 'Fist', because FIST is not among the candidates.
		/// </summary>
		public static Weapon getStaticWeapon(string name)
		{
			if(name != null)
			{
				// String CompareTo uses the current culture's ordering, and a result of 0 is taken
				// as a match.
				if(name.CompareTo(Weapon.STONE.getName()) == 0)
				{
					return Weapon.STONE;
				}
				if(name.CompareTo(Weapon.BARBED_WHIP.getName()) == 0)
				{
					return Weapon.BARBED_WHIP;
				}
				if(name.CompareTo(Weapon.SERRATED_ARM.getName()) == 0)
				{
					return Weapon.SERRATED_ARM;
				}
				if(name.CompareTo(Weapon.SERRATED_CLAW.getName()) == 0)
				{
					return Weapon.SERRATED_CLAW;
				}
				if(name.CompareTo(Weapon.MASSIVE_CLAW.getName()) == 0)
				{
					return Weapon.MASSIVE_CLAW;
				}
				if(name.CompareTo(Weapon.CORROSIVE_BITE.getName()) == 0)
				{
					return Weapon.CORROSIVE_BITE;
				}
				if(name.CompareTo(Weapon.FEROCIOUS_BITE.getName()) == 0)
				{
					return Weapon.FEROCIOUS_BITE;
				}
				if(name.CompareTo(Weapon.SPECTRAL_BITE.getName()) == 0)
				{
					return Weapon.SPECTRAL_BITE;
				}
				if(name.CompareTo(Weapon.INFECTIOUS_BITE.getName()) == 0)
				{
					return Weapon.INFECTIOUS_BITE;
				}
				if(name.CompareTo(Weapon.VAMPIRIC_BITE.getName()) == 0)
				{
					return Weapon.VAMPIRIC_BITE;
				}
				if(name.CompareTo(Weapon.VENOMOUS_BITE.getName()) == 0)
				{
					return Weapon.VENOMOUS_BITE;
				}
				if(name.CompareTo(Weapon.VICIOUS_BITE.getName()) == 0)
				{
					return Weapon.VICIOUS_BITE;
				}
				if(name.CompareTo(Weapon.SKITTERING_BITE.getName()) == 0)
				{
					return Weapon.SKITTERING_BITE;
				}
				if(name.CompareTo(Weapon.FIRE_BREATH.getName()) == 0)
				{
					return Weapon.FIRE_BREATH;
				}
				if(name.CompareTo(Weapon.FROST_BREATH.getName()) == 0)
				{
					return Weapon.FROST_BREATH;
				}
				if(name.CompareTo(Weapon.GHOSTLY_TOUCH.getName()) == 0)
				{
					return Weapon.GHOSTLY_TOUCH;
				}
				if(name.CompareTo(Weapon.GIANT_TENTACLE.getName()) == 0)
				{
					return Weapon.GIANT_TENTACLE;
				}
				if(name.CompareTo(Weapon.VENOMOUS_BRANCH.getName()) == 0)
				{
					return Weapon.VENOMOUS_BRANCH;
				}
				if(name.CompareTo(Weapon.VIRULENT_FIST.getName()) == 0)
				{
					return Weapon.VIRULENT_FIST;
				}
				if(name.CompareTo(Weapon.ELECTRIC_FIST.getName()) == 0)
				{
					return Weapon.ELECTRIC_FIST;
				}
				if(name.CompareTo(Weapon.FLAMING_FIST.getName()) == 0)
				{
					return Weapon.FLAMING_FIST;
				}
				if(name.CompareTo(Weapon.FROZEN_FIST.getName()) == 0)
				{
					return Weapon.FROZEN_FIST;
				}
			}

			return null;
		}
	}
}
