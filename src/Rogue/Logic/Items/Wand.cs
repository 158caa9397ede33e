/*
 * Models a charged wand: one effect bit, a mastery level clamped to 0 to 5, and a charge count
 * clamped to a cap that depends on the effect. Charges drive naming, value and use. useCharge
 * spends them, giving blessed wands a chance to refill when emptied, and recharge adds them back
 * up to the cap. Names and descriptions reveal the effect once the wand is identified or the
 * player knows that wand. createWandList builds one XML entry per wand effect.
 */
using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Logic.Knowledge;
using static Rogue.ParticleEffects;

namespace Rogue.Logic.Items
{
    /// <summary>
    /// An object that contains a spell that can be cast limited by its supply of charges.
    /// </summary>
    public class Wand : Item
    {
        /// <summary> The wand's minimum mastery value. </summary>
        public const int MIN_MASTERY = 0;
        /// <summary> The wand's maximum mastery value. </summary>
        public const int MAX_MASTERY = 5;

        /// <summary>
        /// Single-bit effect id; it selects the charge cap and is matched against the player's wand
        /// knowledge.
        /// </summary>
        private long effect;
        /// <summary>
        /// Stored mastery, clamped to 0 to 5 by setMastery; getMastery reports MAX_MASTERY for a
        /// blessed wand without changing this field.
        /// </summary>
        private int mastery;
        /// <summary>
        /// Kept between 0 and getMaxCharges by setCharges and recharge; 0 shows the Depleted prefix
        /// in the name.
        /// </summary>
        private int charges;
        
        /// <summary>
        /// Create a new default instance of this object.
        /// </summary>
        public Wand() : base(ItemType.Wand) { }

        /// <summary>
        /// Create a copy of the given original instance of this object.
        /// </summary>
        /// <param name="wand">the original object to copy from</param>
        public Wand(Wand wand) : base(wand)
        {
            this.effect = wand.effect;
            this.mastery = wand.mastery;
            this.charges = wand.charges;
        }

        /// <summary>
        /// Create a new instance of this object from the given XML node.
        /// </summary>
        /// <param name="node">the XML node to extract data from</param>
        public Wand(XMLNode node) : base(ItemType.Wand)
        {
            fromXMLNode(node);
        }

        public override Item duplicate()
        {
            return new Wand(this);
        }

        public override XMLTree toXMLTree()
        {
            XMLTree tree = base.toXMLTree();

            // Effect is always written. Mastery and charges are written only when positive, so a
            // fresh wand reads their absence back as 0.
            tree.getRoot().addAttribute("effect", effect + "");

            if (mastery > 0)
            {
                tree.getRoot().addAttribute("mastery", mastery + "");
            }

            if (charges > 0)
            {
                tree.getRoot().addAttribute("charges", charges + "");
            }

            return tree;
        }

        public override void fromXMLNode(XMLNode node)
        {
            base.fromXMLNode(node);

            if (node != null)
            {
                if (node.getAttribute("effect") != null)
                {
                    // Effect is read before charges because setCharges clamps against
                    // getMaxCharges, which depends on the effect; reversing the order would clamp
                    // against whatever effect was set before.
                    effect = node.getLongAttribute("effect");
                }
                
                if (node.getAttribute("mastery") != null)
                {
                    // Mastery is taken as stored, without the clamp in setMastery.
                    mastery = node.getIntAttribute("mastery");
                }

                if (node.getAttribute("charges") != null)
                {
                    setCharges(node.getIntAttribute("charges"));
                }
            }
        }

