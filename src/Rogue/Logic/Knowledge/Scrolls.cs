/*
 * Defines the scroll kinds as thirty single-bit flags, keeps a static table of per-scroll data
 * indexed by bit position, and carries out what each scroll does when read. initStaticData must
 * run before any lookup, because the getters index DATA by the flag's bit position and fall back
 * to a blank-scroll record for positions outside the table. handleScrollHit and
 * handleScrollHitOnItem switch on the scroll's effect flag, pass control to one private handler
 * per scroll, and then mark the scroll as known when the player read it. Each handler branches on
 * the scroll's cursed and blessed state and uses the scroll's mastery to scale durations, dice
 * counts or summon counts. The handlers work on the shared game state reached through Singletons:
 * the area, the player and the combat log. Some handlers call themselves or each other, clearing
 * the scroll's curse or blessing before the nested call.
 */
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;

namespace Rogue.Logic.Knowledge
{
    /// <summary>
    /// Serves two roles. As a BitStorage subclass, an instance holds a set of scroll flags built
    /// from a raw long or from another instance. As a static class, it holds the scroll table and
    /// all the effect handlers.
    /// </summary>
    public class Scrolls : BitStorage
    {
        // scrolls
        public const long AGGRAVATION   = (1L <<  0);
        /// <summary>
        /// Each scroll is one bit of a long. The bit numbers follow the same order as the table
        /// built in initStaticData, so a bit's position is also its table index. A new scroll needs
        /// both a new bit here and an entry at the matching position in that table.
        /// </summary>
        public const long AMNESIA       = (1L <<  1);
        public const long ANIMATION     = (1L <<  2);
        public const long BANISHMENT    = (1L <<  3);
        public const long BLESSING      = (1L <<  4);
        public const long DARKNESS      = (1L <<  5);
        public const long DETECTION     = (1L <<  6);
        public const long DISLOCATION   = (1L <<  7);
        public const long DISPEL        = (1L <<  8);
        public const long ENCHANTING    = (1L <<  9);
        public const long IDENTIFY      = (1L << 10);
        public const long INVISIBILITY  = (1L << 11);
        public const long KNOWLEDGE     = (1L << 12);
        public const long LEVITATION    = (1L << 13);
        public const long LIGHT         = (1L << 14);
        public const long POLYMORPH     = (1L << 15);
        public const long RECHARGING    = (1L << 16);
        public const long SUMMONING     = (1L << 17);
        public const long TELEPORT      = (1L << 18);
        public const long TURNING       = (1L << 19);

        // novice scrolls
        public const long BOOMSHROOM    = (1L << 20);
        /// <summary>
        /// The novice scrolls continue the same numbering at bits 20 to 29, so SCROLL_MASK below
        /// has to cover them as well.
        /// </summary>
        public const long CULTIVATION   = (1L << 21);
        public const long DISORDER      = (1L << 22);
        public const long DISTRACTION   = (1L << 23);
        public const long ENTANGLING    = (1L << 24);
        public const long FIRST_AID     = (1L << 25);
        public const long FORESTATION   = (1L << 26);
        public const long GIMMIEDAT     = (1L << 27);
        public const long SOOTHING      = (1L << 28);
        public const long TIME_WARP     = (1L << 29);

        /// <summary>
        /// Set by initStaticData from the table length, which is 30 for the table shown. It stays
        /// zero until that method runs, so getEntries reports zero before initialization.
        /// </summary>
        public static int ENTRIES;
        
        /// <summary>
        /// (1L &lt;&lt; 30) - 1 sets bits 0 through 29, one for each declared scroll.
        /// handleKnowledgeScroll also uses it as the full-set test when checking the known amulet,
        /// ring, wand, scroll and potion sets.
        /// </summary>
        public const long SCROLL_MASK = (  (1L << 30) - 1); // 30 scrolls

        /// <summary>
        /// Union of twelve scroll bits: eleven from the first group plus TIME_WARP from the novice
        /// group. Any change to the bit numbering above has to be mirrored here.
        /// </summary>
        public const long NOVICE_MASK = (AGGRAVATION | AMNESIA | ANIMATION | BLESSING | DETECTION | DISLOCATION | DISPEL | ENCHANTING | IDENTIFY | KNOWLEDGE | TELEPORT | TIME_WARP);

        public const long CURSE_MASK = (AGGRAVATION | AMNESIA | DARKNESS);

        /// <summary>
        /// Talent bit that handleKnowledgeScroll checks and grants through the player's talent
        /// methods. At bit 62 it sits above both SCROLL_MASK and ALL_SPELLS_MASK.
        /// </summary>
        private const long TALENT_KNOWLEDGE = (1L << 62);

        /// <summary>
        /// (1L &lt;&lt; 60) - 1 sets bits 0 through 59. handleKnowledgeScroll counts a known spell
        /// or tome set as complete only when all of these bits are set.
        /// </summary>
        private const long ALL_SPELLS_MASK = ((1L << 60) - 1);

        /// <summary>
        /// Records indexed by bit position. DATA stays null until initStaticData assigns it, so a
        /// getter called earlier fails when it reads DATA.Length.
        /// </summary>
        private static SpellData[] DATA;

        /// <summary>
        /// Fallback record returned by every getter when the bit position is below zero or at least
        /// DATA.Length.
        /// </summary>
        private static SpellData BLANK_SCROLL = new("Blank Scroll", StrCat.ScrollNames, StrCat.ScrollDescs, 10, 5, TargetType.None, CastModifier.Stamina);

        public Scrolls()
        {
        }

        /// <summary>
        /// Builds the set from a raw bit value, which is handed to the base class.
        /// </summary>
        public Scrolls(long known) : base(known)
        {
        }

        public Scrolls(Scrolls scrolls) : base(scrolls)
        {
        }

        /// <summary>
        /// Returns the static table size, not a per-instance value. Every instance gives the same
        /// answer, and that answer is zero before initStaticData runs.
        /// </summary>
        public override int getEntries()
        {
            return ENTRIES;
        }

        /// <summary>
        /// Builds the table in bit order: entry i describes the scroll whose flag is 1L &lt;&lt; i,
        /// and every getter relies on that pairing. It must run before any lookup. Calling it again
        /// replaces DATA and ENTRIES with a fresh table.
        /// </summary>
        public static void initStaticData()
        {
            // The thirty entries must stay in bit order, from Aggravation at bit 0 to Time Warp at
            // bit 29. They all pass the same string categories and cast modifier and differ in
            // name, two numbers and target type.
            SpellData[] data =
            {
                new("Scroll of Aggravation", StrCat.ScrollNames, StrCat.ScrollDescs, 10, 2, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Amnesia", StrCat.ScrollNames, StrCat.ScrollDescs, 0, 2, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Animation", StrCat.ScrollNames, StrCat.ScrollDescs, 100, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Banishment", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 3, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Blessing", StrCat.ScrollNames, StrCat.ScrollDescs, 50, 5, TargetType.Select, CastModifier.Stamina),
                new("Scroll of Darkness", StrCat.ScrollNames, StrCat.ScrollDescs, 0, 2, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Detection", StrCat.ScrollNames, StrCat.ScrollDescs, 25, 2, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Dislocation", StrCat.ScrollNames, StrCat.ScrollDescs, 50, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Dispel", StrCat.ScrollNames, StrCat.ScrollDescs, 40, 5, TargetType.Select, CastModifier.Stamina),
                new("Scroll of Enchanting", StrCat.ScrollNames, StrCat.ScrollDescs, 80, 1, TargetType.Item, CastModifier.Stamina),
                new("Scroll of Identify", StrCat.ScrollNames, StrCat.ScrollDescs, 15, 5, TargetType.Item, CastModifier.Stamina),
                new("Scroll of Invisibility", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Knowledge", StrCat.ScrollNames, StrCat.ScrollDescs, 100, 1, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Levitation", StrCat.ScrollNames, StrCat.ScrollDescs, 25, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Light", StrCat.ScrollNames, StrCat.ScrollDescs, 10, 5, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Polymorph", StrCat.ScrollNames, StrCat.ScrollDescs, 50, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Recharging", StrCat.ScrollNames, StrCat.ScrollDescs, 100, 1, TargetType.Item, CastModifier.Stamina),
                new("Scroll of Summoning", StrCat.ScrollNames, StrCat.ScrollDescs, 50, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Teleport", StrCat.ScrollNames, StrCat.ScrollDescs, 50, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Turning", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 3, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Boomshroom", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Cultivation", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Disorder", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Distraction", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 2, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Entangling", StrCat.ScrollNames, StrCat.ScrollDescs, 75, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of First Aid", StrCat.ScrollNames, StrCat.ScrollDescs, 50, 5, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Forestation", StrCat.ScrollNames, StrCat.ScrollDescs, 100, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Gimmiedat", StrCat.ScrollNames, StrCat.ScrollDescs, 100, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Scroll of Soothing", StrCat.ScrollNames, StrCat.ScrollDescs, 50, 3, TargetType.Self, CastModifier.Stamina),
                new("Scroll of Time Warp", StrCat.ScrollNames, StrCat.ScrollDescs, 100, 1, TargetType.Self, CastModifier.Stamina),
            };
            // ENTRIES comes from the array length, so adding an entry here updates the count
            // without another edit.
            DATA = data;
            ENTRIES = data.Length;
        }

        /// <summary>
        /// Turns the flag into a bit position with BitDefines.getBit and uses that position as the
        /// DATA index. For example, if getBit yields 17 for SUMMONING (1L &lt;&lt; 17), the lookup
        /// reaches the eighteenth entry, Scroll of Summoning.
        /// </summary>
        public static string getName(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            // The range check catches both a negative position and one past the end of the table
            // and sends both to BLANK_SCROLL instead of throwing.
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].name;
            return BLANK_SCROLL.name;
        }

        /// <summary>
        /// Uses the same index-and-fallback pattern as getName and reads only a different field. If
        /// the lookup rule changes, all eight getters have to change together.
        /// </summary>
        public static string getLocalizedName(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].localized;
            return BLANK_SCROLL.localized;
        }

        /// <summary>
        /// Returns the uppercase name form. An unrecognised flag gets the blank scroll's form
        /// rather than null.
        /// </summary>
        public static string getUpperCaseName(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].uppercase;
            return BLANK_SCROLL.uppercase;
        }

        /// <summary>
        /// Returns the lowercase form. handleKnowledgeScroll uses it to name a newly learned scroll
        /// in the combat log.
        /// </summary>
        public static string getLowerCaseName(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].lowercase;
            return BLANK_SCROLL.lowercase;
        }

