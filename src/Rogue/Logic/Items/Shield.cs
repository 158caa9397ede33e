/*
 * Models a shield item that carries block modifiers, an off-hand image index, optional bash damage
 * and a bit mask of enchantments. Shields are built empty, copied, or loaded from XML through
 * fromXMLNode, and toXMLTree writes the same attributes plus a damage child node back. The enchant
 * mask drives both the displayed name, through the Enchants lookups, and the stat getters, each of
 * which returns 1 when its bit is set and 0 otherwise. A shared FIST instance is created once when
 * the type is initialised and found by name through getStaticShield. createShieldList produces the
 * XML list of shield types.
 */
using System;
using Jaldalin.XML;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items
{
    public class Shield : Item, Enchantable {
        /// <summary>
        /// Single shared instance built at type initialisation; getStaticShield hands out this same
        /// object, so a change to it is seen by every holder.
        /// </summary>
        public static Shield FIST = createFist();

        private int offHandImage;
        private int minBlockMod;
        private int maxBlockMod;
        /// <summary>
        /// Bash damage; null when none is set, and copies get their own Damage object.
        /// </summary>
        private Damage damage;
        /// <summary>
        /// Bit mask of enchantments; only positive values count as enchanted and get written to
        /// XML.
        /// </summary>
        private long enchant;

        static Shield createFist() {
            Shield fist = new Shield();

            fist.setName(Localization.getString(StrCat.WeaponNames, "Fist"));
            // The fist deals the fixed damage expression "1".
            fist.setDamage(new Damage("1"));
            fist.setProperties(134225920L);

            return fist;
        }
        
        public static Shield getStaticShield(String name) {
            // Returns FIST when the name compares equal to FIST's current name, and null for a
            // null or any other name; string.CompareTo compares using the current culture.
            if(name != null && name.CompareTo(FIST.getName()) == 0) return FIST;
            return null;
        }
        

        public Shield() : base(ItemType.Shield) {
        }

        public Shield(Shield shield) : base(shield) {
            offHandImage = shield.offHandImage;
            minBlockMod = shield.minBlockMod;
            maxBlockMod = shield.maxBlockMod;
            // Damage is copied into a new object so the copy and the source never share it; a null
            // damage stays null.
            if(shield.damage != null) damage = new Damage(shield.damage);
            enchant = shield.enchant;
        }

        /// <summary>
        /// Starts as an empty shield, then fromXMLNode fills the base and shield fields; any
        /// attribute absent from the node stays 0.
        /// </summary>
        public Shield(XMLNode node) : base(ItemType.Shield) {
            fromXMLNode(node);
        }

        public override Item duplicate() {
            return new Shield(this);
        }

        public override XMLTree toXMLTree() {
            XMLTree tree = base.toXMLTree();

            // The off-hand image is always written; the block modifiers and enchant only when
            // positive, so a zero or negative value reloads as 0 on a new shield.
            tree.getRoot().addAttribute("offhandimage",   offHandImage + "");

            if(minBlockMod > 0) tree.getRoot().addAttribute("minblockmod", minBlockMod + "");
            if(maxBlockMod > 0) tree.getRoot().addAttribute("maxblockmod", maxBlockMod + "");
            if(enchant > 0) tree.getRoot().addAttribute("enchant", enchant + "");
            if(damage != null) {
                // Damage is stored as a child node, wrapped in a new XMLNode built from the root
                // of its own tree.
                XMLNode node = damage.toXMLTree().getRoot();

                tree.getRoot().addChild(new XMLNode(node));
            }

            return tree;
        }

        public override void fromXMLNode(XMLNode node) {
            base.fromXMLNode(node);

            if(node == null) return;

            if(node.getAttribute("offhandimage") != null) offHandImage = node.getIntAttribute("offhandimage");
            if(node.getAttribute("minblockmod") != null) minBlockMod = node.getIntAttribute("minblockmod");
            if(node.getAttribute("maxblockmod") != null) maxBlockMod = node.getIntAttribute("maxblockmod");
            if(node.getAttribute("enchant") != null) enchant = node.getLongAttribute("enchant");

            // Walks the children in sibling order for countChildren steps; each child named damage
            // replaces the current Damage, so the last one wins and a node with no damage child
            // keeps the existing value.
            if(node.getChild() != null) {
                XMLNode subNode = node.getChild();
                int childCount = node.countChildren();
                for(int i = 0; i < childCount; i++) {
                    if(subNode.getName().CompareTo("damage") == 0) damage = new Damage(subNode);
                    subNode = subNode.getNext();
                }
            }
        }

        public bool isEnchanted() {
            return enchant > 0;
        }

        public override string getLocalizedName() {
            // Unique shields show their raw name with no localization, enchant text or prefix.
            if(isUnique()) return getName();

            string locName = Localization.getString(StrCat.ShieldNames, getName());
            if(isIdentified()) {
                if(isEnchanted()) {
                    // Exactly two enchantments use the double form with an item prefix and armour
                    // suffix; any other positive count uses the single form with the suffix only.
                    if(Enchants.getEnchantCount(enchant) == 2) locName = Localization.getString(StrCat.ItemNames, "DoubleEnchant", Enchants.getItemPrefix(enchant), locName, Enchants.getArmourSuffix(enchant));
                    else locName = Localization.getString(StrCat.ItemNames, "SingleEnchant", locName, Enchants.getArmourSuffix(enchant));
                }
                // Blessed and cursed return here, so an identified blessed or cursed shield never
                // also gets the Worn prefix; only one status prefix is ever applied.
                if(isBlessed()) return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Blessed"), locName);
                else if(isCursed()) return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), locName);
            }else if(isInspected() && isCursed()) return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), locName);
            // Reached for identified shields that are neither blessed nor cursed, and for
            // unidentified ones that are not both inspected and cursed.
            if(isDamaged()) return Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Worn"), locName);

            return locName;
        }

        public override string getDesc() {
            // An item-specific description, such as the one set for the last entry in
            // createShieldList, wins over the generic shield text.
            if(base.getDesc() != null) return base.getDesc();

            return Localization.getString(StrCat.ShieldDescs, "ShieldDesc");
        }

        public int getOffhandImage() {
            return offHandImage;
        }

        public int getMinBlockModifier() {
            return minBlockMod;
        }

        public int getMaxBlockModifier() {
            return maxBlockMod;
        }

        public Damage getDamage() {
            return damage;
        }

        public long getEnchant() {
            return enchant;
        }

        public int getStrength() {
            // Each of the following stat getters returns 1 when the AND of enchant with its mask
            // is positive and 0 otherwise; the resistance getters do not read the critical flag.
            if((enchant & Enchants.MARK_OF_STRENGTH) <= 0) return 0;
            return 1;
        }

        public int getAgility() {
            if((enchant & Enchants.MARK_OF_AGILITY) <= 0) return 0;
            return 1;
        }

        public int getStamina() {
            if((enchant & Enchants.MARK_OF_STAMINA) <= 0) return 0;
            return 1;
        }

        public int getCharisma() {
            if((enchant & Enchants.MARK_OF_CHARISMA) <= 0) return 0;
            return 1;
        }

        public int getPhysicalResistance(bool critical) {
            if((enchant & WIELDABLE) <= 0) return 0;
            return 1;
        }

        public int getFireResistance(bool critical) {
            if((enchant & FREEZABLE) <= 0) return 0;
            return 1;
        }

        public int getFrostResistance(bool critical) {
            if((enchant & SHOCKABLE) <= 0) return 0;
            return 1;
        }

        public int getShockResistance(bool critical) {
            if((enchant & DECURSABLE) <= 0) return 0;
            return 1;
        }

        public int getPoisonResistance(bool critical) {
            if((enchant & BURNABLE) <= 0) return 0;
            return 1;
        }

        public int getDiseaseResistance(bool critical) {
            if((enchant & UNBREAKABLE) <= 0) return 0;
            return 1;
        }

        public int getHealthMultiplier() {
            if((enchant & SHOOTABLE) <= 0) return 0;
            return 1;
        }

        public int getEnergyModifier() {
            if((enchant & READABLE) <= 0) return 0;
            return 1;
        }

        public int getLuckModifier() {
            if((enchant & STACKABLE) <= 0) return 0;
            return 1;
        }

        public int getLightRadius() {
            if((enchant & THROWABLE) <= 0) return 0;
            return 1;
        }

        public int getSearchRadius() {
            // No enchant bit affects the search radius, so this is always 0.
            return 0;
        }

        public void setOffhandImage(int offHandImage) {
            this.offHandImage = offHandImage;
        }

        public void setMinBlockModifier(int minBlockMod) {
            this.minBlockMod = minBlockMod;
        }

        public void setMaxBlockModifier(int maxBlockMod) {
            this.maxBlockMod = maxBlockMod;
        }

        public void setDamage(Damage damage) {
            this.damage = damage;
        }

        public void setEnchant(long enchant) {
            this.enchant = enchant;
        }

        public override string getLootTipString() {
            // Three lines joined by newlines; damage must be non-null here because its expression
            // is read without a check.
            return Localization.getString(StrCat.LootTips, "Min Block Modifier: %d", minBlockMod) + "\n" +
                   Localization.getString(StrCat.LootTips, "Max Block Modifier: %d", maxBlockMod) + "\n" +
                   Localization.getString(StrCat.LootTips, "Shield Bash Damage: %s", damage.getExpression());
        }

        public static XMLTree createShieldList() {
            // Root list node with probability 8; nine shield entries follow.
            XMLTree tree = new XMLTree("<list name=\"Shield list\" probability=\"" + 8 + "\"/>");
            // One variable is reused: each entry is a fresh Shield serialized right away, so
            // reassigning it does not alter entries already added.
            Shield shieldLeather = null;

            shieldLeather = new Shield();
            shieldLeather.setName("Buckler");
            shieldLeather.setImageIndex(200);
            shieldLeather.setOffhandImage(66);
            shieldLeather.setDamage(new Damage("D3"));
            shieldLeather.setProbability(10);
            shieldLeather.setSize(2, 2);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(25);
            shieldLeather.setMinBlockModifier(1);
            shieldLeather.setMaxBlockModifier(2);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());

            shieldLeather = new Shield();

            shieldLeather.setName("Target");
            shieldLeather.setImageIndex(202);
            shieldLeather.setOffhandImage(67);
            shieldLeather.setDamage(new Damage("D3"));
            shieldLeather.setProbability(10);
            shieldLeather.setSize(2, 2);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(40);
            shieldLeather.setMinBlockModifier(1);
            shieldLeather.setMaxBlockModifier(3);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());
            
            shieldLeather = new Shield();

            shieldLeather.setName("Shield");
            shieldLeather.setImageIndex(88);
            shieldLeather.setOffhandImage(68);
            shieldLeather.setDamage(new Damage("D6"));
            shieldLeather.setProbability(5);
            shieldLeather.setSize(2, 3);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(60);
            shieldLeather.setMinBlockModifier(2);
            shieldLeather.setMaxBlockModifier(4);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());
            
            shieldLeather = new Shield();

            shieldLeather.setName("Barrier");
            shieldLeather.setImageIndex(90);
            shieldLeather.setOffhandImage(69);
            shieldLeather.setDamage(new Damage("D6"));
            shieldLeather.setProbability(5);
            shieldLeather.setSize(2, 3);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(80);
            shieldLeather.setMinBlockModifier(2);
            shieldLeather.setMaxBlockModifier(5);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());
            
            shieldLeather = new Shield();

            // The fine variants repeat the basic four with +1 bash damage, a cost 10 higher and a
            // lower probability, keeping the same block modifiers.
            shieldLeather.setName("Fine Buckler");
            shieldLeather.setImageIndex(204);
            shieldLeather.setOffhandImage(76);
            shieldLeather.setDamage(new Damage("D3+1"));
            shieldLeather.setProbability(2);
            shieldLeather.setSize(2, 2);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(35);
            shieldLeather.setMinBlockModifier(1);
            shieldLeather.setMaxBlockModifier(2);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());

            shieldLeather = new Shield();

            shieldLeather.setName("Fine Target");
            shieldLeather.setImageIndex(206);
            shieldLeather.setOffhandImage(77);
            shieldLeather.setDamage(new Damage("D3+1"));
            shieldLeather.setProbability(2);
            shieldLeather.setSize(2, 2);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(50);
            shieldLeather.setMinBlockModifier(1);
            shieldLeather.setMaxBlockModifier(3);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());
            
            shieldLeather = new Shield();

            shieldLeather.setName("Fine Shield");
            shieldLeather.setImageIndex(92);
            shieldLeather.setOffhandImage(78);
            shieldLeather.setDamage(new Damage("D6+1"));
            shieldLeather.setProbability(1);
            shieldLeather.setSize(2, 3);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(70);
            shieldLeather.setMinBlockModifier(2);
            shieldLeather.setMaxBlockModifier(4);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());
            
            shieldLeather = new Shield();

            shieldLeather.setName("Fine Barrier");
            shieldLeather.setImageIndex(94);
            shieldLeather.setOffhandImage(79);
            shieldLeather.setDamage(new Damage("D6+1"));
            shieldLeather.setProbability(1);
            shieldLeather.setSize(2, 3);
            shieldLeather.setProperties(WIELDABLE);
            shieldLeather.setBaseCost(90);
            shieldLeather.setMinBlockModifier(2);
            shieldLeather.setMaxBlockModifier(5);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());

            shieldLeather = new Shield();

            // A named shield with probability 0, its own localized description, and property and
            // enchant masks set directly instead of WIELDABLE.
            shieldLeather.setName("Dawid's Shield");
            shieldLeather.setDesc(Localization.getString(StrCat.ShieldDescs, "Dawid's Shield"));
            shieldLeather.setImageIndex(100);
            shieldLeather.setOffhandImage(73);
            shieldLeather.setDamage(new Damage("D6+D3"));
            shieldLeather.setProbability(0);
            shieldLeather.setSize(2, 3);
            shieldLeather.setProperties(134221824L);
            shieldLeather.setEnchant(134217736L);
            shieldLeather.setBaseCost(100);
            shieldLeather.setMinBlockModifier(2);
            shieldLeather.setMaxBlockModifier(4);

            tree.getRoot().addChild(shieldLeather.toXMLTree().getRoot());

            return tree;
        }
    }
}
