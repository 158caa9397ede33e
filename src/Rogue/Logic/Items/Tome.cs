/*
 * Models a spell tome: a single spell bit kept in its own field, plus six school flags stored
 * among the inherited item properties. consume is the core path. It checks school talents,
 * completed achievements and carried items, then splits on blessed, cursed or plain state. The
 * result is to teach the spell, grant a random bonus spell, flip a known spell bit or confuse the
 * reader. Names and descriptions depend on the same player knowledge and identification state.
 * createTomeList builds an XML list with one entry per spell, each tagged with one school flag
 * and, for three schools, a heritage attribute.
 */
using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Logic.Creatures;
using Rogue.Logic.Knowledge;
using static Rogue.SoundDefines;
using static Rogue.ParticleEffects;
using static Rogue.Achievements;
using static Rogue.Heritage;

namespace Rogue.Logic.Items
{
    /// <summary>
    /// A magical and tradable tome that can be consumed to learn a new spell.
    /// </summary>
    public class Tome : Item, Consumable
    {
        /// <summary> The celestial tome bit. </summary>
        public const long CELESTIAL = 1L << 48;
        /// <summary> The draconic tome bit. </summary>
        public const long DRACONIC = 1L << 49;
        /// <summary> The infernal tome bit. </summary>
        public const long INFERNAL = 1L << 50;

        /// <summary> The arcane tome bit. </summary>
        public const long ARCANE = 1L << 51;
        /// <summary> The bestial tome bit. </summary>
        public const long BESTIAL = 1L << 52;
        /// <summary> The abyssal tome bit. </summary>
        public const long ABYSSAL = 1L << 53;

        /// <summary>
        /// Single-bit spell id taught by this tome; it is stored in XML as a long and compared
        /// directly with the player's known spells and with an amulet's imbued spell.
        /// </summary>
        private long spell;

        /// <summary>
        /// Create a new default instance of this object.
        /// </summary>
        public Tome() : base(ItemType.Tome) { }

        /// <summary>
        /// Create a copy of the given original instance of this object.
        /// </summary>
        /// <param name="tome">the original object to copy from</param>
        public Tome(Tome tome) : base(tome)
        {
            // The base copy constructor carries the inherited state, including the school flags,
            // so only the spell field is copied here.
            this.spell = tome.spell;
        }

        /// <summary>
        /// Create a new instance of this object from the given XML node.
        /// </summary>
        /// <param name="node">the XML node to extract data from</param>
        public Tome(XMLNode node) : base(ItemType.Tome)
        {
            // The base constructor runs first, so a node without a spell attribute leaves spell at
            // its default of 0.
            fromXMLNode(node);
        }

        public override Item duplicate()
        {
            return new Tome(this);
        }

        public override XMLTree toXMLTree()
        {
            XMLTree tree = base.toXMLTree();

            // Written even when 0, so a round trip through fromXMLNode restores the exact value.
            tree.getRoot().addAttribute("spell", spell + "");

            return tree;
        }

        public override void fromXMLNode(XMLNode node)
        {
            base.fromXMLNode(node);

            // A missing attribute keeps the current spell rather than resetting it, so reading
            // onto an existing tome only overwrites what the node supplies.
            if (node != null && node.getAttribute("spell") != null)
            {
                spell = node.getLongAttribute("spell");
            }
        }

        public override string getLocalizedName()
        {
            string name;
            // The real title appears once the tome is identified or the player already knows its
            // spell; otherwise every tome shows the same generic name.
            if (Singletons.player.isSpellKnown(spell) || isIdentified())
            {
                name = Localization.getString(StrCat.TomeNames, getName());
            }
            else
            {
                name = Localization.getString(StrCat.TomeNames, "Tome");
            }

            // Only identified tomes get a Blessed or Cursed prefix, with blessed tested first so
            // at most one prefix is added.
            if (isIdentified())
            {
                if (isBlessed())
                {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                        Localization.getString(StrCat.LootTips, "Blessed"), name);
                }
                else if (isCursed())
                {
                    name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                        Localization.getString(StrCat.LootTips, "Cursed"), name);
                }

