/*
 * Keeps the set of spells a character knows as one bit each on top of BitStorage, and holds the
 * static spell table and every spell effect as static methods. The lookups turn a spell flag into
 * its bit index and read that row of DATA, so initStaticData has to run before any of them. A cast
 * enters through handleSpellHit for a map square or through handleSpellHitOnItem for an item. Each
 * switches on the flag and hands off to a handler that finds the creature or tile, rolls from
 * power and the to-hit result, and prints the log and the particle effect. All spell damage passes
 * through applySpellDamage, and wands set the shared amplified and enlarged flags around their orb
 * calls.
 */
using System.Collections.Generic;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;

namespace Rogue.Logic.Knowledge
{
    /// <summary>
    /// Known spells (or known tomes) as one bit each, plus the spell table and the spell effects.
    /// Bit n names entry n of the table built in initStaticData, and every ten bits form one
    /// school: celestial 0-9, draconic 10-19, infernal 20-29, arcane 30-39, bestial 40-49 and
    /// abyssal 50-59.
    /// </summary>
    public class Spells : BitStorage
    {
        // celestial spells
        public const long CURE_DISEASE     = (1L <<  0);
        public const long CURE_POISON      = (1L <<  1);
        public const long DISPEL_MAGIC     = (1L <<  2);
        public const long DIVINE_GRACE     = (1L <<  3);
        public const long DIVINE_MIGHT     = (1L <<  4);
        public const long DIVINE_REACH     = (1L <<  5);
        public const long HEALING_TOUCH    = (1L <<  6);
        public const long LAY_ON_HANDS     = (1L <<  7);
        public const long RENEWING_TOUCH   = (1L <<  8);
        public const long TURN_UNDEAD      = (1L <<  9);

        // draconic spells
        public const long AMPLIFY_MAGIC    = (1L << 10);
        /// <summary>
        /// ELECTRIC_ORB, FLAMING_ORB, FROZEN_ORB, VENOMOUS_ORB, VIRULENT_ORB and DARK_ORB are the
        /// six flags routed to handleOrb, so only they follow the amplified and enlarged rules.
        /// </summary>
        public const long ELECTRIC_ORB     = (1L << 11);
        public const long ENLARGE_ORB      = (1L << 12);
        public const long FLAMING_ORB      = (1L << 13);
        public const long FROZEN_ORB       = (1L << 14);
        public const long ILLUMINATION     = (1L << 15);
        public const long MAGE_ARMOUR      = (1L << 16);
        public const long MIRROR_IMAGE     = (1L << 17);
        public const long REMOVE_CURSE     = (1L << 18);
        public const long SLUMBER          = (1L << 19);

        // infernal spells
        public const long BANISH_DAEMON    = (1L << 20);
        public const long BLINK            = (1L << 21);
        public const long CAPTURE_SOUL     = (1L << 22);
        public const long DEMONIC_VISAGE   = (1L << 23);
        public const long ENSLAVE_DAEMON   = (1L << 24);
        public const long PLANE_SHIFT      = (1L << 25);
        public const long RELEASE_SOUL     = (1L << 26);
        public const long SUMMON_DAEMON    = (1L << 27);
        public const long VENOMOUS_ORB     = (1L << 28);
        public const long VIRULENT_ORB     = (1L << 29);

        // arcane spells, cast through the amulet of the same name
        public const long ABJURATION       = (1L << 30);
        /// <summary>
        /// The L suffix keeps the shift 64-bit. With an int, 1 &lt;&lt; 31 would be negative, and 1
        /// &lt;&lt; 32 would wrap back to 1 because the shift count is masked to five bits.
        /// </summary>
        public const long CONJURATION      = (1L << 31);
        public const long DIVINATION       = (1L << 32);
        public const long ENCHANTMENT      = (1L << 33);
        public const long EVOCATION        = (1L << 34);
        public const long ILLUSION         = (1L << 35);
        public const long NECROMANCY       = (1L << 36);
        public const long TRANSMUTATION    = (1L << 37);
        public const long GEOMANCY         = (1L << 38);
        public const long WIZARDRY         = (1L << 39);

        // bestial spells
        public const long BARBED_VINES     = (1L << 40);
        public const long BERSERK          = (1L << 41);
        public const long BIND_WOUNDS      = (1L << 42);
        public const long FUNGAL_BURST     = (1L << 43);
        public const long IRON_SKIN        = (1L << 44);
        public const long REGROWTH         = (1L << 45);
        public const long SAVAGE_ROAR      = (1L << 46);
        public const long SHROOM_GRENADE   = (1L << 47);
        public const long STINGING_SWARM   = (1L << 48);
        public const long SUMMON_BEASTS    = (1L << 49);

        // abyssal spells
        public const long ABYSSAL_CLAW     = (1L << 50);
        public const long ARMY_OF_THE_DEAD = (1L << 51);
        public const long DARK_ORB         = (1L << 52);
        public const long LURKER           = (1L << 53);
        public const long RITUAL_SACRIFICE = (1L << 54);
        public const long SEVER            = (1L << 55);
        public const long SOUL_REND        = (1L << 56);
        public const long TENTACLES        = (1L << 57);
        public const long VOID_GAZE        = (1L << 58);
        public const long WITHER           = (1L << 59);

        /// <summary>
        /// Equals 2^60 - 1, the sixty spell bits above.
        /// </summary>
        public const long SPELL_MASK = ((1L << 60) - 1);

        /// <summary>
        /// The number of table rows, set by initStaticData. It stays at the default 0 until then,
        /// and that 0 is what getEntries reports to BitStorage in the meantime.
        /// </summary>
        public static int ENTRIES;

        /// <summary>
        /// Set by the wands that cast orbs through this class, and reset by them right after. While
        /// set, every orb rolls amplified damage or covers the squares around its target.
        /// </summary>
        public static bool amplified;
        /// <summary>
        /// Read only by handleOrb, where it widens the radius from 0 to 1 just as the caster's own
        /// Enlarge Orb effect does.
        /// </summary>
        public static bool enlarged;

        // damage elements of the spells
        private const int PHYSICAL = 0;
        private const int MAGIC    = 1;
        private const int FIRE     = 2;
        private const int FROST    = 3;
        private const int SHOCK    = 4;
        private const int POISON   = 5;
        private const int DISEASE  = 6;
        private const int BLEED    = 7;

        /// <summary>
        /// Rows are in bit order, so row n belongs to the flag 1L &lt;&lt; n. It is null until
        /// initStaticData assigns it, and every lookup reads DATA.Length, so no lookup may run
        /// before then.
        /// </summary>
        private static SpellData[] DATA;

        public Spells()
        {
        }

        public Spells(long known) : base(known)
        {
        }

        public Spells(Spells spells) : base(spells)
        {
        }

        /// <summary>
        /// BitStorage asks for the entry count through this override. It reads the static ENTRIES,
        /// so it gives 0 before initStaticData has run.
        /// </summary>
        public override int getEntries()
        {
            return ENTRIES;
        }

