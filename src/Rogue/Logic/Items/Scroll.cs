/*
 * Models a scroll item whose behaviour is keyed by a long effect value and a mastery level from 0
 * to 5. A scroll starts empty, copies another scroll, or loads from an XML node through
 * fromXMLNode, and toXMLTree writes the same attributes back, so the two must stay in step. The
 * name and description shown depend on whether the player already knows the effect or the item is
 * identified. getBaseCost scales the inherited cost by mastery, and createScrollList builds the
 * XML list of every scroll entry from the Scrolls tables.
 */
using System;
using Jaldalin.XML;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Items
{
    public class Scroll : Item {
        public const int MIN_MASTERY = 0;
        public const int MAX_MASTERY = 5;

        /// <summary>
        /// Effect value looked up in Scrolls for name, description and player knowledge; it also
        /// decides whether setMastery and the curse and bless setters take effect.
        /// </summary>
        private long effect;
        /// <summary>
        /// Stored mastery, kept within MIN_MASTERY..MAX_MASTERY by setMastery; the tier tests and
        /// getBaseCost read this raw value.
        /// </summary>
        private int mastery;

        public Scroll() : base(ItemType.Scroll) {
        }

        public Scroll(Scroll scroll) : base(scroll) {
            effect = scroll.effect;
            mastery = scroll.mastery;
        }

        public Scroll(XMLNode node) : base(ItemType.Scroll) {
            fromXMLNode(node);
        }

        public override Item duplicate() {
            return new Scroll(this);
        }

        public override XMLTree toXMLTree() {
            XMLTree tree = base.toXMLTree();

            // Effect is always written, but mastery only when positive; on load a missing mastery
            // attribute leaves the field as it was, which is 0 for a new scroll.
            tree.getRoot().addAttribute("effect", effect + "");
            if(mastery > 0) tree.getRoot().addAttribute("mastery", mastery + "");

            return tree;
        }

        public override void fromXMLNode(XMLNode node) {
            base.fromXMLNode(node);

            if(node == null) return;
            // Each attribute is read only when present, so a node without it keeps the value
            // already held.
            if(node.getAttribute("effect") != null) effect = node.getLongAttribute("effect");
            if(node.getAttribute("mastery") != null) mastery = node.getIntAttribute("mastery");
        }

        public override string getLocalizedName() {
            // The real name is shown once the player knows this effect or the item is identified;
            // otherwise the generic scroll name key is used.
            String locName = Singletons.player.isScrollKnown(effect) || isIdentified() ? Localization.getString(StrCat.ScrollNames, getName()) : Localization.getString(StrCat.ScrollNames, "Scroll");

            if(isIdentified()) {
                // At most one prefix is applied, checked in the order blessed, cursed, adept,
                // master.
                if(isBlessed())         locName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Blessed"), locName);
                else if(isCursed())     locName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), locName);
                else if(isAdept())      locName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Adept's"), locName);
                else if(isMaster())     locName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Master's"), locName);

                // An identified scroll whose effect the player has not learned still gets the
                // unidentified suffix when it is tradable.
                if(isTradable() && !Singletons.player.isScrollKnown(effect)) locName += Localization.getString(StrCat.ItemNames, "Unidentified");
            }else if(isInspected() && isCursed()) locName = Localization.getString(StrCat.ItemNames, "PrefixedItem", Localization.getString(StrCat.LootTips, "Cursed"), locName);

            return locName;
        }

        public override string getDesc() {
            // A description set on the item itself takes precedence over the per-effect one.
            if(base.getDesc() != null) return base.getDesc();

            if(Singletons.player.isScrollKnown(effect) || isIdentified()) return Scrolls.getDesc(effect);

            return Localization.getString(StrCat.ScrollDescs, "ScrollDesc");
        }

        /// <summary>
        /// Tiers from the stored value: 0 and 1 are novice, 2 and 3 adept, 4 and 5 master.
        /// </summary>
        public bool isNovice() {
            return mastery < 2;
        }

        public bool isAdept() {
            return mastery == 2 || mastery == 3;
        }

        public bool isMaster() {
            return mastery > 3;
        }

        public long getEffect() {
            return effect;
        }

        public int getMastery() {
            // A blessed scroll reports MAX_MASTERY whatever is stored, while isNovice, isAdept,
            // isMaster and getBaseCost still use the stored value.
            if(isBlessed()) return MAX_MASTERY;

            return mastery;
        }

        public override int getBaseCost() {
            double cost = base.getBaseCost();

            // Multiplier chosen by stored mastery; 0 or any other value leaves the cost unchanged.
            // Example: base 25 at mastery 3 gives 47.5, which the int cast truncates to 47.
            switch(mastery) {
                case 1  : cost *= 1.2; break;
                case 2  : cost *= 1.5; break;
                case 3  : cost *= 1.9; break;
                case 4  : cost *= 2.4; break;
                case 5  : cost *= 3.0; break;
            }

            return (int)cost;
        }

        public void setEffect(long effect) {
            this.effect = effect;
        }

        public void setMastery(int mastery) {
            // When the current effect shares any bit with this mask the call does nothing, so
            // setEffect must come first. Otherwise the input is clamped, e.g. -3 becomes 0 and 9
            // becomes 5.
            if((effect & 537139159L) > 0) return;

            if(mastery < MIN_MASTERY) this.mastery = MIN_MASTERY;
            else if(mastery > MAX_MASTERY) this.mastery = MAX_MASTERY;
            else this.mastery = mastery;
        }

        public override void setCursed(bool state) {
            if(effect != Scrolls.BLESSING && effect != CURSED && effect != DAMAGED) base.setCursed(state);
        }

        public override void setBlessed(bool state) {
            if(effect != Scrolls.BLESSING && effect != CURSED && effect != DAMAGED) base.setBlessed(state);
        }

        public override String getLootTipString() {
            return null;
        }

        public static XMLTree createScrollList() {
            // Root list node carries probability 4; one scroll child is added per effect index.
            XMLTree tree = new XMLTree("<list name=\"Scroll list\" probability=\"" + 4 + "\"/>");

            for(int i = 0; i < Scrolls.ENTRIES; i++) {
                // The effect for index i is taken from BITSL; name, probability and cost then come
                // from the Scrolls tables keyed by that effect.
                long effect = Jaldalin.Utils.BitDefines.BITSL[i];
                Scroll scroll = new Scroll();

                scroll.setEffect(effect);
                scroll.setName(Scrolls.getName(effect));
                scroll.setProbability(Scrolls.getProbability(effect));
                scroll.setBaseCost(Scrolls.getBaseCost(effect));
                scroll.setProperties(537133056L);
                scroll.setSize(1, 2);

                // Each scroll is serialized at once and only the root node of its tree is kept.
                tree.getRoot().addChild(scroll.toXMLTree().getRoot());
            }

            // With THE_HOARD set, one extra entry is added whose effect stays at the default 0 and
            // whose table lookups use 0.
            if(Singletons.THE_HOARD) {
                 Scroll scroll = new Scroll();

                scroll.setName(Scrolls.getName(0));
                scroll.setProbability(Scrolls.getProbability(0));
                scroll.setBaseCost(Scrolls.getBaseCost(0));
                scroll.setProperties(537133056L);
                scroll.setSize(1, 2);

                tree.getRoot().addChild(scroll.toXMLTree().getRoot());
            }

            return tree;
        }
    }
}
