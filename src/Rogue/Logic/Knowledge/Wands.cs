/*
 * Holds the table of thirty wand effects and carries out what each wand does when it is zapped.
 * Each effect is one bit in a long, and the bit's position indexes the SpellData row built by
 * initStaticData, so that method must run before any getter, since every getter reads DATA.
 * handleWandHit and handleWandHitOnItem choose a private handler from the wand's effect, then mark
 * the effect as known for the player and spend a charge. Several handlers set the static
 * Spells.amplified and Spells.enlarged flags around calls into Spells and clear them afterwards.
 * An instance stores a set of these flags through BitStorage, and getEntries reports ENTRIES as
 * its size.
 */
using System;
using System.Collections.Generic;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;

namespace Rogue.Logic.Knowledge
{
    /// <summary>
    /// The static members describe and apply wand effects, while an instance is only a BitStorage
    /// over the same thirty flags.
    /// </summary>
    public class Wands : BitStorage
    {
        /// <summary>
        /// Each constant is a distinct bit, and its position is the row index in DATA: BLIZZARD
        /// (bit 0) reads data[0] and ZAPPING (bit 21) reads data[21]. Reordering either the
        /// constants or the table rows would silently pair names, costs and target types with the
        /// wrong wand.
        /// </summary>
        public const long BLIZZARD = 1L << 0;
        public const long BURNING = 1L << 1;
        public const long CHANNELING = 1L << 2;
        public const long CHILLING = 1L << 3;
        public const long CORRUPTION = 1L << 4;
        public const long CRIPPLING = 1L << 5;
        public const long CRUSHING = 1L << 6;
        public const long ENTRAPMENT = 1L << 7;
        public const long EXCAVATION = 1L << 8;
        public const long FREEZING = 1L << 9;
        public const long INFECTION = 1L << 10;
        public const long INFERNO = 1L << 11;
        public const long KNOCKING = 1L << 12;
        public const long MAELSTROM = 1L << 13;
        public const long MELTING = 1L << 14;
        public const long POLLUTION = 1L << 15;
        public const long SHIFTING = 1L << 16;
        public const long SHOCKING = 1L << 17;
        public const long TEMPEST = 1L << 18;
        public const long WISHING = 1L << 19;
        public const long WONDERS = 1L << 20;
        public const long ZAPPING = 1L << 21;
        /// <summary>
        /// BAFFLING through TORTURE continue at bits 22 to 29, and their rows follow ZAPPING in the
        /// same order in initStaticData.
        /// </summary>
        public const long BAFFLING = 1L << 22;
        public const long BLOODLETTING = 1L << 23;
        public const long DISARMING = 1L << 24;
        public const long ENSNARING = 1L << 25;
        public const long GOBSMACKING = 1L << 26;
        public const long RITUALS = 1L << 27;
        public const long SCRIPTING = 1L << 28;
        public const long TORTURE = 1L << 29;

        /// <summary>
        /// Union of all thirty bits, which is the low thirty bits set, or (1L &lt;&lt; 30) - 1. A
        /// flag outside this mask has no row in DATA.
        /// </summary>
        public const long WAND_MASK = BLIZZARD | BURNING | CHANNELING | CHILLING | CORRUPTION | CRIPPLING | CRUSHING | ENTRAPMENT | EXCAVATION | FREEZING | INFECTION | INFERNO | KNOCKING | MAELSTROM | MELTING | POLLUTION | SHIFTING | SHOCKING | TEMPEST | WISHING | WONDERS | ZAPPING | BAFFLING | BLOODLETTING | DISARMING | ENSNARING | GOBSMACKING | RITUALS | SCRIPTING | TORTURE;

        /// <summary>
        /// Stays 0 until initStaticData sets it to the table length (30). getEntries hands this
        /// value to BitStorage as the number of flags.
        /// </summary>
        public static int ENTRIES;

        //Fields
        private static SpellData[] DATA;

        //Methods
        public static void initStaticData()
        {
            // Row i must describe the wand whose constant is 1L << i, because every getter finds
            // its row through the flag's bit position. Every row uses the same two string
            // categories and CastModifier.Stamina; only the name, the two numbers and the target
            // type differ.
            SpellData[] data = new SpellData[30];
            data[0] = new SpellData("Wand of Blizzard", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Cursor, CastModifier.Stamina);
            data[1] = new SpellData("Wand of Burning", StrCat.WandNames, StrCat.WandDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina);
            // Channeling, Wishing (data[19]) and Baffling (data[22]) target the caster; every
            // other row except Scripting targets a cursor square.
            data[2] = new SpellData("Wand of Channeling", StrCat.WandNames, StrCat.WandDescs, 75, 5, TargetType.Self, CastModifier.Stamina);
            data[3] = new SpellData("Wand of Chilling", StrCat.WandNames, StrCat.WandDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina);
            data[4] = new SpellData("Wand of Corruption", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Cursor, CastModifier.Stamina);
            data[5] = new SpellData("Wand of Crippling", StrCat.WandNames, StrCat.WandDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina);
            data[6] = new SpellData("Wand of Crushing", StrCat.WandNames, StrCat.WandDescs, 150, 1, TargetType.Cursor, CastModifier.Stamina);
            data[7] = new SpellData("Wand of Entrapment", StrCat.WandNames, StrCat.WandDescs, 200, 2, TargetType.Cursor, CastModifier.Stamina);
            data[8] = new SpellData("Wand of Excavation", StrCat.WandNames, StrCat.WandDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina);
            data[9] = new SpellData("Wand of Freezing", StrCat.WandNames, StrCat.WandDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina);
            data[10] = new SpellData("Wand of Infection", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Cursor, CastModifier.Stamina);
            data[11] = new SpellData("Wand of Inferno", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Cursor, CastModifier.Stamina);
            data[12] = new SpellData("Wand of Knocking", StrCat.WandNames, StrCat.WandDescs, 200, 2, TargetType.Cursor, CastModifier.Stamina);
            data[13] = new SpellData("Wand of Maelstrom", StrCat.WandNames, StrCat.WandDescs, 200, 1, TargetType.Cursor, CastModifier.Stamina);
            data[14] = new SpellData("Wand of Melting", StrCat.WandNames, StrCat.WandDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina);
            data[15] = new SpellData("Wand of Pollution", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Cursor, CastModifier.Stamina);
            data[16] = new SpellData("Wand of Shifting", StrCat.WandNames, StrCat.WandDescs, 75, 5, TargetType.Cursor, CastModifier.Stamina);
            data[17] = new SpellData("Wand of Shocking", StrCat.WandNames, StrCat.WandDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina);
            data[18] = new SpellData("Wand of Tempest", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Cursor, CastModifier.Stamina);
            data[19] = new SpellData("Wand of Wishing", StrCat.WandNames, StrCat.WandDescs, 500, 5, TargetType.Self, CastModifier.Stamina);
            data[20] = new SpellData("Wand of Wonders", StrCat.WandNames, StrCat.WandDescs, 250, 1, TargetType.Cursor, CastModifier.Stamina);
            data[21] = new SpellData("Wand of Zapping", StrCat.WandNames, StrCat.WandDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina);
            data[22] = new SpellData("Wand of Baffling", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Self, CastModifier.Stamina);
            data[23] = new SpellData("Wand of Bloodletting", StrCat.WandNames, StrCat.WandDescs, 200, 3, TargetType.Cursor, CastModifier.Stamina);
            data[24] = new SpellData("Wand of Disarming", StrCat.WandNames, StrCat.WandDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina);
            data[25] = new SpellData("Wand of Ensnaring", StrCat.WandNames, StrCat.WandDescs, 100, 3, TargetType.Cursor, CastModifier.Stamina);
            data[26] = new SpellData("Wand of Gobsmacking", StrCat.WandNames, StrCat.WandDescs, 100, 3, TargetType.Cursor, CastModifier.Stamina);
            data[27] = new SpellData("Wand of Rituals", StrCat.WandNames, StrCat.WandDescs, 100, 2, TargetType.Cursor, CastModifier.Stamina);
            // Scripting is the only row with TargetType.Item. It pairs with handleWandHitOnItem,
            // which is the only caller of handleWandOfScripting.
            data[28] = new SpellData("Wand of Scripting", StrCat.WandNames, StrCat.WandDescs, 250, 2, TargetType.Item, CastModifier.Stamina);
            data[29] = new SpellData("Wand of Torture", StrCat.WandNames, StrCat.WandDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina);
            // The finished array is published to DATA only after all thirty rows exist, and
            // ENTRIES is taken from its length so the two cannot disagree.
            DATA = data;
            ENTRIES = data.Length;
        }

        /// <summary>
        /// BitDefines.getBit turns the flag into a row index. Any index outside 0..DATA.Length-1
        /// returns null instead of throwing; the four name getters and getDesc below share this
        /// lookup and null fallback.
        /// </summary>
        public static string getName(long wand)
        {
            int idx = BitDefines.getBit(wand);
            // The range check covers both a negative result from getBit and a bit above 29.
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].name;
            return null;
        }