        public override string getLocalizedName()
        {
            string name;
            // The real name shows once the wand is identified or the player knows this effect;
            // otherwise every wand shows the same generic name.
            if (Singletons.player.isWandKnown(effect) || isIdentified())
            {
                name = Localization.getString(StrCat.WandNames, getName());
            }
            else
            {
                name = Localization.getString(StrCat.WandNames, "Wand");
            }

            if (isIdentified())
            {
                // Identified names get at most one prefix, in the priority Depleted, Blessed,
                // Cursed, Adept's, Master's. An empty blessed wand therefore reads as Depleted.
                // Prefixes use the stored mastery, so a blessed wand with mastery 0 still shows
                // Blessed.
                if (charges == 0)
                {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                        Localization.getString(StrCat.LootTips, "Depleted"), name);
                }
                else if (isBlessed())
                {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                        Localization.getString(StrCat.LootTips, "Blessed"), name);
                }
                else if (isCursed())
                {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                        Localization.getString(StrCat.LootTips, "Cursed"), name);
                }
                else if (isAdept())
                {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                        Localization.getString(StrCat.LootTips, "Adept's"), name);
                }
                else if (isMaster())
                {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                        Localization.getString(StrCat.LootTips, "Master's"), name);
                }

                if (isTradable() && !Singletons.player.isWandKnown(effect))
                {
                    return name + Localization.getString(StrCat.ItemNames, "Unidentified");
                }

                return name;
            }

            // Unidentified wands can carry two prefixes: Cursed after inspection, then Depleted
            // wrapped around it when empty.
            if (isInspected() && isCursed())
            {
                name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                    Localization.getString(StrCat.LootTips, "Cursed"), name);
            }

            if (charges == 0)
            {
                name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                    Localization.getString(StrCat.LootTips, "Depleted"), name);
            }

            return name;
        }

        public override string getDesc()
        {
            // A description set on the item replaces every generated one.
            if (base.getDesc() != null)
            {
                return base.getDesc();
            }
            else if (Singletons.player.isWandKnown(effect) || isIdentified())
            {
                return Wands.getDesc(effect);
            }
            else if (Singletons.player.isTalentKnown(UNIQUE))
            {
                // Without knowing the effect, players with the UNIQUE talent get a different
                // generic text.
                return Localization.getString(StrCat.WandDescs, "WandDescLiterate");
            }
            return Localization.getString(StrCat.WandDescs, "WandDesc");
        }

        public bool isNovice()
        {
            // Ranges on the stored mastery: 0 to 1 is novice, 2 to 3 adept, 4 to 5 master.
            return mastery < 2;
        }

        public bool isAdept()
        {
            return mastery == 2 || mastery == 3;
        }

        public bool isMaster()
        {
            return mastery > 3;
        }

        public long getEffect()
        {
            return effect;
        }

        public int getMastery()
        {
            return isBlessed() ? MAX_MASTERY : mastery;
        }

        public int getCharges()
        {
            return charges;
        }

        public int getMaxCharges()
        {
            // The three listed effects hold 6 charges, FREEZABLE holds 1, and all others 3.
            switch (effect)
            {
                case Wands.CHANNELING:
                case CURSED:
                case DAMAGABLE:
                    return 6;
                case FREEZABLE:
                    return 1;
            }
            return 3;
        }

        public override int getBaseCost()
        {
            // Value scales by charges, then by mastery, and is truncated to int. Example: base 50
            // with 6 charges gives 100, then mastery 5 gives 300. Zero charges replace the value
            // with a flat 10 before mastery, so an empty mastery 2 wand is worth 15 whatever its
            // base.
            double value = base.getBaseCost();
            
            switch (charges)
            {
                case 1: value *= 1.0; break;
                case 2: value *= 1.2; break;
                case 3: value *= 1.4; break;
                case 4: value *= 1.6; break;
                case 5: value *= 1.8; break;
                case 6: value *= 2.0; break;
                default: value = 10.0; break;
            }

            switch (mastery)
            {
                case 1: value *= 1.2; break;
                case 2: value *= 1.5; break;
                case 3: value *= 1.9; break;
                case 4: value *= 2.4; break;
                case 5: value *= 3.0; break;
            }

            return (int)value;
        }

        public void setEffect(long effect)
        {
            this.effect = effect;
        }

        public void setMastery(int mastery)
        {
            // Out-of-range input is clamped, so setMastery(9) stores 5 and setMastery(-1) stores
            // 0.
            if (mastery < MIN_MASTERY)
            {
                this.mastery = MIN_MASTERY;
            }
            else if (mastery > MAX_MASTERY)
            {
                this.mastery = MAX_MASTERY;
            }
            else
            {
                this.mastery = mastery;
            }
        }

        public void setCharges(int charges)
        {
            // Example: for a FREEZABLE wand, setCharges(3) stores 1 and setCharges(-2) stores 0.
            int maxCharges = getMaxCharges();

            if (charges < 0)
            {
                this.charges = 0;
            }
            else if (charges > maxCharges)
            {
                this.charges = maxCharges;
            }
            else
            {
                this.charges = charges;
            }
        }

        public override string getLootTipString()
        {
            // The charge count is shown only on identified wands.
            if (isIdentified())
            {
                return Localization.getString(StrCat.LootTips, "Charges: %d", charges);
            }
            return null;
        }

        public void useCharge(Creatures.Creature creature)
        {
            // Does nothing for a null creature or a wand that is already empty.
            if (creature != null)
            {
                if (charges > 0)
                {
                    // Only the use that empties a blessed wand can refill it. A D6 of 5 or 6 (one
                    // chance in three) restores D3 charges and keeps the blessing. Any other roll
                    // leaves 1 charge and removes the blessing, so the next emptying use is final.
                    if (--charges == 0)
                    {
                        if (isBlessed())
                        {
                            if (Dice.roll("D6") >= 5)
                            {
                                charges = Dice.roll("D3");

                                if (creature == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "%s shimmers brightly for a second.", getTheName(true)), false);
                                    showRefillEffect(creature.getX(), creature.getY());
                                }
                            }
                            else
                            {
                                charges = 1;

                                if (creature == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "%s has lost its blessing.", getTheName(true)), false);
                                }
                                setBlessed(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any charge is added, capped at getMaxCharges; with a cap of 3, 2
        /// stored and 5 offered, the result is 3. Every false return, including a null creature or
        /// a non-positive amount, logs the maximum-charges line for the player.
        /// </summary>
        public bool recharge(Creatures.Creature creature, int charges)
        {
            if (creature != null)
            {
                if (charges > 0)
                {
                    int maxCharges = getMaxCharges();
                    if (this.charges < maxCharges)
                    {
                        if (this.charges + charges > maxCharges)
                        {
                            this.charges = maxCharges;
                        }
                        else
                        {
                            this.charges += charges;
                        }

                        if (creature == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "%s shimmers brightly for a second.", getTheName(true)), false);
                        }

                        return true;
                    }
                }
            }

            if (creature == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "%s has reached its maximum charges.", getTheName(true)), false);
            }
            return false;
        }

        public static XMLTree createWandList()
        {
            // The list carries probability 1. Each of the Wands.ENTRIES effects gets one 1 by 2
            // entry keyed by its bit from BITSL, with no mastery or charges set.
            XMLTree tree = new XMLTree("<list name=\"Wand list\" probability=\"" + 1 + "\"/>");

            for (int i = 0; i < Wands.ENTRIES; ++i)
            {
                long effect = BitDefines.BITSL[i];

                Wand temp = new Wand();
                temp.setEffect(effect);
                temp.setName(Wands.getName(effect));
                temp.setProbability(Wands.getProbability(effect));
                temp.setBaseCost(Wands.getBaseCost(effect));
                temp.setSize(1, 2);

                tree.getRoot().addChild(temp.toXMLTree().getRoot());
            }

            return tree;
        }
    }
}
