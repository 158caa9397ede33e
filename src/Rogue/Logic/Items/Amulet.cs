using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items {
    /// <summary>
    /// Represents a amulet item that is wearable.
    /// </summary>
    public class Amulet : Item, Enchantable {
        // Bitflags for special amulets.
        private long effect = 0; // The effects of the amulet (as well as makes the amulet unique).
        private long enchant = 0; // Enchantments
        private int cooldown = 0; // Count down until the amulet can be used.

        /// <summary>
        /// Creates a new instance of Amulet. This only initializes an ItemType of Amulet. All
        /// other parameters must be set manually.
        /// </summary>
        public Amulet() : 
                base(ItemType.Amulet) {
        }

        /// <summary>
        /// Creates a new instance of Amulet, which is a carbon copy of another Amulet.
        /// </summary>
        /// <param name="amulet">The Amulet to copy from.</param>
        public Amulet(Amulet amulet) : base(amulet) {
            // The copy takes the effect, enchantments and remaining cooldown, so a duplicate
            // cannot be used before the original could.
            effect = amulet.effect;
            enchant = amulet.enchant;
            cooldown = amulet.cooldown;
        }

        /// <summary>
        /// Creates a new instance of Amulet from XML data.
        /// </summary>
        /// <param name="node">The XMLNode with the Amulet's data.</param>
        public Amulet(XMLNode node) :
                base(ItemType.Amulet) {
            // The item type is set by the base constructor before the node is read.
            fromXMLNode(node);
        }

        /// <summary>
        /// Duplicates the amulet in a copying constructor.
        /// </summary>
        /// <returns>Duplicated Amulet.</returns>
        public override Rogue.Logic.Items.Item duplicate() {
            // Returns an Amulet so the copy keeps its effect, enchantments and cooldown, not just
            // the base item state.
            return new Rogue.Logic.Items.Amulet(this);
        }

        /// <summary>
        /// Returns an XMLTree that represents the full state of the Amulet.
        /// </summary>
        /// <returns>An XMLTree that represents the Amulet's full state.</returns>
        public override XMLTree toXMLTree() {
            XMLTree tree = base.toXMLTree();
            // The effect is always written, even when zero, because it picks the amulet kind that
            // names, descriptions and bonuses all depend on.
            tree.getRoot().addAttribute("effect", effect + "");
            // Enchant and cooldown are written only when positive; on load a missing attribute
            // leaves the field unchanged, which is zero for a new Amulet.
            if(enchant > 0) {
                tree.getRoot().addAttribute("enchant", enchant + "");
            }
            if(cooldown > 0) {
                tree.getRoot().addAttribute("cooldown", cooldown + "");
            }
            return tree;
        }

        /// <summary>
        /// Loads the Amulet's state from an XMLNode.
        /// </summary>
        /// <param name="node">The XMLNode with the Amulet's data.</param>
        public override void fromXMLNode(XMLNode node) {
            // The base class loads its own state first; fields of this class are then read only
            // when their attribute exists, so a partial node keeps the current values.
            base.fromXMLNode(node);
            if(node != null) {
                if(node.getAttribute("effect") != null) {
                    this.effect = node.getLongAttribute("effect");
                }
                if(node.getAttribute("enchant") != null) {
                    this.enchant = node.getLongAttribute("enchant");
                }
                if(node.getAttribute("cooldown") != null) {
                    this.cooldown = node.getIntAttribute("cooldown");
                }
            }
        }

        /// <summary>
        /// Does this amulet have a magical ability?
        /// </summary>
        /// <returns>true if this has an enchantment.</returns>
        public bool isEnchanted() {
            // Any nonzero positive enchant counts, whichever bits are set.
            return enchant > 0;
        }

        /// <summary>
        /// Does this Amulet produce the spell passed?
        /// </summary>
        public bool isSpellKnown(long spell) {
            // Zero means no spell, so it never matches, even for an amulet whose imbued spell
            // lookup also yields zero.
            if(spell == 0) {
                return false;
            }
            return Amulets.getImbuedSpell(effect) == spell;
        }

        /// <summary>
        /// Gets the name of this amulet defined in the correct language.
        /// </summary>
        /// <returns>Default, spell-imbued, or unique name.</returns>
        public override string getLocalizedName() {
            // Unique amulets always show their stored name, skipping localization and all
            // prefixes.
            if(isUnique()) {
                return getName();
            }
            // The real name shows only once the player knows this effect or this amulet is
            // identified; otherwise every amulet shows the generic name.
            string name = (Singletons.player.isAmuletKnown(effect) || isIdentified()) ? Localization.getString(StrCat.AmuletNames, getName()) : Localization.getString(StrCat.AmuletNames, "Amulet");
            // Only one prefix is applied: blessed wins over cursed, and the worn prefix needs both
            // a spell-imbued effect and damage.
            if(isIdentified()) {
                if(isBlessed()) {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Blessed"), name);
                }
                else if(isCursed()) {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), name);
                }
                else if(Amulets.getImbuedSpell(effect) != 0 && isDamaged()) {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Worn"), name);
                }
                // A tradable identified amulet whose effect the player has not yet learned gets an
                // extra suffix after its name.
                if(isTradable() && !Singletons.player.isAmuletKnown(effect)) {
                    return name + Localization.getString(StrCat.ItemNames, "Unidentified");
                }
                return name;
            }
            // An amulet that is inspected but not identified shows only the cursed prefix, never
            // the blessed one.
            if(isInspected() && isCursed()) {
                name = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), name);
            }
            return name;
        }

        /// <summary>
        /// Gets the custom description for the Amulet.
        /// </summary>
        public override string getDesc() {
            // A description set on the item itself overrides everything derived from the effect.
            if(base.getDesc() != null) {
                return base.getDesc();
            }
            if(Singletons.player.isAmuletKnown(effect) || isIdentified()) {
                // Check identified, blessed cases for special effects.
                if(isIdentified() && isBlessed()) {
                    // Only identified blessed amulets get these special texts; any effect not
                    // listed falls through to the knowledge-module description.
                    switch(effect) {
                        case CURSED:
                            return Localization.getString(StrCat.AmuletDescs, "BlessedFreeAction");
                        case DAMAGED:
                            return Localization.getString(StrCat.AmuletDescs, "BlessedGhostForm");
                        case DISPELLABLE:
                            return Localization.getString(StrCat.AmuletDescs, "BlessedBattlemage");
                        case FRAGILE:
                            return Localization.getString(StrCat.AmuletDescs, "BlessedDomination");
                        case THROWABLE:
                            return Localization.getString(StrCat.AmuletDescs, "BlessedRadiance");
                        case STACKABLE:
                            return Localization.getString(StrCat.AmuletDescs, "BlessedSacrifice");
                        case WEARABLE:
                            return Localization.getString(StrCat.AmuletDescs, "BlessedUberlyft");
                    }
                }
                // Return the description in the amulets knowledge module.
                return Amulets.getDesc(effect);
            }
            return Localization.getString(StrCat.AmuletDescs, "AmuletDesc");
        }

        //-----------------------------------------------------------------------------
        // Accessers.
        //-----------------------------------------------------------------------------

        ///* Gets the long bitflag containing the amulet effects. */
        public long getEffect() {
            return effect;
        }

        ///* Gets the long bitflag containing the amulet enchantments. */
        public long getEnchant() {
            return enchant;
        }

        ///* Gets the cooldown until amulets can be used.*/
        public int getCooldown() {
            return cooldown;
        }

        /// <summary>
        /// Gets the strength modifier of the amulet.
        /// </summary>
        public int getStrength() {
            // Each stat getter tests one enchant bit and gives at most 1; bits of the same enchant
            // value are read as flags, so several stats can be active at once.
            if((enchant & Enchants.MARK_OF_STRENGTH) > 0) {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Gets the agility modifier of the amulet.
        /// </summary>
        public int getAgility() {
            if((enchant & Enchants.MARK_OF_AGILITY) > 0) {
                return 1;
            }
            return 0;
        }

        public int getStamina() {
            if((enchant & Enchants.MARK_OF_STAMINA) > 0) {
                return 1;
            }
            return 0;
        }

        public int getCharisma() {
            if((enchant & Enchants.MARK_OF_CHARISMA) > 0) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The critical argument has no effect on the result here.
        /// </summary>
        public int getPhysicalResistance(bool critical) {
            int bonus = 0;
            // Every resistance getter starts the same way: this effect bit gives 2 when blessed
            // and 1 otherwise, before the enchantment adds 1 more.
            if((effect & IDENTIFIED) > 0) {
                if(isBlessed()) {
                    bonus = 2;
                }
                else {
                    bonus = 1;
                }
            }
            if((enchant & WIELDABLE) > 0) {
                return bonus + 1;
            }
            return bonus;
        }

        /// <summary>
        /// Gets the disease resist modifier for the amulet.
        /// </summary>
        public int getDiseaseResistance(bool critical) {
            int bonus = 0;
            if((effect & IDENTIFIED) > 0) {
                if(isBlessed()) {
                    bonus = 2;
                }
                else {
                    bonus = 1;
                }
            }
            if((enchant & UNBREAKABLE) > 0) {
                return bonus + 1;
            }
            return bonus;
        }

        /// <summary>
        /// Gets the poison resistance modifier for this amulet.
        /// </summary>
        public int getPoisonResistance(bool critical) {
            int bonus = 0;
            if((effect & IDENTIFIED) > 0) {
                if(isBlessed()) {
                    bonus = 2;
                }
                else {
                    bonus = 1;
                }
            }
            if((enchant & BURNABLE) > 0) {
                return bonus + 1;
            }
            return bonus;
        }

        /// <summary>
        /// Gets the fire resistance modifier for this amulet.
        /// </summary>
        public int getFireResistance(bool critical) {
            int bonus = 0;
            if((effect & IDENTIFIED) > 0) {
                if(isBlessed()) {
                    bonus = 2;
                }
                else {
                    bonus = 1;
                }
            }
            // This effect bit replaces the base bonus rather than adding to it, so an amulet with
            // both bits gets 8 or 5, not 10 or 6; the enchantment then adds 1, giving at most 9.
            if((effect & Amulets.FIRE_WARD) > 0) {
                if(isBlessed()) {
                    bonus = 8;
                }
                else {
                    bonus = 5;
                }
            }
            if((enchant & FREEZABLE) > 0) {
                return bonus + 1;
            }
            return bonus;
        }

        /// <summary>
        /// Gets the frost resistance modifier for this amulet.
        /// </summary>
        public int getFrostResistance(bool critical) {
            int bonus = 0;
            if((effect & IDENTIFIED) > 0) {
                if(isBlessed()) {
                    bonus = 2;
                }
                else {
                    bonus = 1;
                }
            }
            // Same replace-not-add rule as the fire bonus: 8 when blessed, 5 otherwise, plus 1
            // from the enchantment.
            if((effect & BLESSED) > 0) {
                if(isBlessed()) {
                    bonus = 8;
                }
                else {
                    bonus = 5;
                }
            }
            if((enchant & SHOCKABLE) > 0) {
                return bonus + 1;
            }
            return bonus;
        }

        /// <summary>
        /// Gets the shock resistance modifier for this amulet.
        /// </summary>
        public int getShockResistance(bool critical) {
            int bonus = 0;
            if((effect & IDENTIFIED) > 0) {
                if(isBlessed()) {
                    bonus = 2;
                }
                else {
                    bonus = 1;
                }
            }
            // Same replace-not-add rule as the fire bonus: 8 when blessed, 5 otherwise, plus 1
            // from the enchantment.
            if((effect & BURNABLE) > 0) {
                if(isBlessed()) {
                    bonus = 8;
                }
                else {
                    bonus = 5;
                }
            }
            if((enchant & DECURSABLE) > 0) {
                return bonus + 1;
            }
            return bonus;
        }

        /// <summary>
        /// Returns 1 when the enchant bit is set and 0 otherwise, with no scaling.
        /// </summary>
        public int getHealthMultiplier() {
            if((enchant & SHOOTABLE) > 0) {
                return 1;
            }
            return 0;
        }

        public int getEnergyModifier() {
            if((enchant & READABLE) > 0) {
                return 1;
            }
            return 0;
        }

        public int getLuckModifier() {
            if((enchant & STACKABLE) > 0) {
                return 1;
            }
            return 0;
        }

        public int getLightRadius() {
            if((enchant & THROWABLE) > 0) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Always 0; no amulet field changes the search radius.
        /// </summary>
        public int getSearchRadius() {
            return 0;
        }

        //-----------------------------------------------------------------------------
        // Mutators.
        //-----------------------------------------------------------------------------

        public void setEffect(long effect) {
            this.effect = effect;
        }
        public void setEnchant(long enchant) {
            this.enchant = enchant;
        }
        public void setCooldown(int cooldown) {
            // Negative values are clamped to 0, so the cooldown is never negative.
            this.cooldown = (cooldown >= 0 ? cooldown : 0);
        }
        public void setBaseCooldown() {
            // Resets the countdown to the full value for this effect, taken from the knowledge
            // module.
            setCooldown(Amulets.getBaseCooldown(effect));
        }

        /// <summary>
        /// Set whether or not the item is or isn't cursed.
        /// </summary>
        public override void setCursed(bool state) {
            // Setting the curse state is ignored whenever the effect shares any bit with this
            // mask, so amulets with those effects keep whatever curse state they already have.
            if((effect & 136855618L) == 0) {
                base.setCursed(state);
            }
        }

        /// <summary>
        /// Set whether the item is blessed or not.
        /// </summary>
        public override void setBlessed(bool state) {
            // Uses the same mask as setCursed, so an amulet that cannot change its curse state
            // cannot change its blessing either.
            if((effect & 136855618L) == 0) {
                base.setBlessed(state);
            }
        }

        /// <summary>
        /// Gets the tooltip string for the loot tips window.
        /// </summary>
        public override string getLootTipString() {
            if(isIdentified()) {
                // These checks compare the whole effect for equality, so an amulet whose effect
                // has extra bits besides one of these gets no tooltip here.
                if(effect == Amulets.FIRE_WARD) {
                    if(isBlessed()) {
                        return Localization.getString(StrCat.LootTips, "Fire Resistance: %d", 8);
                    }
                    return Localization.getString(StrCat.LootTips, "Fire Resistance: %d", 5);
                }
                if(effect == BLESSED) {
                    if(isBlessed()) {
                        return Localization.getString(StrCat.LootTips, "Frost Resistance: %d", 8);
                    }
                    return Localization.getString(StrCat.LootTips, "Frost Resistance: %d", 5);
                }
                if(effect == BURNABLE) {
                    if(isBlessed()) {
                        return Localization.getString(StrCat.LootTips, "Shock Resistance: %d", 8);
                    }
                    return Localization.getString(StrCat.LootTips, "Shock Resistance: %d", 5);
                }
                if(effect == IDENTIFIED) {
                    if(isBlessed()) {
                        return Localization.getString(StrCat.LootTips, "All Resistances: %d", 2);
                    }
                    return Localization.getString(StrCat.LootTips, "All Resistances: %d", 1);
                }
                // The aura kind comes from the subtype; a subtype outside 0 to 4 falls through and
                // gives no tooltip.
                if(effect == THROWABLE) { // For AURAS!
                    switch(getSubType()) {
                        case Amulets.FIRE_AURA:
                            return Localization.getString(StrCat.LootTips, "Fire Aura");
                        case Amulets.FROST_AURA:
                            return Localization.getString(StrCat.LootTips, "Frost Aura");
                        case Amulets.SHOCK_AURA:
                            return Localization.getString(StrCat.LootTips, "Shock Aura");
                        case Amulets.POISON_AURA:
                            return Localization.getString(StrCat.LootTips, "Poison Aura");
                        case Amulets.DISEASE_AURA:
                            return Localization.getString(StrCat.LootTips, "Disease Aura");
                    }
                }
            }
            // Null means no tooltip; this is also the result for any unidentified amulet.
            return null;
        }

        /// <summary>
        /// Creates an XMLTree list of all amulets.
        /// </summary>
        /// <returns>An XMLTree with amulet nodes.</returns>
        public static XMLTree createAmuletList() {
            // Every amulet kind goes under one list node that loot generation reads, with a
            // probability of 1 on the list itself; each child then carries its own probability.
            XMLTree tree = new XMLTree("<list name=\"Amulet list\" probability=\"1\"/>");
            for(int i = 0; i < Amulets.ENTRIES; i++) {
                // Each list entry takes a single effect bit from the table by index, so the list
                // has exactly Amulets.ENTRIES entries, one effect per amulet.
                long effect = BitDefines.BITSL[i];
                Amulet amulet = new Amulet();
                amulet.setEffect(effect);
                amulet.setName(Amulets.getName(effect));
                amulet.setProbability(Amulets.getProbability(effect));
                amulet.setBaseCost(Amulets.getBaseCost(effect));
                // Every listed amulet gets the same wearable property and a 1 by 1 size; only
                // effect, name, probability, cost and dispellability differ between entries.
                amulet.setProperties(WEARABLE);
                amulet.setSize(1, 1);
                // Any effect sharing a bit with this mask makes the listed amulet dispellable; all
                // other entries keep the default from the base item.
                if((effect & 134758466L) > 0) {
                    amulet.setDispellable(true);
                }
                tree.getRoot().addChild(amulet.toXMLTree().getRoot());
            }
            return tree;
        }
    }
}
