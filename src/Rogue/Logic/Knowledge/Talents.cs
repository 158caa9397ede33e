/*
 * Defines talents as single-bit flags and stores a set of known talents in a BitStorage.
 * initStaticData builds a localized table where index i belongs to the flag with bit i. The static
 * name and description getters index that table through BitDefines.getBit, so initStaticData must
 * run before any of them. getUseRadius turns a creature's stats and held items into the reach of
 * one talent, where zero means the talent cannot be used now.
 */
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Logic.Knowledge
{
    public class Talents:BitStorage
    {
        /// <summary>
        /// Bits 0 to 27 follow the order of entries in initStaticData, so adding a talent means
        /// keeping both in step.
        /// </summary>
        public const long AIMED_SHOT = 1L;
        public const long MULTI_SHOT = 2L;
        public const long QUICK_SHOT = 4L;
        public const long STEADY_SHOT = 8L;
        public const long BLADE_FLURRY = 16L;
        public const long DEADLY_THROW = 32L;
        public const long HEROIC_CHARGE = 64L;
        public const long CRUSHING_BLOW = 128L;
        public const long KILLING_BLOW = 256L;
        public const long SWEEPING_BLOW = 512L;
        public const long SHIELD_BASH = 1024L;
        public const long SILENT_MOVE = 2048L;
        public const long LITERACY_COMMON = 4096L;
        public const long LITERACY_CELESTIAL = 8192L;
        public const long LITERACY_DRACONIC = 16384L;
        public const long LITERACY_INFERNAL = 32768L;
        public const long FOCUSED_CAST = 65536L;
        public const long SILENT_CAST = 131072L;
        public const long DARK_VISION = 262144L;
        public const long DUAL_WIELD = 524288L;
        public const long KEEN_EYE = 1048576L;
        public const long SIXTH_SENSE = 2097152L;
        public const long STRONG_WILL = 4194304L;
        public const long TRAP_MASTER = 8388608L;
        public const long SHAPESHIFT_WOLF = 16777216L;
        public const long SHAPESHIFT_BEAR = 33554432L;
        public const long BESTIAL_WRATH = 67108864L;
        public const long SLOW_AND_STEADY = 134217728L;
        /// <summary>
        /// These two flags have no entry in the table, and neither mask includes them.
        /// </summary>
        public const long EXTRA_MULTI_SHOT = 2305843009213693952L;
        public const long SEVENTH_TALENT = 4611686018427387904L;
        /// <summary>
        /// Covers bits 0 to 11 plus 24 and 25, which are Aimed Shot through Silent Move and both
        /// shapeshifts.
        /// </summary>
        public const long ACTIVE_MASK = 50335743L;
        /// <summary>
        /// Covers bits 12 to 23 plus 26 and 27. Together with ACTIVE_MASK it splits bits 0 to 27
        /// with no overlap.
        /// </summary>
        public const long PASSIVE_MASK = 218099712L;
        /// <summary>
        /// Stays zero until initStaticData sets it to the table length, which is 28.
        /// </summary>
        public static int ENTRIES;
        private static TalentData[] DATA;

        /// <summary>
        /// Must be called before any lookup, since DATA stays null until then. Each entry reads
        /// Localization when it is built, so names reflect the strings available at the time of
        /// this call.
        /// </summary>
        public static void initStaticData()
        {
            ENTRIES = (DATA = new TalentData[]
            {
                new TalentData("Aimed Shot"),//0
                new TalentData("Multi Shot"),//1
                new TalentData("Quick Shot"),//2
                new TalentData("Steady Shot"),//3
                new TalentData("Blade Flurry"),//4
                new TalentData("Deadly Throw"),//5
                new TalentData("Heroic Charge"),//6
                new TalentData("Crushing Blow"),//7
                new TalentData("Killing Blow"),//8
                new TalentData("Sweeping Blow"),//9
                new TalentData("Shield Bash"),//10
                new TalentData("Silent Move"),//11
                new TalentData("Literacy: Common"),//12
                new TalentData("Literacy: Celestial"),//13
                new TalentData("Literacy: Draconic"),//14
                new TalentData("Literacy: Infernal"),//15
                new TalentData("Focused Cast"),//16
                new TalentData("Silent Cast"),//17
                new TalentData("Dark Vision"),//18
                new TalentData("Dual Wield"),//19
                new TalentData("Keen Eye"),//20
                new TalentData("Sixth Sense"),//21
                new TalentData("Strong Will"),//22
                new TalentData("Trap Master"),//23
                new TalentData("Shapeshift: Wolf"),//24
                new TalentData("Shapeshift: Bear"),//25
                new TalentData("Bestial Wrath"),//26
                new TalentData("Slow and Steady")//27
            }).Length;
        }

        /// <summary>
        /// Expects one flag and returns the internal name, or null when the index from getBit falls
        /// outside 0 to ENTRIES-1.
        /// </summary>
        public static string getName(long talent)
        {
            var bit = BitDefines.getBit(talent);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].name;
            }
            return null;
        }

        public static string getLocalizedName(long talent)
        {
            var bit = BitDefines.getBit(talent);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].localized;
            }
            return null;
        }

        /// <summary>
        /// Returns the name with its first character kept as localized and the rest lowercased.
        /// </summary>
        public static string getUpperCaseName(long talent)
        {
            var bit = BitDefines.getBit(talent);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].uppercase;
            }
            return null;
        }

        public static string getLowerCaseName(long talent)
        {
            var bit = BitDefines.getBit(talent);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].lowercase;
            }
            return null;
        }

        public static string getDesc(long talent)
        {
            var bit = BitDefines.getBit(talent);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].desc;
            }
            return null;
        }

        /// <summary>
        /// Also works on combined values: it returns true if any bit of talent is an active one.
        /// Passing 0 or EXTRA_MULTI_SHOT gives false.
        /// </summary>
        public static bool isActiveTalent(long talent)
        {
            return (talent & ACTIVE_MASK) > 0L;
        }

        public static bool isPassiveTalent(long talent)
        {
            return (talent & PASSIVE_MASK) > 0L;
        }

        /// <summary>
        /// Returns the talent's current reach for this creature: 8 for the shot talents, 5 for
        /// Deadly Throw, 3 for Heroic Charge, 1 for melee talents, and 0 when a stat or equipment
        /// requirement fails. Only exact single flags match a case, so combined values fall to the
        /// default and give 0.
        /// </summary>
        public static int getUseRadius(Creature creature, long talent)
        {
            // A negative value has bit 63 set and matches no talent.
            if (creature == null || talent < 0L)
            {
                return 0;
            }
            var mainHandItem = creature.getMainHandItem();
            var offhandItem = creature.getOffhandItem();
            switch (talent)
            {
                case AIMED_SHOT:
                    // Needs positive agility and an attack radius of exactly 8, which is the reach
                    // these shot talents then report.
                    if (creature.getAgilityModifier() > 0 && creature.getAttackRadius() == 8)
                    {
                        return 8;
                    }
                    return 0;
                case MULTI_SHOT:
                    // Same as Aimed Shot, except the main-hand weapon must also not be slow.
                    if (creature.getAgilityModifier() > 0 && creature.getAttackRadius() == 8 && !((Weapon)creature.getMainHandItem()).isSlow())
                    {
                        return 8;
                    }
                    return 0;
                case QUICK_SHOT:
                    if (creature.getAttackRadius() == 8 && !((Weapon)creature.getMainHandItem()).isSlow())
                    {
                        return 8;
                    }
                    return 0;
                case STEADY_SHOT:
                    if (creature.getAttackRadius() == 8)
                    {
                        return 8;
                    }
                    return 0;
                case DEADLY_THROW:
                    // Either positive agility or positive strength is enough.
                    if (creature.getAgilityModifier() > 0 || creature.getStrengthModifier() > 0)
                    {
                        return 5;
                    }
                    return 0;
                case BLADE_FLURRY:
                    if (creature.getAgilityModifier() <= 0)
                    {
                        return 0;
                    }
                    // Once THE_PANDAMONIUM is completed, the player may also flurry with either
                    // hand empty, for example an unarmed main hand and a small offhand weapon.
                    if (creature == Singletons.player && Achievements.isCompleted(Heritage.THE_PANDAMONIUM, false) && (mainHandItem == null || mainHandItem is Weapon && ((Weapon)mainHandItem).isSmall()) && (offhandItem == null || offhandItem is Weapon && ((Weapon)offhandItem).isSmall()))
                    {
                        return 1;
                    }
                    // Otherwise the creature needs two small weapons, or a medium main-hand weapon
                    // with an empty offhand. Because && binds tighter than ||, these are the two
                    // alternatives.
                    return mainHandItem is Weapon && ((Weapon)mainHandItem).isSmall() && offhandItem is Weapon && ((Weapon)offhandItem).isSmall() || mainHandItem is Weapon && ((Weapon)mainHandItem).isMedium() && offhandItem == null ? 1 : 0;
                case CRUSHING_BLOW:
                case KILLING_BLOW:
                case SWEEPING_BLOW:
                    // Shared by the three blow talents. They need positive strength plus a medium
                    // or large main-hand weapon, or an empty main hand for the player with the
                    // achievement.
                    if (creature.getStrengthModifier() > 0)
                    {
                        if (mainHandItem == null && creature == Singletons.player && Achievements.isCompleted(Heritage.THE_PANDAMONIUM, false))
                        {
                            return 1;
                        }
                        if (mainHandItem is Weapon)
                        {
                            var weapon = (Weapon)mainHandItem;
                            if (weapon.isMedium() || weapon.isLarge())
                            {
                                return 1;
                            }
                        }
                    }
                    return 0;
                case SHIELD_BASH:
                    // The achievement lets the player bash with an empty offhand, whatever the
                    // main hand holds.
                    if (offhandItem == null && creature == Singletons.player && Achievements.isCompleted(Heritage.THE_PANDAMONIUM, false))
                    {
                        return 1;
                    }
                    // Otherwise a weapon in the main hand and a shield in the offhand are both
                    // required.
                    if (mainHandItem is Weapon && offhandItem is Shield)
                    {
                        return 1;
                    }
                    return 0;
                case HEROIC_CHARGE:
                    // No stat or equipment requirement applies.
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Matches the internal, unlocalized names with the culture-sensitive string.CompareTo and
        /// returns BitDefines.BITSL at the matching index. A null or unknown name gives 0.
        /// </summary>
        public static long getTalentByName(string name)
        {
            if (name != null)
            {
                for (int i = 0; i < DATA.Length; i++)
                {
                    if(DATA[i].name.CompareTo(name)==0)
                    {
                        return BitDefines.BITSL[i];
                    }
                }
            }
            return 0L;
        }

        public Talents()
        {
        }

        /// <summary>
        /// Starts from a value of known talents, such as several flags ORed together.
        /// </summary>
        public Talents(long known):base(known)
        {
        }

        public Talents(Talents talents):base(talents)
        {
        }

        /// <summary>
        /// Returns ENTRIES, which is 0 until initStaticData has run.
        /// </summary>
        public override int getEntries()
        {
            return ENTRIES;
        }

        /// <summary>
        /// True when the stored value holds at least one talent from ACTIVE_MASK.
        /// </summary>
        public bool isActiveTalentsKnown()
        {
            return (this.getValue() & ACTIVE_MASK) > 0L;
        }

        public bool isPassiveTalentsKnown()
        {
            return (this.getValue() & PASSIVE_MASK) > 0L;
        }
    }
}
