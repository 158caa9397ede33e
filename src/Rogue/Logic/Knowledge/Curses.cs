/*
 * Gives each of ten curses a single-bit flag and keeps a static table of their names, which is
 * looked up by the flag's bit index. initStaticData fills that table and ENTRIES, and must run
 * before any name getter, since the getters read DATA.Length. Instances are BitStorage values
 * built empty, from a bit mask or by copying another Curses, with their size taken from
 * getEntries.
 */
using Jaldalin.Utils;

namespace Rogue.Logic.Knowledge {
public class Curses : BitStorage {
    // Curses
    public const long CURSE_OF_AGONY	= 1L <<  0;
    public const long CURSE_OF_ENVY	= 1L <<  1;
    public const long CURSE_OF_GLUTTONY	= 1L <<  2;
    public const long CURSE_OF_GREED	= 1L <<  3;
    public const long CURSE_OF_HUNGER	= 1L <<  4;
    public const long CURSE_OF_LUST	= 1L <<  5;
    public const long CURSE_OF_PRIDE	= 1L <<  6;
    public const long CURSE_OF_SLOTH	= 1L <<  7;
    public const long CURSE_OF_THIRST	= 1L <<  8;
    public const long CURSE_OF_WRATH	= 1L <<  9;

    // Names
    public static int ENTRIES;
    /// <summary>
    /// Indexed by bit position, so the order of entries must match the shift amounts of the
    /// constants above; reordering either side gives flags the wrong names.
    /// </summary>
    private static EffectData[] DATA;

    public static void initStaticData() {
        EffectData[] data = new[] {
            new EffectData("Curse of Agony"	, StrCat.CurseNames),
            new EffectData("Curse of Envy"	, StrCat.CurseNames),
            new EffectData("Curse of Gluttony"	, StrCat.CurseNames),
            new EffectData("Curse of Greed"	, StrCat.CurseNames),
            new EffectData("Curse of Hunger"	, StrCat.CurseNames),
            new EffectData("Curse of Lust"	, StrCat.CurseNames),
            new EffectData("Curse of Pride"	, StrCat.CurseNames),
            new EffectData("Curse of Sloth"	, StrCat.CurseNames),
            new EffectData("Curse of Thirst"	, StrCat.CurseNames),
            new EffectData("Curse of Wrath"	, StrCat.CurseNames),
        };
        DATA = data;
        ENTRIES = data.Length;
    }

    // Methods
    public static string getName(long curse) {
        // Example: CURSE_OF_PRIDE is 1L << 6, so i should be 6 and the lookup returns the "Curse
        // of Pride" entry.
        int i = BitDefines.getBit(curse);
        // An index outside the table, including a negative one, gives null instead of an
        // exception.
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].name;
    }

    public static string getLocalizedName(long curse) {
        int i = BitDefines.getBit(curse);
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].localized;
    }

    public static string getUpperCaseName(long curse) {
        int i = BitDefines.getBit(curse);
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].uppercase;
    }

    public static string getLowerCaseName(long curse) {
        int i = BitDefines.getBit(curse);
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].lowercase;
    }

    public Curses() {
    }

    public Curses(long known) : base(known) {
    }

    public Curses(Curses curses) : base(curses) {
    }

    /// <summary>
    /// Ten once initStaticData has run; before that the static int still holds its default of zero.
    /// </summary>
    public override int getEntries() {
        return ENTRIES;
    }
}
}
