/*
 * Defines the abstract base for every game item: position, size, cost, image index and one 64-bit
 * property word whose low two nibbles hold a subtype and subdata and whose higher bits are flags.
 * createItemLists must run first, because it fills the ITEMS table of per-category XML definition
 * lists that isSubClass and the factories index. Factories pick a definition by name, by attribute
 * or by weighted random draw. They build the concrete subclass through createSubClass and then
 * apply random quality, merchant or enchantment rules. toXMLTree and fromXMLNode move the fields
 * to and from XML under the element names in NAMES, and the pricing helpers combine flags, type
 * and the player's charisma.
 */
using System;
using Jaldalin.XML;
using Jaldalin.Utils;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items
{
	public abstract class Item : Extensible
	{
		/// <summary>
		/// Indexed by (int)ItemType, so the order of these names must follow the enum; toXMLTree
		/// writes these as element names and createSubClass dispatches on them when reading back.
		/// </summary>
		private static String[] NAMES = { "armour", "weapon", "shield", "arrow", "amulet", "ring", "scroll", "potion", "wand", "tome", "tool", "food", "coin", "rune", "charm", "addon" };

		/// <summary>
		/// Pairs a category with its definition tree and the category's weight, which
		/// createRandomItem() uses to choose a category before choosing an item inside it.
		/// </summary>
		private struct ItemList
		{
			public ItemType type;
			public XMLTree data;
			public int probability;

			public ItemList(ItemType type, XMLTree data)
			{
				this.type = type;
				this.data = data;
				// The category weight comes from the root element of the definition tree, so data
				// has to be present when this constructor runs.
				this.probability = (data.getRoot().getIntAttribute("probability"));
			}
		}

		/// <summary>
		/// One entry per ItemType at index (int)type; stays null until createItemLists runs, and
		/// every static factory dereferences it.
		/// </summary>
		private static ItemList[] ITEMS;

		public static void createItemLists()
		{
			// Sixteen slots, one per NAMES entry; each list is stored at its own type's index, so
			// ITEMS[(int)type] and NAMES[(int)type] refer to the same category.
			ITEMS = new ItemList[16];
			ITEMS[(int)ItemType.Armour] = new ItemList(ItemType.Armour, Armour.createArmourList());
			ITEMS[(int)ItemType.Weapon] = new ItemList(ItemType.Weapon, Weapon.createWeaponList());
			ITEMS[(int)ItemType.Shield] = new ItemList(ItemType.Shield, Shield.createShieldList());
			ITEMS[(int)ItemType.Arrow]  = new ItemList(ItemType.Arrow,  Arrow.createArrowList());
			ITEMS[(int)ItemType.Amulet] = new ItemList(ItemType.Amulet, Amulet.createAmuletList());
			ITEMS[(int)ItemType.Ring]   = new ItemList(ItemType.Ring,   Ring.createRingList());
			ITEMS[(int)ItemType.Scroll] = new ItemList(ItemType.Scroll, Scroll.createScrollList());
			ITEMS[(int)ItemType.Potion] = new ItemList(ItemType.Potion, Potion.createPotionList());
			ITEMS[(int)ItemType.Wand]   = new ItemList(ItemType.Wand,   Wand.createWandList());
			ITEMS[(int)ItemType.Tome]   = new ItemList(ItemType.Tome,   Tome.createTomeList());
			ITEMS[(int)ItemType.Tool]   = new ItemList(ItemType.Tool,   Tool.createToolList());
			ITEMS[(int)ItemType.Food]   = new ItemList(ItemType.Food,   Food.createFoodList());
			ITEMS[(int)ItemType.Coin]   = new ItemList(ItemType.Coin,   Coin.createCoinList());
			ITEMS[(int)ItemType.Rune]   = new ItemList(ItemType.Rune,   Rune.createRuneList());
			ITEMS[(int)ItemType.Charm]  = new ItemList(ItemType.Charm,  Charm.createCharmList());
			ITEMS[(int)ItemType.Addon]  = new ItemList(ItemType.Addon,  Addon.createAddonList());
		}

		private ItemType type;
		private String id;
		private String name;
		private String desc;
		/// <summary>
		/// Stored and serialized like the other strings; "null" text from XML is turned back into a
		/// null reference by setOwner.
		/// </summary>
		private String owner;
		private int x;
		private int y;
		/// <summary>
		/// tx/ty are a second coordinate pair kept apart from x/y and saved alongside them in XML.
		/// </summary>
		private int tx;
		private int ty;
		private int width;
		private int height;
		/// <summary>
		/// Per-unit value: for Stackable items getBaseCost multiplies it by the item count.
		/// </summary>
		private int baseCost;
		/// <summary>
		/// Bits 0-3 hold the subtype, bits 4-7 the subdata, and the higher bits the flags declared
		/// below; all flag getters and setters read and write this one word.
		/// </summary>
		private long properties;
		private int probability;
		/// <summary>
		/// Loaded from XML, but createSubClass overwrites it for amulets, rings, potions, scrolls,
		/// wands and tomes.
		/// </summary>
		private int imageIndex;

		protected const int PROPERTIES = 48;
		// Register 3: % bytes[0]
		public const long SUB_TYPE_1 = 0x1;
		public const long SUB_TYPE_2 = 0x2;
		public const long SUB_TYPE_3 = 0x4;
		public const long SUB_TYPE_4 = 0x8;
		public const long SUB_DATA_1 = 0x10;
		public const long SUB_DATA_2 = 0x20;
		public const long SUB_DATA_3 = 0x40;
		public const long SUB_DATA_4 = 0x80;
		// Register 2: % bytes[1]
		public const long CURSED = 0x100;
		public const long BLESSED = 0x200;
		public const long DAMAGED = 0x400;
		public const long BROKEN = 0x800;
		public const long UNIQUE = 0x1000;
		public const long STATIC = 0x2000;
		public const long INSPECTED = 0x4000;
		public const long IDENTIFIED = 0x8000;
		// Register 1: % bytes[2]
		public const long DAMAGABLE = 0x10000;
		public const long UNBREAKABLE = 0x20000;
		public const long BURNABLE = 0x40000;
		public const long FREEZABLE = 0x80000;
		public const long SHOCKABLE = 0x100000;
		public const long DECURSABLE = 0x200000;
		public const long DISPELLABLE = 0x400000;
		public const long FRAGILE = 0x800000;
		// Generic properties:
		public const long SHOOTABLE = 0x1000000;
		public const long THROWABLE = 0x2000000;
		public const long STACKABLE = 0x4000000;
		public const long WIELDABLE = 0x8000000;
		public const long WEARABLE = 0x10000000;
		public const long READABLE = 0x20000000;
		public const long EATABLE = 0x40000000;
		public const long DRINKABLE = 0x80000000;
		// Custom properties:
		public const long TRADABLE = 0x100000000;
		public const long OFFHAND1 = 0x200000000;

		/// <summary>
		/// The parts are disjoint bits, so adding equals OR-ing: SUB_TYPE_MASK is 0xF and
		/// SUB_DATA_MASK is 0xF0.
		/// </summary>
		public const long SUB_TYPE_MASK = SUB_TYPE_1 + SUB_TYPE_2 + SUB_TYPE_3 + SUB_TYPE_4;
		public const long SUB_DATA_MASK = SUB_DATA_1 + SUB_DATA_2 + SUB_DATA_3 + SUB_DATA_4;

		/// <summary>
		/// Sets only the type; id and strings stay null and numbers stay zero until setters or
		/// fromXMLNode fill them.
		/// </summary>
		public Item(ItemType type)
		{
			this.type = type;
		}

		/// <summary>
		/// The copy gets a fresh unique id instead of the source's, so the two items stay distinct;
		/// every other field, including the whole property word, is copied.
		/// </summary>
		public Item(Item item)
		{
			this.id = Identifier.createUniqueID();
			this.type = item.type;
			if (item.name != null)
				this.name = String.Copy(item.name);
			if (item.desc != null)
				this.desc = String.Copy(item.desc);
			if (item.owner != null)
				this.owner = String.Copy(item.owner);
			this.x = item.x;
			this.y = item.y;
			this.tx = item.tx;
			this.ty = item.ty;
			this.width = item.width;
			this.height = item.height;
			this.baseCost = item.baseCost;
			this.properties = item.properties;
			this.probability = item.probability;
			this.imageIndex = item.imageIndex;
		}

		/// <summary>
		/// Everything is read through fromXMLNode; because it is virtual, a subclass override runs
		/// here, before the subclass's own constructor body.
		/// </summary>
		public Item(XMLNode node)
		{
			fromXMLNode(node);
		}

		public override String ToString()
		{
			return name;
		}

		/// <summary>
		/// Attribute names here must match those read in fromXMLNode, and the element name comes
		/// from NAMES[type], so createSubClass can rebuild the right subclass.
		/// </summary>
		public virtual XMLTree toXMLTree()
		{
			return new XMLTree(
				"<" + NAMES[(int)type] +
				XMLAttribute.toString("id", id) + XMLAttribute.toString("name", name) + XMLAttribute.toString("desc", desc) + XMLAttribute.toString("owner", owner) +
				XMLAttribute.toString("x", x) + XMLAttribute.toString("y", y) + XMLAttribute.toString("tx", tx) + XMLAttribute.toString("ty", ty) +
				XMLAttribute.toString("width", width) + XMLAttribute.toString("height", height) + XMLAttribute.toString("basecost", baseCost) +
				XMLAttribute.toString("properties", properties) + XMLAttribute.toString("probability", probability) + XMLAttribute.toString("imageindex", imageIndex) + "/>\n"
			);
		}

		/// <summary>
		/// A null node changes nothing. Otherwise id is always assigned (a new one when missing),
		/// the text fields become null when absent or "null", and each numeric field keeps its
		/// current value when its attribute is missing.
		/// </summary>
		public virtual void fromXMLNode(XMLNode node)
		{
			if (node != null)
			{
				setID(node.getAttribute("id"));
				setName(node.getAttribute("name"));
				setDesc(node.getAttribute("desc"));
				setOwner(node.getAttribute("owner"));
				if(node.getAttribute("x") != null) x = node.getIntAttribute("x");
				if(node.getAttribute("y") != null) y = node.getIntAttribute("y");
				if(node.getAttribute("tx") != null) tx = node.getIntAttribute("tx");
				if(node.getAttribute("ty") != null) ty = node.getIntAttribute("ty");
				if(node.getAttribute("width") != null) width = node.getIntAttribute("width");
				if(node.getAttribute("height") != null) height = node.getIntAttribute("height");
				if(node.getAttribute("basecost") != null) baseCost = node.getIntAttribute("basecost");
				if(node.getAttribute("properties") != null) properties = node.getLongAttribute("properties");
				if(node.getAttribute("probability") != null) probability = node.getIntAttribute("probability");
				if(node.getAttribute("imageindex") != null) imageIndex = node.getIntAttribute("imageindex");
			}
		}

		public abstract String getLocalizedName();

		public String getID()
		{
			return id;
		}

		/// <summary>
		/// Items with equal name, width, height and image index get the same key, for example
		/// "stackid[Arrow,1,1,12]"; id and flag bits are not part of it.
		/// </summary>
		public String getStackID()
		{
			return "stackid[" + name + "," + width + "," + height + "," + imageIndex + "]";
		}

		public String getName()
		{
			return name;
		}

		public ItemType getType()
		{
			return type;
		}

		/// <summary>
		/// The first character is kept as it is and the rest is lowercased, so "LONG SWORD" becomes
		/// "Long sword". Unique items and one-character names come back unchanged, and a null
		/// localized name is passed through.
		/// </summary>
		public String getUpperCaseName()
		{
			String temp = getLocalizedName();
			if (temp != null && temp.Length > 1 && !isUnique())
				return temp[0].ToString() + temp.Substring(1).ToLower();
			else
				return temp;
		}

		public String getLowerCaseName()
		{
			String temp = getLocalizedName();
			if (temp != null && temp.Length > 0 && !isUnique())
				return temp.ToLower();
			else
				return temp;
		}

		/// <summary>
		/// The article comes from localization. When it is empty no space is added, so the result
		/// is just the name. Unique names keep their capitalization, and other names are
		/// lowercased.
		/// </summary>
		public virtual String getTheName(bool uppercase)
		{
			String temp = getLocalizedName();
			if (temp != null && temp.Length > 0)
			{
				// Picks the capitalized or lowercase article key according to the uppercase
				// argument.
				String grammar = uppercase ? Localization.getString(StrCat.Grammar, "The") : Localization.getString(StrCat.Grammar, "the");
				if (grammar.Length > 0)
					grammar += " ";
				if (isUnique())
					return grammar + temp;
				else
					return grammar + temp.ToLower();
			}
			else
				return temp;
		}

		/// <summary>
		/// Unique items take the definite article. A stack of more than one gets the bare lowercase
		/// name with no article, and anything else gets "a" or "an" from localization.
		/// </summary>
		public virtual String getPrefixedName(bool uppercase)
		{
			if (isUnique())
				return getTheName(uppercase);
			else
			{
				String temp = getLocalizedName();
				if (temp != null && temp.Length > 0)
				{
					// The STACKABLE flag is checked before the cast, and the cast also requires
					// the object to implement Stackable.
					if (isStackable() && ((Stackable)this).getItemCount() > 1)
						return temp.ToLower();
					else
					{
						// Only uppercase vowels are listed, so "an" is chosen only when the
						// localized name starts with a capital vowel: "Apple" gives "an apple".
						char[] list = { 'A', 'E', 'I', 'O', 'U' };
						String grammar = uppercase ? Localization.getString(StrCat.Grammar, "A") : Localization.getString(StrCat.Grammar, "a");
						for (int i = 0; i < list.Length; i++)
						{
							if (temp[0] == list[i])
							{
								grammar = uppercase ? Localization.getString(StrCat.Grammar, "An") : Localization.getString(StrCat.Grammar, "an");
								break;
							}
						}
						if (grammar.Length > 0)
							return grammar + " " + temp.ToLower();
						else
							return temp.ToLower();
					}
				}
				else
					return temp;
			}
		}

		public virtual String getDesc()
		{
			return desc;
		}

		public String getOwner()
		{
			return owner;
		}

		public int getX()
		{
			return x;
		}

		public int getY()
		{
			return y;
		}

		public Location getLocation()
		{
			return new Location(x, y);
		}

		public int getTempX()
		{
			return tx;
		}

		public int getTempY()
		{
			return ty;
		}

		public int getWidth()
		{
			return width;
		}

		public int getHeight()
		{
			return height;
		}

		/// <summary>
		/// For stackables the cost scales with the count: 12 items at baseCost 2 give 24.
		/// </summary>
		public virtual int getBaseCost()
		{
			if (this is Stackable)
				return ((Stackable)this).getItemCount() * baseCost;
			else
				return baseCost;
		}

		/// <summary>
		/// Builds one multiplicative factor and applies it to getBaseCost, truncating toward zero.
		/// Example: a non-tradable, unidentified item with charisma modifier +2 and nothing else
		/// gets 0.3 × 1.4 × 0.5 = 0.21, so baseCost 100 yields 21.
		/// </summary>
		public int getTradeCost()
		{
			// Coins do not follow that rule:
			if (this is Coin)
				return 0;

			double factor = 1;

			// Charisma:
			if (!isTradable())
			{
				// The 0.3 factor and the charisma scaling apply only when TRADABLE is clear;
				// applyMerchantProperties sets that flag on shop stock, so those items start at
				// factor 1.
				factor *= 0.3;

				// With no player present the charisma step is skipped and only the 0.3 factor
				// stays.
				if (Singletons.player != null)
				{
					int mod = Singletons.player.getCharismaModifier();
					switch (mod)
					{
						case  0: break;
						case -5: factor *= 0.5; break;
						case -4: factor *= 0.6; break;
						case -3: factor *= 0.7; break;
						case -2: factor *= 0.8; break;
						case -1: factor *= 0.9; break;
						case  1: factor *= 1.2; break;
						case  2: factor *= 1.4; break;
						case  3: factor *= 1.6; break;
						case  4: factor *= 1.8; break;
						// The default case covers modifiers of 5 and above, and also any value
						// below -5, with a factor of 2.0.
						default: factor *= 2.0; break;
					}
				}
			}

			// Identified status:
			if (!isIdentified())
				factor *= 0.5;

			// Enchantment:
			if (this is Enchantable)
			{
				// Each enchant multiplies by 1.6, so two enchants give 1.6 × 1.6 = 2.56.
				int count = Enchants.getEnchantCount(((Enchantable)this).getEnchant());
				for (int i = 0; i < count; i++)
					factor *= 1.6;
			}

			// Properties:
			if (isUnbreakable())
				factor *= 2.0;
			// Blessed takes precedence; a blessed item is never also reduced here for being
			// cursed.
			if (isBlessed())
				factor *= 1.5;
			else if (isCursed())
				factor *= 0.5;
			// The damage penalty applies only to weapons, armour, shields, and amulets whose
			// effect has a nonzero imbued spell.
			if (isDamaged() && (this is Weapon || this is Armour || this is Shield || (this is Amulet && Amulets.getImbuedSpell(((Amulet)this).getEffect()) != 0)))
				factor *= 0.5;

			return (int)(getBaseCost() * factor);
		}

		/// <summary>
		/// The broken case is checked first, so a broken item costs its full base cost even if it
		/// is also damaged. Damaged costs use integer division: for base 50, a weapon costs 25,
		/// armour 20 and a shield 30. Every other case costs 0.
		/// </summary>
		public int getRepairCost()
		{
			if (isBroken())
				return getBaseCost();
			else
			{
				if (isDamaged())
				{
					if (this is Weapon)
						return getBaseCost() / 2;
					else if (this is Armour)
						return 2 * getBaseCost() / 5;
					else if (this is Shield)
						return 3 * getBaseCost() / 5;
				}
			}
			return 0;
		}

		/// <summary>
		/// A flat 20 for unidentified items that are not Stackable; everything else costs nothing.
		/// </summary>
		public int getIdentifyCost()
		{
			if (!isIdentified() && !(this is Stackable))
				return 20;
			return 0;
		}

		/// <summary>
		/// Shirt or hood armour dereferences Singletons.player, so a player must exist for that
		/// case. The price drops from 100 to 80 once that heritage achievement is completed.
		/// </summary>
		public int getEnchantCost()
		{
			if (this is Enchantable)
			{
				if (this is Armour && ((Armour)this).isShirtOrHood() && !Singletons.player.isShirtEnchantable())
					return 0;
				else if (Achievements.isCompleted(Heritage.ENCHANT_KNOWLEDGE, false))
					return 80;
				else
					return 100;
			}
			return 0;
		}

		public long getProperties()
		{
			return properties;
		}

		/// <summary>
		/// Returns true when any bit of the given mask is set, so a multi-bit mask tests "any of",
		/// not "all of".
		/// </summary>
		public bool getProperty(long property)
		{
			return (properties & property) > 0;
		}

		public int getSubType()
		{
			return (int)(properties & SUB_TYPE_MASK);
		}

		/// <summary>
		/// The subdata is shifted down by 4 to give a value from 0 to 15, matching setSubData.
		/// </summary>
		public int getSubData()
		{
			return (int)((properties & SUB_DATA_MASK) >> 4);
		}

		/// <summary>
		/// These flag getters are virtual so subclasses can override how a flag is read; the base
		/// versions only test the bit in properties.
		/// </summary>
		public virtual bool isCursed()
		{
			return (properties & CURSED) > 0;
		}

		public virtual bool isBlessed()
		{
			return (properties & BLESSED) > 0;
		}

		public virtual bool isDamaged()
		{
			return (properties & DAMAGED) > 0;
		}

		public virtual bool isBroken()
		{
			return (properties & BROKEN) > 0;
		}

		public virtual bool isUnique()
		{
			return (properties & UNIQUE) > 0;
		}

		public virtual bool isStatic()
		{
			return (properties & STATIC) > 0;
		}

		public virtual bool isInspected()
		{
			return (properties & INSPECTED) > 0;
		}

		public virtual bool isIdentified()
		{
			return (properties & IDENTIFIED) > 0;
		}

		public virtual bool isDamagable()
		{
			return (properties & DAMAGABLE) > 0;
		}

		public virtual bool isUnbreakable()
		{
			return (properties & UNBREAKABLE) > 0;
		}

		public virtual bool isBurnable()
		{
			return (properties & BURNABLE) > 0;
		}

		public virtual bool isFreezable()
		{
			return (properties & FREEZABLE) > 0;
		}

		public virtual bool isShockable()
		{
			return (properties & SHOCKABLE) > 0;
		}

		public virtual bool isDecursable()
		{
			return (properties & DECURSABLE) > 0;
		}

		public virtual bool isDispellable()
		{
			return (properties & DISPELLABLE) > 0;
		}

		public virtual bool isFragile()
		{
			return (properties & FRAGILE) > 0;
		}

		public virtual bool isThrowable()
		{
			return (properties & THROWABLE) > 0;
		}

		public virtual bool isStackable()
		{
			return (properties & STACKABLE) > 0;
		}

		public virtual bool isWieldable()
		{
			return (properties & WIELDABLE) > 0;
		}

		public virtual bool isWearable()
		{
			return (properties & WEARABLE) > 0;
		}

		public virtual bool isReadable()
		{
			return (properties & READABLE) > 0;
		}

		public virtual bool isEatable()
		{
			return (properties & EATABLE) > 0;
		}

		public virtual bool isDrinkable()
		{
			return (properties & DRINKABLE) > 0;
		}

		public virtual bool isTradable()
		{
			return (properties & TRADABLE) > 0;
		}

		public virtual bool isOffhand1()
		{
			return (properties & OFFHAND1) > 0;
		}

		public int getProbability()
		{
			return probability;
		}

		public int getImageIndex()
		{
			return imageIndex;
		}

		public virtual long getImbuedSpell()
		{
			return 0;
		}

		/// <summary>
		/// A ring counts when its effect word has the bit whose value equals IDENTIFIED (0x8000).
		/// Blessing is withheld from such rings in setRandomQuality and the enchant tables.
		/// </summary>
		public bool isRingOfOutcasts()
		{
			return this is Ring && (((Ring)this).getEffect() & Item.IDENTIFIED) > 0;
		}

		/// <summary>
		/// A null or literal "null" id generates a fresh unique id; createSubClass calls
		/// setID(null) for exactly that purpose.
		/// </summary>
		private void setID(String id)
		{
			if (id != null && id.CompareTo("null") != 0)
				this.id = id;
			else
				this.id = Identifier.createUniqueID();
		}

		/// <summary>
		/// The literal text "null" is treated like a missing value and stored as null.
		/// </summary>
		public void setName(String name)
		{
			if (name != null && name.CompareTo("null") != 0)
				this.name = name;
			else
				this.name = null;
		}

		public void setDesc(String desc)
		{
			if (desc != null && desc.CompareTo("null") != 0)
				this.desc = desc;
			else
				this.desc = null;
		}

		public void setOwner(String owner)
		{
			if (owner != null && owner.CompareTo("null") != 0)
				this.owner = owner;
			else
				this.owner = null;
		}

		public void setLocation(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public void setTempLocation(int tx, int ty)
		{
			this.tx = tx;
			this.ty = ty;
		}

		public void setSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public void setWidth(int width)
		{
			this.width = width;
		}

		public void setHeight(int height)
		{
			this.height = height;
		}

		public void setBaseCost(int baseCost)
		{
			this.baseCost = baseCost;
		}

		public void setProperties(long properties)
		{
			this.properties = properties;
		}

		/// <summary>
		/// Changes nothing when BitDefines.getBit gives a negative result for the mask; otherwise
		/// it ORs the mask in or clears it.
		/// </summary>
		public void setProperty(long property, bool state)
		{
			if (BitDefines.getBit(property) >= 0)
			{
				if (state)
					properties |= property;
				else
					properties &= ~property;
			}
		}

		/// <summary>
		/// Clamps to 0..15 (20 becomes 15, -3 becomes 0), then clears the low nibble before OR-ing,
		/// so the old subtype bits cannot mix with the new ones.
		/// </summary>
		public virtual void setSubType(int subtype)
		{
			if (subtype < 0)
				subtype = 0;
			if (subtype > 0xF)
				subtype = 0xF;
			properties &= ~(Item.SUB_TYPE_1 + Item.SUB_TYPE_2 + Item.SUB_TYPE_3 + Item.SUB_TYPE_4);
			properties |= subtype;
		}

		/// <summary>
		/// Same clamping as setSubData's sibling; the value lands in bits 4-7, so 5 becomes 0x50.
		/// </summary>
		public virtual void setSubData(int subdata)
		{
			if (subdata < 0)
				subdata = 0;
			if (subdata > 0xF)
				subdata = 0xF;
			properties &= ~(Item.SUB_DATA_1 + Item.SUB_DATA_2 + Item.SUB_DATA_3 + Item.SUB_DATA_4);
			properties |= ((long)subdata) << 4;
		}

		/// <summary>
		/// An unbreakable item refuses to become cursed but can still be uncursed.
		/// </summary>
		public virtual void setCursed(bool state)
		{
			if (isUnbreakable() && state)
				return;
			if (state)
				properties |= Item.CURSED;
			else
				properties &= ~Item.CURSED;
		}

		public virtual void setBlessed(bool state)
		{
			// An unbreakable item cannot lose its blessing; setting it blessed always succeeds.
			if (isUnbreakable() && !state)
				return;
			if (state)
				properties |= Item.BLESSED;
			else
				properties &= ~Item.BLESSED;
		}

		/// <summary>
		/// Like setCursed, this blocks only the damaging direction on unbreakable items.
		/// </summary>
		public virtual void setDamaged(bool state)
		{
			if (isUnbreakable() && state)
				return;
			if (state)
				properties |= Item.DAMAGED;
			else
				properties &= ~Item.DAMAGED;
		}

		public virtual void setBroken(bool state)
		{
			if (isUnbreakable() && state)
				return;
			if (state)
				properties |= Item.BROKEN;
			else
				properties &= ~Item.BROKEN;
		}

		public virtual void setUnique(bool state)
		{
			if (state)
				properties |= Item.UNIQUE;
			else
				properties &= ~Item.UNIQUE;
		}

		public virtual void setStatic(bool state)
		{
			if (state)
				properties |= Item.STATIC;
			else
				properties &= ~Item.STATIC;
		}

		public virtual void setInspected(bool state)
		{
			if (state)
				properties |= Item.INSPECTED;
			else
				properties &= ~Item.INSPECTED;
		}

		public virtual void setIdentified(bool state)
		{
			if(state)
				properties |= Item.IDENTIFIED;
			else
				properties &= ~Item.IDENTIFIED;
		}

		public virtual void setDamagable(bool state)
		{
			if (state)
				properties |= Item.DAMAGABLE;
			else
				properties &= ~Item.DAMAGABLE;
		}

		/// <summary>
		/// Turning this on clears curse, damage and breakage and sets blessed, which keeps the
		/// state consistent with the guards in the setters above. Turning it off clears only
		/// UNBREAKABLE and leaves the blessing in place.
		/// </summary>
		public virtual void setUnbreakable(bool state)
		{
			if (state)
			{
				properties &= ~Item.CURSED;
				properties &= ~Item.DAMAGED;
				properties &= ~Item.BROKEN;
				properties |= Item.BLESSED;
				properties |= Item.UNBREAKABLE;
			}
			else
				properties &= ~Item.UNBREAKABLE;
		}

		public virtual void setBurnable(bool state)
		{
			if (state)
				properties |= Item.BURNABLE;
			else
				properties &= ~Item.BURNABLE;
		}

		public virtual void setFreezable(bool state)
		{
			if (state)
				properties |= Item.FREEZABLE;
			else
				properties &= ~Item.FREEZABLE;
		}

		public virtual void setShockable(bool state)
		{
			if (state)
				properties |= Item.SHOCKABLE;
			else
				properties &= ~Item.SHOCKABLE;
		}

		public virtual void setDecursable(bool state)
		{
			if (state)
				properties |= DECURSABLE;
			else
				properties &= ~Item.DECURSABLE;
		}

		public virtual void setDispellable(bool state)
		{
			if (state)
				properties |= DISPELLABLE;
			else
				properties &= ~DISPELLABLE;
		}

		public virtual void setFragile(bool state)
		{
			if (state)
				properties |= FRAGILE;
			else
				properties &= ~FRAGILE;
		}

		public virtual void setThrowable(bool state)
		{
			if (state)
				properties |= Item.THROWABLE;
			else
				properties &= ~Item.THROWABLE;
		}

		public virtual void setStackable(bool state)
		{
			if (state)
				properties |= Item.STACKABLE;
			else
				properties &= ~Item.STACKABLE;
		}

		public virtual void setWieldable(bool state)
		{
			if (state)
				properties |= Item.WIELDABLE;
			else
				properties &= ~Item.WIELDABLE;
		}

		public virtual void setWearable(bool state)
		{
			if (state)
				properties |= Item.WEARABLE;
			else
				properties &= ~Item.WEARABLE;
		}

		public virtual void setReadable(bool state)
		{
			if (state)
				properties |= Item.READABLE;
			else
				properties &= ~Item.READABLE;
		}

		public void setEatable(bool state)
		{
			if (state)
				properties |= Item.EATABLE;
			else
				properties &= ~Item.EATABLE;
		}

		public virtual void setDrinkable(bool state)
		{
			if (state)
				properties |= Item.DRINKABLE;
			else
				properties &= ~Item.DRINKABLE;
		}

		public virtual void setTradable(bool state)
		{
			if (state)
				properties |= Item.TRADABLE;
			else
				properties &= ~Item.TRADABLE;
		}

		public virtual void setOffhand1(bool state)
		{
			if (state)
				properties |= OFFHAND1;
			else
				properties &= ~OFFHAND1;
		}

		public void setProbability(int probability)
		{
			this.probability = probability;
		}

		public void setImageIndex(int imageIndex)
		{
			this.imageIndex = imageIndex;
		}

		/// <summary>
		/// Checks for an exact match with any category element name; the loop bound is
		/// ITEMS.Length, so createItemLists must have run.
		/// </summary>
		public static bool isSubClass(String name)
		{
			if (name != null)
				for (int i = 0; i < ITEMS.Length; i++)
					if (NAMES[i].CompareTo(name) == 0)
						return true;
			return false;
		}

		public static Item createSubClass(XMLNode node)
		{
			return createSubClass(node, true);
		}

		/// <summary>
		/// Dispatches on the XML element name and returns null for a null node, a missing name or
		/// an unknown name. With resetID the saved id is replaced by a new one. For magic
		/// categories the image index is recomputed from the bit index of the effect or spell
		/// through a Singletons lookup, with a per-category offset.
		/// </summary>
		public static Item createSubClass(XMLNode node, bool resetID)
		{
			if (node != null)
			{
				String name = node.getName();
				if (name != null)
				{
					if (name.CompareTo(NAMES[(int)ItemType.Armour]) == 0)
					{
						Armour armour = new Armour(node);
						if (resetID)
							armour.setID(null);
						return armour;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Weapon]) == 0)
					{
						Weapon weapon = new Weapon(node);
						if (resetID)
							weapon.setID(null);
						return weapon;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Shield]) == 0)
					{
						Shield shield = new Shield(node);
						if (resetID)
							shield.setID(null);
						return shield;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Arrow]) == 0)
					{
						Arrow arrow = new Arrow(node);
						if (resetID)
							arrow.setID(null);
						return arrow;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Amulet]) == 0)
					{
						Amulet amulet = new Amulet(node);
						if (resetID)
							amulet.setID(null);
						int effect = BitDefines.getBit(amulet.getEffect());
						if (effect >= 0)
							amulet.imageIndex = 32 + Singletons.getMaskedAmuletIndex(effect);
						return amulet;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Ring]) == 0)
					{
						Ring ring = new Ring(node);
						if (resetID)
							ring.setID(null);
						int effect = BitDefines.getBit(ring.getEffect());
						if (effect >= 0)
							ring.imageIndex = 64 + Singletons.getMaskedRingIndex(effect);
						return ring;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Potion]) == 0)
					{
						Potion potion = new Potion(node);
						if (resetID)
							potion.setID(null);
						int effect = BitDefines.getBit(potion.getEffect());
						if (effect >= 0)
							potion.imageIndex = 160 + Singletons.getMaskedPotionIndex(effect);
						else
							potion.imageIndex = 396;
						return potion;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Scroll]) == 0)
					{
						Scroll scroll = new Scroll(node);
						if (resetID)
							scroll.setID(null);
						int effect = BitDefines.getBit(scroll.getEffect());
						if (effect >= 0)
							scroll.imageIndex = 192 + Singletons.getMaskedScrollIndex(effect);
						else
							scroll.imageIndex = 397;
						return scroll;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Wand]) == 0)
					{
						Wand wand = new Wand(node);
						if (resetID)
							wand.setID(null);
						int effect = BitDefines.getBit(wand.getEffect());
						if (effect >= 0)
							wand.imageIndex = 224 + Singletons.getMaskedWandIndex(effect);
						return wand;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Tome]) == 0)
					{
						Tome tome = new Tome(node);
						if (resetID)
							tome.setID(null);
						int spell = BitDefines.getBit(tome.getSpell());
						if (spell >= 0)
							tome.imageIndex = 128 + Singletons.getMaskedSpellIndex(spell);
						return tome;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Tool]) == 0)
					{
						Tool tool = new Tool(node);
						if (resetID)
							tool.setID(null);
						return tool;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Food]) == 0)
					{
						Food food = new Food(node);
						if (resetID)
							food.setID(null);
						return food;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Coin]) == 0)
					{
						Coin coin = new Coin(node);
						if (resetID)
							coin.setID(null);
						return coin;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Rune]) == 0)
					{
						Rune rune = new Rune(node);
						if (resetID)
							rune.setID(null);
						return rune;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Charm]) == 0)
					{
						Charm charm = new Charm(node);
						if (resetID)
							charm.setID(null);
						return charm;
					}
					else if (name.CompareTo(NAMES[(int)ItemType.Addon]) == 0)
					{
						Addon addon = new Addon(node);
						if (resetID)
							addon.setID(null);
						return addon;
					}
				}
			}
			return null;
		}

		public static Item createItem(String name)
		{
			return createItem(name, false);
		}

		/// <summary>
		/// Searches the categories in ITEMS order and builds the first definition whose name
		/// matches. averageQuality false rolls random quality; true only forces a stack to one
		/// item.
		/// </summary>
		public static Item createItem(String name, bool averageQuality)
		{
			for (int i = 0; i < ITEMS.Length; i++)
			{
				XMLTree tree = ITEMS[i].data;
				if (tree != null)
				{
					XMLNode node = tree.getRoot().findChildByAttribute("name", name);
					if (node != null)
						return createItem(node, averageQuality);
				}
			}
			return null;
		}

		/// <summary>
		/// Matches any attribute name and value instead of the name, and always builds with average
		/// quality.
		/// </summary>
		public static Item createItem(String name, XMLAttribute attribute)
		{
			for (int i = 0; i < ITEMS.Length; i++)
			{
				XMLTree tree = ITEMS[i].data;
				if (tree != null)
				{
					XMLNode node = tree.getRoot().findChildByAttribute(attribute.getName(), attribute.getValue());
					if (node != null)
						return createItem(node, true);
				}
			}
			return null;
		}

		/// <summary>
		/// Unique items are forced to blessed and identified and skip the random quality roll.
		/// </summary>
		private static Item createItem(XMLNode node, bool averageQuality)
		{
			if (node != null)
			{
				Item item = createSubClass(node);
				if (item != null)
				{
					if (item.isUnique())
					{
						item.setBlessed(true);
						item.setIdentified(true);
					}
					else
					{
						if (!averageQuality)
							setRandomQuality(item);
						else if (item is Stackable)
							((Stackable)item).setItemCount(1);
					}
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Weighted draw over category weights. Example: with Armour 10 and Weapon 20, a roll of 15
		/// passes Armour (15 &lt; 10 fails), then 15 &lt; 30 selects Weapon. A roll inside the Tool
		/// band is never accepted there, so it falls through to the next category in ITEMS order.
		/// </summary>
		public static Item createRandomItem()
		{
			int total = 0;
			for (int i = 0; i < ITEMS.Length; i++)
				total += ITEMS[i].probability;
			int random = RNG.random(total);
			int sum = 0;
			for (int i = 0; i < ITEMS.Length; i++)
			{
				if ((random < sum + ITEMS[i].probability) && i != (int)ItemType.Tool)
					return createRandomItem((ItemType)i);
				sum += ITEMS[i].probability;
			}
			return null;
		}

		/// <summary>
		/// Makes two passes over the category's children: the first sums the weights of eligible
		/// children (those with a probability attribute whose requirements are met), and the second
		/// walks the same filter to find the one the roll lands in. Ineligible children are never
		/// chosen, and null is returned when nothing matches.
		/// </summary>
		public static Item createRandomItem(ItemType type)
		{
			ItemList itemList = ITEMS[(int)type];
			XMLNode child = itemList.data.getRoot().getChild();
			int count = itemList.data.getRoot().countChildren();
			int total = 0;
			for(int i = 0; i < count; i++)
			{
				if (child.getAttribute("probability") != null && requirementsMet(child))
					total += child.getIntAttribute("probability");
				child = child.getNext();
			}
			int random = RNG.random(total);
			child = itemList.data.getRoot().getChild();
			int sum = 0;
			for(int i = 0; i < count; i++)
			{
				if(child.getAttribute("probability") != null && requirementsMet(child))
				{
					int probability = child.getIntAttribute("probability");
					if(random < sum + probability)
					{
						Item item = createSubClass(child);
						setRandomQuality(item);
						return item;
					}
					sum += probability;
				}
				child = child.getNext();
			}
			return null;
		}

		/// <summary>
		/// A heritage attribute takes precedence over a challenge attribute; a definition with
		/// neither is always eligible.
		/// </summary>
		private static bool requirementsMet(XMLNode node)
		{
			if (node.getAttribute("heritage") != null)
				return Achievements.isCompleted((Heritage)node.getIntAttribute("heritage"), false);
			else if (node.getAttribute("challenge") != null)
				return Achievements.isCompleted((Challenge)node.getIntAttribute("challenge"));
			return true;
		}

		/// <summary>
		/// For non-stackables with roll r: below 5 blessed, 5-9 cursed, 10-74 damaged, 75 and up
		/// unchanged. A ring that passes isRingOfOutcasts with r below 5 falls into the cursed
		/// branch. The setters' unbreakable guards still apply afterwards.
		/// </summary>
		public static void setRandomQuality(Item item)
		{
			if (item != null)
			{
				int random = RNG.random(100);
				if (!item.isStackable())
				{
					if (random < 5 && !item.isRingOfOutcasts()) item.setBlessed(true);
					else if(random < 10) item.setCursed(true);
					else if(random < 75) item.setDamaged(true);
				}
				// Each category then gets its own random detail: an arrow count of
				// RNG.random(12)+1, charm subdata, scroll or wand mastery, potion potency, wand
				// charges, food uses and infection, or a coin count of 4D6.
				if (item is Arrow)
					((Arrow)item).setItemCount(RNG.random(12)+1);
				else if (item is Charm)
					setRandomSubData((Charm)item);
				else if (item is Scroll)
					setRandomMastery((Scroll)item);
				else if (item is Potion)
					setRandomPotency((Potion)item);
				else if (item is Wand)
				{
					setRandomMastery((Wand)item);
					((Wand)item).setCharges(RNG.random(((Wand)item).getMaxCharges())+1);
				}
				else if (item is Food)
				{
					if (((Food)item).getMaxUseCount() > 1)
						((Food)item).setUseCount(RNG.random(((Food)item).getMaxUseCount())+1);
					if (((Food)item).isInfectious() && RNG.random(100) < 10)
						((Food)item).setInfected(true);
				}
				else if (item is Coin)
					((Coin)item).setItemCount(Dice.roll("4D6"));
				else if (item is Amulet && ((Amulet)item).getEffect() == THROWABLE)
					item.setSubType(RNG.random(5));
			}
		}

		/// <summary>
		/// Only the charm named "Black Meistercard" gets subdata; a 2D6 roll (2-12) always fits
		/// within setSubData's 0-15 range.
		/// </summary>
		public static void setRandomSubData(Charm charm)
		{
			if (charm != null)
			{
				String name = charm.getName();
				if (name != null && name.CompareTo("Black Meistercard") == 0)
					charm.setSubData(Dice.roll("2D6"));
			}
		}

		/// <summary>
		/// With a roll of 0-99: 0-49 gives mastery 0, 50-74 gives 1, 75-84 gives 2, 85-89 gives 3,
		/// 90-94 gives 4, and 95-99 gives 5.
		/// </summary>
		public static void setRandomMastery(Scroll scroll)
		{
			if (scroll != null)
			{
				int random = RNG.random(100);
				if (random < 50)
					scroll.setMastery(0);
				else if (random < 75)
					scroll.setMastery(1);
				else if (random < 85)
					scroll.setMastery(2);
				else if (random < 90)
					scroll.setMastery(3);
				else if (random < 95)
					scroll.setMastery(4);
				else
					scroll.setMastery(5);
			}
		}

		public static void setRandomMastery(Wand wand)
		{
			if (wand != null)
			{
				int random = RNG.random(100);
				if (random < 50)
					wand.setMastery(0);
				else if (random < 75)
					wand.setMastery(1);
				else if (random < 85)
					wand.setMastery(2);
				else if (random < 90)
					wand.setMastery(3);
				else if (random < 95)
					wand.setMastery(4);
				else
					wand.setMastery(5);
			}
		}

		/// <summary>
		/// When the potion's effect shares the DAMAGABLE bit, an unblessed potion has a 20% chance
		/// to become cursed; any other potion is uncursed. Potency then follows the same table as
		/// mastery.
		/// </summary>
		public static void setRandomPotency(Potion potion)
		{
			if (potion != null)
			{
				if ((potion.getEffect() & DAMAGABLE) > 0)
				{
					if (!potion.isBlessed() && RNG.random(100) < 20)
						potion.setCursed(true);
				} else
					potion.setCursed(false);
				int random = RNG.random(100);
				if (random < 50)
					potion.setPotency(0);
				else if (random < 75)
					potion.setPotency(1);
				else if (random < 85)
					potion.setPotency(2);
				else if (random < 90)
					potion.setPotency(3);
				else if (random < 95)
					potion.setPotency(4);
				else
					potion.setPotency(5);
			}
		}

		/// <summary>
		/// Shop stock is uncursed, undamaged, identified and marked tradable, which changes its
		/// getTradeCost factor. With enchanting, a D6 decides: 1-3 gives one enchant, 4-5 a
		/// blessing plus one, and 6 a blessing plus two. A null item is ignored.
		/// </summary>
		public static void applyMerchantProperties(Item item, bool enchanted)
		{
			if (item != null)
			{
				item.setCursed(false);
				item.setDamaged(false);
				item.setIdentified(true);
				item.setTradable(true);
				if (enchanted && item is Enchantable)
				{
					int roll = Dice.roll("D6");
					switch (roll)
					{
						case 1:
						case 2:
						case 3:
							Enchants.applyRandomEnchant((Enchantable)item, false);
							break;
						case 4:
						case 5:
							if (!item.isRingOfOutcasts()) item.setBlessed(true);
							Enchants.applyRandomEnchant((Enchantable)item, false);
							break;
						case 6:
							if (!item.isRingOfOutcasts()) item.setBlessed(true);
							Enchants.applyRandomEnchant((Enchantable)item, false);
							Enchants.applyRandomEnchant((Enchantable)item, false);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Maps a 2D6 roll to a category, so 7 (weapons) is the most likely at 6 in 36 and 2 or 12
		/// the least at 1 in 36.
		/// </summary>
		public static Item createMerchantItem(bool enchanted)
		{
			int roll = Dice.roll("2D6");
			switch (roll)
			{
				case  2: return createMerchantWand(enchanted);
				case  3: return createMerchantRing(enchanted);
				case  4: return createMerchantPotion(enchanted);
				case  5: return createMerchantHelmet(enchanted);
				case  6: return createMerchantArmour(enchanted);
				case  7: return createMerchantWeapon(enchanted);
				case  8: return createMerchantShield(enchanted);
				case  9: return createMerchantArrow(enchanted);
				case 10: return createMerchantScroll(enchanted);
				case 11: return createMerchantAmulet(enchanted);
				case 12: return createMerchantTome(enchanted);
			}
			return null;
		}

		/// <summary>
		/// Redraws until the result is a true armour piece; a null draw fails the type test and is
		/// redrawn, so the category needs at least one reachable matching definition.
		/// </summary>
		public static Item createMerchantArmour(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Armour);
			while ((item is Armour) == false || ((Armour)item).isArmour() == false);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantHelmet(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Armour);
			while ((item is Armour) == false || ((Armour)item).isHelmet() == false);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		/// <summary>
		/// The addon builders below follow the same redraw pattern, each filtering for one addon
		/// kind.
		/// </summary>
		public static Item createMerchantSpaulder(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Addon);
			while ((item is Addon) == false || ((Addon)item).isSpaulders() == false);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantVambrace(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Addon);
			while ((item is Addon) == false || ((Addon)item).isVambraces() == false);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantGauntlet(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Addon);
			while ((item is Addon) == false || ((Addon)item).isGloves() == false);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantSabaton(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Addon);
			while ((item is Addon) == false || ((Addon)item).isBoots() == false);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		/// <summary>
		/// Accepts only melee or ranged weapons and redraws anything else.
		/// </summary>
		public static Item createMerchantWeapon(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Weapon);
			while ((item is Weapon) == false || (((Weapon)item).isMelee() == false && ((Weapon)item).isRanged() == false));
			applyMerchantProperties(item, enchanted);
			return item;
		}

		/// <summary>
		/// Shields, wands and tomes take a single draw with no filter.
		/// </summary>
		public static Item createMerchantShield(bool enchanted)
		{
			Item item = createRandomItem(ItemType.Shield);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		/// <summary>
		/// One draw in five asks for the "Fine " variant, and a coin flip chooses Bolt or Arrow.
		/// The composed name must match a definition, and a miss yields null, which
		/// applyMerchantProperties tolerates.
		/// </summary>
		public static Item createMerchantArrow(bool enchanted)
		{
			String fine = (RNG.random(5) == 0) ? "Fine " : "";
			String type = (RNG.random(2) == 1) ? "Bolt" : "Arrow";
			Item item = createItem(fine + type);
			if(item is Arrow)
				((Arrow)item).setItemCount(12);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		/// <summary>
		/// Redraws while the amulet's effect shares any bit with the fixed exclusion mask; the
		/// ring, potion and scroll builders below do the same with their own masks.
		/// </summary>
		public static Item createMerchantAmulet(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Amulet);
			while ((item is Amulet) == false || (((Amulet)item).getEffect() & 134758466L) != 0);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantRing(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Ring);
			while ((item is Ring) == false || (((Ring)item).getEffect() & 6301696L) != 0);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantPotion(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Potion);
			while ((item is Potion) == false || (((Potion)item).getEffect() & 1024500L) != 0);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantScroll(bool enchanted)
		{
			Item item;
			do item = createRandomItem(ItemType.Scroll);
			while ((item is Scroll) == false || (((Scroll)item).getEffect() & 35L) != 0);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantWand(bool enchanted)
		{
			Item item = createRandomItem(ItemType.Wand);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createMerchantTome(bool enchanted)
		{
			Item item = createRandomItem(ItemType.Tome);
			applyMerchantProperties(item, enchanted);
			return item;
		}

		public static Item createEnchantedItem(bool superior)
		{
			return createEnchantedItem(superior, Dice.roll("2D6"));
		}

		/// <summary>
		/// The roll maps symmetrically: 2 or 12 gives an amulet, 3 or 11 a ring, 4 or 10 armour, 5
		/// or 9 an addon, 6 or 8 a non-thrown weapon, and 7 a shield. Any other value returns null.
		/// </summary>
		public static Item createEnchantedItem(bool superior, int roll)
		{
			Item item = null;
			switch (roll)
			{
				case 2:
				case 12:
					item = createRandomItem(ItemType.Amulet);
					break;

				case 3:
				case 11:
					item = createRandomItem(ItemType.Ring);
					break;

				case 4:
				case 10:
					item = createRandomItem(ItemType.Armour);
					break;

				case 5:
				case 9:
					item = createRandomItem(ItemType.Addon);
					break;

				case 6:
				case 8:
					// Redraws null results and thrown weapons; each result is cast to Weapon.
					do item = createRandomItem(ItemType.Weapon);
					while (item == null || ((Weapon)item).isThrown());
					break;

				case 7:
					item = createRandomItem(ItemType.Shield);
					break;
			}
			if (item != null)
			{
				// Superior forces the item blessed and uncursed before the snapshot below, so it
				// ends blessed and later gets the two-enchant case.
				if (superior)
				{
					item.setCursed(false);
					item.setBlessed(true);
				}
				// The curse and blessing are recorded before the curse is cleared, so enchanting
				// works on a clean item and the original state can be restored afterwards.
				bool curse = item.isCursed();
				bool bless = item.isBlessed();
				item.setDamaged(false);
				item.setCursed(false);
				if (item is Enchantable)
				{
					if(superior == true)
						roll = 6;
					else
						roll = Dice.roll("D6");
					switch (roll)
					{
						case 1:
						case 2:
						case 3:
							Enchants.applyRandomEnchant((Enchantable)item, false);
							break;
						case 4:
						case 5:
							if (!item.isRingOfOutcasts()) item.setBlessed(true);
							Enchants.applyRandomEnchant((Enchantable)item, false);
							break;
						case 6:
							if (!item.isRingOfOutcasts()) item.setBlessed(true);
							Enchants.applyRandomEnchant((Enchantable)item, false);
							Enchants.applyRandomEnchant((Enchantable)item, false);
							break;
					}
				}
				// An originally cursed item ends cursed and unblessed. One that was neither loses
				// any blessing the enchant table added, while one that started blessed keeps it.
				if (curse)
				{
					item.setBlessed(false);
					item.setCursed(true);
				} else if(!bless) {
					item.setBlessed(false);
				}
			}
			return item;
		}

		/// <summary>
		/// Returns null for nameless items; otherwise it formats the lowercase prefixed name into
		/// the localized message.
		/// </summary>
		public String onEntry()
		{
			if (getName() != null)
				return Localization.getString(StrCat.ItemLogs, "You see %s here.", new object[] {getPrefixedName(false)});
			return null;
		}

		public String onLook()
		{
			if (getName() != null)
				return Localization.getString(StrCat.ItemLogs, "You see %s.", new object[] {getPrefixedName(false)});
			return null;
		}

		public abstract Item duplicate();
		public abstract String getLootTipString();

		/// <summary>
		/// Spawns every definition of one category at the player's tile, which needs
		/// Singletons.area and Singletons.player. When itemSet is given it keeps only names
		/// containing that substring, so each child then needs a name attribute.
		/// </summary>
		public static void createAllItems(ItemType type, bool cursed, bool blessed, bool identified, int powerLevel = 0, String itemSet = null)
		{
			XMLTree tree = ITEMS[(int)type].data;
			if (tree != null)
			{
				XMLNode child = tree.getRoot().getChild();
				int count = tree.getRoot().countChildren();
				for (int i = 0; i < count; i++)
				{
					if (itemSet == null || child.getAttribute("name").IndexOf(itemSet) >= 0)
					{
						Item item = createSubClass(child);
						// Only the first matching branch runs: stacks are filled to their stack
						// size, and otherwise food gets its maximum uses or wands their maximum
						// charges.
						if (item is Stackable) ((Stackable)item).setItemCount(((Stackable)item).getStackSize());
						else if (item is Food) ((Food)item).setUseCount(((Food)item).getMaxUseCount());
						else if (item is Wand) ((Wand)item).setCharges(((Wand)item).getMaxCharges());
						// The flags go through the guarded setters, so an unbreakable item stays
						// blessed and uncursed whatever is passed.
						item.setCursed(cursed);
						item.setBlessed(blessed);
						item.setIdentified(identified);
						// A positive power level is applied directly as potion potency or as
						// scroll or wand mastery.
						if (powerLevel > 0)
						{
							if (item is Potion)
								((Potion)item).setPotency(powerLevel);
							else if (item is Scroll)
								((Scroll)item).setMastery(powerLevel);
							else if (item is Wand)
								((Wand)item).setMastery(powerLevel);
						}
						Singletons.area.addItem(item, Singletons.player.getX(), Singletons.player.getY());
					}
					child = child.getNext();
				}
			}
		}
	}
}