        public static string getLocalizedName(long wand)
        {
            int idx = BitDefines.getBit(wand);
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].localized;
            return null;
        }

        public static string getUpperCaseName(long wand)
        {
            int idx = BitDefines.getBit(wand);
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].uppercase;
            return null;
        }

        public static string getLowerCaseName(long wand)
        {
            int idx = BitDefines.getBit(wand);
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].lowercase;
            return null;
        }

        public static string getDesc(long wand)
        {
            int idx = BitDefines.getBit(wand);
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].desc;
            return null;
        }

        /// <summary>
        /// Uses the same lookup as the name getters but falls back to 0 for a flag with no row, so
        /// callers that add up costs get no exception.
        /// </summary>
        public static int getBaseCost(long wand)
        {
            int idx = BitDefines.getBit(wand);
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].baseCost;
            return 0;
        }

        /// <summary>
        /// Returns the row's probability value, or 0 when the flag has no row, so an unknown flag
        /// contributes nothing to a weighted pick.
        /// </summary>
        public static int getProbability(long wand)
        {
            int idx = BitDefines.getBit(wand);
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].probability;
            return 0;
        }

        /// <summary>
        /// The parameter takes a wand flag like the other getters. A flag with no row yields
        /// TargetType.None.
        /// </summary>
        public static TargetType getTargetType(long scroll)
        {
            int idx = BitDefines.getBit(scroll);
            if (idx >= 0 && idx < DATA.Length)
                return DATA[idx].targetType;
            return TargetType.None;
        }

        /// <summary>
        /// Once a creature is given, the answer depends only on the wand flag: five effects count
        /// as non-hostile and all others as hostile. A null creature always gives false.
        /// </summary>
        public static bool isHostileAgainst(long wand, Creature creature)
        {
            if (creature != null)
            {
                // The switch matches exact values, so a value with several bits set matches no
                // case and falls to default, which counts it as hostile.
                switch (wand)
                {
                    case CHANNELING:
                    case WISHING:
                    case GOBSMACKING:
                    case RITUALS:
                    case SCRIPTING:
                        return false;
                    default:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each damaging wand to a localized damage-type label, and the cause-of-death
        /// messages include that label. Wands outside the switch, such as CORRUPTION, MAELSTROM or
        /// SHIFTING, return null.
        /// </summary>
        public static string getDamageType(long wand)
        {
            switch (wand)
            {
                case KNOCKING:
                    return Localization.getString(StrCat.DamageTypes, "physical");
                case INFERNO:
                case BURNING:
                case MELTING:
                    return Localization.getString(StrCat.DamageTypes, "fire");
                case FREEZING:
                case BLIZZARD:
                case CHILLING:
                    return Localization.getString(StrCat.DamageTypes, "frost");
                case ZAPPING:
                case SHOCKING:
                case TEMPEST:
                    return Localization.getString(StrCat.DamageTypes, "shock");
                case POLLUTION:
                    return Localization.getString(StrCat.DamageTypes, "poison");
                case INFECTION:
                    return Localization.getString(StrCat.DamageTypes, "disease");
                case CRUSHING:
                    return Localization.getString(StrCat.DamageTypes, "crush");
                case EXCAVATION:
                    return Localization.getString(StrCat.DamageTypes, "fall");
                case BLOODLETTING:
                    return Localization.getString(StrCat.DamageTypes, "bleed");
                case TORTURE:
                    return Localization.getString(StrCat.DamageTypes, "magic");
            }

            return null;
        }

        /// <summary>
        /// Entry point for a wand zapped at square (x, y). Both src and wand must be non-null or
        /// nothing happens, not even charge use. The handler runs first, then knowledge is
        /// recorded, then a charge is spent. Effects with no case here, such as CHANNELING, WISHING
        /// or SCRIPTING, skip straight to the knowledge and charge steps.
        /// </summary>
        public static void handleWandHit(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                // A Wand of Wonders reports WONDERS here, so it is WONDERS that becomes known, not
                // the effect it picks at random.
                long effect = wand.getEffect();

                switch (effect)
                {
                    case BLIZZARD:
                        handleWandOfBlizzard(src, wand, x, y);
                        break;
                    case BURNING:
                        handleWandOfBurning(src, wand, x, y);
                        break;
                    case CHILLING:
                        handleWandOfChilling(src, wand, x, y);
                        break;
                    case CORRUPTION:
                        handleWandOfCorruption(src, wand, x, y);
                        break;
                    case CRIPPLING:
                        handleWandOfCrippling(src, wand, x, y);
                        break;
                    case CRUSHING:
                        handleWandOfCrushing(src, wand, x, y);
                        break;
                    case ENTRAPMENT:
                        handleWandOfEntrapment(src, wand, x, y);
                        break;
                    case EXCAVATION:
                        handleWandOfExcavation(src, wand, x, y);
                        break;
                    case FREEZING:
                        handleWandOfFreezing(src, wand, x, y);
                        break;
                    case INFECTION:
                        handleWandOfInfection(src, wand, x, y);
                        break;
                    case INFERNO:
                        handleWandOfInferno(src, wand, x, y);
                        break;
                    case KNOCKING:
                        handleWandOfKnocking(src, wand, x, y);
                        break;
                    case MAELSTROM:
                        handleWandOfMaelstrom(src, wand, x, y);
                        break;
                    case MELTING:
                        handleWandOfMelting(src, wand, x, y);
                        break;
                    case POLLUTION:
                        handleWandOfPollution(src, wand, x, y);
                        break;
                    case SHIFTING:
                        handleWandOfShifting(src, wand, x, y);
                        break;
                    case SHOCKING:
                        handleWandOfShocking(src, wand, x, y);
                        break;
                    case TEMPEST:
                        handleWandOfTempest(src, wand, x, y);
                        break;
                    case WONDERS:
                        handleWandOfWonders(src, wand, x, y);
                        break;
                    case ZAPPING:
                        handleWandOfZapping(src, wand, x, y);
                        break;
                    case BAFFLING:
                        // Baffling ignores (x, y) and works on the creatures in the caster's line
                        // of sight.
                        handleWandOfBaffling(src, wand);
                        break;
                    case BLOODLETTING:
                        handleWandOfBloodletting(src, wand, x, y);
                        break;
                    case DISARMING:
                        handleWandOfDisarming(src, wand, x, y);
                        break;
                    case ENSNARING:
                        handleWandOfEnsnaring(src, wand, x, y);
                        break;
                    case GOBSMACKING:
                        handleWandOfGobsmacking(src, wand, x, y);
                        break;
                    case RITUALS:
                        handleWandOfRituals(src, wand, x, y);
                        break;
                    case TORTURE:
                        handleWandOfTorture(src, wand, x, y);
                        break;
                }

                // Only a single-bit effect is recorded. This runs after the handler, so a handler
                // that returns early, such as Excavation finding a spiked pit, still teaches the
                // player the wand.
                if (src == Singletons.player && BitDefines.countBits(effect) == 1)
                    Singletons.player.setWandKnown(effect, true);

                // The charge is spent whether or not the handler printed a no-effect message.
                wand.useCharge(src);
            }
        }

        /// <summary>
        /// Item-targeted counterpart of handleWandHit. It needs a non-null item as well, and it
        /// follows the same knowledge and charge steps.
        /// </summary>
        public static void handleWandHitOnItem(Creature src, Wand wand, Item item)
        {
            if (src != null && wand != null && item != null)
            {
                long effect = wand.getEffect();

                // SCRIPTING is the only item effect. Any other wand aimed at an item does nothing
                // here but still becomes known and still loses a charge.
                switch (effect)
                {
                    case SCRIPTING:
                        handleWandOfScripting(src, wand, item);
                        break;
                }

                // Same single-bit check as handleWandHit, so a scroll duplicated by a player's
                // wand marks Scripting as known.
                if (src == Singletons.player && BitDefines.countBits(effect) == 1)
                    Singletons.player.setWandKnown(effect, true);

                wand.useCharge(src);
            }
        }

        /// <summary>
        /// Area frost blast centred on (x, y), delegated entirely to Spells.handleFrozenOrb. The
        /// hit message names the creature at the target if one exists, otherwise the square.
        /// Inferno, Infection, Pollution and Tempest follow the same shape with a different orb
        /// routine.
        /// </summary>
        private static void handleWandOfBlizzard(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                // Both flags are static, shared state read by Spells while the orb resolves. They
                // are cleared at the end of the handler so later casts are not affected.
                Spells.amplified = Spells.enlarged = true;

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                // A blessed wand passes 3 instead of 1 as the orb's third argument; mastery is
                // passed unchanged.
                if (wand.isBlessed())
                    Spells.handleFrozenOrb(src, wand.getMastery(), 3, x, y);
                else
                    Spells.handleFrozenOrb(src, wand.getMastery(), 1, x, y);

                // Runs after the orb has applied its damage. The player is tested with isAt(x, y,
                // 1) and a health of zero or below, and the recorded cause names the frost damage
                // type and this wand. dst may be null when the target square was empty.
                if (Singletons.player.isAt(x, y, 1) && Singletons.player.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dst, getDamageType(BLIZZARD), getLowerCaseName(wand.getEffect())));

                // Resets both flags together, mirroring the assignment at the start.
                Spells.amplified = Spells.enlarged = false;
            }
        }

        /// <summary>
        /// Beam along the path from the caster to (x, y). Each creature on the path gets its own
        /// flaming orb at its square, and each empty square may have a burnable tile broken.
        /// Chilling and Shocking use the same loop with frost or electric orbs and freezable or
        /// shockable tiles.
        /// </summary>
        private static void handleWandOfBurning(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                // The final argument is 0. A null or empty list means no path, which is answered
                // by the no-effect message at the end.
                List<Location> locs = Singletons.area.getLocationsWithinPath(src.getX(), src.getY(), x, y, 0);

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                // amplified is set only when there is a path to walk, so the no-path branch never
                // touches the shared flag.
                if (locs != null && locs.Count > 0)
                {
                    // Only amplified is set here, not enlarged, unlike the single-orb wands such
                    // as Inferno.
                    Spells.amplified = true;

                    for (int i = 0; i < locs.Count; i++)
                    {
                        Location loc = locs[i];

                        // Skips the caster's own square, so the beam does not hurt its wielder.
                        // The square is included anyway when the wand is cursed, or when the path
                        // has only one location, for example when the caster targets their own
                        // square.
                        if (loc.x != src.getX() || loc.y != src.getY() || wand.isCursed() || locs.Count == 1)
                        {
                            Creature creature = Singletons.area.getCreature(loc.x, loc.y);
                            if (creature != null)
                            {
                                if (wand.isBlessed())
                                    Spells.handleFlamingOrb(src, wand.getMastery(), 3, loc.x, loc.y);
                                else
                                    Spells.handleFlamingOrb(src, wand.getMastery(), 1, loc.x, loc.y);

                                if (creature.getHealth() <= 0 && creature == Singletons.player)
                                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, creature, getDamageType(BURNING), getLowerCaseName(wand.getEffect())));
                            }
                            else
                            {
                                // Tile break check: 2D6 + mastery must reach 8, or 6 when blessed.
                                // With mastery 2 and no blessing, 2D6 needs at least 6, which is
                                // 26 of 36 outcomes; blessed, it needs 4, which is 33 of 36.
                                int flammability = wand.isBlessed() ? 6 : 8;
                                Tile tile = Singletons.area.getTile(loc.x, loc.y);
                                if (tile != null && tile.isBurnable() && Dice.roll("2D6") + wand.getMastery() >= flammability)
                                {
                                    // Only the target square prints a destruction message, so
                                    // squares along the way break silently.
                                    if (loc.x == x && loc.y == y)
                                        Localization.printTileIsDestroyedBy(src, wand, tile);

                                    Spells.handleTileBreak(src, tile, wand.isBlessed());
                                }
                            }

                            // Every path square except the target shows a fire blast. i * 100
                            // gives each later step a larger value (0, 100, 200, ...) for the
                            // prefab's third argument.
                            if (loc.x != x || loc.y != y)
                                ParticleEffects.showPrefab(loc.x, loc.y, i * 100, PrefabColor.Fire, PrefabEffect.Blast, Variation.Default, false);
                        }
                    }

                    // Cleared after the loop so the shared flag does not leak into later spells.
                    Spells.amplified = false;
                }
                else
                    Localization.printWandHasNoEffect(src, wand);
            }
        }

        /// <summary>
        /// Frost version of handleWandOfBurning. It follows the same path walk, caster-square skip,
        /// tile roll and per-step blast, but uses handleFrozenOrb, freezable tiles and frost
        /// particles.
        /// </summary>
        private static void handleWandOfChilling(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                List<Location> locs = Singletons.area.getLocationsWithinPath(src.getX(), src.getY(), x, y, 0);

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                if (locs != null && locs.Count > 0)
                {
                    Spells.amplified = true;

                    for (int i = 0; i < locs.Count; i++)
                    {
                        Location loc = locs[i];

                        // Same caster-square rule as Burning: cursed wands and one-square paths
                        // include the caster.
                        if (loc.x != src.getX() || loc.y != src.getY() || wand.isCursed() || locs.Count == 1)
                        {
                            Creature creature = Singletons.area.getCreature(loc.x, loc.y);
                            if (creature != null)
                            {
                                if (wand.isBlessed())
                                    Spells.handleFrozenOrb(src, wand.getMastery(), 3, loc.x, loc.y);
                                else
                                    Spells.handleFrozenOrb(src, wand.getMastery(), 1, loc.x, loc.y);

                                if (creature.getHealth() <= 0 && creature == Singletons.player)
                                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, creature, getDamageType(CHILLING), getLowerCaseName(wand.getEffect())));
                            }
                            else
                            {
                                // Same thresholds as the burning roll, 8 unblessed and 6 blessed,
                                // with 2D6 + mastery; only the tile test differs.
                                int fragility = wand.isBlessed() ? 6 : 8;
                                Tile tile = Singletons.area.getTile(loc.x, loc.y);
                                if (tile != null && tile.isFreezable() && Dice.roll("2D6") + wand.getMastery() >= fragility)
                                {
                                    if (loc.x == x && loc.y == y)
                                        Localization.printTileIsDestroyedBy(src, wand, tile);

                                    Spells.handleTileBreak(src, tile, wand.isBlessed());
                                }
                            }

                            if (loc.x != x || loc.y != y)
                                ParticleEffects.showPrefab(loc.x, loc.y, i * 100, PrefabColor.Frost, PrefabEffect.Blast, Variation.Default, false);
                        }
                    }

                    Spells.amplified = false;
                }
                else
                    Localization.printWandHasNoEffect(src, wand);
            }
        }

        /// <summary>
        /// Curses every creature in a radius around (x, y) that is not immune to curses. Curse
        /// durations come from 2D6 plus mastery, and the particle effect plays on every square in
        /// the radius whether or not it holds a creature.
        /// </summary>
        private static void handleWandOfCorruption(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                // Radius is mastery / 2 + 1 in integer division: mastery 0 or 1 gives 1, mastery 3
                // gives 2, mastery 5 gives 3. A null list skips the loop and prints nothing
                // further.
                List<Location> locs = Singletons.area.getLocationsWithinRadius(x, y, (wand.getMastery() / 2) + 1, true, true);
                if (locs != null)
                {
                    for (int i = 0; i < locs.Count; i++)
                    {
                        Location loc = locs[i];

                        Creature creature = Singletons.area.getCreature(loc.x, loc.y);
                        if (creature != null && !creature.isImmuneToCurse())
                        {
                            // Duration is (2D6 + mastery) * 10: a roll of 7 with mastery 2 gives
                            // 90. Strength is mastery and the source is the caster's ID.
                            creature.getEffects().addCurseEffect(Effects.CURSE_OF_AGONY, (Dice.roll("2D6") + wand.getMastery()) * 10, wand.getMastery(), src.getID(), false);

                            // A blessed wand adds two more curses, each with its own roll, so the
                            // three durations usually differ.
                            if (wand.isBlessed())
                            {
                                creature.getEffects().addCurseEffect(Effects.CURSE_OF_SLOTH, (Dice.roll("2D6") + wand.getMastery()) * 10, wand.getMastery(), src.getID(), false);
                                creature.getEffects().addCurseEffect(Effects.CURSE_OF_THIRST, (Dice.roll("2D6") + wand.getMastery()) * 10, wand.getMastery(), src.getID(), false);
                            }
                        }

                        // Plays on every square in the radius, including those with no creature.
                        ParticleEffects.showWandEffect(CORRUPTION, loc.x, loc.y, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Beam that follows Burning's path and caster-skip rules, but puts random status effects
        /// on each creature it passes. It never breaks tiles, and it shows poison-coloured blasts.
        /// </summary>
        private static void handleWandOfCrippling(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                List<Location> locs = Singletons.area.getLocationsWithinPath(src.getX(), src.getY(), x, y, 0);

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                if (locs != null && locs.Count > 0)
                {
                    Spells.amplified = true;

                    for (int i = 0; i < locs.Count; i++)
                    {
                        Location loc = locs[i];

                        // Same inclusion rule as Burning: the caster's square is hit only for a
                        // cursed wand or a one-square path.
                        if (loc.x != src.getX() || loc.y != src.getY() || wand.isCursed() || locs.Count == 1)
                        {
                            Creature creature = Singletons.area.getCreature(loc.x, loc.y);
                            if (creature != null)
                            {
                                // Number of afflictions is D3 (1 to 3), or 2D3 (2 to 6) when
                                // blessed. Each affliction is drawn on its own, so one effect may
                                // be chosen more than once.
                                int rolls = Dice.roll("D3");

                                if (wand.isBlessed())
                                    rolls += Dice.roll("D3");

                                // Each D6 face picks one status and its matching immunity. A face
                                // whose status the creature is immune to is used up with no
                                // effect.
                                for (int j = 0; j < rolls; j++)
                                {
                                    switch (Dice.roll("D6"))
                                    {
                                        case 1:
                                            // Blindness lasts 2D6 turns without adding mastery;
                                            // the other five statuses last 2D6 + mastery.
                                            if (!creature.isImmuneToBlind())
                                                creature.getEffects().addStatusEffect(Effects.BLINDED, Dice.roll("2D6"), wand.getMastery(), src.getID(), false);
                                            break;
                                        case 2:
                                            if (!creature.isImmuneToConfusion())
                                                creature.getEffects().addStatusEffect(Effects.CONFUSED, Dice.roll("2D6") + wand.getMastery(), wand.getMastery(), src.getID(), false);
                                            break;
                                        case 3:
                                            if (!creature.isImmuneToDeafen())
                                                creature.getEffects().addStatusEffect(Effects.DEAFENED, Dice.roll("2D6") + wand.getMastery(), wand.getMastery(), src.getID(), false);
                                            break;
                                        case 4:
                                            if (!creature.isImmuneToParalysis())
                                                creature.getEffects().addStatusEffect(Effects.PARALYSED, Dice.roll("2D6") + wand.getMastery(), wand.getMastery(), src.getID(), false);
                                            break;
                                        case 5:
                                            if (!creature.isImmuneToSilence())
                                                creature.getEffects().addStatusEffect(Effects.SILENCED, Dice.roll("2D6") + wand.getMastery(), wand.getMastery(), src.getID(), false);
                                            break;
                                        case 6:
                                            if (!creature.isImmuneToSleep())
                                                creature.getEffects().addStatusEffect(Effects.ASLEEP, Dice.roll("2D6") + wand.getMastery(), wand.getMastery(), src.getID(), false);
                                            break;
                                    }
                                }
                            }

                            if (loc.x != x || loc.y != y)
                                ParticleEffects.showPrefab(loc.x, loc.y, i * 100, PrefabColor.Poison, PrefabEffect.Blast, Variation.Default, false);
                        }
                    }

                    Spells.amplified = false;
                }
                else
                    Localization.printWandHasNoEffect(src, wand);
            }
        }

        /// <summary>
        /// Drops a boulder on (x, y) when the square is passable or its tile is Crushable;
        /// otherwise it prints no effect. Unlike most handlers, it prints no hit message of its own
        /// before acting.
        /// </summary>
        private static void handleWandOfCrushing(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Tile tile = Singletons.area.getTile(x, y);
                // Both isPassable flags are false. The Crushable test lets the boulder land on a
                // tile that would otherwise block the square.
                if (Singletons.area.isPassable(x, y, false, false) || (tile != null && (tile is Crushable)))
                {
                    Boulder.dropBoulder(x, y);

                    // Checked after the boulder lands, so a player standing on the target who dies
                    // gets a crush cause naming this wand.
                    if (Singletons.player.isAt(x, y) && Singletons.player.getHealth() <= 0)
                        Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, Singletons.player, getDamageType(CRUSHING), getLowerCaseName(wand.getEffect())));
                }
                else
                    Localization.printWandHasNoEffect(src, wand, x, y);
            }
        }

        /// <summary>
        /// Fills the radius around (x, y) with visible spider-web traps on every square that is not
        /// a wall and is bare or holds only Blood. Squares holding any other tile are left
        /// unchanged.
        /// </summary>
        private static void handleWandOfEntrapment(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                // Same radius formula as Corruption, mastery / 2 + 1, but the last argument is
                // false here, where Corruption passes true.
                List<Location> locs = Singletons.area.getLocationsWithinRadius(x, y, (wand.getMastery() / 2) + 1, true, false);
                if (locs != null)
                {
                    for (int i = 0; i < locs.Count; i++)
                    {
                        Location loc = locs[i];

                        Tile tile = Singletons.area.getTile(loc.x, loc.y);
                        // Blood is the only existing tile a web may be placed over.
                        if (!Singletons.area.isWall(loc.x, loc.y) && (tile == null || (tile is Blood)))
                        {
                            // setHidden(false) follows addTile so the web is visible at once. The
                            // effect plays only on squares that received a web.
                            Trap trap = new Trap(Trap.SPIDER_WEB);
                            Singletons.area.addTile(trap, loc.x, loc.y, true);
                            trap.setHidden(false);

                            ParticleEffects.showWandEffect(ENTRAPMENT, loc.x, loc.y, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Digs at (x, y). A wall or hidden square becomes a revealed room or a floor square with a
        /// boulder; a boulder is destroyed; any other tile or bare floor collapses into a visible
        /// spiked pit that creatures fall into. The early returns below leave only this handler, so
        /// handleWandHit still records the wand and spends a charge.
        /// </summary>
        private static void handleWandOfExcavation(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                // Excavation does nothing once the player has completed FINAL_PHASE_1, while an
                // encounter is in progress, or when the target is a chasm.
                if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_1) && !Singletons.player.isEncounterInProgress() && !Singletons.area.isChasm(x, y))
                {
                    if (Singletons.area.isWall(x, y) || Singletons.area.isHidden(x, y))
                    {
                        // The parity of the coordinates adds an offset to the wall tile index. x =
                        // 3, y = 6 adds 64; x = 4, y = 5 adds 128; x = 3, y = 5 adds 192. The
                        // result is passed to the explode animation.
                        int wallTile = Singletons.area.getWallTile(x, y) + (x % 2) * 64 + (y % 2) * 128;

                        // Walls on the outermost row or column cannot be dug. x must run from 1 to
                        // width - 2 and y from 1 to height - 2.
                        if (x > 0 && y > 0 && x < Singletons.area.getWidth() - 1 && y < Singletons.area.getHeight() - 1)
                        {
                            Singletons.areaAnim.explodeTerrainTile(x, y, wallTile);

                            // A hidden square is revealed rather than turned into floor. The area
                            // is rebuilt before the door check, so the message reflects the tile
                            // found after the reveal.
                            if (Singletons.area.isHidden(x, y))
                            {
                                Singletons.area.revealHiddenRoom(x, y);
                                Singletons.area.rebuild();

                                if (src == Singletons.player)
                                {
                                    Tile tile = Singletons.area.getTile(x, y);
                                    if (tile != null && (tile is Door))
                                        Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "The wall crumbles and reveals a hidden door."), false);
                                    else
                                        Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "The wall crumbles and reveals a hidden passage."), false);
                                }
                            }
                            else
                            {
                                // The square becomes floor and the area is rebuilt before the
                                // boulder is added, so the boulder sits on the new floor square.
                                Singletons.area.setFloor(x, y, true);
                                Singletons.area.rebuild();

                                Singletons.area.addTile(new Boulder(), x, y, false);

                                if (src == Singletons.player)
                                    Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "The wall crumbles and breaks into a boulder."), false);
                            }
                        }
                        else
                        {
                            Localization.printWandHasNoEffect(src, wand, x, y);
                            return;
                        }
                    }
                    else
                    {
                        // Non-wall branch. An existing spiked pit blocks the effect, a boulder is
                        // crumbled, and any other tile is removed before the pit is made.
                        Tile tile = Singletons.area.getTile(x, y);
                        if (tile != null)
                        {
                            // A square that is already a spiked pit has nothing left to collapse,
                            // so the handler prints no effect and returns.
                            if (tile is Trap && ((Trap)tile).getSubType() == Trap.SPIKED_PIT)
                            {
                                Localization.printWandHasNoEffect(src, wand, x, y);
                                return;
                            }

                            // The tile is removed before the boulder test, so a crumbled boulder
                            // leaves a bare square and no pit.
                            Singletons.area.removeTile(tile);

                            // Boulders end the handler here after their dust animation, so no pit
                            // is created and no creature falls.
                            if (tile is Boulder)
                            {
                                if (src == Singletons.player)
                                    Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "%s crumbles to dust.", tile.getTheName(true)), false);

                                Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
                                return;
                            }
                            else
                            {
                                if (src == Singletons.player)
                                {
                                    if (!tile.isHidden())
                                        Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "%s collapses into a spiked pit.", tile.getTheName(true)), false);
                                    else
                                        Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "The floor collapses into a spiked pit."), false);
                                }
                            }
                        }
                        else
                        {
                            if (src == Singletons.player)
                                Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "The floor collapses into a spiked pit."), false);
                        }

                        // getDeadCreature returns one corpse at a time, so the loop removes every
                        // dead creature on the square before the pit appears.
                        Creature deadbeat = null;
                        while ((deadbeat = Singletons.area.getDeadCreature(x, y)) != null)
                            Singletons.area.removeCreature(deadbeat);

                        // The pit is added visible, then animated, and only then is a live
                        // creature on the square made to fall.
                        Trap spikes = new Trap(Trap.SPIKED_PIT);
                        Singletons.area.addTile(spikes, x, y, true);
                        spikes.setHidden(false);

                        Singletons.areaAnim.explodeOverlayTile(x, y, spikes.getImageIndex());

                        // Only a living creature found by getCreature is checked; dead ones were
                        // already removed above.
                        Creature creature = Singletons.area.getCreature(x, y);
                        if (creature != null)
                        {
                            // A levitated creature stays over the pit with no tile entry and no
                            // damage.
                            if (!creature.isLevitated())
                            {
                                if (src == Singletons.player)
                                {
                                    if (creature == Singletons.player)
                                        Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "You fall down into the spiked pit."), false);
                                    else
                                        Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "%s falls down into the spiked pit.", creature.getTheName(true)), false);
                                }

                                // The creature is run through Actions.handleTileEntry on the new
                                // pit, and a resulting player death is recorded with the fall
                                // damage type.
                                Actions.handleTileEntry(creature, x, y);

                                if (creature.getHealth() <= 0 && creature == Singletons.player)
                                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, creature, getDamageType(EXCAVATION), getLowerCaseName(wand.getEffect())));
                            }
                        }
                    }
                }
                else
                    Localization.printWandHasNoEffect(src, wand, x, y);
            }
        }

        /// <summary>
        /// Single-target frost bolt. Damage is rolled and adjusted, the target may die outright
        /// through handleWandInstantDeath, and it may be chilled. With no creature on the square, a
        /// freezable tile may break instead. Melting and Zapping follow the same steps for fire and
        /// shock.
        /// </summary>
        private static void handleWandOfFreezing(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    // Base damage is D6 + ceil(mastery / 2): mastery 3 adds 2, so a roll of 4
                    // gives 6.
                    int damage = Dice.roll("D6") + (int)Math.Ceiling(wand.getMastery() / 2.0);

                    if (dst.isVulnerableToFrost())
                        damage *= 2;

                    if (dst.isEthereal() && !dst.isBlessedGhostForm())
                        damage *= 2;

                    // Doubling comes before resistance. In the example, 6 doubled for
                    // vulnerability is 12, doubled again for a non-blessed ethereal target is 24,
                    // and frost resistance 4 leaves 20.
                    int dr = dst.getModifiedFrostResistance(false);
                    damage -= dr;

                    // Damage that resistance reduces to 0 or less, or a target with a frost aura,
                    // gives only the no-effect message. In that case health, instant death and
                    // chill are all untouched.
                    if (damage > 0 && !dst.hasFrostAura())
                    {
                        Localization.printWandHits(src, wand, dst);

                        dst.adjustHealth(-damage, src.getID());

                        // A player reduced to 0 health gets a spell-damage cause. In every other
                        // case, including a dead non-player, the instant-death roll still runs
                        // with the final damage.
                        if (dst.getHealth() <= 0 && dst == Singletons.player)
                            Singletons.player.setCauseOfDeath(getWandCauseOfDeath(src, wand));
                        else
                            handleWandInstantDeath(src, dst, wand, damage);

                        // Chill applies when 2D6 + damage reaches 8 + resistance, or always for a
                        // frost-vulnerable target. With damage 3 and resistance 1, 2D6 must reach
                        // 6.
                        if (Dice.roll("2D6") + damage >= 8 + dr || dst.isVulnerableToFrost())
                            Spells.applyChilledEffect(src, dst, damage);
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, dst);
                }
                else
                {
                    // Empty-square branch, using the same 2D6 + mastery against 8 (6 blessed) roll
                    // as the beam wands.
                    Tile tile = Singletons.area.getTile(x, y);
                    int fragility = wand.isBlessed() ? 6 : 8;

                    if (tile != null && tile.isFreezable() && Dice.roll("2D6") + wand.getMastery() >= fragility)
                    {
                        Localization.printWandHits(src, wand, x, y);
                        Localization.printTileIsDestroyedBy(src, wand, tile);

                        Spells.handleTileBreak(src, tile, wand.isBlessed());
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, x, y);
                }
            }
        }

        /// <summary>
        /// Same as Blizzard but with a virulent orb and the disease damage type. Both shared flags
        /// are set for the duration of the orb call.
        /// </summary>
        private static void handleWandOfInfection(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Spells.amplified = Spells.enlarged = true;

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                if (wand.isBlessed())
                    Spells.handleVirulentOrb(src, wand.getMastery(), 3, x, y);
                else
                    Spells.handleVirulentOrb(src, wand.getMastery(), 1, x, y);

                if (Singletons.player.isAt(x, y, 1) && Singletons.player.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dst, getDamageType(INFECTION), getLowerCaseName(wand.getEffect())));

                Spells.amplified = Spells.enlarged = false;
            }
        }

        /// <summary>
        /// Same as Blizzard but with a flaming orb and the fire damage type. Both shared flags are
        /// set for the duration of the orb call.
        /// </summary>
        private static void handleWandOfInferno(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Spells.amplified = Spells.enlarged = true;

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                if (wand.isBlessed())
                    Spells.handleFlamingOrb(src, wand.getMastery(), 3, x, y);
                else
                    Spells.handleFlamingOrb(src, wand.getMastery(), 1, x, y);

                if (Singletons.player.isAt(x, y, 1) && Singletons.player.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dst, getDamageType(INFERNO), getLowerCaseName(wand.getEffect())));

                Spells.amplified = Spells.enlarged = false;
            }
        }

        /// <summary>
        /// Physical bolt that damages the creature on (x, y) and then knocks it back by 1. An empty
        /// square prints no effect, but a hit also prints no hit message.
        /// </summary>
        private static void handleWandOfKnocking(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature creature = Singletons.area.getCreature(x, y);
                if (creature != null)
                {
                    // Damage is 2D6 + mastery. Vulnerability doubles it, while ethereal targets
                    // halve it, which is the reverse of the elemental bolts. For example, 7 + 1 =
                    // 8, halved to 4, minus resistance 2, leaves 2.
                    int damage = Dice.roll("2D6") + wand.getMastery();
                    if (creature.isVulnerableToPhysical())
                        damage *= 2;

                    // Integer halving rounds down, so 5 becomes 2.
                    if (creature.isEthereal())
                        damage /= 2;

                    int dr = creature.getModifiedPhysicalResistance(false);
                    damage -= dr;

                    // When resistance soaks all the damage, there is no health change, no
                    // knockback and no message.
                    if (damage > 0)
                    {
                        creature.adjustHealth(-damage, src.getID());

                        if (creature.getHealth() <= 0 && creature == Singletons.player)
                            Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, creature, getDamageType(KNOCKING), getLowerCaseName(wand.getEffect())));

                        // A fresh result holding only a knockback value of 1 is passed in, so
                        // applyDamageEffects is not given the health damage above.
                        Damage.Result result = new Damage.Result();
                        result.setKnockBackDamage(1);
                        Damage.applyDamageEffects(src, creature, result);
                    }
                }
                else
                    Localization.printWandHasNoEffect(src, wand, x, y);
            }
        }

        /// <summary>
        /// Gives every creature in the radius around (x, y) an instant-death roll with damage equal
        /// to mastery. No health is reduced here. A creature that passes the roll is unharmed.
        /// </summary>
        private static void handleWandOfMaelstrom(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                // Same radius formula as Corruption, mastery / 2 + 1, with both flags true.
                List<Location> locs = Singletons.area.getLocationsWithinRadius(x, y, (wand.getMastery() / 2) + 1, true, true);
                if (locs != null)
                {
                    // With damage equal to mastery 2 and a size modifier of 0, the kill needs 2D6
                    // of at least 6, which is 26 of 36 outcomes. Larger size modifiers raise the
                    // threshold.
                    int damage = wand.getMastery();

                    for (int i = 0; i < locs.Count; i++)
                    {
                        Location loc = locs[i];

                        Creature creature = Singletons.area.getCreature(loc.x, loc.y);
                        // The immunity check here repeats the one inside handleWandInstantDeath,
                        // so immune creatures are skipped before any roll.
                        if (creature != null && !creature.isImmuneToInstantDeath())
                            handleWandInstantDeath(src, creature, wand, damage);
                    }
                }
            }
        }

        /// <summary>
        /// Fire counterpart of handleWandOfFreezing: same damage formula, doubling, resistance and
        /// instant-death steps, using fire resistance and aura and applying the on-fire effect.
        /// </summary>
        private static void handleWandOfMelting(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    int damage = Dice.roll("D6") + (int)Math.Ceiling(wand.getMastery() / 2.0);

                    if (dst.isVulnerableToFire())
                        damage *= 2;

                    if (dst.isEthereal() && !dst.isBlessedGhostForm())
                        damage *= 2;

                    int dr = dst.getModifiedFireResistance(false);
                    damage -= dr;

                    // A fire aura blocks the whole effect even when damage stays above 0 after
                    // resistance.
                    if (damage > 0 && !dst.hasFireAura())
                    {
                        Localization.printWandHits(src, wand, dst);

                        dst.adjustHealth(-damage, src.getID());

                        if (dst.getHealth() <= 0 && dst == Singletons.player)
                            Singletons.player.setCauseOfDeath(getWandCauseOfDeath(src, wand));
                        else
                            handleWandInstantDeath(src, dst, wand, damage);

                        if (Dice.roll("2D6") + damage >= 8 + dr || dst.isVulnerableToFire())
                            Spells.applyOnFireEffect(src, dst, damage);
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, dst);
                }
                else
                {
                    // With no creature on the square, a burnable tile may break using the same 2D6
                    // + mastery roll against 8 (6 blessed).
                    Tile tile = Singletons.area.getTile(x, y);
                    int flammability = wand.isBlessed() ? 6 : 8;

                    if (tile != null && tile.isBurnable() && Dice.roll("2D6") + wand.getMastery() >= flammability)
                    {
                        Localization.printWandHits(src, wand, x, y);
                        Localization.printTileIsDestroyedBy(src, wand, tile);

                        Spells.handleTileBreak(src, tile, wand.isBlessed());
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, x, y);
                }
            }
        }

        /// <summary>
        /// Same as Blizzard but with a venomous orb and the poison damage type. Both shared flags
        /// are set for the duration of the orb call.
        /// </summary>
        private static void handleWandOfPollution(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Spells.amplified = Spells.enlarged = true;

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                if (wand.isBlessed())
                    Spells.handleVenomousOrb(src, wand.getMastery(), 3, x, y);
                else
                    Spells.handleVenomousOrb(src, wand.getMastery(), 1, x, y);

                if (Singletons.player.isAt(x, y, 1) && Singletons.player.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dst, getDamageType(POLLUTION), getLowerCaseName(wand.getEffect())));

                Spells.amplified = Spells.enlarged = false;
            }
        }

        /// <summary>
        /// Moves creatures. Aimed at the caster, it teleports the caster to a random location.
        /// Aimed at another creature, the two swap places. Aimed at a passable empty square, the
        /// caster moves there. Any other square gets only the hit and no-effect messages.
        /// </summary>
        private static void handleWandOfShifting(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature creature = Singletons.area.getCreature(x, y);
                if (creature != null)
                {
                    // Self-target: a null random location does nothing and prints nothing. The log
                    // line uses the ScrollLogs category.
                    if (src == creature)
                    {
                        // Both flags passed to getRandomLocation are false; tile entry runs at the
                        // new square after the move.
                        Location loc = Singletons.area.getRandomLocation(false, false);
                        if (loc != null)
                        {
                            if (src == Singletons.player)
                                Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "Poof, you have been dislocated."), false);

                            src.setLocation(loc.x, loc.y);

                            Actions.handleTileEntry(src, loc.x, loc.y);

                            ParticleEffects.showWandEffect(SHIFTING, loc.x, loc.y, 0);
                        }
                    }
                    else
                    {
                        // The caster's old position is saved before either creature moves, because
                        // src.setLocation overwrites it.
                        int px = src.getX(), py = src.getY();

                        Localization.printWandHits(src, wand, creature);

                        if (src == Singletons.player)
                            Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "You switch places with %s.", creature.getTheName(false)), false);

                        // Both creatures are placed before either tile entry runs, so each entry
                        // sees the finished swap.
                        src.setLocation(x, y);
                        creature.setLocation(px, py);

                        // The caster enters first, so anything triggered at the target square
                        // resolves before the displaced creature's square.
                        Actions.handleTileEntry(src, x, y);
                        Actions.handleTileEntry(creature, px, py);

                        ParticleEffects.showWandEffect(SHIFTING, x, y, 0);
                        ParticleEffects.showWandEffect(SHIFTING, px, py, 0);
                    }
                }
                else
                {
                    // Only a square with no creature that is passable, with both flags false,
                    // accepts the caster.
                    if (Singletons.area.isPassable(x, y, false, false))
                    {
                        Localization.printWandHits(src, wand, x, y);

                        if (src == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You shift to a new location."), false);
                            // The player's cursor data is cleared before the move.
                            Singletons.cursorAnim.clearData(true);
                        }

                        src.setLocation(x, y);

                        Actions.handleTileEntry(src, x, y);

                        ParticleEffects.showWandEffect(SHIFTING, x, y, 0);
                    }
                    else
                    {
                        Localization.printWandHits(src, wand, x, y);
                        Localization.printWandHasNoEffect(src, wand, x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Shock beam with the same path walk, caster-square rule and 2D6 + mastery tile roll as
        /// Burning. It uses electric orbs and shockable tiles, with shock-coloured blasts.
        /// </summary>
        private static void handleWandOfShocking(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                List<Location> locs = Singletons.area.getLocationsWithinPath(src.getX(), src.getY(), x, y, 0);

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                if (locs != null && locs.Count > 0)
                {
                    Spells.amplified = true;

                    for (int i = 0; i < locs.Count; i++)
                    {
                        Location loc = locs[i];

                        // Same inclusion rule: the caster's square counts only for a cursed wand
                        // or a one-square path.
                        if (loc.x != src.getX() || loc.y != src.getY() || wand.isCursed() || locs.Count == 1)
                        {
                            Creature creature = Singletons.area.getCreature(loc.x, loc.y);
                            if (creature != null)
                            {
                                if (wand.isBlessed())
                                    Spells.handleElectricOrb(src, wand.getMastery(), 3, loc.x, loc.y);
                                else
                                    Spells.handleElectricOrb(src, wand.getMastery(), 1, loc.x, loc.y);

                                if (creature.getHealth() <= 0 && creature == Singletons.player)
                                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, creature, getDamageType(SHOCKING), getLowerCaseName(wand.getEffect())));
                            }
                            else
                            {
                                // Same thresholds as Burning's roll: 8, or 6 when blessed.
                                int fragility = wand.isBlessed() ? 6 : 8;
                                Tile tile = Singletons.area.getTile(loc.x, loc.y);
                                if (tile != null && tile.isShockable() && Dice.roll("2D6") + wand.getMastery() >= fragility)
                                {
                                    if (loc.x == x && loc.y == y)
                                        Localization.printTileIsDestroyedBy(src, wand, tile);

                                    Spells.handleTileBreak(src, tile, wand.isBlessed());
                                }
                            }

                            if (loc.x != x || loc.y != y)
                                ParticleEffects.showPrefab(loc.x, loc.y, i * 100, PrefabColor.Shock, PrefabEffect.Blast, Variation.Default, false);
                        }
                    }

                    Spells.amplified = false;
                }
                else
                    Localization.printWandHasNoEffect(src, wand);
            }
        }

        /// <summary>
        /// Same as Blizzard but with an electric orb and the shock damage type. Both shared flags
        /// are set for the duration of the orb call.
        /// </summary>
        private static void handleWandOfTempest(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Spells.amplified = Spells.enlarged = true;

                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                    Localization.printWandHits(src, wand, dst);
                else
                    Localization.printWandHits(src, wand, x, y);

                if (wand.isBlessed())
                    Spells.handleElectricOrb(src, wand.getMastery(), 3, x, y);
                else
                    Spells.handleElectricOrb(src, wand.getMastery(), 1, x, y);

                if (Singletons.player.isAt(x, y, 1) && Singletons.player.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dst, getDamageType(TEMPEST), getLowerCaseName(wand.getEffect())));

                Spells.amplified = Spells.enlarged = false;
            }
        }

        /// <summary>
        /// Casts one random effect with the same wand, so its blessed or cursed state and mastery
        /// carry over. Only the chosen handler runs, and handleWandHit then records WONDERS and
        /// spends one charge.
        /// </summary>
        private static void handleWandOfWonders(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                // Nineteen candidates. CHANNELING, WISHING, WONDERS itself and all of BAFFLING
                // through TORTURE are left out, so the pick can never call this handler again.
                long[] effects =
                {
                    BLIZZARD,
                    BURNING,
                    CHILLING,
                    CORRUPTION,
                    CRIPPLING,
                    CRUSHING,
                    ENTRAPMENT,
                    EXCAVATION,
                    FREEZING,
                    INFECTION,
                    INFERNO,
                    KNOCKING,
                    MAELSTROM,
                    MELTING,
                    POLLUTION,
                    SHIFTING,
                    SHOCKING,
                    TEMPEST,
                    ZAPPING
                };

                // RNG.random is given the array length and its result indexes the array, so each
                // of the nineteen entries is a possible pick.
                int idx = RNG.random(effects.Length);
                long effect = effects[idx];

                switch (effect)
                {
                    case BLIZZARD:
                        handleWandOfBlizzard(src, wand, x, y);
                        break;
                    case BURNING:
                        handleWandOfBurning(src, wand, x, y);
                        break;
                    case CHILLING:
                        handleWandOfChilling(src, wand, x, y);
                        break;
                    case CORRUPTION:
                        handleWandOfCorruption(src, wand, x, y);
                        break;
                    case CRIPPLING:
                        handleWandOfCrippling(src, wand, x, y);
                        break;
                    case CRUSHING:
                        handleWandOfCrushing(src, wand, x, y);
                        break;
                    case ENTRAPMENT:
                        handleWandOfEntrapment(src, wand, x, y);
                        break;
                    case EXCAVATION:
                        handleWandOfExcavation(src, wand, x, y);
                        break;
                    case FREEZING:
                        handleWandOfFreezing(src, wand, x, y);
                        break;
                    case INFECTION:
                        handleWandOfInfection(src, wand, x, y);
                        break;
                    case INFERNO:
                        handleWandOfInferno(src, wand, x, y);
                        break;
                    case KNOCKING:
                        handleWandOfKnocking(src, wand, x, y);
                        break;
                    case MAELSTROM:
                        handleWandOfMaelstrom(src, wand, x, y);
                        break;
                    case MELTING:
                        handleWandOfMelting(src, wand, x, y);
                        break;
                    case POLLUTION:
                        handleWandOfPollution(src, wand, x, y);
                        break;
                    case SHIFTING:
                        handleWandOfShifting(src, wand, x, y);
                        break;
                    case SHOCKING:
                        handleWandOfShocking(src, wand, x, y);
                        break;
                    case TEMPEST:
                        handleWandOfTempest(src, wand, x, y);
                        break;
                    case ZAPPING:
                        handleWandOfZapping(src, wand, x, y);
                        break;
                }
            }
        }

        /// <summary>
        /// Shock counterpart of handleWandOfFreezing: same damage formula, doubling, resistance and
        /// instant-death steps, using shock resistance and aura and applying the shocked effect.
        /// </summary>
        private static void handleWandOfZapping(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    int damage = Dice.roll("D6") + (int)Math.Ceiling(wand.getMastery() / 2.0);

                    if (dst.isVulnerableToShock())
                        damage *= 2;

                    if (dst.isEthereal() && !dst.isBlessedGhostForm())
                        damage *= 2;

                    int dr = dst.getModifiedShockResistance(false);
                    damage -= dr;

                    if (damage > 0 && !dst.hasShockAura())
                    {
                        Localization.printWandHits(src, wand, dst);

                        dst.adjustHealth(-damage, src.getID());

                        if (dst.getHealth() <= 0 && dst == Singletons.player)
                            Singletons.player.setCauseOfDeath(getWandCauseOfDeath(src, wand));
                        else
                            handleWandInstantDeath(src, dst, wand, damage);

                        if (Dice.roll("2D6") + damage >= 8 + dr || dst.isVulnerableToShock())
                            Spells.applyShockedEffect(src, dst, damage);
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, dst);
                }
                else
                {
                    // The empty-square branch tests isBurnable, the same tile test Melting uses,
                    // with the 2D6 + mastery against 8 (6 blessed) roll.
                    Tile tile = Singletons.area.getTile(x, y);
                    int flammability = wand.isBlessed() ? 6 : 8;

                    if (tile != null && tile.isBurnable() && Dice.roll("2D6") + wand.getMastery() >= flammability)
                    {
                        Localization.printWandHits(src, wand, x, y);
                        Localization.printTileIsDestroyedBy(src, wand, tile);

                        Spells.handleTileBreak(src, tile, wand.isBlessed());
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, x, y);
                }
            }
        }

        /// <summary>
        /// Shuffles the positions of every creature in the caster's line of sight and confuses each
        /// one. This handler has no null checks of its own and relies on handleWandHit's checks.
        /// </summary>
        private static void handleWandOfBaffling(Creature src, Wand wand)
        {
            List<Creature> creatures = Singletons.area.getCreaturesWithinLineOfSight(src, false);
            if (creatures != null)
            {
                // The randomized index array decides which old position each creature receives.
                int[] randArray = ArrayUtils.getRandomizedArray(creatures.Count);

                // Every position is read before any creature moves. Creature A at a, B at b and C
                // at c with indices [2, 0, 1] end up as A at c, B at a and C at b.
                Location[] locs = new Location[creatures.Count];

                for (int i = 0; i < creatures.Count; i++)
                    locs[i] = creatures[randArray[i]].getLocation();

                // All moves finish before any tile entry runs, so each entry sees the final
                // arrangement.
                for (int i = 0; i < creatures.Count; i++)
                    creatures[i].setLocation(locs[i].x, locs[i].y);

                // A null list prints no effect. An empty list leaves all three loops idle and
                // prints nothing.
                for (int i = 0; i < creatures.Count; i++)
                {
                    Actions.handleTileEntry(creatures[i], locs[i].x, locs[i].y);

                    // Confusion lasts D3 + mastery turns. This overload takes no trailing bool,
                    // unlike the other addStatusEffect calls in this file.
                    creatures[i].getEffects().addStatusEffect(Effects.CONFUSED, Dice.roll("D3") + wand.getMastery(), wand.getMastery(), src.getID());

                    ParticleEffects.showWandEffect(BAFFLING, locs[i].x, locs[i].y, 0);
                }
            }
            else
                Localization.printWandHasNoEffect(src, wand);
        }

        /// <summary>
        /// Wounds the creature on (x, y) for mastery * 30 turns, at least 30. A blessed wand also
        /// drains 5D6 health from the target to the caster. An empty square prints only the hit
        /// message.
        /// </summary>
        private static void handleWandOfBloodletting(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    Localization.printWandHits(src, wand, dst);

                    if (!dst.isImmuneToBleed())
                    {
                        // The 5D6 is rolled once and used for both sides, so a roll of 18 takes 18
                        // from the target and gives 18 to the caster.
                        if (wand.isBlessed())
                        {
                            int damage = Dice.roll("5D6");
                            dst.adjustHealth(-damage, src.getID());

                            // The caster's gain passes a null string as the second argument to
                            // adjustHealth.
                            src.adjustHealth(damage, (string)null);

                            if (dst == Singletons.player && Singletons.player.getHealth() <= 0)
                                Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dst, getDamageType(BLOODLETTING), getLowerCaseName(wand.getEffect())));
                        }

                        // Mastery 0 is raised to 1, so the wound lasts at least 30 turns. Mastery
                        // 3 gives 90 turns.
                        int turns = wand.getMastery() > 0 ? wand.getMastery() : 1;
                        dst.getEffects().addStatusEffect(Effects.WOUNDED, turns * 30, wand.getMastery(), src.getID(), false);
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, dst);
                }
                else
                    Localization.printWandHits(src, wand, x, y);
            }
        }

        /// <summary>
        /// Only humanoid, non-immune targets can be disarmed. A blessed wand tries one extra disarm
        /// with the flag true before the normal attempt with false.
        /// </summary>
        private static void handleWandOfDisarming(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                // A missing or non-humanoid target gets the square form of the no-effect message;
                // an immune humanoid gets the creature form.
                if (dst != null && dst.isHumanoid())
                {
                    if (!dst.isImmuneToDisarm())
                    {
                        Localization.printWandHits(src, wand, dst);

                        bool success = false;

                        // Only the blessed attempt's result is kept in success; the normal attempt
                        // below always runs as well.
                        if (wand.isBlessed())
                            success = Actions.disarmItem(src, dst, true);

                        // The no-effect message appears only when the normal attempt fails and
                        // there was no blessed success.
                        if (!Actions.disarmItem(src, dst, false))
                        {
                            if (!success)
                                Localization.printWandHasNoEffect(src, wand, dst);
                        }
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, dst);
                }
                else
                    Localization.printWandHasNoEffect(src, wand, x, y);
            }
        }

        /// <summary>
        /// Sets a visible bear trap on (x, y) if the square holds no tile, then summons stunned
        /// beasts around it. It prints no hit message.
        /// </summary>
        private static void handleWandOfEnsnaring(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                // Any existing tile, of any kind, prevents the trap; the summons still happen.
                if (Singletons.area.getTile(x, y) == null)
                {
                    Trap web = new Trap(Trap.BEAR_TRAP);
                    web.setHidden(false);

                    Singletons.area.addTile(web, x, y, false);
                }

                // Attempts equal mastery + 1: mastery 2 makes 3 attempts. Each attempt picks its
                // own random adjacent square, and a null result skips that summon.
                int n = wand.getMastery() + 1;

                for (int i = 0; i < n; i++)
                {
                    // The final false is the only flag passed to getRandomAdjacentLocation.
                    Location loc = Singletons.area.getRandomAdjacentLocation(x, y, false);
                    if (loc != null)
                    {
                        // Unblessed wands always summon a Dire wolf. Blessed ones give a Cave bear
                        // on a D6 of 6, a 1-in-6 chance per summon.
                        Creature creature = Creature.createNamedCreature((wand.isBlessed() && Dice.roll("D6") == 6) ? "Cave bear" : "Dire wolf");
                        if (creature != null)
                        {
                            creature.setSummoned(true);
                            // Each summon is marked summoned and stunned for 1 turn before it is
                            // added to the area.
                            creature.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null);

                            Singletons.area.addCreature(creature, loc.x, loc.y);

                            ParticleEffects.showWandEffect(ENSNARING, loc.x, loc.y, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stuns the creature on (x, y) for a time set by the first matching branch. A blessed wand
        /// on a non-friend gives 60, any friend gives 6000, and the caster itself gives 12. An
        /// unblessed wand on a non-friend that is not the caster has no effect.
        /// </summary>
        private static void handleWandOfGobsmacking(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    Localization.printWandHits(src, wand, dst);

                    // Branch order matters. A blessed wand aimed at the caster stuns for 60 if the
                    // caster is not its own friend. The 12-turn self branch is reached only with
                    // an unblessed wand and a caster that is not its own friend.
                    if (wand.isBlessed() && !src.isFriend(dst))
                        dst.getEffects().addStatusEffect(Effects.STUNNED, 60, wand.getMastery(), src.getID(), false);
                    else if (src.isFriend(dst))
                        dst.getEffects().addStatusEffect(Effects.STUNNED, 6000, wand.getMastery(), src.getID(), false);
                    else if (src == dst)
                        dst.getEffects().addStatusEffect(Effects.STUNNED, 12, wand.getMastery(), src.getID(), false);
                    else
                        Localization.printWandHasNoEffect(src, wand, dst);
                }
                else
                    Localization.printWandHasNoEffect(src, wand, x, y);
            }
        }

        /// <summary>
        /// A cursed wand performs a ritual sacrifice at (x, y) with arguments 12 and true.
        /// Otherwise it draws an eight-part symbol ring around (x, y) when all eight neighbours are
        /// bare floor, leaving the centre square unchanged.
        /// </summary>
        private static void handleWandOfRituals(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Localization.printWandHits(src, wand, x, y);

                // The cursed branch skips the border and neighbour checks entirely.
                if (wand.isCursed())
                {
                    Spells.handleRitualSacrifice(src, wand.getMastery(), 12, x, y, true);
                }
                else
                {
                    // Keeps the ring two squares from every edge. On a map 40 wide, x must be
                    // between 2 and 37.
                    if (x >= 2 && x < Singletons.area.getWidth() - 2 && y >= 2 && y < Singletons.area.getHeight() - 2)
                    {
                        for (int i = y - 1; i <= y + 1; i++)
                        {
                            for (int j = x - 1; j <= x + 1; j++)
                            {
                                if (j != x || i != y)
                                {
                                    // A single neighbour with a tile, or that is not floor, or
                                    // that is a chasm, aborts before any decal is placed, so the
                                    // ring is never left half drawn.
                                    if (Singletons.area.getTile(j, i) != null || !Singletons.area.isFloor(j, i) || Singletons.area.isChasm(j, i))
                                    {
                                        Localization.printWandHasNoEffect(src, wand, x, y);
                                        return;
                                    }
                                }
                            }
                        }

                        // Decals are placed clockwise from the north-west corner; the centre (x,
                        // y) gets none.
                        Singletons.area.addTile(new Decal(Decal.SYMBOL_NW), x - 1, y - 1, false);
                        Singletons.area.addTile(new Decal(Decal.SYMBOL_N), x, y - 1, false);
                        Singletons.area.addTile(new Decal(Decal.SYMBOL_NE), x + 1, y - 1, false);

                        Singletons.area.addTile(new Decal(Decal.SYMBOL_W), x - 1, y, false);
                        Singletons.area.addTile(new Decal(Decal.SYMBOL_E), x + 1, y, false);

                        Singletons.area.addTile(new Decal(Decal.SYMBOL_SW), x - 1, y + 1, false);
                        Singletons.area.addTile(new Decal(Decal.SYMBOL_S), x, y + 1, false);
                        Singletons.area.addTile(new Decal(Decal.SYMBOL_SE), x + 1, y + 1, false);

                        // Each of the eight neighbours gets a blood blast with value 0, so they
                        // all play together.
                        ParticleEffects.showPrefab(x - 1, y - 1, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);
                        ParticleEffects.showPrefab(x, y - 1, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);
                        ParticleEffects.showPrefab(x + 1, y - 1, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);

                        ParticleEffects.showPrefab(x - 1, y, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);
                        ParticleEffects.showPrefab(x + 1, y, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);

                        ParticleEffects.showPrefab(x - 1, y + 1, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);
                        ParticleEffects.showPrefab(x, y + 1, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);
                        ParticleEffects.showPrefab(x + 1, y + 1, 0, PrefabColor.Blood, PrefabEffect.Blast, Variation.Default, false);
                    }
                    else
                        Localization.printWandHasNoEffect(src, wand, x, y);
                }
            }
        }

        /// <summary>
        /// Copies a scroll into the caster's inventory, twice when blessed. A cursed wand destroys
        /// the scroll instead, and any other item gets the no-effect message.
        /// </summary>
        private static void handleWandOfScripting(Creature src, Wand wand, Item item)
        {
            if (src != null && wand != null && item != null)
            {
                // The particle effect shown at the caster is ENSNARING's.
                ParticleEffects.showWandEffect(ENSNARING, src.getX(), src.getY(), 0);

                Localization.printWandHits(src, wand, item);

                if (item is Scroll)
                {
                    // The shatter message needs both a successful removal and the player as
                    // caster.
                    if (wand.isCursed())
                    {
                        if (src.removeItem(item))
                        {
                            if (src == Singletons.player)
                                Singletons.combatLog.println(Localization.getString(StrCat.ScrollLogs, "%s shimmers brightly before shattering to pieces.", item.getTheName(true)), false);
                        }
                    }
                    else
                    {
                        Scroll scroll = (Scroll)item;

                        SoundDefines.playLootSound(scroll);

                        // The original scroll is kept, so a blessed wand leaves the caster with
                        // three.
                        int copies = wand.isBlessed() ? 2 : 1;

                        for (int i = 0; i < copies; i++)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "You create a duplicate of %s.", scroll.getTheName(false)), false);

                            // A scroll whose effect value equals KNOCKING's bit is copied as a
                            // Scroll of Amnesia. Any other scroll is recreated by its name.
                            Scroll duplicate = (scroll.getEffect() == KNOCKING) ? (Scroll)Item.createItem("Scroll of Amnesia", true) : (Scroll)Item.createItem(scroll.getName(), true);
                            // Copies are worth nothing (base cost 0) and take the original's
                            // mastery and identified state.
                            duplicate.setBaseCost(0);
                            duplicate.setMastery(scroll.getMastery());
                            duplicate.setIdentified(scroll.isIdentified());

                            // When addItem refuses the copy, it is placed at the caster's square
                            // through checkWaterAndAddItem, so it is not lost.
                            if (!src.getItemArray().addItem(duplicate))
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.WandLogs, "You don't have room for the duplicated %s.", duplicate.getLowerCaseName()), false);
                                Actions.checkWaterAndAddItem(duplicate, src.getX(), src.getY(), src);
                            }
                        }
                    }
                }
                else
                    Localization.printWandHasNoEffect(src, wand, item);
            }
        }

        /// <summary>
        /// Removes a share of the target's maximum health, capped so the target is left at 1
        /// health. An empty square prints only the hit message.
        /// </summary>
        private static void handleWandOfTorture(Creature src, Wand wand, int x, int y)
        {
            if (src != null && wand != null)
            {
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    Localization.printWandHits(src, wand, dst);

                    int damage;

                    // The base share is half the maximum health when blessed and a third
                    // otherwise, both in integer division.
                    if (wand.isBlessed())
                        damage = dst.getMaxHealth() / 2;
                    else
                        damage = dst.getMaxHealth() / 3;

                    // Each mastery point adds a tenth of maximum health. Maximum 60, unblessed,
                    // mastery 2 gives 20 + 12 = 32.
                    damage += (dst.getMaxHealth() / 10) * wand.getMastery();

                    // The cap keeps the target alive. In the example, a target on 25 health takes
                    // 24 and is left at 1.
                    if (damage >= dst.getHealth())
                        damage = dst.getHealth() - 1;

                    // A target already at 1 health (or below) gets a damage of 0 or less and only
                    // the no-effect message.
                    if (damage > 0)
                        dst.adjustHealth(-damage, src.getID());
                    else
                        Localization.printWandHasNoEffect(src, wand, dst);
                }
                else
                    Localization.printWandHits(src, wand, x, y);
            }
        }

        /// <summary>
        /// Kills dst outright when it is not immune and 2D6 + damage reaches 8 + its size modifier.
        /// With damage 4 and size modifier 0, 2D6 must be at least 4, which is 33 of 36 outcomes.
        /// </summary>
        private static void handleWandInstantDeath(Creature src, Creature dst, Wand wand, int damage)
        {
            if (!dst.isImmuneToInstantDeath() && Dice.roll("2D6") + damage >= 8 + dst.getSizeModifier())
            {
                // The player's cause of death is set before killInstantly, so it is in place when
                // the kill is processed.
                if (dst == Singletons.player)
                    Singletons.player.setCauseOfDeath(getWandCauseOfDeath(src, wand, true));

                dst.killInstantly(src.getID());
            }
        }

        /// <summary>
        /// Builds the cause-of-death text from four templates, chosen by whether the caster was the
        /// player and whether the death was instant. Non-instant texts include the wand's damage
        /// type, and texts for other casters include the caster's prefixed name.
        /// </summary>
        private static string getWandCauseOfDeath(Creature src, Wand wand, bool instant = false)
        {
            // When the player dies by their own wand, the template uses the He and his pronoun
            // strings rather than a caster name.
            if (src == Singletons.player)
            {
                if (instant)
                    return Localization.getString(StrCat.CauseOfDeath, Localization.COD_INSTANT_DEATH_1, Localization.getPronounString(Pronoun.He), Localization.getPronounString(Pronoun.his), wand.getLowerCaseName());
                else
                    return Localization.getString(StrCat.CauseOfDeath, Localization.COD_SPELL_DAMAGE_1, Localization.getPronounString(Pronoun.He), getDamageType(wand.getEffect()), Localization.getPronounString(Pronoun.his), wand.getLowerCaseName());
            }
            else
            {
                if (instant)
                    return Localization.getString(StrCat.CauseOfDeath, Localization.COD_INSTANT_DEATH_2, Localization.getPronounString(Pronoun.He), src.getPrefixedName(false), wand.getLowerCaseName());
                else
                    return Localization.getString(StrCat.CauseOfDeath, Localization.COD_SPELL_DAMAGE_2, Localization.getPronounString(Pronoun.He), getDamageType(wand.getEffect()), src.getPrefixedName(false), wand.getLowerCaseName());
            }
        }

        //Constructors
        public Wands() : base() { }
        /// <summary>
        /// Starts from an existing flag set, stored through BitStorage.
        /// </summary>
        public Wands(long known) : base(known) { }
        /// <summary>
        /// Builds a new set from another Wands instance through BitStorage's constructor.
        /// </summary>
        public Wands(Wands wands) : base(wands) { }

        //Getters
        public override int getEntries() { return ENTRIES; }
    }
}
