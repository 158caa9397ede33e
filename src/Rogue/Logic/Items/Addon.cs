/*
 * Defines an equippable add-on item that adds one long enchantment bitmask to the state inherited
 * from Item. The constructors, duplicate and the XML round trip (toXMLTree/fromXMLNode) carry that
 * mask alongside the base item data. The naming methods build display text by stacking localized
 * templates on the base name: enchant wording first, then a blessed, cursed or worn prefix, then a
 * "pair of" article. The stat getters each turn one bit of the mask into a 0 or 1 contribution.
 * The static createAddonList builds the whole catalogue of add-on templates as one XML list,
 * serializing a freshly configured Addon for each entry.
 */
using System;

using Jaldalin.XML;

using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items
{
    /// <summary>
    /// An item that also implements Enchantable; its only extra state is the enchant mask, while
    /// slot, blessing, curse, identification and damage status all come from the inherited Item
    /// properties.
    /// </summary>
    public class Addon : Item, Enchantable
    {
        /// <summary>
        /// Slot flags for the inherited property mask, one single bit each (bits 48 to 51), so they
        /// can be ORed with other property bits in the same long and tested independently by
        /// getProperty.
        /// </summary>
        public const long SPAULDERS = 1L << 48; // 281474976710656
        public const long VAMBRACES = 1L << 49; // 562949953421312
        public const long GLOVES = 1L << 50; // 1125899906842624
        public const long BOOTS = 1L << 51; // 2251799813685248

        /// <summary>
        /// Bitmask of enchantments tested with the Enchants.MARK_OF_* constants and other masks
        /// below; 0 means none, and only positive values count as enchanted or are written to XML.
        /// </summary>
        long enchant;

        /// <summary>
        /// Creates an empty add-on with enchant left at 0; callers such as createAddonList set
        /// name, properties and cost afterwards.
        /// </summary>
        public Addon() : base(ItemType.Addon)
        {
        }

        /// <summary>
        /// The base Item copy constructor copies the shared item state, and the enchant mask is
        /// copied here because the base knows nothing about it.
        /// </summary>
        public Addon(Addon addon) : base((Item)addon)
        {
            this.enchant = addon.enchant;
        }

        /// <summary>
        /// Passes the add-on type to the base first, then reads everything, including the enchant
        /// mask, from the node.
        /// </summary>
        public Addon(XMLNode node) : base(ItemType.Addon)
        {
            this.fromXMLNode(node);
        }

        /// <summary>
        /// Returns a new instance through the copy constructor, so the copy keeps the same enchant
        /// mask and base state.
        /// </summary>
        public override Item duplicate()
        {
            return new Addon(this);
        }

        public override XMLTree toXMLTree()
        {
            // Starts from the base serialization so the enchant attribute is added to the same
            // root element the base produced.
            XMLTree addon = base.toXMLTree();

            // The attribute is omitted when the mask is 0 (or not positive), which keeps plain
            // templates free of it; fromXMLNode then leaves enchant at its default on reload.
            if (this.enchant > 0)
            {
                addon.getRoot().addAttribute("enchant", ""+this.enchant);
            }

            return addon;
        }

        public override void fromXMLNode(XMLNode node)
        {
            // The base fields are read first; the enchant mask is only read afterwards because the
            // base reader does not handle it.
            base.fromXMLNode(node);

            // If the node is null or has no enchant attribute, the field keeps whatever value it
            // already had, which is 0 for an instance built by the XML constructor.
            if (node != null && node.getAttribute("enchant") != null)
            {
                this.enchant = node.getLongAttribute("enchant");
            }
        }

        /// <summary>
        /// A mask of 0 means no enchantment; the test is strictly greater than zero, the same test
        /// toXMLTree uses to decide whether to write the attribute.
        /// </summary>
        public bool isEnchanted()
        {
            return this.enchant > 0;
        }

        /// <summary>
        /// Each slot query checks one slot flag through the inherited property mask; nothing here
        /// stops more than one slot flag from being set, and getDesc checks them in a fixed order.
        /// </summary>
        public bool isSpaulders()
        {
            return this.getProperty(SPAULDERS);
        }

        public bool isVambraces()
        {
            return this.getProperty(VAMBRACES);
        }

        public bool isGloves()
        {
            return this.getProperty(GLOVES);
        }

        public bool isBoots()
        {
            return this.getProperty(BOOTS);
        }

        public override string getLocalizedName()
        {
            // Named unique items skip every localized wording below and show their raw name, with
            // no enchant, blessing, curse or worn decoration.
            if (this.isUnique())
            {
                return this.getName();
            }

            // The stored name is used as the lookup key in the add-on name table, for example
            // "Leather Boots".
            string localizedName = Localization.getString(StrCat.AddonNames, this.getName());

            // Enchant wording and the blessed or cursed prefix are only shown once the item is
            // identified; before that, only an inspected curse and wear can show.
            if (this.isIdentified())
            {
                if (this.isEnchanted())
                {
                    // Exactly two enchantments use the double template, which takes a prefix, the
                    // name and a suffix; any other positive count, including one or three, falls
                    // through to the single template.
                    if (Enchants.getEnchantCount(this.enchant) == 2)
                    {
                        // For example, with two enchant bits set, the prefix for the mask, the
                        // localized name and the armour suffix are passed to the "DoubleEnchant"
                        // template in that order.
                        localizedName = Localization.getString(StrCat.ItemNames, "DoubleEnchant", Enchants.getItemPrefix(this.enchant), localizedName, Enchants.getArmourSuffix(this.enchant));
                    }
                    else
                    {
                        // The single template receives only the name and the armour suffix, so the
                        // item prefix from Enchants is not used here.
                        localizedName = Localization.getString(StrCat.ItemNames, "SingleEnchant", localizedName, Enchants.getArmourSuffix(this.enchant));
                    }
                }

                // Blessed and cursed return at once, so a blessed or cursed identified item never
                // also gets the "Worn" prefix below even when damaged.
                if (this.isBlessed())
                {
                    return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Blessed"), localizedName);
                }
                else if (this.isCursed())
                {
                    return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), localizedName);
                }
            }
            else if (this.isInspected() && this.isCursed())
            {
                return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), localizedName);
            }

            // Wear is only shown when no blessed or cursed prefix has been returned above.
            // Example: an identified, unblessed, uncursed, damaged item with one enchant becomes
            // PrefixedItem("Worn", SingleEnchant(name, suffix)).
            if (this.isDamaged())
            {
                return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Worn"), localizedName);
            }

            // Reached for unidentified, uninspected items without damage, or identified ones that
            // are neither blessed, cursed nor damaged, possibly carrying enchant wording.
            return localizedName;
        }

        public override string getTheName(bool uppercase)
        {
            string localized = this.getLocalizedName();

            // A null or empty localized name is returned unchanged, without any article.
            if (localized != null && localized.Length > 0)
            {
                // The article phrase is itself localized; the uppercase flag only chooses which
                // key is looked up, not how the name is cased.
                string prefix = uppercase ? Localization.getString(StrCat.Grammar, "The pair of") :
                    Localization.getString(StrCat.Grammar, "the pair of");

                // A separating space is added only for English and only when the phrase is not
                // empty, so other languages must carry their own spacing in the looked-up string.
                if (prefix.Length > 0 && Localization.isEnglish())
                {
                    prefix += " ";
                }

                // Unique names keep their capitalization, while ordinary names are lower-cased in
                // full. For example, if the phrase lookup returns "the pair of" and the localized
                // name is "Leather Boots", the result is "the pair of leather boots".
                if (this.isUnique())
                {
                    return prefix + localized;
                }
                else
                {
                    return prefix + localized.ToLower();
                }
            }
            else
            {
                return localized;
            }
        }

        public override string getPrefixedName(bool uppercase)
        {
            // Unique items always get the definite article, so the result is the same as
            // getTheName with the same flag.
            if (this.isUnique())
            {
                return this.getTheName(uppercase);
            }
            else
            {
                // Mirrors getTheName but uses the indefinite "a pair of" phrase, with the same
                // null or empty passthrough and English-only spacing.
                string localized = this.getLocalizedName();
                if (localized != null && localized.Length > 0)
                {
                    string prefix = uppercase ? Localization.getString(StrCat.Grammar, "A pair of") :
                        Localization.getString(StrCat.Grammar, "a pair of");

                    if (prefix.Length > 0 && Localization.isEnglish())
                    {
                        prefix += " ";
                    }

                    // Every non-unique name is lower-cased in full here, including any blessed,
                    // cursed, worn or enchant wording that getLocalizedName added.
                    return prefix + localized.ToLower();
                }
                else
                {
                    return localized;
                }
            }
        }

        public override string getDesc()
        {
            // A description held by the base item wins over the slot defaults; the base getter is
            // called twice, once to test and once to return.
            if (base.getDesc() != null)
            {
                return base.getDesc();
            }
            else if (this.isSpaulders())
            {
                return Localization.getString(StrCat.AddonDescs, "SpauldersDesc");
            }
            else if (this.isVambraces())
            {
                return Localization.getString(StrCat.AddonDescs, "VambracesDesc");
            }
            else if (this.isGloves())
            {
                return Localization.getString(StrCat.AddonDescs, "GlovesDesc");
            }
            else if (this.isBoots())
            {
                return Localization.getString(StrCat.AddonDescs, "BootsDesc");
            }

            // An item with no base description and none of the four slot flags has no description.
            return null;
        }

        /* Statistic helper methods */

        public long getEnchant()
        {
            // Returns the raw mask, unlike isEnchanted, so callers can test individual bits or
            // pass it to the Enchants helpers.
            return this.enchant;
        }

        public int getStrength()
        {
            // Each attribute getter tests one bit of the enchant mask and returns 1 or 0, never
            // more. For example, a mask holding the MARK_OF_STRENGTH bit plus any others still
            // gives getStrength 1, and a mask of 0 gives 0 from every getter.
            if ((this.enchant & Enchants.MARK_OF_STRENGTH) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getAgility()
        {
            if ((this.enchant & Enchants.MARK_OF_AGILITY) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getStamina()
        {
            if ((this.enchant & Enchants.MARK_OF_STAMINA) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getCharisma()
        {
            if ((this.enchant & Enchants.MARK_OF_CHARISMA) > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// The resistance getters follow the same 0 or 1 pattern, each testing the enchant mask
        /// against one constant named in its body.
        /// </summary>
        public int getPhysicalResistance(bool critical)
        {
            // Tests the enchant mask against the constant WIELDABLE; the result depends only on
            // that bit.
            if ((this.enchant & WIELDABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getDiseaseResistance(bool critical)
        {
            if ((this.enchant & UNBREAKABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getPoisonResistance(bool critical)
        {
            if ((this.enchant & BURNABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getFireResistance(bool critical)
        {
            if ((this.enchant & FREEZABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getFrostResistance(bool critical)
        {
            if ((this.enchant & SHOCKABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getShockResistance(bool critical)
        {
            if ((this.enchant & DECURSABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// The health, energy, luck and light getters use the same single-bit test, against
        /// SHOOTABLE, READABLE, STACKABLE and THROWABLE in that order.
        /// </summary>
        public int getHealthMultiplier()
        {
            if ((this.enchant & SHOOTABLE) > 0)
            {
                return 1;
            }

            return 0;
        }
        public int getEnergyModifier()
        {
            if ((this.enchant & READABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getLuckModifier()
        {
            if ((this.enchant & STACKABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        public int getLightRadius()
        {
            if ((this.enchant & THROWABLE) > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// This getter reads no enchant bit and always reports 0.
        /// </summary>
        public int getSearchRadius()
        {
            return 0;
        }

        /// <summary>
        /// The requested state is ignored: every call passes false to the base, so calling this
        /// method can only clear the damaged flag on an add-on.
        /// </summary>
        public override void setDamaged(bool state)
        {
            base.setDamaged(false);
        }

        /// <summary>
        /// Replaces the whole mask rather than adding bits, so callers must combine bits themselves
        /// before setting it.
        /// </summary>
        public void setEnchant(long enchant)
        {
            this.enchant = enchant;
        }

        /// <summary>
        /// Add-ons return no loot tip text from this override.
        /// </summary>
        public override string getLootTipString()
        {
            return null;
        }

        /// <summary>
        /// Builds the full catalogue of add-on templates as one XML list; each entry is a newly
        /// configured Addon serialized with toXMLTree, so its fields appear as attributes on a
        /// child element.
        /// </summary>
        public static XMLTree createAddonList()
        {
            // The list root carries its own name and a probability of 16; despite the variable
            // name it holds every slot, not only spaulders.
            XMLTree spaulders = new XMLTree("<list name=\"Addon list\" probability=\"16\"/>");

            // A single variable is reused for each entry; each block starts with a new Addon so no
            // enchant or property value carries over from the previous entry.
            Addon addon = null;

            // Each slot group starts with five common tiers whose probabilities fall 10, 8, 6, 4,
            // 2 while base cost rises 10, 15, 20, 25, 30; all entries are sized 2 by 1.
            addon = new Addon();
            addon.setName("Padded Spaulders");
            addon.setImageIndex(96);
            addon.setProbability(10);
            addon.setSize(2, 1);
            // Every entry ORs its slot flag with the same extra property bit, 268435456L, so the
            // flags in the list differ only in their slot bit, except the Dark Iron entries below.
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(10);
            // Only the root element of the temporary tree is attached, becoming the newest child
            // of the list root.
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Leather Spaulders");
            addon.setImageIndex(97);
            addon.setProbability(8);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Studded Spaulders");
            addon.setImageIndex(98);
            addon.setProbability(6);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Chain Spaulders");
            addon.setImageIndex(99);
            addon.setProbability(4);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Plate Spaulders");
            addon.setImageIndex(100);
            addon.setProbability(2);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            // Six further designs per slot follow at probability 1 and base cost 20 each, with
            // image indices continuing past the common tiers.
            addon = new Addon();
            addon.setName("Celestial Spaulders");
            addon.setImageIndex(106);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Draconic Spaulders");
            addon.setImageIndex(107);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Infernal Spaulders");
            addon.setImageIndex(108);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Arcane Spaulders");
            addon.setImageIndex(109);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            // The heritage attribute is set on the last child, so this call must come right after
            // the addChild for the same entry; moving it would tag the wrong element. The three
            // later designs in each slot carry the values 77, 78 and 79 in turn.
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+77);

            addon = new Addon();
            addon.setName("Bestial Spaulders");
            addon.setImageIndex(110);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+78);

            addon = new Addon();
            addon.setName("Abyssal Spaulders");
            addon.setImageIndex(111);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+79);

            // This block of five extra designs per slot is only added when Singletons.THE_HOARD is
            // set, so the list length and order depend on that flag.
            if (Singletons.THE_HOARD)
            {
                // The gated designs have probability 1 and base costs 15, 45, 50, 70 and 90, and
                // use the image indices between the plate tier and the probability-1 designs.
                addon = new Addon();
                addon.setName("Winter Spaulders");
                addon.setImageIndex(101);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(SPAULDERS | 268435456L);
                addon.setBaseCost(15);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Dragonhide Spaulders");
                addon.setImageIndex(102);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(SPAULDERS | 268435456L);
                addon.setBaseCost(45);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Bloodrage Spaulders");
                addon.setImageIndex(103);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(SPAULDERS | 268435456L);
                addon.setBaseCost(50);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Blackthorn Spaulders");
                addon.setImageIndex(104);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(SPAULDERS | 268435456L);
                addon.setBaseCost(70);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Ebonheart Spaulders");
                addon.setImageIndex(105);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(SPAULDERS | 268435456L);
                addon.setBaseCost(90);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            }

            // The vambrace group repeats the spaulder layout exactly, with image indices starting
            // at 112 instead of 96.
            addon = new Addon();
            addon.setName("Padded Vambraces");
            addon.setImageIndex(112);
            addon.setProbability(10);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(10);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Leather Vambraces");
            addon.setImageIndex(113);
            addon.setProbability(8);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Studded Vambraces");
            addon.setImageIndex(114);
            addon.setProbability(6);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Chain Vambraces");
            addon.setImageIndex(115);
            addon.setProbability(4);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Plate Vambraces");
            addon.setImageIndex(116);
            addon.setProbability(2);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Celestial Vambraces");
            addon.setImageIndex(122);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Draconic Vambraces");
            addon.setImageIndex(123);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Infernal Vambraces");
            addon.setImageIndex(124);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Arcane Vambraces");
            addon.setImageIndex(125);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+77);

            addon = new Addon();
            addon.setName("Bestial Vambraces");
            addon.setImageIndex(126);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+78);

            addon = new Addon();
            addon.setName("Abyssal Vambraces");
            addon.setImageIndex(127);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+79);

            if (Singletons.THE_HOARD)
            {
                addon = new Addon();
                addon.setName("Winter Vambraces");
                addon.setImageIndex(117);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(VAMBRACES | 268435456L);
                addon.setBaseCost(15);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Dragonhide Vambraces");
                addon.setImageIndex(118);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(VAMBRACES | 268435456L);
                addon.setBaseCost(45);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Bloodrage Vambraces");
                addon.setImageIndex(119);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(VAMBRACES | 268435456L);
                addon.setBaseCost(50);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Blackthorn Vambraces");
                addon.setImageIndex(120);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(VAMBRACES | 268435456L);
                addon.setBaseCost(70);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Ebonheart Vambraces");
                addon.setImageIndex(121);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(VAMBRACES | 268435456L);
                addon.setBaseCost(90);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            }

            // The glove group repeats the same layout from image index 128; its plate tier and two
            // of the gated designs use the name Gauntlets rather than Gloves.
            addon = new Addon();
            addon.setName("Padded Gloves");
            addon.setImageIndex(128);
            addon.setProbability(10);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(10);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Leather Gloves");
            addon.setImageIndex(129);
            addon.setProbability(8);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Studded Gloves");
            addon.setImageIndex(130);
            addon.setProbability(6);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Chain Gloves");
            addon.setImageIndex(131);
            addon.setProbability(4);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            // The name differs from the pattern of the other tiers, so the name lookup in
            // getLocalizedName uses "Plate Gauntlets" as its key.
            addon = new Addon();
            addon.setName("Plate Gauntlets");
            addon.setImageIndex(132);
            addon.setProbability(2);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Celestial Gloves");
            addon.setImageIndex(138);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Draconic Gloves");
            addon.setImageIndex(139);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Infernal Gloves");
            addon.setImageIndex(140);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Arcane Gloves");
            addon.setImageIndex(141);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+77);

            addon = new Addon();
            addon.setName("Bestial Gloves");
            addon.setImageIndex(142);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+78);

            addon = new Addon();
            addon.setName("Abyssal Gloves");
            addon.setImageIndex(143);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+79);

            if (Singletons.THE_HOARD)
            {
                addon = new Addon();
                addon.setName("Winter Gloves");
                addon.setImageIndex(133);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(GLOVES | 268435456L);
                addon.setBaseCost(15);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Dragonhide Gloves");
                addon.setImageIndex(134);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(GLOVES | 268435456L);
                addon.setBaseCost(45);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Bloodrage Gloves");
                addon.setImageIndex(135);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(GLOVES | 268435456L);
                addon.setBaseCost(50);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Blackthorn Gauntlets");
                addon.setImageIndex(136);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(GLOVES | 268435456L);
                addon.setBaseCost(70);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Ebonheart Gauntlets");
                addon.setImageIndex(137);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(GLOVES | 268435456L);
                addon.setBaseCost(90);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            }

            // The boot group repeats the layout from image index 144; its plate tier and two gated
            // designs are named Sabatons.
            addon = new Addon();
            addon.setName("Padded Boots");
            addon.setImageIndex(144);
            addon.setProbability(10);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(10);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Leather Boots");
            addon.setImageIndex(145);
            addon.setProbability(8);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Studded Boots");
            addon.setImageIndex(146);
            addon.setProbability(6);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Chain Boots");
            addon.setImageIndex(147);
            addon.setProbability(4);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Plate Sabatons");
            addon.setImageIndex(148);
            addon.setProbability(2);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Celestial Boots");
            addon.setImageIndex(154);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Draconic Boots");
            addon.setImageIndex(155);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Infernal Boots");
            addon.setImageIndex(156);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Arcane Boots");
            addon.setImageIndex(157);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+77);

            addon = new Addon();
            addon.setName("Bestial Boots");
            addon.setImageIndex(158);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+78);

            addon = new Addon();
            addon.setName("Abyssal Boots");
            addon.setImageIndex(159);
            addon.setProbability(1);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            spaulders.getRoot().getLastChild().addAttribute("heritage", ""+79);

            if (Singletons.THE_HOARD)
            {
                addon = new Addon();
                addon.setName("Winter Boots");
                addon.setImageIndex(149);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(BOOTS | 268435456L);
                addon.setBaseCost(15);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Dragonhide Boots");
                addon.setImageIndex(150);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(BOOTS | 268435456L);
                addon.setBaseCost(45);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Bloodrage Boots");
                addon.setImageIndex(151);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(BOOTS | 268435456L);
                addon.setBaseCost(50);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Blackthorn Sabatons");
                addon.setImageIndex(152);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(BOOTS | 268435456L);
                addon.setBaseCost(70);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

                addon = new Addon();
                addon.setName("Ebonheart Sabatons");
                addon.setImageIndex(153);
                addon.setProbability(1);
                addon.setSize(2, 1);
                addon.setProperties(BOOTS | 268435456L);
                addon.setBaseCost(90);
                spaulders.getRoot().addChild(addon.toXMLTree().getRoot());
            }

            // Fine versions of the five common tiers reuse the plain tiers' image indices and cost
            // 5 more each (15 to 35), but are given probability 0, unlike every entry above.
            addon = new Addon();
            addon.setName("Fine Padded Spaulders");
            addon.setImageIndex(96);
            // Probability 0 is stored as given; the entry is still written to the list like every
            // other.
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Leather Spaulders");
            addon.setImageIndex(97);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Studded Spaulders");
            addon.setImageIndex(98);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Chain Spaulders");
            addon.setImageIndex(99);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Plate Spaulders");
            addon.setImageIndex(100);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(SPAULDERS | 268435456L);
            addon.setBaseCost(35);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            // The fine vambraces follow the fine spaulder pattern, reusing indices 112 to 116.
            addon = new Addon();
            addon.setName("Fine Padded Vambraces");
            addon.setImageIndex(112);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Leather Vambraces");
            addon.setImageIndex(113);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Studded Vambraces");
            addon.setImageIndex(114);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Chain Vambraces");
            addon.setImageIndex(115);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Plate Vambraces");
            addon.setImageIndex(116);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L);
            addon.setBaseCost(35);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            // The fine gloves reuse indices 128 to 132, and their plate tier keeps the Gauntlets
            // name.
            addon = new Addon();
            addon.setName("Fine Padded Gloves");
            addon.setImageIndex(128);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Leather Gloves");
            addon.setImageIndex(129);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Studded Gloves");
            addon.setImageIndex(130);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Chain Gloves");
            addon.setImageIndex(131);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Plate Gauntlets");
            addon.setImageIndex(132);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L);
            addon.setBaseCost(35);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            // The fine boots reuse indices 144 to 148, and their plate tier keeps the Sabatons
            // name.
            addon = new Addon();
            addon.setName("Fine Padded Boots");
            addon.setImageIndex(144);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(15);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Leather Boots");
            addon.setImageIndex(145);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(20);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Studded Boots");
            addon.setImageIndex(146);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(25);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Chain Boots");
            addon.setImageIndex(147);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(30);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Fine Plate Sabatons");
            addon.setImageIndex(148);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L);
            addon.setBaseCost(35);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            // Four Dark Iron pieces, one per slot, close the list; they reuse the image indices of
            // the gated Ebonheart designs (105, 121, 137, 153) and all cost 90 with probability 0.
            addon = new Addon();
            addon.setName("Dark Iron Spaulders");
            addon.setImageIndex(105);
            addon.setProbability(0);
            addon.setSize(2, 1);
            // Only these entries add a further property bit, 4096L, beside the slot flag and the
            // common bit.
            addon.setProperties(SPAULDERS | 268435456L | 4096L);
            // A preset nonzero enchant mask, shared by all four Dark Iron pieces, means toXMLTree
            // writes an enchant attribute for these entries only, and fromXMLNode restores it on
            // load.
            addon.setEnchant(553648128L);
            addon.setBaseCost(90);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Dark Iron Vambraces");
            addon.setImageIndex(121);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(VAMBRACES | 268435456L | 4096L);
            addon.setEnchant(553648128L);
            addon.setBaseCost(90);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Dark Iron Gauntlets");
            addon.setImageIndex(137);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(GLOVES | 268435456L | 4096L);
            addon.setEnchant(553648128L);
            addon.setBaseCost(90);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            addon = new Addon();
            addon.setName("Dark Iron Sabatons");
            addon.setImageIndex(153);
            addon.setProbability(0);
            addon.setSize(2, 1);
            addon.setProperties(BOOTS | 268435456L | 4096L);
            addon.setEnchant(553648128L);
            addon.setBaseCost(90);
            spaulders.getRoot().addChild(addon.toXMLTree().getRoot());

            // Returns the assembled tree; its child order is the order of the blocks above,
            // spaulders, vambraces, gloves and boots, then the fine tiers, then the Dark Iron set.
            return spaulders;
        }
    }
}