        /// <summary>
        /// Returns the description text, falling back to the blank scroll's description for an
        /// unrecognised flag.
        /// </summary>
        public static string getDesc(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].desc;
            return BLANK_SCROLL.desc;
        }

        /// <summary>
        /// Returns a number from the record. The fallback is BLANK_SCROLL's number, so callers get
        /// a usable value even for a bad flag.
        /// </summary>
        public static int getBaseCost(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].baseCost;
            return BLANK_SCROLL.baseCost;
        }

        /// <summary>
        /// Returns the record's probability value, or BLANK_SCROLL's value as the fallback.
        /// </summary>
        public static int getProbability(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].probability;
            return BLANK_SCROLL.probability;
        }

        /// <summary>
        /// The three scrolls registered with TargetType.Item are Enchanting, Identify and
        /// Recharging, and only handleScrollHitOnItem handles them. Blessing and Dispel are
        /// registered as Select and have both a square handler and an item handler.
        /// </summary>
        public static TargetType getTargetType(long scroll)
        {
            int bits = BitDefines.getBit(scroll);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].targetType;
            return BLANK_SCROLL.targetType;
        }

        /// <summary>
        /// Treats Dispel as hostile only toward a buffed creature, and Dislocation, Polymorph,
        /// Entangling and Gimmiedat as always hostile. Every other scroll counts as not hostile, as
        /// does any scroll against a null creature. The tests use ==, so a value that combines
        /// several bits never matches.
        /// </summary>
        public static bool isHostileAgainst(long scroll, Creature creature)
        {
            if (creature != null)
            {
                if (creature.isBuffed() && scroll == Scrolls.DISPEL)
                    return true;

                if (scroll == Scrolls.DISLOCATION || scroll == Scrolls.POLYMORPH || scroll == Scrolls.ENTANGLING || scroll == Scrolls.GIMMIEDAT)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Entry point for scrolls aimed at a creature, a square or the reader. x and y are the
        /// chosen target, and self-affecting handlers ignore them. Effects with no case here, such
        /// as Enchanting, run no handler but are still marked as known afterwards.
        /// </summary>
        public static void handleScrollHit(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            // Switch cases match exact values, so a zero flag or a flag combining several bits
            // runs no handler.
            long effect = scroll.getEffect();

            switch (effect)
            {
            case Scrolls.AGGRAVATION:  handleAggravationScroll(src, scroll); break;
            case Scrolls.AMNESIA:      handleAmnesiaScroll(src, scroll); break;
            case Scrolls.ANIMATION:    handleAnimationScroll(src, scroll, x, y); break;
            case Scrolls.BANISHMENT:   handleBanishmentScroll(src, scroll); break;
            case Scrolls.BLESSING:     handleBlessingScroll(src, scroll, x, y); break;
            case Scrolls.DARKNESS:     handleDarknessScroll(src, scroll); break;
            case Scrolls.DETECTION:    handleDetectionScroll(src, scroll); break;
            case Scrolls.DISLOCATION:  handleDislocationScroll(src, scroll, x, y); break;
            case Scrolls.DISPEL:       handleDispelScroll(src, scroll, x, y); break;
            case Scrolls.INVISIBILITY: handleInvisibilityScroll(src, scroll, x, y); break;
            case Scrolls.KNOWLEDGE:    handleKnowledgeScroll(src, scroll); break;
            case Scrolls.LEVITATION:   handleLevitationScroll(src, scroll, x, y); break;
            case Scrolls.LIGHT:        handleLightScroll(src, scroll); break;
            case Scrolls.POLYMORPH:    handlePolymorphScroll(src, scroll, x, y); break;
            case Scrolls.SUMMONING:    handleSummoningScroll(src, scroll, x, y); break;
            case Scrolls.TELEPORT:     handleTeleportScroll(src, scroll, x, y); break;
            case Scrolls.TURNING:      handleTurningScroll(src, scroll); break;
            // Boomshroom and Forestation get printLog true only on this outer call. Their
            // recursive calls use the default false, which limits the no-effect message to the
            // first square and, for Forestation, also controls the guaranteed Treeman and its
            // sound.
            case Scrolls.BOOMSHROOM:   handleBoomshroomScroll(src, scroll, x, y, true); break;
            case Scrolls.CULTIVATION:  handleCultivationScroll(src, scroll, x, y); break;
            case Scrolls.DISORDER:     handleDisorderScroll(src, scroll, x, y); break;
            case Scrolls.DISTRACTION:  handleDistractionScroll(src, scroll); break;
            case Scrolls.ENTANGLING:   handleEntanglingScroll(src, scroll, x, y); break;
            case Scrolls.FIRST_AID:    handleFirstAidScroll(src, scroll, x, y); break;
            case Scrolls.FORESTATION:  handleForestationScroll(src, scroll, x, y, true); break;
            case Scrolls.GIMMIEDAT:    handleGimmiedatScroll(src, scroll, x, y); break;
            case Scrolls.SOOTHING:     handleSoothingScroll(src, scroll); break;
            case Scrolls.TIME_WARP:    handleTimeWarpScroll(src, scroll); break;
            }

            // A scroll becomes known only for the player and only for a single-bit effect, so
            // setScrollKnown never receives a combined value. This runs after the handler, so it
            // also applies when the handler printed the no-effect notice or returned early.
            if (src == Singletons.player && BitDefines.countBits(effect) == 1)
            {
                // remember this scroll
                Singletons.player.setScrollKnown(effect, true);
            }
        }

        /// <summary>
        /// Entry point for scrolls read onto an item. It logs the cast for the player, shows the
        /// effect at the caster's position, dispatches, and then marks the scroll known as
        /// handleScrollHit does. Only Blessing, Dispel, Enchanting, Identify and Recharging act on
        /// items; any other effect still logs, shows the effect and becomes known.
        /// </summary>
        public static void handleScrollHitOnItem(Creature src, Scroll scroll, Item item)
        {
            if (src == null || scroll == null || item == null)
                return;

            long effect = scroll.getEffect();

            if (src == Singletons.player)
                Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s on %s.", scroll.getTheName(false), item.getPrefixedName(false)));
            ParticleEffects.showScrollEffect(effect, src.getX(), src.getY());

            switch (effect)
            {
            case Scrolls.BLESSING:   handleBlessingScroll(src, scroll, item); break;
            case Scrolls.DISPEL:     handleDispelScroll(src, scroll, item); break;
            case Scrolls.ENCHANTING: handleEnchantingScroll(src, scroll, item); break;
            case Scrolls.IDENTIFY:   handleIdentifyScroll(src, scroll, item); break;
            case Scrolls.RECHARGING: handleRechargingScroll(src, scroll, item); break;
            }

            if (src == Singletons.player && BitDefines.countBits(effect) == 1)
            {
                // remember this scroll
                Singletons.player.setScrollKnown(effect, true);
            }
        }

        /// <summary>
        /// Has three variants, each applied to every living creature in the area other than the
        /// reader. Blessed removes the reader from creatures' enemy lists. Cursed drops the reader
        /// from friends' friend lists and adds it to the enemy lists of creatures that are not yet
        /// enemies. Plain adds it only to creatures that are neither friend nor enemy. Each variant
        /// tracks whether anything changed so the player sees a matching message or the no-effect
        /// notice.
        /// </summary>
        private static void handleAggravationScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null)
                return;

            if (scroll.isBlessed())
            {
                bool heardSomething = false;
                for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
                {
                    Creature creature = Singletons.area.getCreature(i);

                    // Dead creatures and creatures that are not already enemies are skipped, so
                    // heardSomething stays false when no living enemy of the reader exists.
                    if (src != creature && 
                        !creature.isDead() && 
                        creature.isEnemy(src))
                    {
                        creature.removeEnemy(src);
                        heardSomething = true;
                        ParticleEffects.showScrollEffect(AGGRAVATION, creature.getX(), creature.getY());
                    }
                }

                if (src == Singletons.player)
                {
                    if (heardSomething)
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel less threatened for some reason."));
                    else
                        Localization.printScrollHasNoEffect(src, scroll);
                }
                // The blessed branch shows the effect on the reader whoever reads it. The cursed
                // and plain branches show it on the reader only when the reader is the player.
                ParticleEffects.showScrollEffect(AGGRAVATION, src.getX(), src.getY());
                
                return;
            }
            else if (scroll.isCursed())
            {
                bool heardSomething = false;
                bool madeFriendsAngry = false;
                for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
                {
                    Creature creature = Singletons.area.getCreature(i);
                    if (src != creature && 
                        !creature.isDead())
                    {
                        // make friends hostile
                        if (creature.isFriend(src))
                        {
                            creature.removeFriend(src);
                            madeFriendsAngry = true;
                            ParticleEffects.showScrollEffect(AGGRAVATION, creature.getX(), creature.getY());
                        }
                        // make nonhostiles hostile
                        else if (!creature.isEnemy(src))
                        {
                            creature.addEnemy(src);
                            heardSomething = true;
                            ParticleEffects.showScrollEffect(AGGRAVATION, creature.getX(), creature.getY());
                        }
                    }
                }
                if (src == Singletons.player)
                {
                    // Four messages cover the combinations of the two flags. The no-effect notice
                    // appears only when neither a friend nor a neutral creature changed.
                    if (heardSomething && madeFriendsAngry)
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel that you have upset your friends and made new enemies."));
                    else if (heardSomething)
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel that you have made new enemies."));
                    else if (madeFriendsAngry)
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel that you have upset your friends."));
                    else
                        Localization.printScrollHasNoEffect(src, scroll);
                    ParticleEffects.showScrollEffect(AGGRAVATION, src.getX(), src.getY());
                }
                
                return;
            }

            bool madeNewEnemies = false;
            for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
            {
                Creature creature = Singletons.area.getCreature(i);
                if (src != creature && 
                    !creature.isDead())
                {
                    // The plain scroll leaves friends and existing enemies alone, so reading it
                    // again never adds the same enemy twice.
                    if (!creature.isFriend(src) && !creature.isEnemy(src))
                    {
                        creature.addEnemy(src);
                        madeNewEnemies = true;
                        ParticleEffects.showScrollEffect(AGGRAVATION, creature.getX(), creature.getY());
                    }
                }
            }
            if (src == Singletons.player)
            {
                if (madeNewEnemies)
                    Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel that you have made new enemies."));
                else
                    Localization.printScrollHasNoEffect(src, scroll);
                ParticleEffects.showScrollEffect(AGGRAVATION, src.getX(), src.getY());
            }
        }

        /// <summary>
        /// Works only for the player; any other reader returns at once with no effect or message.
        /// It removes one random piece of knowledge: a talent when blessed, a spell when cursed,
        /// and otherwise one identification from a randomly chosen non-empty known set. A blessed
        /// or cursed scroll whose target set is empty falls through to the identification branch.
        /// </summary>
        private static void handleAmnesiaScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null || src != Singletons.player)
                return;

            // Clears the player's knowledge of the Amnesia scroll itself before any branch runs.
            Singletons.player.setScrollKnown(AMNESIA, false);
            ParticleEffects.showScrollEffect(AMNESIA, src.getX(), src.getY());

            // BLESSED: forget a random talent
            if (scroll.isBlessed() && Singletons.player.getKnownTalents().getValue() > 0)
            {
                // Only a positive return from toggleRandomBit counts as forgetting something. A
                // zero result prints the no-effect notice instead.
                if (Singletons.player.getKnownTalents().toggleRandomBit() > 0)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You feel that you have forgotten something."));
                    // The talent branch passes TALENT_FORGOTTEN to processCreatureEvent and the
                    // spell branch passes SPELL_FORGOTTEN. The identification branch sends no
                    // event.
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_FORGOTTEN, Singletons.player, 0L));
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll);
            }
            // CURSED: forget a random spell
            else if (scroll.isCursed() && Singletons.player.getKnownSpells().getValue() > 0)
            {
                if (Singletons.player.getKnownSpells().toggleRandomBit() > 0)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You feel that you have forgotten something."));
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_FORGOTTEN, Singletons.player, 0L));
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll);
            }
            // otherwise: forget identification info on amulets, rings, wands, scrolls, potions or tomes
            else
            {
                // Only sets with at least one known bit become candidates, so the random pick
                // below never lands on an empty set.
                var knownSets = new System.Collections.Generic.List<BitStorage>();
                if (Singletons.player.getKnownAmulets().getValue() > 0)
                    knownSets.Add(Singletons.player.getKnownAmulets());
                if (Singletons.player.getKnownRings().getValue() > 0)
                    knownSets.Add(Singletons.player.getKnownRings());
                if (Singletons.player.getKnownWands().getValue() > 0)
                    knownSets.Add(Singletons.player.getKnownWands());
                if (Singletons.player.getKnownScrolls().getValue() > 0)
                    knownSets.Add(Singletons.player.getKnownScrolls());
                if (Singletons.player.getKnownPotions().getValue() > 0)
                    knownSets.Add(Singletons.player.getKnownPotions());
                if (Singletons.player.getKnownTomes().getValue() > 0)
                    knownSets.Add(Singletons.player.getKnownTomes());

                if (knownSets.Count > 0)
                {
                    // The random value is used directly as the list index, so it has to fall
                    // between 0 and knownSets.Count - 1.
                    int index = RNG.random(knownSets.Count);
                    if (knownSets[index].toggleRandomBit() > 0)
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You feel that you have forgotten something."));
                    else
                        Localization.printScrollHasNoEffect(src, scroll);
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll);
            }
        }

        /// <summary>
        /// Acts on square x, y. A living creature there blocks the scroll; otherwise a dead Human
        /// on the square is raised. Blessed brings back a freshly created Human of the same name as
        /// a friendly follower. Plain or cursed turns the corpse into an Undead that becomes the
        /// reader's ally, except that when cursed the undead is put on the reader's enemy list
        /// instead.
        /// </summary>
        private static void handleAnimationScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                if (src == creature)
                    ParticleEffects.showScrollEffect(ANIMATION, x, y);
                Localization.printScrollHasNoEffect(src, scroll, creature);
                return;
            }

            creature = Singletons.area.getDeadCreature(x, y);
            if (creature != null)
            {
                if (creature is Human human)
                {
                    // make friendly
                    if (scroll.isBlessed())
                    {
                        // The corpse and every item on its square are removed before the new
                        // creature is created. If createNamedCreature then fails or returns a
                        // non-Human, the corpse and those items stay removed and only the
                        // no-effect notice follows.
                        Singletons.area.removeCreature(creature);
                        Singletons.area.removeAllItems(x, y);
                        // The follower comes from the named-creature factory using the corpse's
                        // name, not from the corpse object itself.
                        Creature resurrectedCreature = Creature.createNamedCreature(creature.getName());
                        if (resurrectedCreature != null && resurrectedCreature is Human resurrectedHuman)
                        {
                            Localization.printResurrectCreature(src, resurrectedCreature);
                            Singletons.area.addCreature(resurrectedCreature, x, y);
                            resurrectedCreature.setAllItemsStatic();
                            resurrectedCreature.setFaceCover(false);
                            resurrectedCreature.setHostile(false);
                            Dialogue dialogue = new Dialogue("npcHumanFollower");
                            // Unique characters keep their own name as the dialogue alias. Other
                            // Humans get a random name matching isFemale, except Ken'nih, who
                            // keeps the name and also gets health back by the corpse's maximum
                            // health.
                            if (resurrectedHuman.isUniqueCharacter())
                            {
                                dialogue.setAlias(resurrectedCreature.getName());
                                // CompareTo(...) == 0 is an exact string match, so renaming that
                                // character quietly disables this case. The same applies to the
                                // Ken'nih checks.
                                if (resurrectedCreature.getName().CompareTo("Ryan the Trickster") == 0)
                                {
                                    // remove golden shield (unobtainable)
                                    resurrectedCreature.setEquippedItem(Equipment.PRI_OH, null);
                                }
                            }
                            else
                            {
                                // special case: resurrecting Ken'nih
                                if (creature.getName().CompareTo("Ken'nih") == 0)
                                {
                                    // The achievement is granted only when the player is the
                                    // reader.
                                    if (src == Singletons.player)
                                        Achievements.setCompleted(Challenge.HOWDY_HO, true, true);
                                    dialogue.setAlias("Ken'nih");
                                    resurrectedCreature.setDeadened(false);
                                    resurrectedCreature.adjustHealth(creature.getMaxHealth(), null);
                                }
                                else
                                {
                                    dialogue.setAlias(Human.getRandomName(resurrectedCreature.isFemale()));
                                }
                            }
                            resurrectedCreature.setDialogue(dialogue);

                            // The follower inherits the reader's friend and enemy lists, joins the
                            // reader's friends and takes the reader as its target. The non-cursed
                            // undead path below repeats the same steps.
                            resurrectedCreature.setKnown(true);
                            src.copyFriendsToFriend(resurrectedCreature);
                            src.copyEnemiesToFriend(resurrectedCreature);
                            src.addFriend(resurrectedCreature);
                            resurrectedCreature.setTarget(new Target(src));

                            Singletons.cursorAnim.clearData(true);
                        }
                        else
                        {
                            Localization.printScrollHasNoEffect(src, scroll, creature);
                        }
                    }
                    // make undead
                    else
                    {
                        // The corpse leaves the area first. The Undead is then built from the same
                        // Human object and placed on the same square as a non-hostile creature.
                        Singletons.area.removeCreature(creature);
                        Undead undead = new Undead(human);
                        undead.setHostile(false);
                        Localization.printAnimateCreature(src, creature, undead);
                        Singletons.area.addCreature(undead, x, y);
                        if (scroll.isCursed())
                        {
                            src.addEnemy(undead);
                        }
                        else
                        {
                            src.copyFriendsToFriend(undead);
                            src.copyEnemiesToFriend(undead);
                            src.addFriend(undead);
                            undead.setTarget(new Target(src));

                            Singletons.cursorAnim.clearData(true);
                        }
                    }
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, creature);
                }
                return;
            }

            Localization.printScrollHasNoEffect(src, scroll, x, y);
        }

        /// <summary>
        /// Runs Spells.handleBanishDaemon on every living daemon the reader can see. When cursed,
        /// it also runs it on the reader by flagging the reader as a daemon for that one call.
        /// Blessed scrolls use mastery 5 and repeat the call if the target survives the first;
        /// plain and cursed scrolls use the scroll's own mastery.
        /// </summary>
        private static void handleBanishmentScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null)
                return;

            bool hasKnowledge = false;
            int mastery = scroll.getMastery();

            // CURSED: the caster is banished as well
            if (scroll.isCursed() && !src.isDaemon())
            {
                if (src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel daemon blood in your veins."));
                src.setDaemon(true);
                Spells.handleBanishDaemon(src, mastery, 1, src.getX(), src.getY(), true, true);
                src.setDaemon(false);
                hasKnowledge = true;
            }
    
            for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
            {
                Creature creature = Singletons.area.getCreature(i);
                if (src != creature && 
                    creature.isDaemon() && 
                    !creature.isDead() &&
                    Singletons.area.canBeSeen(src.getX(), src.getY(), creature.getX(), creature.getY()))
                {
                    ParticleEffects.showScrollEffect(Scrolls.BANISHMENT, creature.getX(), creature.getY());

                    // BLESSED: double to die
                    if (scroll.isBlessed())
                    {
                        Spells.handleBanishDaemon(src, 5, 1, creature.getX(), creature.getY(), true, true);
                        if (!creature.isDead())
                        {
                            // ensure instant death
                            Spells.handleBanishDaemon(src, 5, 1, creature.getX(), creature.getY(), true, true);
                        }
                    }
                    else
                    {
                        Spells.handleBanishDaemon(src, mastery, 1, creature.getX(), creature.getY(), true, true);
                    }
                    hasKnowledge = true;
                }
            }

            // hasKnowledge records that something was affected. The no-effect notice and the
            // visual on the reader appear only for the player, and only when nothing was affected.
            if (src == Singletons.player && !hasKnowledge)
            {
                Localization.printScrollHasNoEffect(src, scroll);
                ParticleEffects.showScrollEffect(Scrolls.BANISHMENT, src.getX(), src.getY());
            }
        }

        /// <summary>
        /// With a creature at x, y, it removes every curse effect the creature carries. With no
        /// creature there, it destroys a decursable tile on the square through
        /// Spells.handleTileBreak, passing whether the scroll is blessed. In either case, finding
        /// nothing to act on gives the no-effect notice.
        /// </summary>
        private static void handleBlessingScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                if (src == creature)
                    ParticleEffects.showScrollEffect(Scrolls.BLESSING, x, y);

                // find curses and remove them all
                Effects effects = creature.getEffects();
                // The first lookup happens outside the loop so the hit message prints only once;
                // the loop then keeps removing until findCurseEffect returns null. A creature with
                // two curses gets one message and two removals.
                Effect effect = effects.findCurseEffect();
                if (effect != null)
                {
                    Localization.printScrollHits(src, scroll, creature);
                    effects.removeEffect(effect);
                    while ((effect = effects.findCurseEffect()) != null)
                    {
                        effects.removeEffect(effect);
                    }
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, creature);
                }
            }
            else
            {
                Tile tile = Singletons.area.getTile(x, y);
                if (tile != null && tile.isDecursable())
                {
                    Localization.printTileIsDestroyedBy(src, scroll, tile);
                    Spells.handleTileBreak(src, tile, scroll.isBlessed());
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, x, y);
                }
            }
        }

        /// <summary>
        /// Only the first matching case applies, in this order: a dispellable or decursable item is
        /// destroyed; a cursed item is uncursed and identified; a damaged item is repaired; an
        /// unblessed Weapon, Armour, Shield or Addon is blessed; a non-potent Potion gets potency 4
        /// or 5. A cursed, damaged sword is therefore uncursed but stays damaged.
        /// </summary>
        private static void handleBlessingScroll(Creature src, Scroll scroll, Item item)
        {
            if (src == null || scroll == null || item == null)
                return;

            if (item.isDispellable() || item.isDecursable())
            {
                // When removeItem returns false, the item is left as it is and nothing is printed.
                if (src.removeItem(item))
                    Localization.printItemIsDestroyedBy(src, scroll, item);
            }
            else if (item.isCursed())
            {
                item.setCursed(false);
                item.setIdentified(true);
                if (src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer cursed.", item.getTheName(true)));
            }
            else
            {
                if (item.isDamaged())
                {
                    Localization.printShinesAndRepairsItself(src, item);
                    item.setDamaged(false);
                }
                else if (!item.isBlessed() && (item is Weapon || item is Armour || item is Shield || item is Addon))
                {
                    Localization.printRadiatesDivineLight(src, item);
                    item.setBlessed(true);
                }
                else if (item is Potion p && p.isPotent() == false)
                {
                    Localization.printRadiatesDivineLight(src, item);
                    // 50% chance of a slight improvement
                    if (RNG.random(100) < 50)
                        p.setPotency(4);
                    else
                        p.setPotency(5); // much more potent
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll, item);
            }
        }

        /// <summary>
        /// Affects only the reader. Blessed does nothing beyond the visual. Plain blinds the reader
        /// unless it is immune, and cursed also confuses the reader first. Both effects last a
        /// mastery-D6 roll times 10, with mastery raised to at least 1; for example, mastery 0
        /// becomes 1, giving "1D6", so a roll of 4 lasts 40.
        /// </summary>
        private static void handleDarknessScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null)
                return;

            ParticleEffects.showScrollEffect(Scrolls.DARKNESS, src.getX(), src.getY());
            if (scroll.isBlessed())
            {
                Localization.printScrollHasNoEffect(src, scroll);
                return;
            }

            bool hasKnowledge = false;

            int mastery = scroll.getMastery();
            if (mastery == 0)
                mastery = 1; // else time is zero

            // CURSED: confusion
            if (scroll.isCursed() && !src.isImmuneToConfusion())
            {
                // Confusion is added on top of the blindness below, not in place of it.
                src.getEffects().addStatusEffect(Effects.CONFUSED, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                hasKnowledge = true;
            }
            // blindness
            if (!src.isImmuneToBlind())
            {
                src.getEffects().addStatusEffect(Effects.BLINDED, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                hasKnowledge = true;
            }
            
            // Shown only when every effect tried was blocked by immunity.
            if (!hasKnowledge)
                Localization.printScrollHasNoEffect(src, scroll);
        }

        /// <summary>
        /// Does nothing beyond the visual unless the player is the reader. After the FINAL_PHASE_1
        /// event it ignores the scroll state and instead polymorphs the player and scatters cheese.
        /// Before that, cursed hides every hidable tile and locks every lockable one. Plain or
        /// blessed reveals hidden rooms, hidden tiles and invisible creatures, and blessed also
        /// unlocks locked tiles.
        /// </summary>
        private static void handleDetectionScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null)
                return;

            ParticleEffects.showScrollEffect(Scrolls.DETECTION, src.getX(), src.getY());

            if (src == Singletons.player)
            {
                // trick: polymorph + cheese (once the game is over)
                if (Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_1))
                {
                    int mastery = scroll.getMastery();
                    if (mastery == 0)
                        mastery = 1; // else time is zero
                    src.getEffects().addStatusEffect(Effects.POLYMORPHED, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                    
                    // Makes twelve attempts at a random adjacent location. An attempt that returns
                    // null is skipped, so fewer than twelve cheeses can appear.
                    for (int i = 0; i < 12; i++)
                    {
                        Location location = Singletons.area.getRandomAdjacentLocation(src.getX(), src.getY(), true);
                        if (location != null)
                        {
                            ParticleEffects.showScrollEffect(Scrolls.DETECTION, location.x, location.y);
                            Singletons.area.addItem(Item.createItem("Cheese"), location.x, location.y);
                        }
                    }
                }
                else
                {
                    bool isBlessed = scroll.isBlessed();

                    // CURSED: hide hideable tiles
                    if (scroll.isCursed())
                    {
                        int tileCount = Singletons.area.getTileCount();
                        for (int i = 0; i < tileCount; i++)
                        {
                            Tile tile = Singletons.area.getTile(i);
                            // The hidable and lockable tests are independent, so one tile can end
                            // up both hidden and locked.
                            if (tile.isHidable())
                                tile.setHidden(true);
                            if (tile.isLockable())
                                tile.setLocked(true);
                        }
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel that everything is hidden."));
                    }
                    // otherwise: show hidden rooms, tiles (traps, runes) and invisible creatures
                    else
                    {
                        Singletons.area.revealHiddenRooms();

                        int tileCount = Singletons.area.getTileCount();
                        for (int i = 0; i < tileCount; i++)
                        {
                            Tile tile = Singletons.area.getTile(i);
                            if (tile.isHidden())
                            {
                                tile.setHidden(false);
                                ParticleEffects.showScrollEffect(DETECTION, tile.getX(), tile.getY());
                            }
                            // BLESSED: unlock
                            if (isBlessed && tile.isLocked())
                                tile.setLocked(false);
                        }

                        int creatureCount = Singletons.area.getCreatureCount();
                        for (int i = 0; i < creatureCount; i++)
                        {
                            Creature creature = Singletons.area.getCreature(i);
                            // Clears the creature's hidden flag and removes an INVISIBLE effect if
                            // there is one. An invisible creature without that effect only has its
                            // hidden flag cleared.
                            if (creature.isInvisible())
                            {
                                creature.setHidden(false);
                                Effects effects = creature.getEffects();
                                Effect effect = effects.findEffect(Effects.INVISIBLE);
                                if (effect != null)
                                    effects.removeEffect(effect);
                                ParticleEffects.showScrollEffect(DETECTION, creature.getX(), creature.getY());
                            }
                        }
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel that nothing is hidden anymore."));
                    }
                }
            }
        }

        /// <summary>
        /// Moves the creature at x, y to a random location in the area and runs tile entry there.
        /// Cursed: the scroll's curse is cleared, and the target then acts as the reader of a plain
        /// dislocation aimed at every other creature it can see, including the original reader if
        /// visible. Blessed: when the target is not the reader, one random Gold Coins item it
        /// carries is first dropped on its old square.
        /// </summary>
        private static void handleDislocationScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                bool bringItemsToSurface = false;
                if (scroll.isBlessed() && src != creature)
                {
                    bringItemsToSurface = true;
                }
                // CURSED: the target dislocates everything it can see instead
                if (scroll.isCursed())
                {
                    // Clearing the curse before the loop makes each nested call take the plain
                    // path, which stops the recursion after one level. The scroll object stays
                    // uncursed afterwards.
                    scroll.setCursed(false);
                    bool hasKnowledge = false;
                    int creatureCount = Singletons.area.getCreatureCount();
                    for (int i = 0; i < creatureCount; i++)
                    {
                        Creature other = Singletons.area.getCreature(i);
                        // Visibility is measured from x, y, the target's square, because the
                        // target does the dislocating here.
                        if (creature != other && Singletons.area.canBeSeen(x, y, other.getX(), other.getY()))
                        {
                            // Each nested call is a full dislocation with creature as the reader,
                            // so its messages go through the same player checks as a direct read.
                            handleDislocationScroll(creature, scroll, other.getX(), other.getY());
                            hasKnowledge = true;
                        }
                    }
                    if (!hasKnowledge)
                        Localization.printScrollHasNoEffect(src, scroll);
                }
                else
                {
                    // A null location means no move at all: no gold drop and no message.
                    Location location = Singletons.area.getRandomLocation();
                    if (location != null)
                    {
                        if (bringItemsToSurface &&
                            creature.getItemArray().contains("Gold Coins"))
                        {
                            Item? item = creature.getItemArray().getRandomItem("Gold Coins");
                            if (item != null)
                            {
                                creature.removeItem(item);
                                Singletons.area.addItem(item, x, y);
                            }
                        }

                        // A message prints when the player moves someone else or when anyone moves
                        // the player. A non-player moving a non-player prints nothing.
                        if (src == Singletons.player && creature != Singletons.player)
                            Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "Poof, %s has been dislocated.", creature.getTheName(false)));
                        else if (creature == Singletons.player)
                            Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "Poof, you have been dislocated."));

                        
                        creature.setLocation(location.x, location.y);
                        Actions.handleTileEntry(creature, location.x, location.y);

                        ParticleEffects.showScrollEffect(DISLOCATION, location.x, location.y);
                    }
                }
            }
            else
            {
                Localization.printScrollHasNoEffect(src, scroll, x, y);
            }
        }

        /// <summary>
        /// Works like the square variant of Blessing but for magic effects: every magic effect on
        /// the creature at x, y is removed with a single hit message, or a dispellable tile is
        /// broken. Unlike Blessing, the no-effect notice for a square goes out only when the player
        /// reads the scroll.
        /// </summary>
        private static void handleDispelScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                if (src == creature)
                    ParticleEffects.showScrollEffect(Scrolls.DISPEL, x, y);

                // find magic effects and remove them all
                Effects effects = creature.getEffects();
                Effect effect = effects.findMagicEffect();
                if (effect != null)
                {
                    Localization.printScrollHits(src, scroll, creature);
                    effects.removeEffect(effect);
                    while ((effect = effects.findMagicEffect()) != null)
                    {
                        effects.removeEffect(effect);
                    }
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, creature);
                }
            }
            else
            {
                Tile tile = Singletons.area.getTile(x, y);
                if (tile != null && tile.isDispellable())
                {
                    Localization.printTileIsDestroyedBy(src, scroll, tile);
                    Spells.handleTileBreak(src, tile, scroll.isBlessed());
                }
                else
                {
                    if (src == Singletons.player)
                        Localization.printScrollHasNoEffect(src, scroll, x, y);
                }
            }
        }

        /// <summary>
        /// A dispellable item is destroyed. Otherwise a blessed item loses its blessing and becomes
        /// identified. Curses are not touched.
        /// </summary>
        private static void handleDispelScroll(Creature src, Scroll scroll, Item item)
        {
            if (src == null || scroll == null || item == null)
                return;

            if (item.isDispellable())
            {
                if (src.removeItem(item))
                    Localization.printItemIsDestroyedBy(src, scroll, item);
            }
            else if (item.isBlessed())
            {
                item.setBlessed(false);
                item.setIdentified(true);
                if (src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer blessed.", item.getTheName(true)));
            }
            else
            {
                Localization.printScrollHasNoEffect(src, scroll, item);
            }
        }

        /// <summary>
        /// Only an item that is Enchantable and has a positive enchant cost qualifies. Cursed sets
        /// the enchantment to 0 and leaves the item cursed and unblessed. Otherwise a blessed
        /// scroll first repairs, uncurses and blesses an item that is not yet blessed, and then
        /// Enchants.enchantItem runs with the scroll's blessed state.
        /// </summary>
        private static void handleEnchantingScroll(Creature src, Scroll scroll, Item item)
        {
            if (src == null || scroll == null || item == null)
                return;

            if (item is Enchantable && item.getEnchantCost() > 0)
            {
                // CURSED: remove enchantment
                if (scroll.isCursed())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s glows black for a moment.", item.getTheName(true)));
                    item.setBlessed(false);
                    item.setCursed(true);
                    ((Enchantable)item).setEnchant(0);
                }
                else
                {
                    // An item that is already blessed skips the divine-light step but is still
                    // enchanted.
                    if (scroll.isBlessed() && !item.isBlessed())
                    {
                        Localization.printRadiatesDivineLight(src, item);
                        item.setDamaged(false);
                        item.setCursed(false);
                        item.setBlessed(true);
                    }
                    Enchants.enchantItem(src, item, scroll.isBlessed());
                }
            }
            else
                Localization.printScrollHasNoEffect(src, scroll, item);
        }

        /// <summary>
        /// The unidentified name is captured before identifyItem runs, so the log line can show
        /// both the old name and the new one. An item that is already identified only gets the
        /// no-effect notice.
        /// </summary>
        private static void handleIdentifyScroll(Creature src, Scroll scroll, Item item)
        {
            if (!item.isIdentified())
            {
                string unknownName = item.getTheName(false);
                Actions.identifyItem(src, item);
                if (src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You have identified %s as %s.", unknownName, item.getPrefixedName(false)));
            }
            else
                Localization.printScrollHasNoEffect(src, scroll, item);
        }

        /// <summary>
        /// Needs a creature at x, y. Cursed hits the reader rather than the target: blindness, or
        /// polymorph if the reader is blind-immune, or a boulder on the reader's square if it is
        /// immune to both. Otherwise a blessed scroll adds MIRROR_IMAGE first, and then INVISIBLE
        /// is applied for the mastery-D6 roll times 10.
        /// </summary>
        private static void handleInvisibilityScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                if (src == creature)
                    ParticleEffects.showScrollEffect(Scrolls.INVISIBILITY, x, y);

                int mastery = scroll.getMastery();
                if (mastery == 0)
                    mastery = 1; // else time is zero

                // blindness
                if (scroll.isCursed())
                {
                    if (!src.isImmuneToBlind())
                    {
                        src.getEffects().addStatusEffect(Effects.BLINDED, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                    }
                    else if (!src.isImmuneToPolymorph())
                    {
                        src.getEffects().addStatusEffect(Effects.POLYMORPHED, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                    }
                    else
                    {
                        Boulder.dropBoulder(src.getX(), src.getY());
                    }
                }
                else
                {
                    // During FINAL_PHASE_3, while the king lives, a non-cursed reading by the
                    // player is refused with the king's line and nothing is applied.
                    if (Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) && 
                        src == Singletons.player && 
                        (Singletons.king.isDead() == false))
                    {
                        Singletons.combatLog.println("$1" + Localization.getString(StrCat.ScrollLogs, "%s yells: Your trickery is useless here!", Singletons.king.getTheName(true)));
                        return;
                    }

                    // BLESSED: blur as well
                    if (scroll.isBlessed())
                        creature.getEffects().addMagicEffect(Effects.MIRROR_IMAGE, Dice.roll(mastery + "D6") * 10, mastery, src.getID());

                    string name = creature.getTheName(true);
                    // The boolean result from addStatusEffect decides success. A false result
                    // gives the no-effect notice even when a blessed scroll has already added
                    // MIRROR_IMAGE.
                    if (creature.getEffects().addStatusEffect(Effects.INVISIBLE, Dice.roll(mastery + "D6") * 10, mastery, src.getID()))
                    {
                        // Only another creature's change is logged, and only when the player can
                        // see it. The player turning invisible logs nothing here.
                        if (creature != Singletons.player && Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), creature.getX(), creature.getY()))
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "%s turns invisible.", name));
                        }
                    }
                    else
                    {
                        Localization.printScrollHasNoEffect(src, scroll, creature);
                        return;
                    }
                }
            }
            else
            {
                Localization.printScrollHasNoEffect(src, scroll, x, y);
            }
        }

        /// <summary>
        /// Works only for the player. When every identification set is complete, or when a blessed
        /// scroll rolls 6 on a D6, it grants TALENT_KNOWLEDGE if missing and otherwise teaches one
        /// unknown spell. Otherwise a cursed scroll forgets a random talent. In any other case,
        /// including a cursed scroll with no known talents, it identifies one unknown entry from a
        /// randomly chosen incomplete set.
        /// </summary>
        private static void handleKnowledgeScroll(Creature src, Scroll scroll) // identify an unknown item type, or learn a talent or spell
        {
            if (src == null || scroll == null)
                return;

            if (src != Singletons.player)
                return;

            ParticleEffects.showScrollEffect(KNOWLEDGE, src.getX(), src.getY());

            // identifiedAlready starts true and becomes false as soon as one of the five sets
            // lacks any bit of SCROLL_MASK. Tomes are not part of this test.
            bool identifiedAlready = true;
            if ((Singletons.player.getKnownAmulets().getValue()   & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK ||
                (Singletons.player.getKnownRings().getValue()     & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK ||
                (Singletons.player.getKnownWands().getValue()     & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK ||
                (Singletons.player.getKnownScrolls().getValue()   & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK ||
                (Singletons.player.getKnownPotions().getValue()   & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK )
            {
                identifiedAlready = false;
            }

            // identified everything: teach talent or learn how to the cast new spell
            if (identifiedAlready || (scroll.isBlessed() && Dice.roll("D6") == 6))
            {
                if (Singletons.player.isTalentKnown(TALENT_KNOWLEDGE) == false)
                {
                    Singletons.player.setTalentKnown(TALENT_KNOWLEDGE, true);
                    Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You suddenly feel more talented than ever."));
                }
                else if ((Singletons.player.getKnownSpells().getValue() & ALL_SPELLS_MASK) != ALL_SPELLS_MASK)
                {
                    long known = Singletons.player.getKnownSpells().toggleRandomZeroBit();
                    if (known > 0)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You learn how to cast %s.", Spells.getLowerCaseName(known)));
                        Singletons.player.setSpellKnown(known, true);
                        Singletons.player.setTomeKnown(known, true);
                    }
                    else
                        Localization.printScrollHasNoEffect(src, scroll);
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll);
            }
            // CURSED: forget a random talent
            else if (scroll.isCursed() && Singletons.player.getKnownTalents().getValue() > 0)
            {
                if (Singletons.player.getKnownTalents().toggleRandomBit() > 0)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You feel that you have forgotten something."));
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_FORGOTTEN, Singletons.player, 0L));
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll);
            }
            // any other unidentified item? identify them
            else
            {
                // Candidates are the sets still missing bits. Tomes are tested against
                // ALL_SPELLS_MASK and the other sets against SCROLL_MASK.
                var knownSets = new System.Collections.Generic.List<BitStorage>();
                if ((Singletons.player.getKnownAmulets().getValue() & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK)
                    knownSets.Add(Singletons.player.getKnownAmulets());
                if ((Singletons.player.getKnownRings().getValue() & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK)
                    knownSets.Add(Singletons.player.getKnownRings());
                if ((Singletons.player.getKnownWands().getValue() & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK)
                    knownSets.Add(Singletons.player.getKnownWands());
                if ((Singletons.player.getKnownScrolls().getValue() & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK)
                    knownSets.Add(Singletons.player.getKnownScrolls());
                if ((Singletons.player.getKnownPotions().getValue() & Scrolls.SCROLL_MASK) != Scrolls.SCROLL_MASK)
                    knownSets.Add(Singletons.player.getKnownPotions());
                if ((Singletons.player.getKnownTomes().getValue() & ALL_SPELLS_MASK) != ALL_SPELLS_MASK)
                    knownSets.Add(Singletons.player.getKnownTomes());

                if (knownSets.Count > 0)
                {
                    // The chosen set is kept in knownSet so the reference comparisons below can
                    // tell which kind was picked. Each branch names the entry with that kind's own
                    // lowercase-name lookup.
                    int index = RNG.random(knownSets.Count); // do NOT inline into below if!
                    BitStorage knownSet = knownSets[index];
                    long known = knownSet.toggleRandomZeroBit();
                    if (known > 0)
                    {
                        // Sets are matched by reference against the player's getters, so this
                        // depends on the getters returning the same objects that were added to the
                        // list.
                        if (knownSet == Singletons.player.getKnownAmulets())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", Amulets.getLowerCaseName(known)));
                            Singletons.player.setAmuletKnown(known, true);
                        }
                        else if (knownSet == Singletons.player.getKnownRings())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", Rings.getLowerCaseName(known)));
                            Singletons.player.setRingKnown(known, true);
                        }
                        else if (knownSet == Singletons.player.getKnownWands())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", Wands.getLowerCaseName(known)));
                            Singletons.player.setWandKnown(known, true);
                        }
                        else if (knownSet == Singletons.player.getKnownScrolls())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", getLowerCaseName(known)));
                            Singletons.player.setScrollKnown(known, true);
                        }
                        else if(knownSet == Singletons.player.getKnownPotions())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", Potions.getLowerCaseName(known)));
                            Singletons.player.setPotionKnown(known, true);
                        }
                        else if(knownSet == Singletons.player.getKnownTomes())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", Spells.getLowerCaseName(known)));
                            Singletons.player.setSpellKnown(known, true);
                            Singletons.player.setTomeKnown(known, true);
                        }
                    }
                    else
                        Localization.printScrollHasNoEffect(src, scroll);
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll);
            }
        }

        /// <summary>
        /// Needs a creature at x, y. Cursed drops a boulder on the reader's square and applies
        /// nothing else. Blessed clears the blessing and runs a plain levitation, with the same
        /// reader, on every other creature visible from x, y, and then levitates the target itself.
        /// Plain just levitates the target for the mastery-D6 roll times 10.
        /// </summary>
        private static void handleLevitationScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                if (src == creature)
                    ParticleEffects.showScrollEffect(Scrolls.LEVITATION, x, y);

                int mastery = scroll.getMastery();
                if (mastery == 0)
                    mastery = 1; // else time is zero

                // CURSED: create boulders
                if (scroll.isCursed())
                {
                    Boulder.dropBoulder(src.getX(), src.getY());
                }
                // BLESSED: affect all surrounding creatures (without recursion)
                else
                {
                    if (scroll.isBlessed())
                    {
                        // Clearing the blessing first stops the nested calls from spreading again.
                        // The scroll object remains unblessed afterwards.
                        scroll.setBlessed(false);

                        int creatureCount = Singletons.area.getCreatureCount();
                        for (int i = 0; i < creatureCount; i++)
                        {
                            Creature other = Singletons.area.getCreature(i);
                            if (creature != other && Singletons.area.canBeSeen(x, y, other.getX(), other.getY()))
                            {
                                // The nested calls also reach the reader when it is visible from
                                // x, y and is not the target.
                                handleLevitationScroll(src, scroll, other.getX(), other.getY());
                            }
                        }
                    }
                    
                    if (creature.getEffects().addStatusEffect(Effects.LEVITATED, Dice.roll(mastery + "D6") * 10, mastery, src.getID()))
                    {
                        if (creature != Singletons.player && Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), creature.getX(), creature.getY()))
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "%s starts to levitate.", creature.getTheName(true)));
                        }
                    }
                    else
                    {
                        Localization.printScrollHasNoEffect(src, scroll, creature);
                        return;
                    }
                }
            }
            else
            {
                Localization.printScrollHasNoEffect(src, scroll, x, y);
            }

            return;
        }

        /// <summary>
        /// Cursed sets every Lamp's light radius to 0, shows the effect on torches without changing
        /// them, and confuses the reader. Otherwise every living creature gets ILLUMINATION for (D6
        /// + mastery) * 10, lamps get radius 2, and each untriggered torch is lit once for 1
        /// experience; with mastery 2 and a roll of 3 the illumination lasts (3 + 2) * 10 = 50.
        /// showPrefabs runs on both paths.
        /// </summary>
        private static void handleLightScroll(Creature src, Scroll scroll) // cursed, uncursed, or blessed
        {
            if (src == null || scroll == null)
                return;

            // CURSED: darken all known areas
            if (scroll.isCursed())
            {
                int tileCount = Singletons.area.getTileCount();
                for (int i = 0; i < tileCount; i++)
                {
                    Tile tile = Singletons.area.getTile(i);
                    if (tile is Lamp)
                    {
                        tile.setLightRadius(0);
                    }
                    // torches can't be darkened by this
                    else if (tile is Torch)
                    {
                        ParticleEffects.showScrollEffect(LIGHT, tile.getX(), tile.getY());
                    }
                }
                if (src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "The world seems somewhat stranger now."));

                // The duration is a flat 5D6 roll, neither scaled by mastery nor multiplied by 10
                // as in most other handlers.
                src.getEffects().addStatusEffect(Effects.CONFUSED, Dice.roll("5D6"), scroll.getMastery(), src.getID());
            }
            else
            {
                int mastery = scroll.getMastery();
                // Raising mastery to 1 makes both the illumination duration and the strength
                // passed to the effect at least 1.
                if (mastery < 1)
                    mastery = 1;
                // illuminate creatures
                {
                    int creatureCount = Singletons.area.getCreatureCount();
                    for (int i = 0; i < creatureCount; i++)
                    {
                        Creature creature = Singletons.area.getCreature(i);
                        if (creature != null && !creature.isDead())
                        {
                            creature.getEffects().addMagicEffect(Effects.ILLUMINATION, (Dice.roll("D6") + mastery) * 10, mastery, src.getID());
                            ParticleEffects.showScrollEffect(LIGHT, creature.getX(), creature.getY());
                        }
                    }
                }
                {
                    int tileCount = Singletons.area.getTileCount();
                    for (int i = 0; i < tileCount; i++)
                    {
                        Tile tile = Singletons.area.getTile(i);
                        // lamps are automatic
                        if (tile is Lamp)
                        {
                            tile.setLightRadius(2);

                            // Each lamp lit here sets DARK_PASSENGER_FAILED on the player, whoever
                            // the reader is.
                            Singletons.player.setCompleted(Player.GameEvent.DARK_PASSENGER_FAILED, true);
                        }
                        // torches and candles are manual
                        else if (tile is Torch)
                        {
                            ParticleEffects.showScrollEffect(LIGHT, tile.getX(), tile.getY());
                            // isTriggered keeps the same torch from granting experience twice
                            // across readings.
                            if (tile.isTriggered() == false)
                            {
                                tile.setTriggered(true);
                                src.gainExperience(1);
                            }
                        }
                    }
                }

                Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "The world seems somewhat brighter now."));
                // Only a mastery of 4 or more read by the player calls imbueLegendaryEffect.
                if (mastery > 3 && src == Singletons.player)
                    Enchants.imbueLegendaryEffect(Challenge.FLASHLIGHT, Weapon.FLASHLIGHT);
            }

            Singletons.areaAnim.showPrefabs();
        }

        /// <summary>
        /// Needs a creature at x, y. Cursed turns the effect on the reader instead: polymorph if
        /// possible, blindness if the reader is polymorph-immune, or the no-effect notice if it is
        /// immune to both. Otherwise a blessed scroll adds ILLUMINATION, and then the target is
        /// polymorphed unless it is immune or the effect is refused.
        /// </summary>
        private static void handlePolymorphScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                if (src == creature)
                    ParticleEffects.showScrollEffect(Scrolls.POLYMORPH, x, y);

                int mastery = scroll.getMastery();
                if (mastery == 0)
                    mastery = 1; // else time is zero

                // CURSED: polymorph self for n D6 turns
                if (scroll.isCursed())
                {
                    if (!src.isImmuneToPolymorph())
                    {
                        src.getEffects().addStatusEffect(Effects.POLYMORPHED, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                    }
                    else if (!src.isImmuneToBlind())
                    {
                        src.getEffects().addStatusEffect(Effects.BLINDED, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                    }
                    else
                    {
                        Localization.printScrollHasNoEffect(src, scroll);
                    }
                    return;
                }
                // BLESSED: illuminate the target as well
                else if (scroll.isBlessed())
                {
                    creature.getEffects().addMagicEffect(Effects.ILLUMINATION, Dice.roll(mastery + "D6") * 10, mastery, src.getID());
                }

                // The immunity test comes first and && short-circuits, so no POLYMORPHED effect is
                // even attempted on an immune creature.
                if (creature.isImmuneToPolymorph() == false && 
                    creature.getEffects().addStatusEffect(Effects.POLYMORPHED, Dice.roll(mastery + "D6") * 10, mastery, src.getID()))
                {
                    if (creature != Singletons.player && Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), creature.getX(), creature.getY()))
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "%s is polymorphed.", creature.getTheName(true)));
                    }
                    // trick: when Ryan polymorphs the player, Ken'nih appears
                    if (src.getName().CompareTo("Ryan the Trickster") == 0 && creature == Singletons.player)
                    {
                        Location location = Singletons.area.getRandomLocation();
                        if (location != null)
                        {
                            // Ken'nih should only spawn once
                            if (Singletons.area.containsNamedCreature("Ken'nih") == false)
                            {
                                Creature kennih = Creature.createNamedCreature("Ken'nih");
                                Singletons.area.addCreature(kennih, location.x, location.y);
                            }
                        }
                    }
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, creature);
                    return;
                }
            }
            else
            {
                Localization.printScrollHasNoEffect(src, scroll, x, y);
            }
        }
        
        // CURSED: destroy wand
        private static void handleRechargingScroll(Creature src, Scroll scroll, Item item)
        {
            // Cursed removes the item whether or not it is a wand, and logs only for the player
            // and only when removal succeeds. Otherwise only a Wand is affected: a blessed scroll
            // first repairs, uncurses and blesses a wand that is not yet blessed, and then
            // recharge runs with mastery raised to at least 1.
            if (src == null || scroll == null || item == null)
                return;

            // harsh, but needed to avoid endless recharging
            if (scroll.isCursed())
            {
                if (src.removeItem(item))
                {
                    if (src == Singletons.player)
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "%s shimmers brightly before shattering to pieces.", item.getTheName(true)));
                }
            }
            else if (item is Wand wand)
            {
                int mastery = scroll.getMastery();
                if (mastery == 0)
                    mastery = 1; // else time is zero

                if (scroll.isBlessed() && !wand.isBlessed())
                {
                    Localization.printRadiatesDivineLight(src, item);
                    wand.setDamaged(false);
                    wand.setCursed(false);
                    wand.setBlessed(true);
                }

                wand.recharge(src, mastery);
            }
            else
                Localization.printScrollHasNoEffect(src, scroll, item);
        }

        /// <summary>
        /// Needs a square with no creature that passes isPassable. There, handleSummonDaemon runs
        /// with mastery 5 and a true last argument when blessed, or with the scroll's mastery and
        /// false otherwise. A creature on the square blocks the summon. Cursed has no separate
        /// branch.
        /// </summary>
        private static void handleSummoningScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature == null)
            {
                if (Singletons.area.isPassable(x, y, false, false))
                {
                    // BLESSED: summon at full mastery
                    if (scroll.isBlessed())
                    {
                        Spells.handleSummonDaemon(src, 5, 3, x, y, false, true);
                    }
                    else
                    {
                        Spells.handleSummonDaemon(src, scroll.getMastery(), 3, x, y, false, false);
                    }
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, x, y);
                }
            }
            else
            {
                if (src == creature)
                    ParticleEffects.showScrollEffect(Scrolls.SUMMONING, x, y);
                Localization.printScrollHasNoEffect(src, scroll, creature);
            }
        }

        /// <summary>
        /// Moves the reader to x, y and runs tile entry there. If another creature is on that
        /// square, a dislocation using this scroll's state runs on it first. Blessed removes a Trap
        /// or Trigger at the destination. Cursed places a visible Trap on an empty destination, or,
        /// if the square already has a tile, dislocates the reader instead of teleporting.
        /// </summary>
        private static void handleTeleportScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null && creature != src)
            {
                handleDislocationScroll(src, scroll, x, y);
            }

            // BLESSED: remove traps at the destination
            if (scroll.isBlessed())
            {
                Tile tile = Singletons.area.getTile(x, y);
                if (tile is Trap || tile is Trigger)
                {
                    Singletons.area.removeTile(tile);
                    // no message if player already knows about trap (flooded, detection)
                    if (src == Singletons.player && !tile.isHidden())
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "%s vanishes before you teleport on it.", tile.getTheName(true)));
                }
            }

            // CURSED: create a trap at the destination
            if (scroll.isCursed())
            {
                // A null tile means nothing is on the square, so a trap is only created on empty
                // ground.
                if (Singletons.area.getTile(x, y) == null)
                {
                    Trap trap = new Trap();
                    trap.setHidden(false);
                    Singletons.area.addTile(trap, x, y, true);
                    if (src == Singletons.player)
                        Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "%s appears before you teleport on it.", trap.getPrefixedName(true)));
                }
                else
                {
                    scroll.setCursed(false); // to prevent recursion
                    // Dislocating at the reader's own square sends the reader to a random
                    // location, and the requested destination is abandoned.
                    handleDislocationScroll(src, scroll, src.getX(), src.getY());
                    return;
                }
            }

            if (src == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You teleport to a new location."));
                Singletons.cursorAnim.clearData(true);
            }
            src.setLocation(x, y);
            Actions.handleTileEntry(src, x, y);

            ParticleEffects.showScrollEffect(Scrolls.TELEPORT, x, y);
        }

        /// <summary>
        /// Has the same structure as handleBanishmentScroll, with undead and
        /// Spells.handleTurnUndead in place of daemons: every visible living undead is turned,
        /// blessed scrolls use mastery 5 with a second call if the target survives, and cursed
        /// scrolls also turn the reader.
        /// </summary>
        private static void handleTurningScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null)
                return;

            bool hasKnowledge = false;
            int mastery = scroll.getMastery();

            // CURSED: the caster is turned as well
            if (scroll.isCursed() && !src.isUndead())
            {
                if (src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "You feel death chill in your bones."));
                // The undead flag surrounds the single handleTurnUndead call on the reader and is
                // cleared right after.
                src.setUndead(true);
                Spells.handleTurnUndead(src, mastery, 1, src.getX(), src.getY(), true, true);
                src.setUndead(false);
                hasKnowledge = true;
            }
    
            for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
            {
                Creature creature = Singletons.area.getCreature(i);
                if (src != creature && 
                    creature.isUndead() && 
                    !creature.isDead() &&
                    Singletons.area.canBeSeen(src.getX(), src.getY(), creature.getX(), creature.getY()))
                {
                    ParticleEffects.showScrollEffect(Scrolls.TURNING, creature.getX(), creature.getY());

                    // BLESSED: double to die
                    if (scroll.isBlessed())
                    {
                        Spells.handleTurnUndead(src, 5, 1, creature.getX(), creature.getY(), true, true);
                        if (!creature.isDead())
                        {
                            // ensure instant death
                            Spells.handleTurnUndead(src, 5, 1, creature.getX(), creature.getY(), true, true);
                        }
                    }
                    else
                    {
                        Spells.handleTurnUndead(src, mastery, 1, creature.getX(), creature.getY(), true, true);
                    }
                    hasKnowledge = true;
                }
            }

            if (src == Singletons.player && !hasKnowledge)
            {
                Localization.printScrollHasNoEffect(src, scroll);
                ParticleEffects.showScrollEffect(Scrolls.TURNING, src.getX(), src.getY());
            }
        }

        // x and y are passed since this method is called recursively
        private static void handleBoomshroomScroll(Creature src, Scroll scroll, int x, int y, bool printLog = false)
        {
            // Out-of-map coordinates end the call at once, which also bounds the recursive blast
            // at the map edges. Cursed skips the blast and poisons the reader instead.
            if (src == null || scroll == null || x < 0 || x >= Singletons.area.getWidth() || y < 0 || y >= Singletons.area.getHeight())
                return;

            if (src.getX() == x && src.getY() == y)
            {
                ParticleEffects.showScrollEffect(BOOMSHROOM, x, y);
            }

            // CURSED: poison src
            if (scroll.isCursed())
            {
                if (!src.isImmuneToPoison())
                {
                    // Mastery 0 counts as 1, so each of the three poisons lasts at least 60.
                    // Mastery 3 gives three poisons lasting 180 at strength 3.
                    int time = (scroll.getMastery() > 0) ? scroll.getMastery() : 1;
                    src.getEffects().addPoisonEffect(Effects.PARALYTIC_POISON, time * 60, time, src.getID());
                    src.getEffects().addPoisonEffect(Effects.DEADLY_POISON, time * 60, time, src.getID());
                    src.getEffects().addPoisonEffect(Effects.BLINDING_POISON, time * 60, time, src.getID());
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, src);
                }
            }
            else
            {
                Tile tile = Singletons.area.getTile(x, y);
                if (tile is Shroom)
                {
                    // Removing the shroom before recursing ends the chain. The nested call for
                    // this same square finds no Shroom and does nothing.
                    Singletons.area.removeTile(tile);
                    ParticleEffects.showScrollEffect(BOOMSHROOM, x, y);

                    // blessed: AOE = 5x5
                    int aoeRadius = scroll.isBlessed() ? 2 : 1;
                    // Radius 1 covers the 3 by 3 square around x, y and radius 2 the 5 by 5
                    // square, centre included. Neighbouring shrooms in that area detonate in turn.
                    for (int i = y - aoeRadius; i <= y + aoeRadius; i++)
                    {
                        for (int j = x - aoeRadius; j <= x + aoeRadius; j++)
                        {
                            handleBoomshroomScroll(src, scroll, j, i);
                        }
                    }

                    // Damage is dealt after the chained explosions, and each detonation damages
                    // its own area, so a creature inside several blasts is hit once per blast.
                    for (int i = y - aoeRadius; i <= y + aoeRadius; i++)
                    {
                        for (int j = x - aoeRadius; j <= x + aoeRadius; j++)
                        {
                            Creature? creature = Singletons.area.getCreature(j, i);
                            if (creature != null)
                            {
						        // Builds a dice expression of (radius + mastery) D6 and adds
						        // mastery to the roll, then doubles it for poison vulnerability,
						        // halves it for ethereal creatures and subtracts poison
						        // resistance. With radius 1 and mastery 2 the expression is "3D6";
						        // a roll of 10 gives 12, or 24 if vulnerable.
						        int poisonDamage = Dice.roll((aoeRadius + scroll.getMastery()) + "D6") + scroll.getMastery();
                                // Any creature in the area other than the reader that is not its
                                // friend puts the reader on its enemy list, even if it then takes
                                // no damage.
                                if (creature != src && !creature.isFriend(src))
                                {
                                    creature.addEnemy(src);
                                }

                                if (creature.isVulnerableToPoison())
                                {
                                    poisonDamage *= 2;
                                }
                                if (creature.isEthereal())
                                {
                                    poisonDamage /= 2;
                                }

                                int poisonResistance = creature.getModifiedPoisonResistance(scroll.isBlessed());
                                poisonDamage -= poisonResistance;
                                // creatures with a poison aura are not hurt by the blast
                                if (poisonDamage > 0 && !creature.hasPoisonAura())
                                {
                                    // The reflected share is subtracted before health is adjusted,
                                    // and poison is applied only if some damage remains after
                                    // that.
                                    int reflected = Spells.getReflectedDamage(creature, poisonDamage);
                                    if (reflected > 0)
                                    {
                                        poisonDamage -= reflected;
                                    }
                                    creature.adjustHealth(-poisonDamage, src.getID());

                                    // The cause of death is recorded only for the player, and only
                                    // when this hit leaves health at 0 or below.
                                    if (creature.getHealth() <= 0 && creature == Singletons.player)
                                    {
                                        Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_BOOMSHROOM, Localization.getPronounString(Pronoun.He)));
                                    }

                                    if (poisonDamage > 0)
                                    {
                                        Spells.applyPoisonEffect(src, creature, scroll.getMastery());
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (printLog)
                        Localization.printScrollHasNoEffect(src, scroll, x, y);
                }
            }
        }

        /// <summary>
        /// Cursed removes every Shroom in the area and ignores x, y. Otherwise it reports the hit
        /// on the target. Then, for each non-wall location within radius 2 (3 when blessed) that
        /// has no tile or only Blood, it places a Shroom on a D6 roll of 4 or more, or 3 or more
        /// when blessed.
        /// </summary>
        private static void handleCultivationScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            if (src.getX() == x && src.getY() == y)
            {
                ParticleEffects.showScrollEffect(CULTIVATION, x, y);
            }

            // CURSED: destroy all shrooms
            if (scroll.isCursed())
            {
                // Walks the tiles from the end so that removing a tile during the loop does not
                // disturb indices still to be visited.
                for (int i = Singletons.area.getTileCount() - 1; i >= 0; i--)
                {
                    Tile tile = Singletons.area.getTile(i);
                    if (tile is Shroom)
                    {
                        Singletons.area.removeTile(tile);
                        ParticleEffects.showScrollEffect(CULTIVATION, tile.getX(), tile.getY());
                    }
                }
                return;
            }

            Creature? creature = Singletons.area.getCreature(x, y);
            if (creature != null)
                Localization.printScrollHits(src, scroll, creature);
            else
                Localization.printScrollHits(src, scroll, x, y);

            // blessed: larger radius
            int aoeRadius = scroll.isBlessed() ? 3 : 2;

            var locations = Singletons.area.getLocationsWithinRadius(x, y, aoeRadius, true);
            if (locations != null)
            {
                for (int i = 0; i < locations.Count; i++)
                {
                    Location location = locations[i];
                    Tile? tile = Singletons.area.getTile(location.x, location.y);
                    if (!Singletons.area.isWall(location.x, location.y))
                    {
                        if (tile == null || tile is Blood)
                        {
                            int chance = Dice.roll("D6");
                            // With a six-sided die, plain succeeds on 4 to 6 and blessed on 3 to
                            // 6.
                            if (chance >= 4 || (scroll.isBlessed() && chance >= 3))
                            {
                                Shroom shroom = new Shroom();
                                Singletons.area.addTile(shroom, location.x, location.y, true);
                                ParticleEffects.showScrollEffect(CULTIVATION, location.x, location.y);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cursed adds mastery + 1 summoned Snakes on random squares next to the reader. Otherwise,
        /// on a floor square, a Spawner tile is placed if the square holds no creature and no tile.
        /// Mastery Snakes are then summoned around x, y, and they are made friendly to the reader
        /// when the scroll is blessed and the player reads it. Mastery 0 summons none and gives the
        /// no-effect notice.
        /// </summary>
        private static void handleDisorderScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            if (src.getX() == x && src.getY() == y)
            {
                ParticleEffects.showScrollEffect(DISORDER, x, y);
            }

            // CURSED: summon phase snakes randomly closeby
            if (scroll.isCursed())
            {
                int quantity = scroll.getMastery() + 1;
                for (int i = 0; i < quantity; i++)
                {
                    Location? location = Singletons.area.getRandomAdjacentLocation(src.getX(), src.getY());
                    if (location != null)
                    {
                        Creature creature = Creature.createNamedCreature("Snake");
                        if (creature != null)
                        {
                            creature.setSummoned(true);
                            // Each summoned creature starts with a STUNNED effect of length 1,
                            // strength 0 and no source. The same pattern is repeated for the other
                            // summons below.
                            creature.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null, false);
                            Singletons.area.addCreature(creature, location.x, location.y);
                            ParticleEffects.showScrollEffect(DISORDER, location.x, location.y);
                        }
                    }
                }
                return;
            }

            if (Singletons.area.isFloor(x, y))
            {
                bool foundCreature = false;
                Creature? creature = Singletons.area.getCreature(x, y);
                if (creature == null && Singletons.area.getTile(x, y) == null)
                {
                    Spawner spawner = new Spawner();
                    Singletons.area.addTile(spawner, x, y);
                }

                // summon phase snakes around the target
                for (int i = 0; i < scroll.getMastery(); i++)
                {
                    Location? location = Singletons.area.getRandomAdjacentLocation(x, y);
                    if (location != null)
                    {
                        Creature snake = Creature.createNamedCreature("Snake");
                        if (snake != null)
                        {
                            snake.setSummoned(true);
                            snake.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null, false);
                            if (scroll.isBlessed() && src == Singletons.player)
                            {
                                snake.setHostile(false);
                                snake.addFriend(src);
                            }
                            Singletons.area.addCreature(snake, location.x, location.y);
                            ParticleEffects.showScrollEffect(DISORDER, location.x, location.y);
                        }
                    }
                }

                if (!foundCreature && scroll.getMastery() == 0)
                {
                    if (creature != null)
                        Localization.printScrollHasNoEffect(src, scroll, creature);
                    else
                        Localization.printScrollHasNoEffect(src, scroll, x, y);
                }
            }
            else
            {
                Localization.printScrollHasNoEffect(src, scroll, x, y);
            }
        }

        /// <summary>
        /// Cursed confuses the reader for a 5D6 roll unless it is immune. Otherwise a blessed
        /// scroll blinds each non-immune enemy in the reader's line of sight and drops it from the
        /// reader's enemy list. Then mastery + 1 attempts place mirror images within 2 squares of
        /// the reader, and a reader that is not hidden gets the chameleon flag.
        /// </summary>
        private static void handleDistractionScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null)
                return;

            ParticleEffects.showScrollEffect(DISTRACTION, src.getX(), src.getY());

            // make self confused
            if (scroll.isCursed())
            {
                if (!src.isImmuneToConfusion())
                {
                    src.getEffects().addStatusEffect(Effects.CONFUSED, Dice.roll("5D6"), scroll.getMastery(), src.getID());
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll);
                }
                return;
            }


            // blinds surrounding enemies
            if (scroll.isBlessed())
            {
                var creatures = Singletons.area.getCreaturesWithinLineOfSight(src);
                if (creatures != null)
                {
                    for (int i = 0; i < creatures.Count; i++)
                    {
                        Creature? creature = creatures[i];
                        if (src.isEnemy(creature) && creature.isImmuneToBlind() == false)
                        {
                            // This blindness lasts D6 + 5, that is 6 to 11, and is not scaled by
                            // mastery.
                            creature.getEffects().addStatusEffect(Effects.BLINDED, Dice.roll("D6") + 5, scroll.getMastery(), src.getID());
                            src.removeEnemy(creature);
                        }
                    }
                }
            }

            // spawn mirror images around self
            {
                int quantity = scroll.getMastery() + 1;
                for (int i = 0; i < quantity; i++)
                {
                    Location? location = Singletons.area.getRandomLocationWithin(src.getX(), src.getY(), 2);
                    if (location != null)
                    {
                        Spells.handleMirrorImage(src, scroll.getMastery(), 1, location.x, location.y);
                        ParticleEffects.showSpellEffect(SUMMONING, location.x, location.y);
                    }
                }
            }

            // caster blends in unless already hidden
            if (src.isHidden() == false)
                src.setChameleon(true);
        }

        /// <summary>
        /// Cursed clears the curse and reruns the scroll on the reader's own square. Otherwise a
        /// visible SPIDER_WEB trap is placed on x, y if the square holds no tile. Then mastery + 1
        /// attempts summon Spiders next to x, y; with a blessed scroll, each one is a Mamalob
        /// instead on a D6 roll of 6.
        /// </summary>
        private static void handleEntanglingScroll(Creature src, Scroll scroll, int x, int y, bool cursed = false)
        {
            if (src == null || scroll == null)
                return;

            // CURSED: entangle the caster instead
            if (scroll.isCursed())
            {
                // Clearing the curse makes the nested call take the plain path, so it cannot loop
                // back into this branch.
                scroll.setCursed(false);
                handleEntanglingScroll(src, scroll, src.getX(), src.getY(), true);
                return;
            }

            if (src.getX() == x && src.getY() == y)
            {
                ParticleEffects.showScrollEffect(ENTANGLING, x, y);
            }

            if (Singletons.area.getTile(x, y) == null)
            {
                Trap trap = new Trap(Trap.SPIDER_WEB);
                trap.setHidden(false);
                Singletons.area.addTile(trap, x, y);
            }

            // summon spider in caster's AOE
            {
                int quantity = scroll.getMastery() + 1;
                for (int i = 0; i < quantity; i++)
                {
                    Location? location = Singletons.area.getRandomAdjacentLocation(x, y);
                    if (location != null)
                    {
                        // BLESSED: sometimes spawn a Mamalob instead
                        Creature? creature = Creature.createNamedCreature(scroll.isBlessed() && Dice.roll("D6") == 6 ? "Mamalob" : "Spider");
                        if (creature != null)
                        {
                            creature.setSummoned(true);
                            creature.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null, false);
                            Singletons.area.addCreature(creature, location.x, location.y);
                            ParticleEffects.showScrollEffect(ENTANGLING, location.x, location.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cursed gives the reader WOUNDED unless it is immune to bleeding. Otherwise, for a
        /// creature at x, y, any WOUNDED effect is removed; a blessed scroll adds
        /// Spells.handleHealingTouch; and Spells.handleRenewingTouch always runs on that square.
        /// </summary>
        private static void handleFirstAidScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;
            
            // CURSED: apply hemophilia
            if (scroll.isCursed())
            {
                if (!src.isImmuneToBleed())
                {
                    int time = (scroll.getMastery() > 0) ? scroll.getMastery() : 1;
                    // The duration uses the value raised to at least 1, but the strength passes
                    // getMastery() unchanged, so mastery 0 gives duration 10 and strength 0.
                    src.getEffects().addStatusEffect(Effects.WOUNDED, time * 10, scroll.getMastery(), src.getID());
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, src);
                }
                return;
            }

            Creature? creature = Singletons.area.getCreature(x, y);
            if (creature != null)
            {
                Effect? effect = creature.getEffects().findEffect(Effects.WOUNDED);
                if (effect != null)
                {
                    if (src == Singletons.player)
                        Singletons.combatLog.println(Effects.getRemoveString(creature, effect.getType()));
                    ParticleEffects.showScrollEffect(FIRST_AID, x, y);
                    creature.getEffects().removeEffect(effect);
                }

                // BLESSED: cure target
                if (scroll.isBlessed())
                {
                    ParticleEffects.showSpellEffect(DETECTION, x, y);
                    Spells.handleHealingTouch(src, scroll.getMastery(), 1, x, y);
                }

                // treat target
                ParticleEffects.showSpellEffect(DISPEL, x, y);
                Spells.handleRenewingTouch(src, scroll.getMastery(), 1, x, y);
            }
            else
            {
                Localization.printScrollHasNoEffect(src, scroll, x, y);
            }
        }

        /// <summary>
        /// Cursed summons mastery / 2 + 1 Treemen next to the reader; with integer division,
        /// mastery 3 gives 3 / 2 + 1 = 2. Otherwise a Shroom on x, y is removed and the square area
        /// of radius 1 (2 when blessed) is visited recursively, so nearby shrooms are converted
        /// too. The bounds check at the top stops the recursion at the map edge.
        /// </summary>
        private static void handleForestationScroll(Creature src, Scroll scroll, int x, int y, bool printLog = false)
        {
            if (src == null || scroll == null || x < 0 || x >= Singletons.area.getWidth() || y < 0 || y >= Singletons.area.getHeight())
                return;

            // CURSED: spawn Treeman
            if (scroll.isCursed())
            {
                int quantity = scroll.getMastery() / 2 + 1;
                for (int i = 0; i < quantity; i++)
                {
                    Location? location = Singletons.area.getRandomAdjacentLocation(src.getX(), src.getY());
                    if (location != null)
                    {
                        Creature? creature = Creature.createNamedCreature("Treeman");
                        if (creature != null)
                        {
                            creature.setSummoned(true);
                            creature.setAllItemsStatic();
                            creature.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null, false);
                            Singletons.area.addCreature(creature, location.x, location.y);
                            ParticleEffects.showScrollEffect(FORESTATION, location.x, location.y);
                        }
                    }
                }
                return;
            }

            Tile? tile = Singletons.area.getTile(x, y);
            // As in Boomshroom, the shroom is removed before recursing, so the nested call for the
            // same square finds nothing and returns.
            if (tile is Shroom)
            {
                Singletons.area.removeTile(tile);
                ParticleEffects.showScrollEffect(FORESTATION, x, y);

                // blessed: AOE = 5x5
                int aoeRadius = scroll.isBlessed() ? 2 : 1;
                for (int i = y - aoeRadius; i <= y + aoeRadius; i++)
                {
                    for (int j = x - aoeRadius; j <= x + aoeRadius; j++)
                    {
                        handleForestationScroll(src, scroll, j, i);
                    }
                }

				int chance = Dice.roll("D6");
			    // printLog is true only for the outer call from handleScrollHit, so the centre
			    // shroom always produces a Treeman and plays the spawn sound. Chained shrooms need
			    // a D6 roll of 5 or more, or 4 or more when blessed, and make no sound.
			    if (printLog || chance >= 5 || (scroll.isBlessed() && chance >= 4))
			    {
				    // These Treemen are built directly as Monster and are not flagged as summoned,
				    // unlike the ones from the cursed path.
				    Creature? creature = new Monster("Treeman");
				    Singletons.area.addCreature(creature, x, y);
					creature.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null, false);
					if (printLog)
						SoundDefines.playSound(Sound.SpawnTreeman, null, null);
				}
            }
            else if (printLog)
            {
                Localization.printScrollHasNoEffect(src, scroll, x, y);
            }
        }

        /// <summary>
        /// Cursed disarms both of the reader's hands unless it is immune to disarm, then puts a
        /// damaged, cursed, identified Club in its main hand. Otherwise it takes gear from another
        /// creature at x, y that is not disarm-immune: the off-hand item only when the scroll is
        /// blessed, and the main-hand item in every case, each only when the reader's matching hand
        /// is empty.
        /// </summary>
        private static void handleGimmiedatScroll(Creature src, Scroll scroll, int x, int y)
        {
            if (src == null || scroll == null)
                return;

            ParticleEffects.showScrollEffect(GIMMIEDAT, src.getX(), src.getY());

            if (scroll.isCursed())
            {
                // drop both items, unless immune to disarm
                if (src.isImmuneToDisarm() == false)
                {
                    if (src.getMainHandItem() != null)
                        Actions.disarmItem(src, src, false);
                    if (src.getOffhandItem() != null)
                        Actions.disarmItem(src, src, true);

                    // CURSED: equip club
                    Item club = Item.createItem("Club");
                    club.setIdentified(true);
                    club.setDamaged(true);
                    club.setCursed(true);
                    src.getEquipment().setMainHandItem(club);
                    if (src == Singletons.player)
                        Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You equip %s.", club.getPrefixedName(false)));
                }
                else
                    Localization.printScrollHasNoEffect(src, scroll, src);
            }
            else
            {
                Creature? creature = Singletons.area.getCreature(x, y);
                if (creature != null && src != creature)
                {
                    if (creature.isImmuneToDisarm() == false)
                    {
                        Item? mainHandItem = creature.getMainHandItem();
                        Item? offhandItem = creature.getOffhandItem();
                        bool stole = false;

                        // The off hand is tried before the main hand, and both can be taken in one
                        // reading.
                        if (scroll.isBlessed() && offhandItem != null && src.getOffhandItem() == null)
                        {
                            if (creature == Singletons.player)
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s slips from your hand and is stolen by %s.", offhandItem.getLowerCaseName(), src.getTheName(false)));
                            else if (src == Singletons.player)
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s slips and is stolen by you", creature.getTheName(true), offhandItem.getLowerCaseName()));
                            creature.removeItem(offhandItem);
                            src.getEquipment().setOffhandItem(offhandItem);
                            stole = true;
                        }

                        if (mainHandItem != null && src.getMainHandItem() == null)
                        {
                            if (creature == Singletons.player)
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s slips from your hand and is stolen by %s.", mainHandItem.getLowerCaseName(), src.getTheName(false)));
                            else if (src == Singletons.player)
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s slips and is stolen by you", creature.getTheName(true), mainHandItem.getLowerCaseName()));
                            creature.removeItem(mainHandItem);
                            src.getEquipment().setMainHandItem(mainHandItem);
                            stole = true;
                        }

                        // stole stays false when every hand check failed, for example when the
                        // reader already holds a main-hand item and the scroll is not blessed.
                        if (!stole)
                        {
                            Localization.printScrollHasNoEffect(src, scroll, creature);
                            return;
                        }
                    }
                    else
                    {
                        Localization.printScrollHasNoEffect(src, scroll, creature);
                        return;
                    }
                }
                else
                {
                    Localization.printScrollHasNoEffect(src, scroll, x, y);
                }
            }
        }

        // pacify beasts in sight (all creatures but bosses when blessed)
        private static void handleSoothingScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null)
                return;

            // CURSED: cast aggravation
            if (scroll.isCursed())
            {
                // The same still-cursed scroll is passed on, so the result matches a cursed
                // Aggravation scroll exactly.
                handleAggravationScroll(src, scroll);
                return;
            }

            // Only the player's reading has an effect. A blessed scroll widens the targets from
            // beasts to every non-Boss creature that passes AI.canSee from the reader.
            if (src == Singletons.player)
            {
                for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
                {
                    Creature creature = Singletons.area.getCreature(i);
                    if (src != creature && creature is not Boss)
                    {
                        if (creature.isBeast() || scroll.isBlessed())
                        {
                            if (AI.canSee(src, creature, false))
                            {
                                ParticleEffects.showScrollEffect(Scrolls.SOOTHING, creature.getX(), creature.getY());
                                creature.setHostile(false);
                                creature.setFaceCover(false);
                                creature.removeEnemy(src);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Once FINAL_PHASE_1 is completed, the scroll is refused with the no-effect notice.
        /// Otherwise the town window is shown and updated. A cursed scroll zeroes three turn
        /// statistics and the reader's known talents. A blessed scroll finishes the encounter and
        /// the current quest, while others finish the encounter and cancel the quest. The dungeon
        /// reset and finishAction come last.
        /// </summary>
        private static void handleTimeWarpScroll(Creature src, Scroll scroll)
        {
            if (src == null || scroll == null || Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_1))
            {
                Localization.printScrollHasNoEffect(src, scroll);
                return;
            }

            Singletons.townWindow.show();
            Singletons.townWindow.updateButtonStates();

            // reset talents known, statistics
            if (scroll.isCursed())
            {
                Statistics.set(Statistic.TURNS_PLAYED, 0);
                Statistics.set(Statistic.TURNS_MISSED, 0);
                Statistics.set(Statistic.TURNS_RESTED, 0);
                // Setting the value to 0 wipes every talent at once, whereas Amnesia and Knowledge
                // drop a single random talent.
                src.getKnownTalents().setValue(0);
                if (src == Singletons.player)
                {
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_FORGOTTEN, Singletons.player, 0L));
                    Singletons.combatLog.println("$6" + Localization.getString(StrCat.ItemLogs, "You feel that you have forgotten something."));
                }
            }

            // 88 mph or back to the future
            if (scroll.isBlessed())
            {
                Singletons.combatLog.println("$6" + Localization.getString(StrCat.ScrollLogs, "You suddenly feel as if you've traveled 88 mph."));
                Singletons.player.finishEncounter();
                Singletons.player.finishQuest(false); // if success or fail is irrelevant
            }
            else
            {
                Singletons.combatLog.println("$6" + Localization.getString(StrCat.ScrollLogs, "You suddenly get a strange deja vu feeling."));
                Singletons.player.finishEncounter();
                Singletons.player.cancelQuest();
            }

            // Runs after the quest calls, so the quest is already finished or cancelled when the
            // dungeon is reset.
            Singletons.resetDungeon();
            Singletons.gameScreen.finishAction();
        }
    }
}
