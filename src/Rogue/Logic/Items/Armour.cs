/*
 * Defines armour items (body armour, helmets, shirts and hoods), their XML save and load, their
 * localized names, descriptions and loot tips, and a catalogue of every stock armour piece. Role
 * flags live in the inherited property mask and are read through getProperty. Resistances and stat
 * bonuses come from per-item fields plus bits in a 64-bit enchant mask. createArmourList builds
 * each catalogue entry as a live Armour, fills it through the setters, and turns it into XML with
 * toXMLTree, so that method and fromXMLNode must handle the same attribute names. Serialized
 * entries carry only positive values besides equipimage; anything left out reads back as zero in a
 * new instance.
 */
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items {

    public class Armour: Item, Enchantable {

        /// <summary>
        /// Role bits at the top of the item property mask. Non-critical resistance getters count an
        /// item only when ARMOUR is set, and critical ones only when HELMET is set.
        /// </summary>
        public const long ARMOUR     = 1L << 48;
        public const long HELMET     = 1L << 49;
        /// <summary>
        /// CLOSED is set on the helm and cowl entries of the catalogue but not on caps. In this
        /// class it is only read back through isClosed.
        /// </summary>
        public const long CLOSED     = 1L << 50;

        /// <summary>
        /// No catalogue entry sets SHIRT or HOOD. When either is set, the item gets a colour prefix
        /// in its name, its own description and a shorter loot tip, and it may count as blessed.
        /// </summary>
        public const long SHIRT      = 1L << 51;
        public const long HOOD       = 1L << 52;

        /// <summary>
        /// Private mask bits combined with the role bits in createArmourList's setProperties calls.
        /// Royal entries also get UNIQUE_FLAG.
        /// </summary>
        private const long EQUIPPABLE_FLAG = 1L << 28;
        private const long UNIQUE_FLAG     = 1L << 12;

        /// <summary>
        /// Index of the image drawn when the item is worn. It is the only field toXMLTree writes
        /// even when it is zero.
        /// </summary>
        private int      equipImage;
        /// <summary>
        /// Base physical resistance, read by getPhysicalResistance.
        /// </summary>
        private int      resistance;
        /// <summary>
        /// One base value shared by the disease, poison, fire, frost and shock resistance getters;
        /// each of them may add its own +2 bonus.
        /// </summary>
        private int      chromatic;
        /// <summary>
        /// The three modifiers below are never negative when set through their setters, because
        /// negative input is ignored there. fromXMLNode assigns them directly.
        /// </summary>
        private int      maxDodgeMod;
        private int      maxCastMod;
        private int      weightMod;
        /// <summary>
        /// Bit mask of enchantments. Zero means not enchanted. Single bits grant +1 stat bonuses or
        /// +2 resistance bonuses in the getters below.
        /// </summary>
        private long     enchant;

        public Armour() :
            base(ItemType.Armour) {
        }

        /// <summary>
        /// Copy constructor used by duplicate. The base copies the common item state, then every
        /// armour field is copied, including the enchant mask.
        /// </summary>
        public Armour(Armour armour) :
            base(armour) {

            equipImage  = armour.equipImage;
            resistance  = armour.resistance;
            chromatic   = armour.chromatic;
            maxDodgeMod = armour.maxDodgeMod;
            maxCastMod  = armour.maxCastMod;
            weightMod   = armour.weightMod;
            enchant     = armour.enchant;
        }

        /// <summary>
        /// Starts as an empty armour item, so any field missing from the node stays at its zero
        /// default.
        /// </summary>
        public Armour(XMLNode node) :
            base (ItemType.Armour) {

            fromXMLNode(node);
        }

        /// <summary>
        /// Returns a new Armour built with the copy constructor, so the copy has the same role
        /// flags, stats and enchant mask as the original.
        /// </summary>
        public override Item duplicate() {
            return new Armour(this);
        }

        /// <summary>
        /// Extends the base item tree with armour attributes on its root. The attribute names must
        /// match the ones fromXMLNode reads.
        /// </summary>
        public override XMLTree toXMLTree() {
            XMLTree tree = base.toXMLTree();

            // Always written, so a zero equip image still shows up as "0".
            tree.getRoot().addAttribute("equipimage", string.Concat(equipImage));

            // Each of these is written only when it is positive. A zero or negative value is left
            // out and reads back as 0 in a freshly built Armour.
            if(resistance > 0)
                tree.getRoot().addAttribute("resistance", string.Concat(resistance));
            if(chromatic > 0)
                tree.getRoot().addAttribute("chromatic", string.Concat(chromatic));
            if(maxDodgeMod > 0)
                tree.getRoot().addAttribute("maxdodgemod", string.Concat(maxDodgeMod));
            if(maxCastMod > 0)
                tree.getRoot().addAttribute("maxcastmod", string.Concat(maxCastMod));
            if(weightMod > 0)
                tree.getRoot().addAttribute("weightmod", string.Concat(weightMod));
            if(enchant > 0)
                tree.getRoot().addAttribute("enchant", string.Concat(enchant));

            return tree;
        }

        /// <summary>
        /// Reads the base item state first, then overwrites each armour field whose attribute is
        /// present. Missing attributes keep whatever the field already held.
        /// </summary>
        public override void fromXMLNode(XMLNode node) {
            base.fromXMLNode(node);

            // A null node adds nothing here beyond what the base call does.
            if(node != null) {
                if(node.getAttribute("equipimage") != null)
                    equipImage = node.getIntAttribute("equipimage");

                if(node.getAttribute("resistance") != null)
                    resistance = node.getIntAttribute("resistance");
                if(node.getAttribute("chromatic") != null)
                    chromatic = node.getIntAttribute("chromatic");
                if(node.getAttribute("maxdodgemod") != null)
                    maxDodgeMod = node.getIntAttribute("maxdodgemod");
                if(node.getAttribute("maxcastmod") != null)
                    maxCastMod = node.getIntAttribute("maxcastmod");
                if(node.getAttribute("weightmod") != null)
                    weightMod = node.getIntAttribute("weightmod");
                // Parsed as a long, so enchant bits above the int range survive loading.
                if(node.getAttribute("enchant") != null)
                    enchant = node.getLongAttribute("enchant");
            }
        }

        /// <summary>
        /// A shirt or hood counts as blessed whenever the Heritage.OVER_9000 achievement check
        /// returns true. Every other case goes to the base rule.
        /// </summary>
        public override bool isBlessed() {
            if(isShirtOrHood() && Achievements.isCompleted(Heritage.OVER_9000, false))
                return true;
            return base.isBlessed();
        }

        /// <summary>
        /// True only for a positive mask; an enchant of zero means plain armour.
        /// </summary>
        public bool isEnchanted() {
            return enchant > 0;
        }

        public bool isArmour() {
            return this.getProperty(ARMOUR);
        }

        public bool isHelmet() {
            return this.getProperty(HELMET);
        }

        public bool isClosed() {
            return this.getProperty(CLOSED);
        }

        public bool isShirt() {
            return this.getProperty(SHIRT);
        }

        public bool isHood() {
            return this.getProperty(HOOD);
        }

        /// <summary>
        /// Either role bit is enough, and the name, description, blessing and loot tip logic all
        /// branch on this test.
        /// </summary>
        public bool isShirtOrHood() {
            return (this.getProperty(SHIRT) || this.getProperty(HOOD));
        }

        /// <summary>
        /// Builds the display name in layers: a base name, a shirt colour prefix, enchant wording,
        /// and then at most one of the Blessed, Cursed or Worn prefixes. Blessed and Cursed return
        /// early, so such an item never also shows Worn.
        /// </summary>
        public override string getLocalizedName() {
            // A unique item shows its raw name with no lookup, no enchant wording and no state
            // prefix, even when it is enchanted.
            if(this.isUnique())
                return this.getName();

            // Looks up the localized name using the item name as the key in the ArmourNames
            // category.
            string armourName = Localization.getString(StrCat.ArmourNames, this.getName());

            if(isShirtOrHood()) {
                // The colour comes from the current player, not from the item, so every shirt or
                // hood is named with the player's present colour. A colour outside these eight
                // cases adds no prefix.
                switch (Singletons.player.getShirtColor()) {
                    case ShirtColor.Black: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "Black"), armourName);
                        break;
                    }
                    case ShirtColor.Red: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "Red"), armourName);
                        break;
                    }
                    case ShirtColor.Green: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "Green"), armourName);
                        break;
                    }
                    case ShirtColor.Blue: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "Blue"), armourName);
                        break;
                    }
                    case ShirtColor.Orange: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "Orange"), armourName);
                        break;
                    }
                    case ShirtColor.Yellow: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "Yellow"), armourName);
                        break;
                    }
                    case ShirtColor.Pink: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "Pink"), armourName);
                        break;
                    }
                    case ShirtColor.White: {
                        armourName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.ArmourDescs, "White"), armourName);
                        break;
                    }
                }
            }

            // Enchant wording and the Blessed and Cursed prefixes appear only after
            // identification.
            if(this.isIdentified()) {
                if(this.isEnchanted()) {
                    // Exactly two enchants give prefix + name + suffix. Any other positive count
                    // uses the suffix form. For example, a single-enchant cap reads as name plus
                    // suffix.
                    if(Enchants.getEnchantCount(enchant) == 2) {
                        armourName = Localization.getString(StrCat.ItemNames, "DoubleEnchant", Enchants.getItemPrefix(enchant), armourName, Enchants.getArmourSuffix(enchant));
                    }
                    else {
                        armourName = Localization.getString(StrCat.ItemNames, "SingleEnchant", armourName, Enchants.getArmourSuffix(enchant));
                    }
                }
                // Blessed wins over Cursed. For example, an identified item that is both blessed
                // and damaged shows only the Blessed prefix.
                if(this.isBlessed()) {
                    return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Blessed"), armourName);
                }
                else if(this.isCursed()) {
                    return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), armourName);
                }
            }
            else if(this.isInspected() && this.isCursed()) {
                // Before identification, an inspected cursed item still shows the Cursed prefix,
                // but no enchant wording.
                return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), armourName);
            }

            // Reached only when no Blessed or Cursed prefix returned first. For example, an
            // identified, unblessed, uncursed, damaged item with one enchant becomes Worn + (name
            // + suffix).
            if(this.isDamaged()) {
                return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Worn"), armourName);
            }
            
            return armourName;
        }

        /// <summary>
        /// Shirts and hoods always use fixed texts, chosen by whether HELMET is set as well. Other
        /// armour prefers the base description and falls back to a generic helmet or armour text.
        /// </summary>
        public override string getDesc() {
            if(isShirtOrHood()) {
                if(isHelmet())
                    return Localization.getString(StrCat.ArmourDescs, "HoodDesc");
                else
                    return Localization.getString(StrCat.ArmourDescs, "ShirtDesc");
            }
            // The base description is fetched twice: once for the null test and once for the
            // return.
            if(base.getDesc() != null)
                return base.getDesc();
            else if(isHelmet())
                return Localization.getString(StrCat.ArmourDescs, "HelmetDesc");
            else
                return Localization.getString(StrCat.ArmourDescs, "ArmourDesc");
        }

        public int getEquipImage() {
            return equipImage;
        }

        public int getMaxDodgeModifier() {
            return maxDodgeMod;
        }

        public int getMaxCastModifier() {
            return maxCastMod;
        }

        public int getWeightModifier() {
            return weightMod;
        }

        public long getEnchant() {
            return enchant;
        }

        /// <summary>
        /// These four stat getters each return 1 when their mark bit is in the enchant mask and 0
        /// otherwise, so one piece adds at most +1 to each stat.
        /// </summary>
        public int getStrength() {
            if((enchant & Enchants.MARK_OF_STRENGTH) > 0)
                return 1;
            else
                return 0;
        }

        public int getAgility() {
            if((enchant & Enchants.MARK_OF_AGILITY) > 0)
                return 1;
            else
                return 0;
        }

        public int getStamina() {
            if((enchant & Enchants.MARK_OF_STAMINA) > 0)
                return 1;
            else
                return 0;
        }

        public int getCharisma() {
            if((enchant & Enchants.MARK_OF_CHARISMA) > 0)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// The critical flag selects which slot counts: true counts only HELMET items, false counts
        /// only ARMOUR items. For example, Plate Armour gives 5 for false and 0 for true, while
        /// Plate Helm gives 5 for true. A shirt with neither bit set gives 0.
        /// </summary>
        public int getPhysicalResistance(bool critical) {
            if((critical && this.getProperty(HELMET)) || (!critical && this.getProperty(ARMOUR))) {
                // The bonus is +2 when the enchant mask shares a bit with WIELDABLE. With that bit
                // set, Plate Armour gives 7 against non-critical hits.
                if((enchant & WIELDABLE) > 0)
                    return resistance + 2;
                else
                    return resistance;
            }
            else
                return 0;
        }

        /// <summary>
        /// This and the next four getters use the same slot rule as physical resistance but start
        /// from the shared chromatic value. Each adds +2 for a different mask bit, so one item can
        /// have uneven elemental resistances.
        /// </summary>
        public int getDiseaseResistance(bool critical) {
            if((critical && this.getProperty(HELMET)) || (!critical && this.getProperty(ARMOUR))) {
                if((enchant & UNBREAKABLE) > 0)
                    return chromatic + 2;
                else
                    return chromatic;
            }
            else
                return 0;
        }

        public int getPoisonResistance(bool critical) {
            if((critical && this.getProperty(HELMET)) || (!critical && this.getProperty(ARMOUR))) {
                if((enchant & BURNABLE) > 0)
                    return chromatic + 2;
                else
                    return chromatic;
            }
            else
                return 0;
        }

        public int getFireResistance(bool critical) {
            if((critical && this.getProperty(HELMET)) || (!critical && this.getProperty(ARMOUR))) {
                if((enchant & FREEZABLE) > 0)
                    return chromatic + 2;
                else
                    return chromatic;
            }
            else
                return 0;
        }

        public int getFrostResistance(bool critical) {
            if((critical && this.getProperty(HELMET)) || (!critical && this.getProperty(ARMOUR))) {
                if((enchant & SHOCKABLE) > 0)
                    return chromatic + 2;
                else
                    return chromatic;
            }
            else
                return 0;
        }

        public int getShockResistance(bool critical) {
            if((critical && this.getProperty(HELMET)) || (!critical && this.getProperty(ARMOUR))) {
                if((enchant & DECURSABLE) > 0)
                    return chromatic + 2;
                else
                    return chromatic;
            }
            else
                return 0;
        }

        /// <summary>
        /// Each of these four getters returns 1 when its own mask bit is set in the enchant mask,
        /// and 0 otherwise.
        /// </summary>
        public int getHealthMultiplier() {
            if((enchant & SHOOTABLE) > 0)
                return 1;
            else
                return 0;
        }

        public int getEnergyModifier() {
            if((enchant & READABLE) > 0)
                return 1;
            else
                return 0;
        }

        public int getLuckModifier() {
            if((enchant & STACKABLE) > 0)
                return 1;
            else
                return 0;
        }

        public int getLightRadius() {
            if((enchant & THROWABLE) > 0)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// No bit in the mask affects this value, so armour always contributes zero search radius.
        /// </summary>
        public int getSearchRadius() {
            return 0;
        }

        /// <summary>
        /// These toggle single role bits in the inherited property mask and leave the other bits
        /// alone.
        /// </summary>
        public void setArmour(bool state) {
            this.setProperty(ARMOUR, state);
        }

        public void setHelmet(bool state) {
            this.setProperty(HELMET, state);
        }

        public void setClosed(bool state) {
            this.setProperty(CLOSED, state);
        }

        public void setShirt(bool state) {
            this.setProperty(SHIRT, state);
        }

        public void setHood(bool state) {
            this.setProperty(HOOD, state);
        }

        public void setEquipImage(int equipImage) {
            this.equipImage = equipImage;
        }

        /// <summary>
        /// Unlike the modifier setters below, the two resistance setters accept any value,
        /// including negatives.
        /// </summary>
        public void setPhysicalResistance(int resistance) {
            this.resistance = resistance;
        }

        public void setChromaticResistance(int chromatic) {
            this.chromatic = chromatic;
        }

        /// <summary>
        /// A negative argument is ignored and the previous value is kept. The same rule holds for
        /// the cast and weight setters below.
        /// </summary>
        public void setMaxDodgeModifier(int maxDodgeMod) {
            if(maxDodgeMod >= 0)
                this.maxDodgeMod = maxDodgeMod;
        }

        public void setMaxCastModifier(int maxCastMod) {
            if(maxCastMod >= 0)
                this.maxCastMod = maxCastMod;
        }

        public void setWeightModifier(int weightMod) {
            if(weightMod >= 0)
                this.weightMod = weightMod;
        }

        /// <summary>
        /// The mask is stored as given. The name and stat getters read it directly.
        /// </summary>
        public void setEnchant(long enchant) {
            this.enchant = enchant;
        }

        /// <summary>
        /// Builds newline-separated stat lines through localized format keys. Shirts and hoods list
        /// only the dodge and cast caps. Other armour adds both resistances, plus a weight line
        /// only when weightMod is positive.
        /// </summary>
        public override string getLootTipString() {
            if(isShirtOrHood()) {
                // The shirt or hood branch comes first, so its short form is used even when the
                // item has a weight modifier.
                return Localization.getString(StrCat.LootTips, "Max Dodge Modifier: %d", maxDodgeMod)+"\n"+
                       Localization.getString(StrCat.LootTips, "Max Cast Modifier: %d", maxCastMod);
            }
            else if(weightMod > 0) {
                // Weight is shown negated. For example, Plate Armour with weightMod 3 displays -3.
                return Localization.getString(StrCat.LootTips, "Physical Resistance: %d", resistance)+"\n"+
                       Localization.getString(StrCat.LootTips, "Chromatic Resistance: %d", chromatic)+"\n"+
                       Localization.getString(StrCat.LootTips, "Max Dodge Modifier: %d", maxDodgeMod)+"\n"+
                       Localization.getString(StrCat.LootTips, "Max Cast Modifier: %d", maxCastMod)+"\n"+
                       Localization.getString(StrCat.LootTips, "Weight Modifier: %d",-weightMod);
            }
            else {
                return Localization.getString(StrCat.LootTips, "Physical Resistance: %d", resistance)+"\n"+
                       Localization.getString(StrCat.LootTips, "Chromatic Resistance: %d", chromatic)+"\n"+
                       Localization.getString(StrCat.LootTips, "Max Dodge Modifier: %d", maxDodgeMod)+"\n"+
                       Localization.getString(StrCat.LootTips, "Max Cast Modifier: %d", maxCastMod);
            }
        }

        /// <summary>
        /// Returns a list tree whose root carries a list name and probability 16. Each child is one
        /// armour template, built as a live Armour and then serialized. Children appear in this
        /// order: body armour, optional hoard armour, caps and helms, optional hoard helms, fine
        /// variants, royal pieces.
        /// </summary>
        public static XMLTree createArmourList() {
            XMLTree list = new XMLTree("<list name=\"Armour list\" probability=\"16\"/>");
            // One variable is reused for every entry. Each addChild takes the root of a fresh
            // toXMLTree result, so reassigning temp afterwards does not change entries already
            // added.
            Armour temp  = null;

            // The base body armour tier runs from Padded to Plate. Probability drops from 10 to 2
            // as physical resistance rises from 1 to 5, while the dodge and cast caps fall from 4
            // to 0.
            temp = new Armour();
            temp.setName("Padded Armour");
            temp.setImageIndex(208);
            temp.setEquipImage(20);
            temp.setProbability(10);
            temp.setSize(2, 2);
            // setProperties replaces the whole mask with these bits, so every entry is set up with
            // only the flags named in its call.
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(25);
            temp.setPhysicalResistance(1);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(4);
            // Zero is accepted but then left out by toXMLTree, so the serialized entry has no
            // weightmod attribute.
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            temp = new Armour();
            temp.setName("Leather Armour");
            temp.setImageIndex(210);
            temp.setEquipImage(21);
            temp.setProbability(8);
            temp.setSize(2, 2);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(50);
            temp.setPhysicalResistance(2);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(3);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Studded Armour");
            temp.setImageIndex(212);
            temp.setEquipImage(22);
            temp.setProbability(6);
            temp.setSize(2, 2);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(3);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(2);
            temp.setMaxCastModifier(2);
            temp.setWeightModifier(1);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Chain Armour");
            temp.setImageIndex(64);
            temp.setEquipImage(23);
            temp.setProbability(4);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(150);
            temp.setPhysicalResistance(4);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(1);
            temp.setMaxCastModifier(1);
            temp.setWeightModifier(2);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Plate Armour");
            temp.setImageIndex(66);
            temp.setEquipImage(24);
            temp.setProbability(2);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(200);
            temp.setPhysicalResistance(5);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(0);
            temp.setMaxCastModifier(0);
            temp.setWeightModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            // The robes have no physical resistance but the highest cast cap, 5. Each has
            // probability 1.
            temp = new Armour();
            temp.setName("Celestial Robe");
            temp.setImageIndex(72);
            temp.setEquipImage(30);
            temp.setProbability(1);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            temp = new Armour();
            temp.setName("Draconic Robe");
            temp.setImageIndex(74);
            temp.setEquipImage(31);
            temp.setProbability(1);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Infernal Robe");
            temp.setImageIndex(76);
            temp.setEquipImage(32);
            temp.setProbability(1);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Arcane Robe");
            temp.setImageIndex(78);
            temp.setEquipImage(33);
            temp.setProbability(1);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            // getLastChild must run right after that entry's addChild, so the heritage attribute
            // lands on the robe just appended. The same pattern is used for the next two robes and
            // the matching cowls.
            list.getRoot().getLastChild().addAttribute("heritage", string.Concat(77));

            temp = new Armour();
            temp.setName("Bestial Robe");
            temp.setImageIndex(80);
            temp.setEquipImage(34);
            temp.setProbability(1);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            list.getRoot().getLastChild().addAttribute("heritage", string.Concat(78));

            temp = new Armour();
            temp.setName("Abyssal Robe");
            temp.setImageIndex(82);
            temp.setEquipImage(35);
            temp.setProbability(1);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            list.getRoot().getLastChild().addAttribute("heritage", string.Concat(79));

            // These entries exist in the list only when Singletons.THE_HOARD is true at the time
            // the list is built, so the list's contents depend on that flag.
            if(Singletons.THE_HOARD) {
                temp = new Armour();
                temp.setName("Winter Armour");
                temp.setImageIndex(214);
                temp.setEquipImage(25);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
                temp.setBaseCost(40);
                temp.setPhysicalResistance(1);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(4);
                temp.setMaxCastModifier(4);
                temp.setWeightModifier(0);
                list.getRoot().addChild(temp.toXMLTree().getRoot());

                temp = new Armour();
                temp.setName("Dragonhide Armour");
                temp.setImageIndex(216);
                temp.setEquipImage(26);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
                temp.setBaseCost(140);
                temp.setPhysicalResistance(2);
                temp.setChromaticResistance(1);
                temp.setMaxDodgeModifier(4);
                temp.setMaxCastModifier(3);
                temp.setWeightModifier(0);
                list.getRoot().addChild(temp.toXMLTree().getRoot());

                temp = new Armour();
                temp.setName("Bloodrage Armour");
                temp.setImageIndex(218);
                temp.setEquipImage(27);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
                temp.setBaseCost(280);
                temp.setPhysicalResistance(3);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(3);
                temp.setMaxCastModifier(2);
                temp.setWeightModifier(1);
                list.getRoot().addChild(temp.toXMLTree().getRoot());

                temp = new Armour();
                temp.setName("Blackthorn Armour");
                temp.setImageIndex(68);
                temp.setEquipImage(28);
                temp.setProbability(1);
                temp.setSize(2, 3);
                temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
                temp.setBaseCost(420);
                temp.setPhysicalResistance(4);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(2);
                temp.setMaxCastModifier(1);
                temp.setWeightModifier(2);
                list.getRoot().addChild(temp.toXMLTree().getRoot());

                temp = new Armour();
                temp.setName("Ebonheart Armour");
                temp.setImageIndex(70);
                temp.setEquipImage(29);
                temp.setProbability(1);
                temp.setSize(2, 3);
                temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
                temp.setBaseCost(560);
                temp.setPhysicalResistance(5);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(1);
                temp.setMaxCastModifier(0);
                temp.setWeightModifier(3);
                list.getRoot().addChild(temp.toXMLTree().getRoot());
            }

            // Caps have HELMET but not CLOSED and take a 2 by 1 space. No helmet entry calls
            // setWeightModifier, so helmets serialize without weightmod and never get a weight
            // line in loot tips.
            temp = new Armour();
            temp.setName("Padded Cap");
            temp.setImageIndex(428);
            temp.setEquipImage(0);
            temp.setProbability(10);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(20);
            temp.setPhysicalResistance(1);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(4);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Leather Cap");
            temp.setImageIndex(430);
            temp.setEquipImage(1);
            temp.setProbability(10);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(20);
            temp.setPhysicalResistance(1);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(4);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Studded Cap");
            temp.setImageIndex(444);
            temp.setEquipImage(2);
            temp.setProbability(8);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(40);
            temp.setPhysicalResistance(2);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Plate Cap");
            temp.setImageIndex(446);
            temp.setEquipImage(3);
            temp.setProbability(6);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(60);
            temp.setPhysicalResistance(3);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(2);
            temp.setMaxCastModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            // Helms add CLOSED and take 2 by 2. Like body armour, they run from resistance 2 up to
            // 5 as probability falls.
            temp = new Armour();
            temp.setName("Leather Helm");
            temp.setImageIndex(224);
            temp.setEquipImage(4);
            temp.setProbability(8);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(40);
            temp.setPhysicalResistance(2);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(2);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Studded Helm");
            temp.setImageIndex(226);
            temp.setEquipImage(5);
            temp.setProbability(6);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(70);
            temp.setPhysicalResistance(3);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(2);
            temp.setMaxCastModifier(2);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Chain Helm");
            temp.setImageIndex(228);
            temp.setEquipImage(6);
            temp.setProbability(4);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(4);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(1);
            temp.setMaxCastModifier(1);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Plate Helm");
            temp.setImageIndex(230);
            temp.setEquipImage(7);
            temp.setProbability(2);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(150);
            temp.setPhysicalResistance(5);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(0);
            temp.setMaxCastModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            // The cowl set mirrors the robes: no physical resistance, cast cap 5, probability 1,
            // and the last three carry the same heritage values as the last three robes.
            temp = new Armour();
            temp.setName("Celestial Cowl");
            temp.setImageIndex(242);
            temp.setEquipImage(13);
            temp.setProbability(1);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(50);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Draconic Cowl");
            temp.setImageIndex(244);
            temp.setEquipImage(14);
            temp.setProbability(1);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(50);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Infernal Cowl");
            temp.setImageIndex(246);
            temp.setEquipImage(15);
            temp.setProbability(1);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(50);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Arcane Cowl");
            temp.setImageIndex(248);
            temp.setEquipImage(16);
            temp.setProbability(1);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(50);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            list.getRoot().getLastChild().addAttribute("heritage", string.Concat(77));

            temp = new Armour();
            temp.setName("Bestial Cowl");
            temp.setImageIndex(250);
            temp.setEquipImage(17);
            temp.setProbability(1);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(50);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            list.getRoot().getLastChild().addAttribute("heritage", string.Concat(78));

            temp = new Armour();
            temp.setName("Abyssal Cowl");
            temp.setImageIndex(252);
            temp.setEquipImage(18);
            temp.setProbability(1);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(50);
            temp.setPhysicalResistance(0);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(5);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            list.getRoot().getLastChild().addAttribute("heritage", string.Concat(79));

            if(Singletons.THE_HOARD) {
                temp = new Armour();
                temp.setName("Winter Helm");
                // The image index is the same one Leather Helm uses, while the equip image
                // differs.
                temp.setImageIndex(224);
                temp.setEquipImage(8);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
                temp.setBaseCost(40);
                temp.setPhysicalResistance(1);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(4);
                temp.setMaxCastModifier(3);
                list.getRoot().addChild(temp.toXMLTree().getRoot());
                
                temp = new Armour();
                temp.setName("Dragonhide Helm");
                temp.setImageIndex(234);
                temp.setEquipImage(9);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
                temp.setBaseCost(120);
                temp.setPhysicalResistance(2);
                temp.setChromaticResistance(1);
                temp.setMaxDodgeModifier(4);
                temp.setMaxCastModifier(2);
                list.getRoot().addChild(temp.toXMLTree().getRoot());
                
                temp = new Armour();
                temp.setName("Bloodrage Helm");
                temp.setImageIndex(236);
                temp.setEquipImage(10);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
                temp.setBaseCost(200);
                temp.setPhysicalResistance(3);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(3);
                temp.setMaxCastModifier(2);
                list.getRoot().addChild(temp.toXMLTree().getRoot());
                
                temp = new Armour();
                temp.setName("Blackthorn Helm");
                temp.setImageIndex(238);
                temp.setEquipImage(11);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
                temp.setBaseCost(280);
                temp.setPhysicalResistance(4);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(2);
                temp.setMaxCastModifier(1);
                list.getRoot().addChild(temp.toXMLTree().getRoot());

                temp = new Armour();
                temp.setName("Ebonheart Helm");
                temp.setImageIndex(240);
                temp.setEquipImage(12);
                temp.setProbability(1);
                temp.setSize(2, 2);
                temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
                temp.setBaseCost(420);
                temp.setPhysicalResistance(5);
                temp.setChromaticResistance(2);
                temp.setMaxDodgeModifier(1);
                temp.setMaxCastModifier(0);
                list.getRoot().addChild(temp.toXMLTree().getRoot());
            }

            // The fine variants reuse the base pieces' images and mostly add one point to the
            // dodge cap at a higher cost. All of them have probability 0, unlike the stock entries
            // above.
            temp = new Armour();
            temp.setName("Fine Padded Armour");
            temp.setImageIndex(208);
            temp.setEquipImage(20);
            temp.setProbability(0);
            temp.setSize(2, 2);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(35);
            temp.setPhysicalResistance(1);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(5);
            temp.setMaxCastModifier(4);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            temp = new Armour();
            temp.setName("Fine Leather Armour");
            temp.setImageIndex(210);
            temp.setEquipImage(21);
            temp.setProbability(0);
            temp.setSize(2, 2);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(70);
            temp.setPhysicalResistance(2);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(3);
            temp.setWeightModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Fine Studded Armour");
            temp.setImageIndex(212);
            temp.setEquipImage(22);
            temp.setProbability(0);
            temp.setSize(2, 2);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(140);
            temp.setPhysicalResistance(3);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(2);
            temp.setWeightModifier(1);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Fine Chain Armour");
            temp.setImageIndex(64);
            temp.setEquipImage(23);
            temp.setProbability(0);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(210);
            temp.setPhysicalResistance(4);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(2);
            temp.setMaxCastModifier(1);
            temp.setWeightModifier(2);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Fine Plate Armour");
            temp.setImageIndex(66);
            temp.setEquipImage(24);
            temp.setProbability(0);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG);
            temp.setBaseCost(280);
            temp.setPhysicalResistance(5);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(1);
            temp.setMaxCastModifier(0);
            temp.setWeightModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            // The fine caps and helms follow the same pattern for helmets: the same images and
            // equip images as their base pieces, better caps, probability 0.
            temp = new Armour();
            temp.setName("Fine Padded Cap");
            temp.setImageIndex(428);
            temp.setEquipImage(0);
            temp.setProbability(0);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(30);
            temp.setPhysicalResistance(1);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(5);
            temp.setMaxCastModifier(4);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            temp = new Armour();
            temp.setName("Fine Leather Cap");
            temp.setImageIndex(430);
            temp.setEquipImage(1);
            temp.setProbability(0);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(30);
            temp.setPhysicalResistance(1);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(5);
            temp.setMaxCastModifier(4);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Fine Studded Cap");
            temp.setImageIndex(444);
            temp.setEquipImage(2);
            temp.setProbability(0);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(60);
            temp.setPhysicalResistance(2);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Fine Plate Cap");
            temp.setImageIndex(446);
            temp.setEquipImage(3);
            temp.setProbability(0);
            temp.setSize(2, 1);
            temp.setProperties(HELMET|EQUIPPABLE_FLAG);
            temp.setBaseCost(85);
            temp.setPhysicalResistance(3);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Fine Leather Helm");
            temp.setImageIndex(224);
            temp.setEquipImage(4);
            temp.setProbability(0);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(60);
            temp.setPhysicalResistance(2);
            temp.setChromaticResistance(1);
            temp.setMaxDodgeModifier(4);
            temp.setMaxCastModifier(2);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            temp = new Armour();
            temp.setName("Fine Studded Helm");
            temp.setImageIndex(226);
            temp.setEquipImage(5);
            temp.setProbability(0);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(100);
            temp.setPhysicalResistance(3);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(2);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            temp = new Armour();
            temp.setName("Fine Chain Helm");
            temp.setImageIndex(228);
            temp.setEquipImage(6);
            temp.setProbability(0);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(140);
            temp.setPhysicalResistance(4);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(2);
            temp.setMaxCastModifier(1);
            list.getRoot().addChild(temp.toXMLTree().getRoot());
            
            temp = new Armour();
            temp.setName("Fine Plate Helm");
            temp.setImageIndex(230);
            temp.setEquipImage(7);
            temp.setProbability(0);
            temp.setSize(2, 2);
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG);
            temp.setBaseCost(210);
            temp.setPhysicalResistance(5);
            temp.setChromaticResistance(2);
            temp.setMaxDodgeModifier(1);
            temp.setMaxCastModifier(0);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            // The royal pieces carry UNIQUE_FLAG, so getLocalizedName returns their raw names
            // without enchant wording. Their preset enchant masks still feed the stat and
            // resistance getters.
            temp = new Armour();
            temp.setName("Royal Armour");
            temp.setImageIndex(84);
            temp.setEquipImage(36);
            temp.setProbability(0);
            temp.setSize(2, 3);
            temp.setProperties(ARMOUR|EQUIPPABLE_FLAG|UNIQUE_FLAG);
            // Stored as given. The name and stat getters decide which bits matter.
            temp.setEnchant(557842432L);
            temp.setBaseCost(500);
            temp.setPhysicalResistance(5);
            temp.setChromaticResistance(3);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            temp = new Armour();
            temp.setName("Royal Helm");
            temp.setImageIndex(254);
            temp.setEquipImage(19);
            temp.setProbability(0);
            temp.setSize(2, 2);
            // Unlike Royal Armour, this piece also sets CLOSED, as the other helms do.
            temp.setProperties(HELMET|CLOSED|EQUIPPABLE_FLAG|UNIQUE_FLAG);
            temp.setEnchant(562036736L);
            temp.setBaseCost(350);
            temp.setPhysicalResistance(5);
            temp.setChromaticResistance(3);
            temp.setMaxDodgeModifier(3);
            temp.setMaxCastModifier(3);
            list.getRoot().addChild(temp.toXMLTree().getRoot());

            // The caller gets the whole tree; no Armour objects are kept after it is built.
            return list;
        }
    }
}
