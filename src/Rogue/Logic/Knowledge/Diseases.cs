/*
 * Gives each of nine diseases a single-bit flag and keeps a static table of their names, which is
 * looked up by the flag's bit index. initStaticData sets DATA and ENTRIES and has to run before
 * any getter, since each getter reads DATA.Length. Instances are BitStorage values built empty,
 * from a bit mask or by copying another Diseases, with their size taken from getEntries.
 */
using Jaldalin.Utils;

namespace Rogue.Logic.Knowledge {
public class Diseases : BitStorage {
    // Diseases
    public const long ACHING_MUSCLE = 1L << 0;
    public const long BLOODY_FLUX = 1L << 1;
    public const long BONE_PLAGUE = 1L << 2;
    public const long BURNING_LUNG = 1L << 3;
    public const long DUNGEON_FEVER = 1L << 4;
    public const long ITCHING_GROIN = 1L << 5;
    public const long PUTRID_BREATH = 1L << 6;
    public const long SWOLLEN_JOINT = 1L << 7;
    public const long ROTTING_FLESH = 1L << 8;

    // Names
    public static int ENTRIES;
    /// <summary>
    /// Array position equals bit shift, so ROTTING_FLESH at 1L &lt;&lt; 8 must stay the ninth
    /// entry, "Rotting Flesh"; adding a disease means adding a constant and an entry at the same
    /// position.
    /// </summary>
    private static EffectData[] DATA;

    public static void initStaticData() {
        EffectData[] data = new[] {
            new EffectData("Aching Muscle"	, StrCat.DiseaseNames),
            new EffectData("Bloody Flux"	, StrCat.DiseaseNames),
            new EffectData("Bone Plague"	, StrCat.DiseaseNames),
            new EffectData("Burning Lung"	, StrCat.DiseaseNames),
            new EffectData("Dungeon Fever"	, StrCat.DiseaseNames),
            new EffectData("Itching Groin"	, StrCat.DiseaseNames),
            new EffectData("Putrid Breath"	, StrCat.DiseaseNames),
            new EffectData("Swollen Joint"	, StrCat.DiseaseNames),
            new EffectData("Rotting Flesh"	, StrCat.DiseaseNames),
        };
        DATA = data;
        ENTRIES = data.Length;
    }

    // Methods
    public static string getName(long disease) {
        int i = BitDefines.getBit(disease);
        // Indices that getBit reports below zero or at nine and above return null, not a name.
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].name;
    }

    public static string getLocalizedName(long disease) {
        int i = BitDefines.getBit(disease);
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].localized;
    }

    public static string getUpperCaseName(long disease) {
        int i = BitDefines.getBit(disease);
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].uppercase;
    }

    public static string getLowerCaseName(long disease) {
        int i = BitDefines.getBit(disease);
        if (i < 0 || i >= DATA.Length)
            return null;
        return DATA[i].lowercase;
    }

    public Diseases() {
    }

    public Diseases(long known) : base(known) {
    }

    public Diseases(Diseases diseases) : base(diseases) {
    }

    /// <summary>
    /// Nine after initStaticData, and zero if it has not yet run.
    /// </summary>
    public override int getEntries() {
        return ENTRIES;
    }
}
}