        /// <summary>
        /// Must run after localization is loaded, since every entry resolves its strings here.
        /// </summary>
        public static void initStaticData()
        {
            // The order of entries must match the bit positions of the constants above, and each
            // school must keep its ten entries together. The numeric fields are the base cost and
            // then the probability.
            SpellData[] data =
            {
                new("Cure Disease", StrCat.SpellNames, StrCat.SpellDescs, 100, 3, TargetType.Select, CastModifier.Charisma),
                new("Cure Poison", StrCat.SpellNames, StrCat.SpellDescs, 100, 3, TargetType.Select, CastModifier.Charisma),
                new("Dispel Magic", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Select, CastModifier.Charisma),
                new("Divine Grace", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Select, CastModifier.Charisma),
                new("Divine Might", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Select, CastModifier.Charisma),
                new("Divine Reach", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Self, CastModifier.Charisma),
                new("Healing Touch", StrCat.SpellNames, StrCat.SpellDescs, 100, 5, TargetType.Select, CastModifier.Charisma),
                new("Lay on Hands", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Select, CastModifier.Charisma),
                new("Renewing Touch", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Select, CastModifier.Charisma),
                new("Turn Undead", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Self, CastModifier.Charisma),
                new("Amplify Magic", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Self, CastModifier.Stamina),
                new("Electric Orb", StrCat.SpellNames, StrCat.SpellDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina),
                new("Enlarge Orb", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Self, CastModifier.Stamina),
                new("Flaming Orb", StrCat.SpellNames, StrCat.SpellDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina),
                new("Frozen Orb", StrCat.SpellNames, StrCat.SpellDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina),
                new("Illumination", StrCat.SpellNames, StrCat.SpellDescs, 100, 3, TargetType.Select, CastModifier.Stamina),
                new("Mage Armour", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Self, CastModifier.Stamina),
                new("Mirror Image", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Remove Curse", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Select, CastModifier.Stamina),
                new("Slumber", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Banish Daemon", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Self, CastModifier.Charisma),
                new("Blink", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Self, CastModifier.Stamina),
                new("Capture Soul", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Charisma),
                new("Demonic Visage", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Self, CastModifier.Charisma),
                new("Enslave Daemon", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Charisma),
                new("Plane Shift", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Release Soul", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Summon Daemon", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Charisma),
                new("Venomous Orb", StrCat.SpellNames, StrCat.SpellDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina),
                new("Virulent Orb", StrCat.SpellNames, StrCat.SpellDescs, 100, 5, TargetType.Cursor, CastModifier.Stamina),
                new("Abjuration", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Self, CastModifier.Stamina),
                new("Conjuration", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Divination", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Item, CastModifier.Stamina),
                new("Enchantment", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Item, CastModifier.Stamina),
                new("Evocation", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Illusion", StrCat.SpellNames, StrCat.SpellDescs, 150, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Necromancy", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Transmutation", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Item, CastModifier.Stamina),
                new("Geomancy", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Wizardry", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Cursor, CastModifier.Stamina),
                new("Barbed Vines", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Berserk", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Self, CastModifier.Stamina),
                new("Bind Wounds", StrCat.SpellNames, StrCat.SpellDescs, 100, 3, TargetType.Select, CastModifier.Stamina),
                new("Fungal Burst", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Iron Skin", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Self, CastModifier.Stamina),
                new("Regrowth", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Select, CastModifier.Stamina),
                new("Savage Roar", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Self, CastModifier.Charisma),
                new("Shroom Grenade", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Stinging Swarm", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Summon Beasts", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Charisma),
                new("Abyssal Claw", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Charisma),
                new("Army of the Dead", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Cursor, CastModifier.Charisma),
                new("Dark Orb", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Lurker", StrCat.SpellNames, StrCat.SpellDescs, 200, 2, TargetType.Cursor, CastModifier.Charisma),
                new("Ritual Sacrifice", StrCat.SpellNames, StrCat.SpellDescs, 250, 1, TargetType.Cursor, CastModifier.Charisma),
                new("Sever", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Cursor, CastModifier.Charisma),
                new("Soul Rend", StrCat.SpellNames, StrCat.SpellDescs, 150, 2, TargetType.Cursor, CastModifier.Stamina),
                new("Tentacles", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Void Gaze", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
                new("Wither", StrCat.SpellNames, StrCat.SpellDescs, 150, 3, TargetType.Cursor, CastModifier.Stamina),
            };
            // ENTRIES follows the table length, and getEntries reports it to BitStorage. Adding a
            // spell means adding both a constant and an entry here, in the same position.
            DATA = data;
            // Sixty rows give ENTRIES 60, which matches the sixty bits of SPELL_MASK.
            ENTRIES = data.Length;
        }

        #region Spell Data

        /// <summary>
        /// The getters from here to getSchool all follow one pattern: they get the bit index from
        /// the flag, check it against DATA, and fall back to null, 0, TargetType.None,
        /// CastModifier.Stamina or SpellSchool.Undefined. For FLAMING_ORB the index is 13, the
        /// Flaming Orb row.
        /// </summary>
        public static string getName(long spell)
        {
            // The spell flag is turned into its bit index, which is also its index in DATA. Any
            // index outside DATA gives null.
            int bits = BitDefines.getBit(spell);
            // The lower bound rejects any negative index getBit may give. The upper bound rejects
            // bit 60 and above, which have no row.
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].name;
            return null;
        }

        public static string getLocalizedName(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].localized;
            return null;
        }

        public static string getUpperCaseName(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].uppercase;
            return null;
        }

        public static string getLowerCaseName(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].lowercase;
            return null;
        }

        public static string getDesc(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].desc;
            return null;
        }

        /// <summary>
        /// An unknown flag costs 0 here rather than failing.
        /// </summary>
        public static int getBaseCost(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].baseCost;
            return 0;
        }

        public static int getProbability(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].probability;
            return 0;
        }

        public static TargetType getTargetType(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].targetType;
            return TargetType.None;
        }

        /// <summary>
        /// The fallback is Stamina, not a neutral value, so an unknown flag reads as a Stamina
        /// spell.
        /// </summary>
        public static CastModifier getCastModifier(long spell)
        {
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return DATA[bits].castModifier;
            return CastModifier.Stamina;
        }

        /// <summary>
        /// Every ten bits form one school, so the school is the bit index divided by ten. Anything
        /// outside the table is Undefined.
        /// </summary>
        public static SpellSchool getSchool(long spell)
        {
            // Example: VENOMOUS_ORB is bit 28, and 28 / 10 = 2 is cast to SpellSchool value 2.
            // WITHER, bit 59, gives 5.
            int bits = BitDefines.getBit(spell);
            if (bits >= 0 && bits < DATA.Length)
                return (SpellSchool)(bits / 10);
            return SpellSchool.Undefined;
        }

        /// <summary>
        /// Exact match on the internal name, not the localized one. Returns 0 for null or an
        /// unknown name, and 0 is no spell.
        /// </summary>
        public static long getSpellByName(string name)
        {
            // Walks the rows in order and returns the BitDefines.BITSL entry at the index of the
            // first row whose name compares equal.
            if (name != null)
            {
                for (int i = 0; i < DATA.Length; i++)
                {
                    if (DATA[i].name.CompareTo(name) == 0)
                        return BitDefines.BITSL[i];
                }
            }
            return 0L;
        }

        /// <summary>
        /// Decides whether casting the spell at the creature counts as an attack. Buffs, heals and
        /// the spells the AI picks by distance or by reagent are not hostile. A null creature is
        /// never a target of hostility.
        /// </summary>
        public static bool isHostileAgainst(long spell, Creature creature)
        {
            // Only single-spell flags can match a case. A combined flag, or any spell not listed,
            // falls out of the switch and gives false.
            if (creature != null)
            {
                switch (spell)
                {
                // These four depend on the target. Dispel Magic only counts against a buffed
                // creature, and the turning and daemon spells only against their own kind, so
                // casting them at anything else is not hostile.
                case DISPEL_MAGIC:   return creature.isBuffed();
                case TURN_UNDEAD:    return creature.isUndead();
                case BANISH_DAEMON:
                case ENSLAVE_DAEMON: return creature.isDaemon();
                case ELECTRIC_ORB:
                case FLAMING_ORB:
                case FROZEN_ORB:
                case SLUMBER:
                case CAPTURE_SOUL:
                case VENOMOUS_ORB:
                case VIRULENT_ORB:
                case EVOCATION:
                case WIZARDRY:
                case BARBED_VINES:
                case STINGING_SWARM:
                case DARK_ORB:
                case TENTACLES:
                case VOID_GAZE:
                case WITHER:
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Spell Hits

        /// <summary>
        /// The spell to-hit roll: difficulty 7 plus the range penalty against the caster's spell
        /// hit modifier. A conduit weapon rerolls a failure, and the success reroll works the other
        /// way round, like the ranged checks.
        /// </summary>
        public static int spellToHitCheck(Creature src, int toHit, int rangeModifier, long spell)
        {
            if (src != null)
            {
                // Both reroll flags are read before the first roll. At most one reroll happens,
                // because the second abilityCheck result is returned as it is.
                bool rerollFailure = Dice.rerollFailedSpellToHitRolls(src, spell);
                bool rerollSuccess = Dice.rerollSuccessfulSpellToHitRolls(src, spell);
                // The difficulty is Dice.NORMAL shifted by rangeModifier, checked against toHit.
                int result = Dice.abilityCheck(src, Dice.NORMAL + rangeModifier, toHit);

                // A failure is rerolled only with the failure flag, and a success only with the
                // success flag. The new result replaces the old one even when it is worse.
                if ((Dice.isFailure(result) && rerollFailure) || (Dice.isSuccess(result) && rerollSuccess))
                    result = Dice.abilityCheck(src, Dice.NORMAL + rangeModifier, toHit);

                return result;
            }

            // With no caster, 16 is returned as the result.
            return Dice.IMPOSSIBLE;
        }

        /// <summary>
        /// Entry point for spells that land on a map square, either at the end of their flight or
        /// on the caster's own square. The power is the clamped spell hit modifier. Spells that
        /// have no case here do nothing on a map hit.
        /// </summary>
        public static void handleSpellHit(Creature src, long spell, int result, int power, int x, int y, bool printLog)
        {
            // Every spell flag here is positive, so 0 (no spell) and negative values stop at this
            // check. The caster must exist, because many handlers read its position and ID without
            // a check of their own.
            if (src == null || spell <= 0L)
                return;

            // Clamping here means the handlers reached through this switch never see a negative
            // power. The public handlers called from elsewhere still may.
            if (power < 0)
                power = 0;

            // The switch matches single flags only. Divination, Enchantment and Transmutation have
            // no case, so on a map square they do nothing; they only work through
            // handleSpellHitOnItem.
            switch (spell)
            {
            case CURE_DISEASE:     handleCureSpell(src, spell, x, y); break;
            case CURE_POISON:      handleCureSpell(src, spell, x, y); break;
            case DISPEL_MAGIC:     handleCureSpell(src, spell, x, y); break;
            case DIVINE_GRACE:     handleBuffSpell(src, spell, Effects.DIVINE_GRACE, power, result, x, y); break;
            case DIVINE_MIGHT:     handleBuffSpell(src, spell, Effects.DIVINE_MIGHT, power, result, x, y); break;
            // Divine Reach, Amplify Magic, Enlarge Orb and Demonic Visage pass the caster's own
            // square, so the target x and y are ignored for them.
            case DIVINE_REACH:     handleBuffSpell(src, spell, Effects.DIVINE_REACH, power, result, src.getX(), src.getY()); break;
            case HEALING_TOUCH:    handleHealingTouch(src, power, result, x, y); break;
            case LAY_ON_HANDS:     handleLayOnHands(src, power, result, x, y); break;
            case RENEWING_TOUCH:   handleRenewingTouch(src, power, result, x, y); break;
            // Turn Undead and Banish Daemon take no square at all. They sweep every visible
            // creature of their kind.
            case TURN_UNDEAD:      handleTurnUndeadSpell(src, power, result, printLog); break;
            case AMPLIFY_MAGIC:    handleBuffSpell(src, spell, Effects.AMPLIFY_MAGIC, power, result, src.getX(), src.getY()); break;
            // The orbs print their hit line here and then call the public orb handler. That
            // handler stays silent, so wands can call it with their own log.
            case ELECTRIC_ORB:     printSpellHits(src, spell, result, x, y, printLog); handleElectricOrb(src, power, result, x, y); break;
            case ENLARGE_ORB:      handleBuffSpell(src, spell, Effects.ENLARGE_ORB, power, result, src.getX(), src.getY()); break;
            case FLAMING_ORB:      printSpellHits(src, spell, result, x, y, printLog); handleFlamingOrb(src, power, result, x, y); break;
            case FROZEN_ORB:       printSpellHits(src, spell, result, x, y, printLog); handleFrozenOrb(src, power, result, x, y); break;
            case ILLUMINATION:     handleBuffSpell(src, spell, Effects.ILLUMINATION, power, result, x, y); break;
            case MAGE_ARMOUR:      handleMageArmour(src, power, result); break;
            case MIRROR_IMAGE:     handleMirrorImage(src, power, result, x, y); break;
            case REMOVE_CURSE:     handleCureSpell(src, spell, x, y); break;
            case SLUMBER:          handleStatusSpell(src, spell, Effects.ASLEEP, power, result, x, y, printLog); break;
            case BANISH_DAEMON:    handleBanishDaemonSpell(src, power, result, printLog); break;
            case BLINK:            handleBlink(src, power, result); break;
            case CAPTURE_SOUL:     handleCaptureSoul(src, power, result, x, y, printLog); break;
            case DEMONIC_VISAGE:   handleBuffSpell(src, spell, Effects.DEMONIC_VISAGE, power, result, src.getX(), src.getY()); break;
            case ENSLAVE_DAEMON:   handleEnslaveDaemon(src, power, result, x, y, printLog); break;
            case PLANE_SHIFT:      handlePlaneShift(src, power, result, x, y); break;
            case RELEASE_SOUL:     handleReleaseSoul(src, power, result, x, y, printLog); break;
            // The two false flags summon friendly whelps bound for a time, not a hostile or
            // lasting daemon.
            case SUMMON_DAEMON:    handleSummonDaemon(src, power, result, x, y, false, false); break;
            case VENOMOUS_ORB:     printSpellHits(src, spell, result, x, y, printLog); handleVenomousOrb(src, power, result, x, y); break;
            case VIRULENT_ORB:     printSpellHits(src, spell, result, x, y, printLog); handleVirulentOrb(src, power, result, x, y); break;
            case ABJURATION:
            case CONJURATION:
            case EVOCATION:
            case ILLUSION:
            case NECROMANCY:
            case GEOMANCY:
            // The seven arcane map spells share one dispatcher, which needs a worn amulet.
            case WIZARDRY:         handleArcaneSpell(src, spell, x, y); break;
            // Each damage spell names its dice, element and follow-up effect here. Barbed Vines is
            // D6 physical and may slow; Soul Rend is 2D6 magic and may drain stamina.
            case BARBED_VINES:     handleDamageSpell(src, spell, "D6", PHYSICAL, Effects.SLOWED, power, result, x, y, printLog); break;
            case BERSERK:          handleSelfStatusSpell(src, spell, Effects.FRENZIED, power, result); break;
            case BIND_WOUNDS:      handleCureSpell(src, spell, x, y); break;
            case FUNGAL_BURST:     handleFungalBurst(src, power, result, x, y); break;
            case IRON_SKIN:        handleSelfStatusSpell(src, spell, Effects.STAMINA_BONUS, power, result); break;
            case REGROWTH:         handleRegrowth(src, power, result, x, y); break;
            case SAVAGE_ROAR:      handleSavageRoar(src, power, result, printLog); break;
            case SHROOM_GRENADE:   handleShroomGrenade(src, power, result, x, y, printLog); break;
            case STINGING_SWARM:   handleDamageSpell(src, spell, "D6", POISON, Effects.DEADLY_POISON, power, result, x, y, printLog); break;
            // Summon Beasts, Abyssal Claw and Lurker differ only in the creature name passed to
            // createNamedCreature.
            case SUMMON_BEASTS:    handleSummonSpell(src, spell, "Dire wolf", power, result, x, y); break;
            case ABYSSAL_CLAW:     handleSummonSpell(src, spell, "Abyssal claw", power, result, x, y); break;
            case ARMY_OF_THE_DEAD: handleArmyOfTheDead(src, power, result, x, y); break;
            case DARK_ORB:         printSpellHits(src, spell, result, x, y, printLog); handleDarkOrb(src, power, result, x, y); break;
            case LURKER:           handleSummonSpell(src, spell, "Lurker", power, result, x, y); break;
            // false means the caster needs the amulet of sacrifice for this cast to work.
            case RITUAL_SACRIFICE: handleRitualSacrifice(src, power, result, x, y, false); break;
            case SEVER:            handleSever(src, power, result, x, y, printLog); break;
            case SOUL_REND:        handleDamageSpell(src, spell, "2D6", MAGIC, Effects.STAMINA_DAMAGE, power, result, x, y, printLog); break;
            case TENTACLES:        handleStatusSpell(src, spell, Effects.PARALYSED, power, result, x, y, printLog); break;
            case VOID_GAZE:        handleDamageSpell(src, spell, "D6", MAGIC, Effects.BLINDED, power, result, x, y, printLog); break;
            case WITHER:           handleDamageSpell(src, spell, "D6", DISEASE, Effects.STRENGTH_DAMAGE, power, result, x, y, printLog); break;
            }
        }

        /// <summary>
        /// The hit line of a spell that lands on a square, naming the creature there if any. The
        /// orb handlers leave it to their callers, as the wands print their own.
        /// </summary>
        private static void printSpellHits(Creature src, long spell, int result, int x, int y, bool printLog)
        {
            // Returning before the lookup means a silent cast makes no area access here.
            if (!printLog)
                return;
            // The creature overload names the target, and an empty square uses the coordinate
            // overload instead.
            Creature dst = Singletons.area.getCreature(x, y);
            if (dst != null)
                Localization.printSpellHits(src, dst, spell, result);
            else
                Localization.printSpellHits(src, spell, result, x, y);
        }

        /// <summary>
        /// Entry point for spells cast on an inventory item. The particle effect is shown at the
        /// caster's position, not the item's.
        /// </summary>
        public static void handleSpellHitOnItem(Creature src, Item item, long spell, int result, int power)
        {
            if (src == null || item == null || spell <= 0L)
                return;

            // The effect plays before the switch, so it shows even when the spell has no effect on
            // the item.
            ParticleEffects.showSpellEffect(spell, src.getX(), src.getY());

            switch (spell)
            {
            // Dispel Magic clears both flags together, so an item that is both blessed and cursed
            // loses both in one cast. An item with neither flag prints no effect.
            case DISPEL_MAGIC:
                // The item loses its blessing and its curse alike.
                if (item.isBlessed() || item.isCursed())
                {
                    item.setBlessed(false);
                    item.setCursed(false);
                    // Only the player's casts are logged; other casters change the item silently.
                    if (src == Singletons.player)
                        Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s is affected by %s.", item.getTheName(true), getLowerCaseName(spell)));
                }
                else
                    Localization.printSpellHasNoEffect(src, item, spell);
                break;
            // Unlike Dispel Magic, Remove Curse leaves a blessing in place.
            case REMOVE_CURSE:
                if (item.isCursed())
                {
                    item.setCursed(false);
                    if (src == Singletons.player)
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer cursed.", item.getTheName(true)));
                }
                else
                    Localization.printSpellHasNoEffect(src, item, spell);
                break;
            case DIVINATION:
            case ENCHANTMENT:
            case TRANSMUTATION:
                // The arcane item spells work through the amulet the caster wears.
                Amulet amulet = src.getEquippedItem(Equipment.AMULET) as Amulet;
                if (amulet == null)
                    Localization.printSpellHasNoEffect(src, item, spell);
                else if (spell == DIVINATION)
                    Amulets.handleIdentifyItem(src, amulet, item);
                else if (spell == ENCHANTMENT)
                    Amulets.handleEnchantItem(src, amulet, item);
                else
                    Amulets.handleTransmuteItem(src, amulet, item);
                break;
            // Any other spell, including a map spell aimed at an item, only prints that it has no
            // effect.
            default:
                Localization.printSpellHasNoEffect(src, item, spell);
                break;
            }
        }

        /// <summary>
        /// A miscast hurts the caster with D6 magic damage and drains D6 energy. A spell of 0 is an
        /// amulet misfire, and it hurts the same.
        /// </summary>
        public static void handleMiscast(Creature src, long spell)
        {
            if (src == null)
                return;

            // The burst and its sound tell of the miscast; the log names it only when it kills.
            ParticleEffects.showMiscastEffect(src.getX(), src.getY());

            // Energy and health each take their own D6 roll, so a miscast costs 2 to 12 in total.
            // The health loss is charged to the caster's own ID.
            src.adjustEnergy(-Dice.roll("D6"));
            src.adjustHealth(-Dice.roll("D6"), src.getID());
            // The cause of death is recorded only for the player, and only when this hit brings
            // health to 0 or below.
            if (src == Singletons.player && src.getHealth() <= 0)
                Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_MISCAST, Localization.getPronounString(Pronoun.He), Localization.getPronounString(Pronoun.his)));
        }

        #endregion

        #region Orbs

        /// <summary>
        /// Orb damage dice: 2D6 plus the power, with twice the dice while amplified. The flag asks
        /// whether the caster's own Amplify Magic counts as well.
        /// </summary>
        public static string getOrbDamageString(Creature src, int power, bool checkEffects)
        {
            // Example: power 3 with Amplify Magic gives 4 dice and the string 4D6+3. Power -2
            // without it gives 2D6-2, because the minus sign comes from the number itself.
            int dice = 2;
            if (amplified || (checkEffects && src != null && src.isAffectedBy(Effects.AMPLIFY_MAGIC)))
                dice *= 2;

            if (power > 0)
                return dice + "D6+" + power;
            if (power < 0)
                return dice + "D6" + power;
            return dice + "D6";
        }

        public static int getOrbDamage(Creature src, int power)
        {
            // checkEffects is true here, so either the wand flag or the caster's own Amplify Magic
            // doubles the dice. Example: 2D6-4 rolling 3 would give -1, which is returned as 0.
            int damage = Dice.roll(getOrbDamageString(src, power, true));
            // Negative powers cannot heal the target.
            return (damage > 0 ? damage : 0);
        }

        /// <summary>
        /// Each of these wrappers only fixes the spell flag and the element. The log line is left
        /// to the caller.
        /// </summary>
        public static void handleElectricOrb(Creature src, int power, int result, int x, int y)
        {
            handleOrb(src, ELECTRIC_ORB, power, result, x, y, SHOCK);
        }

        public static void handleFlamingOrb(Creature src, int power, int result, int x, int y)
        {
            handleOrb(src, FLAMING_ORB, power, result, x, y, FIRE);
        }

        public static void handleFrozenOrb(Creature src, int power, int result, int x, int y)
        {
            handleOrb(src, FROZEN_ORB, power, result, x, y, FROST);
        }

        public static void handleVenomousOrb(Creature src, int power, int result, int x, int y)
        {
            handleOrb(src, VENOMOUS_ORB, power, result, x, y, POISON);
        }

        public static void handleVirulentOrb(Creature src, int power, int result, int x, int y)
        {
            handleOrb(src, VIRULENT_ORB, power, result, x, y, DISEASE);
        }

        /// <summary>
        /// Dark Orb is the only orb with the MAGIC element, which no resistance lowers in
        /// applySpellDamage.
        /// </summary>
        private static void handleDarkOrb(Creature src, int power, int result, int x, int y)
        {
            handleOrb(src, DARK_ORB, power, result, x, y, MAGIC);
        }

        /// <summary>
        /// An orb hits the target square, or all nine squares around it while enlarged. A critical
        /// success rolls the damage twice. Empty squares may lose a tile that the element breaks.
        /// </summary>
        private static void handleOrb(Creature src, long spell, int power, int result, int x, int y, int element)
        {
            if (src == null)
                return;

            // Radius 1 turns the loops below into the 3 x 3 block around (x, y). Radius 0 leaves
            // only the target square.
            bool enlarge = enlarged || src.isAffectedBy(Effects.ENLARGE_ORB);
            int radius = (enlarge ? 1 : 0);

            // Damage is rolled once, before the loop, so every creature in an enlarged blast takes
            // the same roll. A critical success adds a second full roll, for example 7 + 9 = 16.
            int damage = getOrbDamage(src, power);
            if (Dice.isCriticalSuccess(result))
                damage += getOrbDamage(src, power);

            for (int j = y - radius; j <= y + radius; j++)
            {
                for (int i = x - radius; i <= x + radius; i++)
                {
                    // Nothing here skips the caster, so a caster standing inside an enlarged blast
                    // is hit like any other creature.
                    Creature dst = Singletons.area.getCreature(i, j);
                    if (dst != null)
                    {
                        // dealt is what got through after resistance and reflection. The element
                        // effect and its chance both use dealt, not the rolled damage.
                        int dealt = applySpellDamage(src, dst, spell, damage, element);
                        if (dealt > 0)
                        {
                            // The element's effect takes hold on 2D6 + damage of at least 10.
                            if (Dice.roll("2D6") + dealt >= 10)
                                applyElementEffect(src, dst, element, dealt);
                        }
                        else if (i == x && j == y)
                            Localization.printSpellHasNoEffect(src, dst, spell);
                    }
                    else
                    {
                        // Only empty squares are tested for breakable tiles, so an orb never
                        // breaks a tile that has a creature on it.
                        Tile tile = Singletons.area.getTile(i, j);
                        // Example: power 2 breaks a breakable tile on 6 or more on 2D6. Power 6 or
                        // more always breaks it, because 2D6 is at least 2.
                        if (tile != null && isBrokenBy(tile, element) && Dice.roll("2D6") + power >= 8)
                        {
                            // Only the centre tile prints a message.
                            if (i == x && j == y)
                                Localization.printTileIsDestroyedBy(src, tile, spell);
                            // Passing false means the caster gains experience only if the tile is
                            // a locked lockable one.
                            handleTileBreak(src, tile, false);
                        }
                    }
                }
            }

            // The effect is drawn once, at the centre, and gets the enlarge flag so it can cover
            // the wider area.
            ParticleEffects.showSpellEffect(spell, x, y, enlarge);
        }

        #endregion

        #region Damage

        /// <summary>
        /// Deals one spell's damage to one creature after resistance, vulnerability, ethereal form,
        /// auras and reflection. Returns the damage dealt, 0 when nothing got through.
        /// </summary>
        private static int applySpellDamage(Creature src, Creature dst, long spell, int damage, int element)
        {
            int resistance = 0;
            bool vulnerable = false;
            bool aura = false;
            // MAGIC has no resistance getter, so only vulnerability changes it. PHYSICAL has no
            // aura check, so aura stays false for it.
            switch (element)
            {
            case PHYSICAL: resistance = dst.getModifiedPhysicalResistance(false); vulnerable = dst.isVulnerableToPhysical(); break;
            case MAGIC:    vulnerable = dst.isVulnerableToMagical(); break;
            case FIRE:     resistance = dst.getModifiedFireResistance(false); vulnerable = dst.isVulnerableToFire(); aura = dst.hasFireAura(); break;
            case FROST:    resistance = dst.getModifiedFrostResistance(false); vulnerable = dst.isVulnerableToFrost(); aura = dst.hasFrostAura(); break;
            case SHOCK:    resistance = dst.getModifiedShockResistance(false); vulnerable = dst.isVulnerableToShock(); aura = dst.hasShockAura(); break;
            case POISON:   resistance = dst.getModifiedPoisonResistance(false); vulnerable = dst.isVulnerableToPoison(); aura = dst.hasPoisonAura(); break;
            case DISEASE:  resistance = dst.getModifiedDiseaseResistance(false); vulnerable = dst.isVulnerableToDisease(); aura = dst.hasDiseaseAura(); break;
            }

            // Resistance is taken off before doubling. Example: 9 fire damage against resistance 3
            // on a fire-vulnerable target gives (9 - 3) * 2 = 12, and 24 if the target is also
            // ethereal.
            damage -= resistance;
            if (vulnerable)
                damage *= 2;

            // Ethereal targets take double from magic and the elements and half from the rest,
            // unless they are in blessed ghost form.
            if (dst.isEthereal() && !dst.isBlessedGhostForm())
            {
                // Integer halving rounds down, so 7 becomes 3 and 1 becomes 0, and 0 then counts
                // as nothing getting through.
                if (element == PHYSICAL || element == POISON || element == DISEASE)
                    damage /= 2;
                else
                    damage *= 2;
            }

            // A creature with the aura of the element is not hurt by it.
            if (damage <= 0 || aura)
                return 0;

            // Reflection is worked out only once damage is positive. When a creature's own spell
            // hits it, the dst != src check skips the split and it takes all of the damage.
            int reflected = getReflectedDamage(dst, damage);
            if (reflected > 0 && dst != src)
            {
                // Example: 12 damage against an unblessed reflection amulet sends 6 back to the
                // caster and leaves 6 for the target. A blessed amulet sends all 12 back, leaving
                // 0, so the method returns 0.
                damage -= reflected;
                // The reflected hit is charged to the target's ID, so the target counts as the one
                // dealing it.
                src.adjustHealth(-reflected, dst.getID());
                if (src == Singletons.player && src.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_REFLECTION, Localization.getPronounString(Pronoun.He), getLowerCaseName(spell)));
            }

            if (damage > 0)
            {
                dst.adjustHealth(-damage, src.getID());
                // The death text uses the element's localized name; MAGIC falls back to the
                // default branch of getDamageType.
                if (dst == Singletons.player && dst.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(getDamageSpellCauseOfDeath(src, dst, getDamageType(element), getLowerCaseName(spell)));
            }
            return (damage > 0 ? damage : 0);
        }

        /// <summary>
        /// A damage spell against the creature on the target square: the dice plus the power, twice
        /// on a critical success, and then a chance of the spell's effect.
        /// </summary>
        private static void handleDamageSpell(Creature src, long spell, string dice, int element, int effect, int power, int result, int x, int y, bool printLog)
        {
            // There is no src null check here. Both callers in this class are reached only through
            // handleSpellHit, which has already checked src.
            Creature dst = Singletons.area.getCreature(x, y);
            if (dst == null)
            {
                Localization.printSpellHasNoEffect(src, spell, x, y);
                ParticleEffects.showSpellEffect(spell, x, y);
                return;
            }

            // Power is added to each roll, so a critical success adds it twice. Example: D6 rolls
            // of 4 and 5 with power 2 give 6 + 7 = 13.
            int damage = Dice.roll(dice) + power;
            if (Dice.isCriticalSuccess(result))
                damage += Dice.roll(dice) + power;

            if (printLog)
                Localization.printSpellHits(src, dst, spell, result);

            // The hit line is printed before the damage, so it comes ahead of any death or
            // no-effect message.
            int dealt = applySpellDamage(src, dst, spell, damage, element);
            if (dealt > 0)
            {
                // The chance is the same 2D6 + dealt >= 10 as for the orbs. The effect lasts
                // getEffectDuration turns, with power as its potency.
                if (Dice.roll("2D6") + dealt >= 10)
                    dst.getEffects().addEffect(effect, getEffectDuration(power, result), power, src.getID());
            }
            else
                Localization.printSpellHasNoEffect(src, dst, spell);

            ParticleEffects.showSpellEffect(spell, x, y);
        }

        /// <summary>
        /// Lowers damage by the part that the target's amulet of reflection sends back: half, or
        /// all of it when the amulet is blessed.
        /// </summary>
        public static int getReflectedDamage(Creature creature, int damage)
        {
            // Example: 7 damage gives 3 reflected with an unblessed amulet, because integer
            // division rounds down, and 7 with a blessed one.
            if (creature != null && damage > 0)
            {
                Amulet amulet = creature.getEquippedItem(Equipment.AMULET) as Amulet;
                if (amulet != null && amulet.getEffect() == Amulets.REFLECTION)
                    return (amulet.isBlessed() ? damage : damage / 2);
            }
            return 0;
        }

        /// <summary>
        /// Burning lasts as many turns as the damage dealt and uses that damage as its potency. A
        /// null source is passed on as a null ID.
        /// </summary>
        public static void applyOnFireEffect(Creature src, Creature dst, int damage)
        {
            if (dst != null && damage > 0)
                dst.getEffects().addStatusEffect(Effects.ON_FIRE, damage, damage, (src != null ? src.getID() : null));
        }

        /// <summary>
        /// Chilled lasts twice as long as the other element effects: 5 damage gives 10 turns at
        /// potency 5.
        /// </summary>
        public static void applyChilledEffect(Creature src, Creature dst, int damage)
        {
            if (dst != null && damage > 0)
                dst.getEffects().addStatusEffect(Effects.CHILLED, damage * 2, damage, (src != null ? src.getID() : null));
        }

        public static void applyShockedEffect(Creature src, Creature dst, int damage)
        {
            if (dst != null && damage > 0)
                dst.getEffects().addStatusEffect(Effects.SHOCKED, damage, damage, (src != null ? src.getID() : null));
        }

        /// <summary>
        /// The power is the potency of the deadly poison and sets its length in tens of turns.
        /// </summary>
        public static void applyPoisonEffect(Creature src, Creature dst, int power)
        {
            // Example: power 2 gives 30 turns, and power 0 still gives 10. From applyElementEffect
            // the dealt damage is passed as power, so 5 damage gives 60 turns at potency 5.
            if (dst != null)
                dst.getEffects().addPoisonEffect(Effects.DEADLY_POISON, (power + 1) * 10, power, (src != null ? src.getID() : null));
        }

        private static void applyDiseaseEffect(Creature src, Creature dst, int power)
        {
            // The disease type is FIRST_DISEASE plus a random offset drawn over the count of types
            // from FIRST_DISEASE to LAST_DISEASE. Its length follows the same (power + 1) * 10
            // rule as poison.
            if (dst != null)
                dst.getEffects().addDiseaseEffect(Effects.FIRST_DISEASE + RNG.random(Effects.LAST_DISEASE - Effects.FIRST_DISEASE + 1), (power + 1) * 10, power, (src != null ? src.getID() : null));
        }

        /// <summary>
        /// PHYSICAL and MAGIC have no follow-up effect. For the other elements the damage dealt
        /// becomes the strength of the effect.
        /// </summary>
        private static void applyElementEffect(Creature src, Creature dst, int element, int damage)
        {
            switch (element)
            {
            case FIRE:    applyOnFireEffect(src, dst, damage); break;
            case FROST:   applyChilledEffect(src, dst, damage); break;
            case SHOCK:   applyShockedEffect(src, dst, damage); break;
            case POISON:  applyPoisonEffect(src, dst, damage); break;
            case DISEASE: applyDiseaseEffect(src, dst, damage); break;
            }
        }

        /// <summary>
        /// Each element breaks its own kind of tile; PHYSICAL and unknown codes break none.
        /// </summary>
        private static bool isBrokenBy(Tile tile, int element)
        {
            switch (element)
            {
            case FIRE:    return tile.isBurnable();
            case FROST:   return tile.isFreezable();
            case SHOCK:   return tile.isShockable();
            case POISON:  return tile.isPoisonable();
            case DISEASE: return tile.isInfectable();
            case MAGIC:   return tile.isDispellable();
            }
            return false;
        }

        /// <summary>
        /// MAGIC has no case, so it shares the default branch with any unknown code.
        /// </summary>
        private static string getDamageType(int element)
        {
            switch (element)
            {
            case PHYSICAL: return Localization.getString(StrCat.DamageTypes, "physical");
            case FIRE:     return Localization.getString(StrCat.DamageTypes, "fire");
            case FROST:    return Localization.getString(StrCat.DamageTypes, "frost");
            case SHOCK:    return Localization.getString(StrCat.DamageTypes, "shock");
            case POISON:   return Localization.getString(StrCat.DamageTypes, "poison");
            case DISEASE:  return Localization.getString(StrCat.DamageTypes, "disease");
            case BLEED:    return Localization.getString(StrCat.DamageTypes, "bleed");
            }
            return Localization.getString(StrCat.DamageTypes, "magic");
        }

        /// <summary>
        /// A broken tile spills what it holds and disappears. The blessed form of the breaking
        /// magic also grants the caster the tile's break experience.
        /// </summary>
        public static void handleTileBreak(Creature src, Tile tile, bool blessed)
        {
            if (tile == null)
                return;

            // The position is read first, because the spilled items and the animation need it
            // after the tile has left the area.
            int x = tile.getX();
            int y = tile.getY();

            // Experience comes from a blessed break or from breaking a locked lockable tile, and
            // only when there is a caster.
            if (src != null && (blessed || (tile.isLockable() && tile.isLocked())))
                src.gainExperience(tile.getBreakExperience());

            // Loot is spilled before the tile is removed, and checkWaterAndAddItem places each
            // item at the tile's square.
            if (tile is Lootable)
            {
                Lootable l = tile as Lootable;
                // getLootableItem removes the item it returns, so the count drops each round.
                while (l.getLootableItemCount() > 0)
                    Actions.checkWaterAndAddItem(l.getLootableItem(), x, y);
            }

            // The tile is marked broken, removed from the area, and then animated. The image index
            // is read from the tile object itself, after removal.
            tile.setBroken(true);
            Singletons.area.removeTile(tile);
            Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
        }

        #endregion

        #region Cause of Death

        /// <summary>
        /// Death text for spell damage: the first form is for the player as the caster, the second
        /// names the other caster.
        /// </summary>
        public static string getDamageSpellCauseOfDeath(Creature src, Creature dst, string damageType, string spellName)
        {
            // A null caster also uses the first form, since the second form needs the caster's
            // name.
            if (src == null || src == Singletons.player)
                return Localization.getString(StrCat.CauseOfDeath, Localization.COD_SPELL_DAMAGE_1, Localization.getPronounString(Pronoun.He), damageType, Localization.getPronounString(Pronoun.his), spellName);
            return Localization.getString(StrCat.CauseOfDeath, Localization.COD_SPELL_DAMAGE_2, Localization.getPronounString(Pronoun.He), damageType, src.getPrefixedName(false), spellName);
        }

        /// <summary>
        /// The same two forms as the damage text, for kills that skip damage.
        /// </summary>
        public static string getInstantDeathCauseOfDeath(Creature src, Creature dst, string spellName)
        {
            if (src == null || src == Singletons.player)
                return Localization.getString(StrCat.CauseOfDeath, Localization.COD_INSTANT_DEATH_1, Localization.getPronounString(Pronoun.He), Localization.getPronounString(Pronoun.his), spellName);
            return Localization.getString(StrCat.CauseOfDeath, Localization.COD_INSTANT_DEATH_2, Localization.getPronounString(Pronoun.He), src.getPrefixedName(false), spellName);
        }

        #endregion

        #region Buffs and Cures

        /// <summary>
        /// Buff length as the status bar shows it, e.g. "(D6+2)x10" for power 2.
        /// </summary>
        public static string getDurationString(string dice, int power, int multiplier)
        {
            // Zero or negative power is left out of the text, so power 0 with D6 and 10 gives
            // D6x10.
            if (power > 0)
                return "(" + dice + "+" + power + ")x" + multiplier;
            return dice + "x" + multiplier;
        }

        /// <summary>
        /// (D6 + power) x 10 turns, doubled on a critical success.
        /// </summary>
        private static int getBuffDuration(int power, int result)
        {
            // Example: a D6 roll of 4 with power 2 gives 60 turns, or 120 on a critical success.
            int duration = (Dice.roll("D6") + power) * 10;
            if (Dice.isCriticalSuccess(result))
                duration *= 2;
            return duration;
        }

        /// <summary>
        /// D6 + power turns for the harmful effects, doubled on a critical success.
        /// </summary>
        private static int getEffectDuration(int power, int result)
        {
            // Example: a roll of 3 with power 1 gives 4 turns, or 8 on a critical success. That is
            // ten times shorter than a buff from the same roll.
            int duration = Dice.roll("D6") + power;
            if (Dice.isCriticalSuccess(result))
                duration *= 2;
            return duration;
        }

        /// <summary>
        /// Buffs work on any creature on the square, friend or foe. An empty square prints no
        /// effect and shows no particle effect.
        /// </summary>
        private static void handleBuffSpell(Creature src, long spell, int effect, int power, int result, int x, int y)
        {
            Creature dst = Singletons.area.getCreature(x, y);
            if (dst == null)
            {
                Localization.printSpellHasNoEffect(src, spell, x, y);
                return;
            }

            // A false return means the buff was already there and only got longer.
            if (dst.getEffects().addMagicEffect(effect, getBuffDuration(power, result), power, src.getID()))
                Localization.printCreatureHasGainedEffect(src, dst, spell);
            else
                Localization.printEffectHasRefreshed(src, dst, spell);

            ParticleEffects.showSpellEffect(spell, x, y);
        }

        /// <summary>
        /// Mage armour cannot be woven over body armour.
        /// </summary>
        private static void handleMageArmour(Creature src, int power, int result)
        {
            // Only the caster's own armour slot is checked, since Mage Armour always lands on the
            // caster.
            if (src.getEquippedItem(Equipment.ARMOUR) != null)
            {
                Localization.printSpellHasNoEffect(src, src, MAGE_ARMOUR);
                return;
            }
            handleBuffSpell(src, MAGE_ARMOUR, Effects.MAGE_ARMOUR, power, result, src.getX(), src.getY());
        }

        /// <summary>
        /// Putting on body armour tears the mage armour away.
        /// </summary>
        public static void checkAndRemoveMageArmour(Creature creature, Item oldItem, Item newItem)
        {
            // Acts only when the new item is armour and is now the worn armour, so changes to
            // other slots leave the buff alone.
            if (creature != null && newItem is Armour && creature.getEquippedItem(Equipment.ARMOUR) == newItem)
            {
                // findEffect returns one matching effect, which is logged for the player and then
                // removed.
                Effect effect = creature.getEffects().findEffect(Effects.MAGE_ARMOUR);
                if (effect != null)
                {
                    if (creature == Singletons.player)
                        Singletons.combatLog.println(Effects.getRemoveString(creature, effect.getType()));
                    creature.getEffects().removeEffect(effect);
                }
            }
        }

        /// <summary>
        /// A status effect on the caster alone, such as the rage of Berserk.
        /// </summary>
        private static void handleSelfStatusSpell(Creature src, long spell, int effect, int power, int result)
        {
            // Potency is power + 1, so even power 0 gives 1. Iron Skin's STAMINA_BONUS always
            // reports as gained, even when addEffect returns false.
            if (src.getEffects().addEffect(effect, getBuffDuration(power, result), power + 1, src.getID()) || effect == Effects.STAMINA_BONUS)
                Localization.printCreatureHasGainedEffect(src, src, spell);
            else
                Localization.printSpellHasNoEffect(src, src, spell);

            ParticleEffects.showSpellEffect(spell, src.getX(), src.getY());
        }

        /// <summary>
        /// A harmful status effect on the creature on the target square.
        /// </summary>
        private static void handleStatusSpell(Creature src, long spell, int effect, int power, int result, int x, int y, bool printLog)
        {
            // Slumber and Tentacles land here. If the status effect does not take, the creature
            // gets the no-effect message after the hit line.
            Creature dst = Singletons.area.getCreature(x, y);
            if (dst != null)
            {
                if (printLog)
                    Localization.printSpellHits(src, dst, spell, result);
                // The duration comes from getEffectDuration, which is shorter than a buff's, and
                // power is the potency.
                if (dst.getEffects().addStatusEffect(effect, getEffectDuration(power, result), power, src.getID()))
                    Localization.printCreatureIsAffectedBy(src, dst, spell);
                else
                    Localization.printSpellHasNoEffect(src, dst, spell);
            }
            else
                Localization.printSpellHasNoEffect(src, spell, x, y);

            ParticleEffects.showSpellEffect(spell, x, y);
        }

        /// <summary>
        /// Removes every effect of the kind the spell cures from the creature on the square.
        /// </summary>
        private static void handleCureSpell(Creature src, long spell, int x, int y)
        {
            Creature dst = Singletons.area.getCreature(x, y);
            if (dst == null)
            {
                Localization.printSpellHasNoEffect(src, spell, x, y);
                return;
            }

            bool cured = false;
            Effects effects = dst.getEffects();
            // Backwards, since removing shifts the later effects down.
            for (int i = effects.getEffectCount() - 1; i >= 0; i--)
            {
                Effect effect = effects.getEffect(i);
                bool cures = false;
                // The spell decides which effects count: diseases, poisons, magic effects, curses,
                // or only the WOUNDED effect for Bind Wounds.
                switch (spell)
                {
                case CURE_DISEASE: cures = Effects.isDiseaseEffect(effect); break;
                case CURE_POISON:  cures = Effects.isPoisonEffect(effect); break;
                case DISPEL_MAGIC: cures = Effects.isMagicEffect(effect); break;
                case REMOVE_CURSE: cures = Effects.isCurseEffect(effect); break;
                case BIND_WOUNDS:  cures = (effect.getType() == Effects.WOUNDED); break;
                }

                if (cures)
                {
                    // The log line appears when the player is the caster or the one cured, and the
                    // removal text is built before the effect is removed.
                    if (src == Singletons.player || dst == Singletons.player)
                        Singletons.combatLog.println(Effects.getRemoveString(dst, effect.getType()));
                    effects.removeEffect(effect);
                    cured = true;
                }
            }

            // The creature gets the no-effect message only when nothing matched; the particle
            // effect plays either way.
            if (!cured)
                Localization.printSpellHasNoEffect(src, dst, spell);

            ParticleEffects.showSpellEffect(spell, x, y);
        }

        /// <summary>
        /// Heals 2D6 + power, twice on a critical success, to the creature on the square.
        /// </summary>
        public static void handleHealingTouch(Creature src, int power, int result, int x, int y)
        {
            if (src == null)
                return;

            Creature dst = Singletons.area.getCreature(x, y);
            // A creature already at full health gets no healing and a no-effect message instead.
            if (dst != null && dst.getHealth() < dst.getMaxHealth())
            {
                // Example: a 2D6 roll of 8 with power 1 heals 9. A critical success rolls again
                // and adds, for example 9 + 6 = 15.
                int heal = Dice.roll("2D6") + power;
                if (Dice.isCriticalSuccess(result))
                    heal += Dice.roll("2D6") + power;
                dst.adjustHealth(heal, null);
                Localization.printCreatureIsAffectedBy(src, dst, HEALING_TOUCH);
            }
            else if (dst != null)
                Localization.printSpellHasNoEffect(src, dst, HEALING_TOUCH);
            else
                Localization.printSpellHasNoEffect(src, HEALING_TOUCH, x, y);

            ParticleEffects.showSpellEffect(HEALING_TOUCH, x, y);
        }

        private static void handleLayOnHands(Creature src, int power, int result, int x, int y)
        {
            Creature dst = Singletons.area.getCreature(x, y);
            if (dst != null && dst.getHealth() < dst.getMaxHealth())
            {
                // Adds exactly the missing health, so 7 of 20 gives +13. Power and the roll result
                // play no part.
                dst.adjustHealth(dst.getMaxHealth() - dst.getHealth(), null);
                Localization.printCreatureIsAffectedBy(src, dst, LAY_ON_HANDS);
            }
            else if (dst != null)
                Localization.printSpellHasNoEffect(src, dst, LAY_ON_HANDS);
            else
                Localization.printSpellHasNoEffect(src, LAY_ON_HANDS, x, y);

            ParticleEffects.showSpellEffect(LAY_ON_HANDS, x, y);
        }

        /// <summary>
        /// The renewing touch heals D3 + power every turn for D6 + power + 1 turns, twice as long
        /// on a critical success.
        /// </summary>
        public static void handleRenewingTouch(Creature src, int power, int result, int x, int y)
        {
            if (src == null)
                return;

            Creature dst = Singletons.area.getCreature(x, y);
            if (dst == null)
            {
                Localization.printSpellHasNoEffect(src, RENEWING_TOUCH, x, y);
                return;
            }

            // Example: a roll of 2 with power 1 gives 3 + 1 = 4 turns. A critical success doubles
            // before the + 1 is added, giving 7.
            int duration = getEffectDuration(power, result) + 1;
            // A false return means the effect was already present, so it is reported as refreshed
            // rather than gained.
            if (dst.getEffects().addMagicEffect(Effects.RENEWING_TOUCH, duration, power, src.getID()))
                Localization.printCreatureHasGainedEffect(src, dst, RENEWING_TOUCH);
            else
                Localization.printEffectHasRefreshed(src, dst, RENEWING_TOUCH);

            ParticleEffects.showSpellEffect(RENEWING_TOUCH, x, y);
        }

        private static void handleRegrowth(Creature src, int power, int result, int x, int y)
        {
            Creature dst = Singletons.area.getCreature(x, y);
            if (dst != null && dst.getHealth() < dst.getMaxHealth())
            {
                // The same amount also restores energy. Example: a D6 of 5 with power 2 gives 7
                // health and 7 energy.
                int heal = Dice.roll("D6") + power;
                if (Dice.isCriticalSuccess(result))
                    heal += Dice.roll("D6") + power;
                dst.adjustHealth(heal, null);
                dst.adjustEnergy(heal);
                Localization.printCreatureIsAffectedBy(src, dst, REGROWTH);
            }
            else if (dst != null)
                Localization.printSpellHasNoEffect(src, dst, REGROWTH);
            else
                Localization.printSpellHasNoEffect(src, REGROWTH, x, y);

            ParticleEffects.showSpellEffect(REGROWTH, x, y);
        }

        #endregion

        #region Undead and Daemons

        private static void handleTurnUndeadSpell(Creature src, int power, int result, bool printLog)
        {
            bool hit = false;
            // Every creature in the area is checked: it must not be the caster, must be undead and
            // alive, and must be visible from the caster's square.
            for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
            {
                Creature creature = Singletons.area.getCreature(i);
                if (src != creature && creature.isUndead() && !creature.isDead() && Singletons.area.canBeSeen(src.getX(), src.getY(), creature.getX(), creature.getY()))
                {
                    // A critical success on the one cast result is what allows the instant kill on
                    // each target.
                    handleTurnUndead(src, power, result, creature.getX(), creature.getY(), Dice.isCriticalSuccess(result), printLog);
                    hit = true;
                }
            }
            // Failing to turn anything prints one message, and the particle effect plays at the
            // caster either way.
            if (!hit)
                Localization.printSpellHasNoEffect(src, TURN_UNDEAD);
            ParticleEffects.showSpellEffect(TURN_UNDEAD, src.getX(), src.getY());
        }

        private static void handleBanishDaemonSpell(Creature src, int power, int result, bool printLog)
        {
            bool hit = false;
            // The same sweep as Turn Undead, testing isDaemon instead of isUndead.
            for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
            {
                Creature creature = Singletons.area.getCreature(i);
                if (src != creature && creature.isDaemon() && !creature.isDead() && Singletons.area.canBeSeen(src.getX(), src.getY(), creature.getX(), creature.getY()))
                {
                    handleBanishDaemon(src, power, result, creature.getX(), creature.getY(), Dice.isCriticalSuccess(result), printLog);
                    hit = true;
                }
            }
            if (!hit)
                Localization.printSpellHasNoEffect(src, BANISH_DAEMON);
            ParticleEffects.showSpellEffect(BANISH_DAEMON, src.getX(), src.getY());
        }

        /// <summary>
        /// Holy damage of (power + 1)D6 to an undead on the square, which flees if it survives.
        /// With instantDeath the undead may be destroyed outright.
        /// </summary>
        public static void handleTurnUndead(Creature src, int power, int result, int x, int y, bool instantDeath, bool printLog)
        {
            handleBanishing(src, TURN_UNDEAD, power, result, x, y, instantDeath, printLog);
        }

        /// <summary>
        /// Same rule as turning, for daemons.
        /// </summary>
        public static void handleBanishDaemon(Creature src, int power, int result, int x, int y, bool instantDeath, bool printLog)
        {
            handleBanishing(src, BANISH_DAEMON, power, result, x, y, instantDeath, printLog);
        }

        private static void handleBanishing(Creature src, long spell, int power, int result, int x, int y, bool instantDeath, bool printLog)
        {
            if (src == null)
                return;

            Creature dst = Singletons.area.getCreature(x, y);
            // An empty square returns silently, without a particle effect. A dead creature or one
            // of the wrong kind prints no effect.
            if (dst == null || dst.isDead() || !(spell == TURN_UNDEAD ? dst.isUndead() : dst.isDaemon()))
            {
                if (dst != null)
                    Localization.printSpellHasNoEffect(src, dst, spell);
                return;
            }

            if (printLog)
                Localization.printSpellHits(src, dst, spell, result);

            // The instant kill happens when 2D6 + power is at least 8 + the target's size modifier.
            if (instantDeath && !dst.isImmuneToInstantDeath() && Dice.roll("2D6") + power >= 8 + dst.getSizeModifier())
            {
                if (dst == Singletons.player)
                    Singletons.player.setCauseOfDeath(getInstantDeathCauseOfDeath(src, dst, getLowerCaseName(spell)));
                // Only a banished daemon gets the vanishing line, and only when the player is the
                // caster.
                if (spell == BANISH_DAEMON && src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s vanishes into thin air.", dst.getTheName(true)));
                dst.killInstantly(src.getID());
            }
            else
            {
                // The dice count grows with power, so power 2 rolls 3D6. A critical success
                // doubles that total rather than rolling again.
                int damage = Dice.roll((power + 1) + "D6");
                if (Dice.isCriticalSuccess(result))
                    damage *= 2;
                dst.adjustHealth(-damage, src.getID());
                if (dst == Singletons.player && dst.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(getDamageSpellCauseOfDeath(src, dst, getDamageType(MAGIC), getLowerCaseName(spell)));
                // Only a survivor becomes afraid, for getEffectDuration turns.
                if (dst.getHealth() > 0)
                    dst.getEffects().addStatusEffect(Effects.AFRAID, getEffectDuration(power, result), power, src.getID());
            }
            ParticleEffects.showSpellEffect(spell, x, y);
        }

        /// <summary>
        /// Marks the creature on the square; if it dies while marked, it leaves a soul gem.
        /// </summary>
        private static void handleCaptureSoul(Creature src, int power, int result, int x, int y, bool printLog)
        {
            Creature dst = Singletons.area.getCreature(x, y);
            // Illusions and summoned creatures cannot be marked and print no effect.
            if (dst == null || dst.isIllusion() || dst.isSummoned())
            {
                if (dst != null)
                    Localization.printSpellHasNoEffect(src, dst, CAPTURE_SOUL);
                else
                    Localization.printSpellHasNoEffect(src, CAPTURE_SOUL, x, y);
                return;
            }

            if (printLog)
                Localization.printSpellHits(src, dst, CAPTURE_SOUL, result);
            // The mark uses the longer buff duration. A false return, such as casting again on a
            // marked creature, is reported as a refresh.
            if (dst.getEffects().addMagicEffect(Effects.CAPTURE_SOUL, getBuffDuration(power, result), power, src.getID()))
                Localization.printCreatureIsAffectedBy(src, dst, CAPTURE_SOUL);
            else
                Localization.printEffectHasRefreshed(src, dst, CAPTURE_SOUL);
            ParticleEffects.showSpellEffect(CAPTURE_SOUL, x, y);
        }

        /// <summary>
        /// A daemon that fails a charisma contest turns to the caster's side for a while.
        /// </summary>
        private static void handleEnslaveDaemon(Creature src, int power, int result, int x, int y, bool printLog)
        {
            Creature dst = Singletons.area.getCreature(x, y);
            // The caster cannot enslave itself, and a creature that is not a daemon prints no
            // effect.
            if (dst == null || !dst.isDaemon() || dst == src)
            {
                if (dst != null)
                    Localization.printSpellHasNoEffect(src, dst, ENSLAVE_DAEMON);
                else
                    Localization.printSpellHasNoEffect(src, ENSLAVE_DAEMON, x, y);
                return;
            }

            if (printLog)
                Localization.printSpellHits(src, dst, ENSLAVE_DAEMON, result);

            // Example: power 1 against charisma modifier 2 needs 8 or more on 2D6. A critical
            // success wins outright.
            if (Dice.isCriticalSuccess(result) || Dice.roll("2D6") + power >= 7 + dst.getCharismaModifier())
            {
                // Enmity is cleared both ways before the caster's enemies are copied, so the
                // daemon turns on them and stays friendly to the caster.
                dst.removeEnemy(src);
                src.removeEnemy(dst);
                src.copyEnemiesToFriend(dst);
                src.addFriend(dst);
                dst.getEffects().addMagicEffect(Effects.ENSLAVE_DAEMON, getBuffDuration(power, result), power, src.getID());
                Localization.printCreatureIsAffectedBy(src, dst, ENSLAVE_DAEMON);
            }
            else
                Localization.printSpellHasNoEffect(src, dst, ENSLAVE_DAEMON);
            ParticleEffects.showSpellEffect(ENSLAVE_DAEMON, x, y);
        }

        #endregion

        #region Summoning

        /// <summary>
        /// A free, passable square within the radius of the given square that the summoner can
        /// see, or null.
        /// </summary>
        public static Location getSummonLocation(Creature src, int x, int y, int radius)
        {
            if (src == null)
                return null;

            // Starts from every free passable square and drops those the summoner cannot see. The
            // walk goes backwards so that RemoveAt does not skip entries.
            List<Location> locations = getFreeLocations(x, y, radius);
            for (int i = locations.Count - 1; i >= 0; i--)
            {
                if (!Singletons.area.canBeSeen(src.getX(), src.getY(), locations[i].x, locations[i].y))
                    locations.RemoveAt(i);
            }
            // One square is picked at random, so repeated calls may give different squares.
            return (locations.Count > 0 ? locations[RNG.random(locations.Count)] : null);
        }

        /// <summary>
        /// A free, passable square within the radius, or null.
        /// </summary>
        public static Location getMirrorImageLocation(int x, int y, int radius)
        {
            List<Location> locations = getFreeLocations(x, y, radius);
            // Unlike getSummonLocation, this asks for no line of sight.
            return (locations.Count > 0 ? locations[RNG.random(locations.Count)] : null);
        }

        /// <summary>
        /// A free, passable square within the radius of (x, y) that lies farther from (fromX, fromY)
        /// than (x, y) does, or null.
        /// </summary>
        public static Location getPlaneShiftLocation(int x, int y, int fromX, int fromY, int radius)
        {
            // Example: if (x, y) is 3 squares from the source, only free squares at distance 4 or
            // more are kept.
            int distance = Actions.getDistance(x, y, fromX, fromY);
            List<Location> locations = getFreeLocations(x, y, radius);
            for (int i = locations.Count - 1; i >= 0; i--)
            {
                if (Actions.getDistance(locations[i].x, locations[i].y, fromX, fromY) <= distance)
                    locations.RemoveAt(i);
            }
            return (locations.Count > 0 ? locations[RNG.random(locations.Count)] : null);
        }

        private static List<Location> getFreeLocations(int x, int y, int radius)
        {
            List<Location> free = new List<Location>();
            // The two false arguments are passed through as they stand, and a null list gives an
            // empty result.
            List<Location> locations = Singletons.area.getLocationsWithinRadius(x, y, radius, false, false);
            if (locations != null)
            {
                for (int i = 0; i < locations.Count; i++)
                {
                    Location location = locations[i];
                    // A square counts as free when no creature is on it and it is passable under
                    // the same false, false flags.
                    if (Singletons.area.getCreature(location.x, location.y) == null && Singletons.area.isPassable(location.x, location.y, false, false))
                        free.Add(location);
                }
            }
            return free;
        }

        /// <summary>
        /// Places a summoned creature on the square as a friend of the summoner, sharing its
        /// enemies, or as its enemy when hostile.
        /// </summary>
        private static bool addSummonedCreature(Creature src, Creature creature, long spell, int x, int y, bool hostile)
        {
            // A null creature, an occupied square or a blocked square returns false without
            // placing anything.
            if (creature == null || Singletons.area.getCreature(x, y) != null || !Singletons.area.isPassable(x, y, false, false))
                return false;

            // The creature is marked summoned before it joins the area; Sever and Capture Soul
            // both test that mark.
            creature.setSummoned(true);
            if (hostile)
            {
                // A hostile summon only gains the summoner as an enemy, and none of the summoner's
                // friends or enemies are copied to it.
                creature.addEnemy(src);
            }
            else
            {
                // Friends and enemies are copied before the summoner adds the creature as a
                // friend.
                src.copyFriendsToFriend(creature);
                src.copyEnemiesToFriend(creature);
                src.addFriend(creature);
            }
            Singletons.area.addCreature(creature, x, y);
            ParticleEffects.showSpellEffect(spell, x, y);
            Localization.printConjureCreature(src, creature);
            return true;
        }

        /// <summary>
        /// Summons power daemons (at least one) around the square: whelps bound for a while, or one
        /// lasting daemon when permanent. A hostile summoning turns them against the summoner.
        /// </summary>
        public static void handleSummonDaemon(Creature src, int power, int result, int x, int y, bool hostile, bool permanent)
        {
            if (src == null)
                return;

            // Example: power 3 gives 3 whelps, and power 0 or 1 gives 1. A permanent summon is
            // always one Daemon.
            int count = (permanent ? 1 : (power > 1 ? power : 1));
            bool summoned = false;
            for (int i = 0; i < count; i++)
            {
                // The first daemon goes on the target square itself and the rest on random visible
                // free squares next to it. A null location ends the loop early.
                Location location = (i == 0 ? new Location(x, y) : getSummonLocation(src, x, y, 1));
                if (location == null)
                    break;

                Creature daemon = Creature.createNamedCreature(permanent ? "Daemon" : "Whelp");
                // A failed placement does not stop the loop, so later daemons may still appear
                // around an occupied target square.
                if (addSummonedCreature(src, daemon, SUMMON_DAEMON, location.x, location.y, hostile))
                {
                    summoned = true;
                    // Only whelps get the ENSLAVE_DAEMON effect, timed with the buff duration.
                    if (!permanent)
                        daemon.getEffects().addMagicEffect(Effects.ENSLAVE_DAEMON, getBuffDuration(power, result), power, src.getID());
                }
            }
            // Prints no effect only when not a single daemon was placed.
            if (!summoned)
                Localization.printSpellHasNoEffect(src, SUMMON_DAEMON, x, y);
        }

        private static void handleSummonSpell(Creature src, long spell, string name, int power, int result, int x, int y)
        {
            Creature creature = Creature.createNamedCreature(name);
            // The first creature must fit on the exact target square; otherwise nothing is
            // summoned and the second-creature roll never happens.
            if (!addSummonedCreature(src, creature, spell, x, y, false))
            {
                Localization.printSpellHasNoEffect(src, spell, x, y);
                return;
            }
            // A critical success brings a second one along.
            if (Dice.isCriticalSuccess(result))
            {
                Location location = getSummonLocation(src, x, y, 1);
                if (location != null)
                    addSummonedCreature(src, Creature.createNamedCreature(name), spell, location.x, location.y, false);
            }
        }

        /// <summary>
        /// Spends a soul gem to raise power + 1 undead warriors around the square.
        /// </summary>
        private static void handleArmyOfTheDead(Creature src, int power, int result, int x, int y)
        {
            // The gem is spent before any placement, so it is lost even if no warrior finds room.
            Item gem = src.getItemArray().getFirstItem("Soul Gem", false);
            if (gem == null)
            {
                Localization.printSpellHasNoEffect(src, ARMY_OF_THE_DEAD, x, y);
                return;
            }
            src.removeItem(gem);

            bool raised = false;
            // The loop runs power + 1 times, so power 2 tries for 3 warriors. Each try takes a
            // fresh random visible free square within 2 of the target.
            for (int i = 0; i <= power; i++)
            {
                Location location = getSummonLocation(src, x, y, 2);
                if (location != null && addSummonedCreature(src, Creature.createNamedCreature("Undead warrior"), ARMY_OF_THE_DEAD, location.x, location.y, false))
                    raised = true;
            }
            if (!raised)
                Localization.printSpellHasNoEffect(src, ARMY_OF_THE_DEAD, x, y);
        }

        /// <summary>
        /// Creates an illusion of the caster on the square, which vanishes when its Mirror Image
        /// effect runs out.
        /// </summary>
        public static void handleMirrorImage(Creature src, int power, int result, int x, int y)
        {
            if (src == null)
                return;

            // The image needs an empty, passable target square.
            if (Singletons.area.getCreature(x, y) != null || !Singletons.area.isPassable(x, y, false, false))
            {
                Localization.printSpellHasNoEffect(src, MIRROR_IMAGE, x, y);
                return;
            }

            Illusion illusion = new Illusion(src);
            // The new illusion is healed by its maximum health before it joins the area.
            illusion.adjustHealth(illusion.getMaxHealth(), null);
            // It takes the caster's friends and enemies and then becomes the caster's friend, the
            // same order as a friendly summon.
            src.copyFriendsToFriend(illusion);
            src.copyEnemiesToFriend(illusion);
            src.addFriend(illusion);
            illusion.getEffects().addMagicEffect(Effects.MIRROR_IMAGE, getBuffDuration(power, result), power, src.getID());
            Singletons.area.addCreature(illusion, x, y);
            ParticleEffects.showSpellEffect(MIRROR_IMAGE, x, y);
            Localization.printConjureCreature(src, illusion);
        }

        /// <summary>
        /// Ends a summoned creature on the square outright.
        /// </summary>
        private static void handleSever(Creature src, int power, int result, int x, int y, bool printLog)
        {
            Creature dst = Singletons.area.getCreature(x, y);
            // Only a creature marked summoned can be severed. It dies at once, with no roll
            // against the result.
            if (dst != null && dst.isSummoned())
            {
                if (printLog)
                    Localization.printSpellHits(src, dst, SEVER, result);
                if (src == Singletons.player)
                    Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s vanishes into thin air.", dst.getTheName(true)));
                dst.killInstantly(src.getID());
            }
            else if (dst != null)
                Localization.printSpellHasNoEffect(src, dst, SEVER);
            else
                Localization.printSpellHasNoEffect(src, SEVER, x, y);
            ParticleEffects.showSpellEffect(SEVER, x, y);
        }

        #endregion

        #region Movement

        private static void moveCreature(Creature creature, int x, int y)
        {
            // For the player, the move is logged and the cursor data cleared before the location
            // changes.
            if (creature == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You shift to a new location."));
                Singletons.cursorAnim.clearData(true);
            }
            creature.setLocation(x, y);
            // handleTileEntry runs after the move, so whatever lies on the new square takes
            // effect.
            Actions.handleTileEntry(creature, x, y);
        }

        /// <summary>
        /// Moves the caster to the target square if it is free.
        /// </summary>
        private static void handlePlaneShift(Creature src, int power, int result, int x, int y)
        {
            // The target square must be empty and passable. The particle effect then plays at both
            // the old square and the new one.
            if (Singletons.area.getCreature(x, y) != null || !Singletons.area.isPassable(x, y, false, false))
            {
                Localization.printSpellHasNoEffect(src, PLANE_SHIFT, x, y);
                return;
            }
            ParticleEffects.showSpellEffect(PLANE_SHIFT, src.getX(), src.getY());
            moveCreature(src, x, y);
            ParticleEffects.showSpellEffect(PLANE_SHIFT, x, y);
        }

        /// <summary>
        /// Moves the caster to a random free square within 2 + power that it can see.
        /// </summary>
        private static void handleBlink(Creature src, int power, int result)
        {
            // Example: power 1 searches a radius of 3 around the caster and keeps only squares the
            // caster can see.
            Location location = getSummonLocation(src, src.getX(), src.getY(), 2 + power);
            if (location == null)
            {
                Localization.printSpellHasNoEffect(src, src, BLINK);
                return;
            }
            ParticleEffects.showSpellEffect(BLINK, src.getX(), src.getY());
            moveCreature(src, location.x, location.y);
            ParticleEffects.showSpellEffect(BLINK, location.x, location.y);
        }

        #endregion

        #region Reagents

        /// <summary>
        /// Spends a soul gem to hit the creature on the square with (power + 2)D6 magic damage.
        /// </summary>
        private static void handleReleaseSoul(Creature src, int power, int result, int x, int y, bool printLog)
        {
            Item gem = src.getItemArray().getFirstItem("Soul Gem", false);
            if (gem == null)
            {
                Localization.printSpellHasNoEffect(src, RELEASE_SOUL, x, y);
                return;
            }
            src.removeItem(gem);
            // Example: power 1 rolls 3D6. Power 0 is passed to handleDamageSpell, so no flat bonus
            // is added and the stun lasts a bare getEffectDuration roll at potency 0.
            handleDamageSpell(src, RELEASE_SOUL, (power + 2) + "D6", MAGIC, Effects.STUNNED, 0, result, x, y, printLog);
        }

        /// <summary>
        /// Spends a blood cap to burst poison over the target square and the squares around it.
        /// </summary>
        private static void handleShroomGrenade(Creature src, int power, int result, int x, int y, bool printLog)
        {
            // Without a blood cap nothing happens and nothing is spent.
            Item cap = src.getItemArray().getFirstItem("Blood Cap", false);
            if (cap == null)
            {
                Localization.printSpellHasNoEffect(src, SHROOM_GRENADE, x, y);
                return;
            }
            src.removeItem(cap);

            if (printLog)
                Localization.printSpellHits(src, SHROOM_GRENADE, result, x, y);
            // One roll covers the whole 3 x 3 area and is not doubled on a critical success.
            // Nothing here skips the caster's own square.
            int damage = Dice.roll("2D6") + power;
            for (int j = y - 1; j <= y + 1; j++)
            {
                for (int i = x - 1; i <= x + 1; i++)
                {
                    Creature dst = Singletons.area.getCreature(i, j);
                    // Confusion follows only where some poison damage got through.
                    if (dst != null && applySpellDamage(src, dst, SHROOM_GRENADE, damage, POISON) > 0)
                        dst.getEffects().addStatusEffect(Effects.CONFUSED, getEffectDuration(power, result), power, src.getID());
                }
            }
            // true shows the effect over the wider area.
            ParticleEffects.showSpellEffect(SHROOM_GRENADE, x, y, true);
        }

        /// <summary>
        /// Bursts every shroom around the target square, each one hitting the squares around it
        /// with poison.
        /// </summary>
        private static void handleFungalBurst(Creature src, int power, int result, int x, int y)
        {
            bool burst = false;
            // Shrooms are looked for among the squares within 1 of the target that
            // getLocationsWithinRadius returns.
            List<Location> locations = Singletons.area.getLocationsWithinRadius(x, y, 1, false, false);
            if (locations != null)
            {
                for (int k = 0; k < locations.Count; k++)
                {
                    Tile tile = Singletons.area.getTile(locations[k].x, locations[k].y);
                    if (tile is Shroom)
                    {
                        burst = true;
                        // The shroom tile is removed first, and its position is still read from
                        // the tile object for the burst.
                        Singletons.area.removeTile(tile);
                        // Each shroom rolls its own damage, so a creature next to two shrooms is
                        // hit twice, with separate rolls.
                        int damage = Dice.roll("2D6") + power;
                        for (int j = tile.getY() - 1; j <= tile.getY() + 1; j++)
                        {
                            for (int i = tile.getX() - 1; i <= tile.getX() + 1; i++)
                            {
                                Creature dst = Singletons.area.getCreature(i, j);
                                // Unlike Shroom Grenade, this skips the caster. Poison follows
                                // only where damage got through, with power as its potency.
                                if (dst != null && dst != src && applySpellDamage(src, dst, FUNGAL_BURST, damage, POISON) > 0)
                                    applyPoisonEffect(src, dst, power);
                            }
                        }
                        ParticleEffects.showSpellEffect(FUNGAL_BURST, tile.getX(), tile.getY(), true);
                    }
                }
            }
            if (!burst)
                Localization.printSpellHasNoEffect(src, FUNGAL_BURST, x, y);
        }

        #endregion

        #region Bestial

        /// <summary>
        /// Frightens every enemy next to the caster.
        /// </summary>
        private static void handleSavageRoar(Creature src, int power, int result, bool printLog)
        {
            bool hit = false;
            // Takes the creatures within 1 of the caster, with the flags passed as they stand.
            // Only enemies that the AFRAID effect takes count as hit.
            List<Creature> creatures = Singletons.area.getCreaturesWithin(src.getX(), src.getY(), 1, true, false);
            if (creatures != null)
            {
                for (int i = 0; i < creatures.Count; i++)
                {
                    Creature dst = creatures[i];
                    if (dst != src && src.isEnemy(dst) && dst.getEffects().addStatusEffect(Effects.AFRAID, getEffectDuration(power, result), power, src.getID()))
                    {
                        Localization.printCreatureIsAffectedBy(src, dst, SAVAGE_ROAR);
                        hit = true;
                    }
                }
            }
            if (!hit)
                Localization.printSpellHasNoEffect(src, SAVAGE_ROAR);
            ParticleEffects.showSpellEffect(SAVAGE_ROAR, src.getX(), src.getY());
        }

        #endregion

        #region Arcane

        /// <summary>
        /// The arcane spells work through the amulet the caster wears.
        /// </summary>
        private static void handleArcaneSpell(Creature src, long spell, int x, int y)
        {
            // Each spell becomes one Amulets action, and that handler decides what the amulet does
            // with the target square.
            Amulet amulet = src.getEquippedItem(Equipment.AMULET) as Amulet;
            if (amulet == null)
            {
                Localization.printSpellHasNoEffect(src, spell, x, y);
                return;
            }

            switch (spell)
            {
            case ABJURATION:  Amulets.handleDivineShield(src, amulet); break;
            case CONJURATION: Amulets.handleConjureDaemon(src, amulet, x, y); break;
            case EVOCATION:   Amulets.handleElementalOrb(src, amulet, x, y); break;
            case ILLUSION:    Amulets.handleCloneCreature(src, amulet, x, y); break;
            case NECROMANCY:  Amulets.handleAnimateDead(src, amulet, x, y); break;
            case GEOMANCY:    Amulets.handleAlterTerrain(src, amulet, x, y); break;
            case WIZARDRY:    Amulets.handleArcaneMissile(src, amulet, x, y); break;
            }
        }

        #endregion

        #region Ritual Sacrifice

        /// <summary>
        /// The ritual needs an amulet of sacrifice. Unless only the amulet is asked about, the
        /// square must also be the centre of a ritual circle with a living creature on it.
        /// </summary>
        public static bool canCastRitualSacrifice(Creature src, int x, int y, bool amuletOnly)
        {
            if (src == null)
                return false;

            // The amulet must carry the SACRIFICE effect; any other amulet, or none, fails.
            Amulet amulet = src.getEquippedItem(Equipment.AMULET) as Amulet;
            if (amulet == null || amulet.getEffect() != Amulets.SACRIFICE)
                return false;

            // With amuletOnly the check stops after the amulet test, without looking at the
            // square.
            if (amuletOnly)
                return true;

            Creature dst = Singletons.area.getCreature(x, y);
            // The target must be a living creature other than the caster, standing at the centre
            // of a full ritual circle.
            return (dst != null && dst != src && !dst.isDead() && isRitualCircle(x, y));
        }

        /// <summary>
        /// True when all eight squares around the centre hold the decals a wand of rituals draws.
        /// </summary>
        private static bool isRitualCircle(int x, int y)
        {
            for (int j = y - 1; j <= y + 1; j++)
            {
                for (int i = x - 1; i <= x + 1; i++)
                {
                    // The centre square is skipped, and on the other eight any tile that is a
                    // Decal counts.
                    if ((i != x || j != y) && !(Singletons.area.getTile(i, j) is Decal))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sacrifices the creature in the middle of a ritual circle: it dies, and the caster gains
        /// its health and energy. A critical failure turns the ritual on the caster, who loses
        /// (power + 2)D6 health. Wands pass ignoreAmulet, as they need no amulet of sacrifice.
        /// </summary>
        public static void handleRitualSacrifice(Creature src, int power, int result, int x, int y, bool ignoreAmulet)
        {
            if (src == null)
                return;

            // A critical failure is checked before the target and the amulet, so it hurts the
            // caster even without a valid ritual. Example: power 1 rolls 3D6 against the caster.
            if (Dice.isCriticalFailure(result))
            {
                int damage = Dice.roll((power + 2) + "D6");
                src.adjustHealth(-damage, src.getID());
                if (src == Singletons.player && src.getHealth() <= 0)
                    Singletons.player.setCauseOfDeath(getDamageSpellCauseOfDeath(src, src, getDamageType(BLEED), getLowerCaseName(RITUAL_SACRIFICE)));
                Localization.printCreatureIsAffectedBy(src, src, RITUAL_SACRIFICE);
                ParticleEffects.showSpellEffect(RITUAL_SACRIFICE, src.getX(), src.getY());
                return;
            }

            Creature dst = Singletons.area.getCreature(x, y);
            // Wands skip the amulet but still need the same target and circle. If ready is false,
            // the || stops before dst is used, so a null dst is never read.
            bool ready = (ignoreAmulet ? (dst != null && dst != src && !dst.isDead() && isRitualCircle(x, y)) : canCastRitualSacrifice(src, x, y, false));
            if (!ready || dst.isImmuneToInstantDeath())
            {
                Localization.printSpellHasNoEffect(src, RITUAL_SACRIFICE, x, y);
                return;
            }

            // Health is read before the kill, because the caster gains that amount. Example: a
            // victim at 14 health gives the caster 14 health and 14 energy.
            int health = dst.getHealth();
            if (dst == Singletons.player)
                Singletons.player.setCauseOfDeath(getInstantDeathCauseOfDeath(src, dst, getLowerCaseName(RITUAL_SACRIFICE)));
            dst.killInstantly(src.getID());
            src.adjustHealth(health, null);
            src.adjustEnergy(health);
            Localization.printCreatureHasGainedEffect(src, src, RITUAL_SACRIFICE);
            ParticleEffects.showSpellEffect(RITUAL_SACRIFICE, x, y);
        }

        #endregion
    }
}