                // An identified, tradable tome still gets the Unidentified suffix until
                // setTomeKnown has been called for its spell, which consume does on a successful
                // read.
                if (isTradable() && !Singletons.player.isTomeKnown(spell))
                {
                    return name + Localization.getString(StrCat.ItemNames, "Unidentified");
                }

                return name;
            }
            
            // Without identification a curse can still be revealed by inspection, but a blessing
            // never is.
            if (isInspected() && isCursed())
            {
                name = Localization.getString(StrCat.ItemNames, "PrefixedItem",
                    Localization.getString(StrCat.LootTips, "Cursed"), name);
            }

            return name;
        }

        public override string getDesc()
        {
            // The spell name is looked up before branching because the identified and known-spell
            // descriptions pass it as a format argument.
            string name = Rogue.Logic.Knowledge.Spells.getLocalizedName(spell);

            // Checks run in a fixed order: identified state, then a known spell, then school
            // hints; the first match returns.
            if (isIdentified())
            {
                if (isBlessed())
                {
                    return Localization.getString(StrCat.TomeDescs, "BlessedTomeDesc", name);
                }
                else if (isCursed())
                {
                    return Localization.getString(StrCat.TomeDescs, "CursedTomeDesc", name);
                }
                return Localization.getString(StrCat.TomeDescs, "IdentifiedTomeDesc", name);
            }
            
            if (Singletons.player.isSpellKnown(spell))
            {
                return Localization.getString(StrCat.TomeDescs, "UnidentifiedTomeDesc", name);
            }
            else if (isCelestial() && Singletons.player.isTalentKnown(STATIC))
            {
                return Localization.getString(StrCat.TomeDescs, "CelestialTomeDesc");
            }
            else if (isDraconic() && Singletons.player.isTalentKnown(INSPECTED))
            {
                return Localization.getString(StrCat.TomeDescs, "DraconicTomeDesc");
            }
            else if (isInfernal() && Singletons.player.isTalentKnown(IDENTIFIED))
            {
                return Localization.getString(StrCat.TomeDescs, "InfernalTomeDesc");
            }
            else if (isArcane())
            {
                if (isApprentice(Singletons.player) || isArcaneMaster(Singletons.player))
                {
                    return Localization.getString(StrCat.TomeDescs, "ArcaneTomeDesc");
                }
            }
            else if (isBestial())
            {
                if (isApprentice(Singletons.player) || isBestialMaster(Singletons.player))
                {
                    return Localization.getString(StrCat.TomeDescs, "BestialTomeDesc");
                }
            }
            else if (isAbyssal())
            {
                if (isApprentice(Singletons.player) || isAbyssalMaster(Singletons.player))
                {
                    return Localization.getString(StrCat.TomeDescs, "AbyssalTomeDesc");
                }
            }

            return Localization.getString(StrCat.TomeDescs, "UnknownTomeDesc");
        }

        /// <summary>
        /// Each school query reads one flag bit from the inherited property mask.
        /// </summary>
        public bool isCelestial()
        {
            return getProperty(CELESTIAL);
        }

        public bool isDraconic()
        {
            return getProperty(DRACONIC);
        }

        public bool isInfernal()
        {
            return getProperty(INFERNAL);
        }

        public bool isArcane()
        {
            return getProperty(ARCANE);
        }

        public bool isBestial()
        {
            return getProperty(BESTIAL);
        }

        public bool isAbyssal()
        {
            return getProperty(ABYSSAL);
        }

        public long getSpell()
        {
            return spell;
        }

        /// <summary>
        /// Each school setter flips only its own bit, so two calls can leave a tome with two
        /// schools; consume and getDesc then act on the first school in their own test order,
        /// celestial first.
        /// </summary>
        public void setCelestial(bool state)
        {
            setProperty(CELESTIAL, state);
        }

        public void setDraconic(bool state)
        {
            setProperty(DRACONIC, state);
        }

        public void setInfernal(bool state)
        {
            setProperty(INFERNAL, state);
        }

        public void setArcane(bool state)
        {
            setProperty(ARCANE, state);
        }

        public void setBestial(bool state)
        {
            setProperty(BESTIAL, state);
        }

        public void setAbyssal(bool state)
        {
            setProperty(ABYSSAL, state);
        }

        public void setSpell(long spell)
        {
            this.spell = spell;
        }

        /// <summary>
        /// Tomes add no loot tip line.
        /// </summary>
        public override string getLootTipString()
        {
            return null;
        }

        /// <summary>
        /// Returns true when the tome should be used up. Returns false for a null creature, for
        /// failed requirements, and for a non-cursed tome whose spell the player already knows. It
        /// also returns false for a blessed read that finds no bonus spell. A non-player creature
        /// that meets the requirements gets true with no other effect.
        /// </summary>
        public bool consume(Creature creature)
        {
            if (creature != null)
            {
                // Celestial, draconic and infernal need only their talent. Arcane, bestial and
                // abyssal also need a completed achievement plus either the apprentice route with
                // an extra condition (matching amulet, levitation or a carried gem) or mastery.
                // Bestial and abyssal also each require a specific carried item whichever route
                // passes.
                if (isCelestial() && creature.isTalentKnown(STATIC) ||
                    isDraconic() && creature.isTalentKnown(INSPECTED) ||
                    isInfernal() && creature.isTalentKnown(IDENTIFIED) ||
                    (isArcane() && isCompleted(SECOND_AMENDMENT, false) && ((isApprentice(creature) && tomeMatchesAmulet(creature)) || isArcaneMaster(creature))) ||
                    (isBestial() && isCompleted(RISE_OF_FAIRIES, false) && (((isApprentice(creature) && creature.isLevitated()) || isBestialMaster(creature)) && creature.getItemArray().contains("Fairy Jizzed Bull Horn"))) ||
                    (isAbyssal() && isCompleted(WESTER_WORSHIPPER, false) && ((isApprentice(creature) && creature.getItemArray().contains("Black Soul Gem")) || isAbyssalMaster(creature)) && creature.getItemArray().contains("Engraved Pyramidion")))
                {
                    // Only the player gets any effect; other creatures skip to returning true.
                    if (creature == Singletons.player)
                    {
                        // A known spell stops the read without using the tome unless it is cursed.
                        // A blessed tome for a known spell also stops here and never grants its
                        // bonus.
                        if (Singletons.player.getKnownSpells().contains(spell) && !isCursed())
                        {
                            if (creature.isFemale())
                            {
                                Singletons.combatLog.println(
                                    Localization.getString(StrCat.TomeLogs, "You open the tome at the bookmark and check out the nine inch males."),
                                    false);
                            }
                            else
                            {
                                Singletons.combatLog.println(
                                    Localization.getString(StrCat.TomeLogs, "You open the tome at the bookmark and check out the ladies. Ooh la la!"),
                                    false);
                            }
                            // Both sounds play on this refusal path, matching the
                            // failed-requirement path below.
                            playSound(Sound.Gasp, creature);
                            playDefaultClickSound();
                            return false;
                        }

                        // Starts as consumed; only the blessed branch can clear it.
                        bool consumed = true;

                        if (isIdentified())
                        {
                            Singletons.combatLog.println(
                                Localization.getString(StrCat.TomeLogs, "You begin to read %s.", getPrefixedName(false)), false);
                        }
                        else
                        {
                            Singletons.combatLog.println(
                                Localization.getString(StrCat.TomeLogs, "You begin to read an unknown tome."), false);
                        }

                        // The gem is paid before the blessed and cursed split, so every abyssal
                        // read by a non-master costs one, even when the curse then strikes. The
                        // requirement check has already ensured a non-master apprentice carries a
                        // gem.
                        if (isAbyssal() && !isAbyssalMaster(creature))
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.TomeLogs,
                                "One of your black soul gems is consumed by the tome."), false);
                            creature.removeItem(creature.getItemArray().getFirstItem("Black Soul Gem", false));
                            playSound(Sound.Laugh, creature);
                        }

                        // A blessed tome teaches its spell and then tries to add one random bonus
                        // spell. It stays in the inventory, now unblessed and identified, unless
                        // the bonus succeeds. For example, if the random pick returns a negative
                        // index, consumed stays false and the player keeps an ordinary identified
                        // tome.
                        if (isBlessed())
                        {
                            consumed = false;
                            
                            setBlessed(false);
                            setIdentified(true);

                            // Both the tome entry and the spell become known, so later copies of
                            // this tome drop the Unidentified suffix.
                            Singletons.player.setTomeKnown(spell, true);
                            Singletons.player.setSpellKnown(spell, true);

                            Singletons.combatLog.println(
                                Localization.getString(StrCat.TomeLogs, "You finish reading the tome and learn how to cast %s.", Spells.getLowerCaseName(spell)), false);
                            /* leverage the learning spell visual effect for the learned spell */
                            showSpellEffect(spell, creature.getX(), creature.getY());

                            // The pick is made over the known spells ORed with a fixed per-school
                            // mask, limited to Spells.ENTRIES bits. The returned index is used
                            // only when non-negative, after being mapped to a single spell bit
                            // through the bit table.
                            long valueNotToChange = 0;
                            if (isCelestial())
                            {
                                valueNotToChange = 1152921504606845952L;

                                int randomBit = BitDefines.getRandomZeroBit(Singletons.player.getKnownSpells().getValue() | valueNotToChange, Spells.ENTRIES);

                                if (randomBit >= 0)
                                {
                                    randomBit = BitDefines.BITS[randomBit];

                                    // Finding a bonus flips consumed back to true, so the blessed
                                    // tome is used up only in this case.
                                    consumed = true;
                                    Singletons.player.setTomeKnown(randomBit, true);
                                    Singletons.player.setSpellKnown(randomBit, true);

                                    Singletons.combatLog.println(
                                        Localization.getString(StrCat.TomeLogs,
                                        "You browse through the appendix and also learn how to cast %s.", Spells.getLowerCaseName(randomBit)),
                                        false);
                                }
                            }
                            else if (isDraconic())
                            {
                                valueNotToChange = 1152921504605799423L;

                                int randomBit = BitDefines.getRandomZeroBit(Singletons.player.getKnownSpells().getValue() | valueNotToChange, Spells.ENTRIES);

                                if (randomBit >= 0)
                                {
                                    randomBit = BitDefines.BITS[randomBit];

                                    consumed = true;
                                    Singletons.player.setTomeKnown(randomBit, true);
                                    Singletons.player.setSpellKnown(randomBit, true);

                                    Singletons.combatLog.println(
                                        Localization.getString(StrCat.TomeLogs,
                                        "You browse through the appendix and also learn how to cast %s.", Spells.getLowerCaseName(randomBit)),
                                        false);
                                }
                            }
                            else if (isInfernal())
                            {
                                valueNotToChange = 1152921503534153727L;

                                int randomBit = BitDefines.getRandomZeroBit(Singletons.player.getKnownSpells().getValue() | valueNotToChange, Spells.ENTRIES);

                                if (randomBit >= 0)
                                {
                                    randomBit = BitDefines.BITS[randomBit];

                                    consumed = true;
                                    Singletons.player.setTomeKnown(randomBit, true);
                                    Singletons.player.setSpellKnown(randomBit, true);

                                    Singletons.combatLog.println(
                                        Localization.getString(StrCat.TomeLogs,
                                        "You browse through the appendix and also learn how to cast %s.", Spells.getLowerCaseName(randomBit)),
                                        false);
                                }
                            }
                            else if (isArcane())
                            {
                                // From this school on, the index is held as a long and mapped
                                // through BITSL; the steps are otherwise the same as in the
                                // branches above.
                                valueNotToChange = 1152920406168961023L;

                                long randomBit = BitDefines.getRandomZeroBit(Singletons.player.getKnownSpells().getValue() | valueNotToChange, Spells.ENTRIES);

                                if (randomBit >= 0)
                                {
                                    randomBit = BitDefines.BITSL[randomBit];

                                    consumed = true;
                                    Singletons.player.setTomeKnown(randomBit, true);
                                    Singletons.player.setSpellKnown(randomBit, true);

                                    Singletons.combatLog.println(
                                        Localization.getString(StrCat.TomeLogs,
                                        "You browse through the appendix and also learn how to cast %s.", Spells.getLowerCaseName(randomBit)),
                                        false);
                                }
                            }
                            else if (isBestial())
                            {
                                valueNotToChange = 1151796704211632127L;

                                long randomBit = BitDefines.getRandomZeroBit(Singletons.player.getKnownSpells().getValue() | valueNotToChange, Spells.ENTRIES);

                                if (randomBit >= 0)
                                {
                                    randomBit = BitDefines.BITSL[randomBit];

                                    consumed = true;
                                    Singletons.player.setTomeKnown(randomBit, true);
                                    Singletons.player.setSpellKnown(randomBit, true);

                                    Singletons.combatLog.println(
                                        Localization.getString(StrCat.TomeLogs,
                                        "You browse through the appendix and also learn how to cast %s.", Spells.getLowerCaseName(randomBit)),
                                        false);
                                }
                            }
                            else if (isAbyssal())
                            {
                                valueNotToChange = 1125899906842623L;

                                long randomBit = BitDefines.getRandomZeroBit(Singletons.player.getKnownSpells().getValue() | valueNotToChange, Spells.ENTRIES);

                                if (randomBit >= 0)
                                {
                                    randomBit = BitDefines.BITSL[randomBit];

                                    consumed = true;
                                    Singletons.player.setTomeKnown(randomBit, true);
                                    Singletons.player.setSpellKnown(randomBit, true);

                                    Singletons.combatLog.println(
                                        Localization.getString(StrCat.TomeLogs,
                                        "You browse through the appendix and also learn how to cast %s.", Spells.getLowerCaseName(randomBit)),
                                        false);
                                }
                            }
                        }
                        else if (isCursed())
                        {
                            // A cursed tome is always used up. It first tries to flip one random
                            // bit in the known spells; a positive result means a spell was lost
                            // and raises SPELL_FORGOTTEN. Otherwise the reader is confused
                            // instead.
                            showMiscastEffect(creature.getX(), creature.getY());
                            Singletons.combatLog.println(Localization.getString(StrCat.TomeLogs, "The tome glows brightly for a second and turns to dust."), false);

                            if (Singletons.player.getKnownSpells().toggleRandomBit() > 0)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.TomeLogs, "You finish reading the tome and you forget something."), false);

                                creature.processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_FORGOTTEN,
                                    creature, 0));
                            }
                            else
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.TomeLogs, "You finish reading the tome and you forget how to walk straight."), false);

                                // Duration is 5D6 times 10, so between 50 and 300; a roll of 17
                                // gives 170.
                                creature.getEffects().addStatusEffect(Effects.CONFUSED,
                                    Dice.roll("5D6") * 10, 5, creature.getID());
                            }
                        }
                        else
                        {
                            // The plain read teaches the spell and marks the tome known, and the
                            // tome is used up.
                            Singletons.player.setTomeKnown(spell, true);
                            Singletons.player.setSpellKnown(spell, true);

                            Singletons.combatLog.println(Localization.getString(StrCat.TomeLogs, "The tome glows brightly for a second and turns to dust."), false);
                            Singletons.combatLog.println(Localization.getString(StrCat.TomeLogs,
                                "You finish reading the tome and learn how to cast %s.", Spells.getLowerCaseName(spell)), false);

                            if (isArcane())
                            {
                                // Arcane tomes break the equipped amulet after teaching; the
                                // shatter log and dispel effect appear only when removeItem
                                // reports success.
                                Item amulet = creature.getEquippedItem(Equipment.AMULET);
                                
                                if (creature.removeItem(amulet))
                                {
                                    showSpellEffect(Spells.DISPEL_MAGIC, creature.getX(), creature.getY());
                                    Singletons.combatLog.println(Localization.getString(StrCat.TomeLogs, "Your %s shimmers brightly before shattering to pieces.", amulet.getLowerCaseName()), false);
                                }
                            }
                            
                            showSpellEffect(spell, creature.getX(), creature.getY());
                        }

                        return consumed;
                    }
                    return true;
                }
                else if (creature == Singletons.player)
                {
                    // Failing the requirements costs nothing: the tome stays and only the player
                    // gets a log line and sounds.
                    Singletons.combatLog.println(
                        Localization.getString(StrCat.TomeLogs, "You browse through the tome and look for pretty pictures."), false);
                    playSound(Sound.Gasp, creature);
                    playDefaultClickSound();
                }
            }
            return false;
        }

        /// <summary>
        /// Apprentice means the UNIQUE talent plus at least one of STATIC, INSPECTED or IDENTIFIED.
        /// </summary>
        private bool isApprentice(Creature creature)
        {
            return creature.isTalentKnown(UNIQUE) && (creature.isTalentKnown(STATIC) ||
                creature.isTalentKnown(INSPECTED) || creature.isTalentKnown(IDENTIFIED));
        }

        /// <summary>
        /// The mastery checks hold only for the player, so other creatures can meet the last three
        /// schools only as apprentices.
        /// </summary>
        private bool isArcaneMaster(Creature creature)
        {
            return creature == Singletons.player && creature.isTalentKnown(UNIQUE) && isCompleted(ARCANE_MASTERY, false);
        }

        private bool isBestialMaster(Creature creature)
        {
            return creature == Singletons.player && creature.isTalentKnown(UNIQUE) && isCompleted(BESTIAL_MASTERY, false);
        }

        private bool isAbyssalMaster(Creature creature)
        {
            return creature == Singletons.player && creature.isTalentKnown(UNIQUE) && isCompleted(ABYSSAL_MASTERY, false);
        }

        /// <summary>
        /// With an amulet equipped, a player who has completed ARCANE_MASTERY always matches;
        /// otherwise the amulet's imbued spell must equal this tome's spell bit. The equipped item
        /// is cast to Amulet, so that slot is expected to hold one.
        /// </summary>
        private bool tomeMatchesAmulet(Creature creature)
        {
            if (creature.getEquippedItem(Equipment.AMULET) != null)
            {
                if (creature == Singletons.player && isCompleted(ARCANE_MASTERY, false))
                {
                    return true;
                }

                return Knowledge.Amulets.getImbuedSpell(((Amulet)creature.getEquippedItem(Equipment.AMULET)).getEffect()) == spell;
            }
            return false;
        }

        public static XMLTree createTomeList()
        {
            // The list as a whole carries probability 2.
            XMLTree tree = new XMLTree("<list name=\"Tome list\" probability=\"" + 2 + "\"/>");

            // One property value per school, each ORing its school bit with the same shared flags.
            // The index i / 10 makes spells 0 to 9 celestial, 10 to 19 draconic and so on up to
            // abyssal, so Spells.ENTRIES must stay at or below 60 to fit this array.
            long[] propertyArray = {
                CELESTIAL | 537133056L, DRACONIC | 537133056L, INFERNAL | 537133056L,
                ARCANE | 537133056L, BESTIAL | 537133056L, ABYSSAL | 537133056L };

            for (int i = 0; i < Spells.ENTRIES; ++i)
            {
                // Spell ids are single bits taken from BITSL by position.
                long tempSpell = BitDefines.BITSL[i];

                Tome tempTome = new Tome();
                tempTome.setSpell(tempSpell);
                tempTome.setName("Tome of " + Spells.getName(tempSpell));
                tempTome.setProbability(Spells.getProbability(tempSpell));
                tempTome.setBaseCost(Spells.getBaseCost(tempSpell));
                tempTome.setProperties(propertyArray[i / 10]);
                tempTome.setSize(2, 2);

                // The heritage attribute below is added to the last child, so it must follow this
                // addChild directly.
                tree.getRoot().addChild(tempTome.toXMLTree().getRoot());

                /* append heritage attributes */
                if (Spells.getSchool(tempSpell) == SpellSchool.Arcane)
                {
                    // Only spells of the arcane, bestial and abyssal schools get a heritage
                    // attribute, holding the matching mastery value as an integer.
                    tree.getRoot().getLastChild().addAttribute("heritage", (int)ARCANE_MASTERY + "");
                }
                else if (Spells.getSchool(tempSpell) == SpellSchool.Bestial)
                {
                    tree.getRoot().getLastChild().addAttribute("heritage", (int)BESTIAL_MASTERY + "");
                }
                else if (Spells.getSchool(tempSpell) == SpellSchool.Abyssal)
                {
                    tree.getRoot().getLastChild().addAttribute("heritage", (int)ABYSSAL_MASTERY + "");
                }
            }

            return tree;
        }
    }
}
