/*
 * Numbers string categories from 0 to 123 without gaps, grouped by blank lines into general
 * interface text, quests, action logs, effects, talents, spells, enchants, items, creatures,
 * tiles, death and naming text, tutorials, challenges, and per-window or per-screen strings.
 */
namespace Rogue
{
    public enum StrCat
    {
        Grammar         = 0,
        Labels          = 1,
        Buttons         = 2,
        KeyNames        = 3,
        KeyDescs        = 4,
        Tooltips        = 5,

        GUITown         = 6,
        GUIDesc         = 7,
        GUILogs         = 8,
        GUIPops         = 9,

        Quests          = 10,
        Encounters      = 11,
        Travelers       = 12,

        /// <summary>
        /// LootTips through CombatTexts, 13 to 24, hold one log category per action, such as look,
        /// jump, attack, cast and rest.
        /// </summary>
        LootTips        = 13,
        LookLogs        = 14,
        FocusLogs       = 15,
        JumpLogs        = 16,
        AttackLogs      = 17,
        CastLogs        = 18,
        SearchLogs      = 19,
        MoveLogs        = 20,
        RestLogs        = 21,
        UseLogs         = 22,
        ActionLogs      = 23,
        CombatTexts     = 24,

        Abilities       = 25,
        Resistances     = 26,
        CurseNames      = 27,
        PoisonNames     = 28,
        DiseaseNames    = 29,
        EffectNames     = 30,
        EffectFeels     = 31,
        EffectSeems     = 32,
        EffectLogs      = 33,

        TalentNames     = 34,
        TalentDescs     = 35,

        SpellNames      = 36,
        SpellDescs      = 37,
        SpellLogs       = 38,

        EnchantNames    = 39,
        EnchantEffects  = 40,
        EnchantPrefixes = 41,
        EnchantSuffixes = 42,

        /// <summary>
        /// ItemNames, ItemLogs and ItemSets cover items in general and come before the per-type
        /// groups.
        /// </summary>
        ItemNames       = 43,
        ItemLogs        = 44,
        ItemSets        = 45,

        /// <summary>
        /// From AddonNames at 46 to WeaponDescs at 85, each item type gets a Names and Descs pair
        /// in alphabetical order by type, with Stacks for arrows and coins, Logs for food, potions,
        /// scrolls, tomes and wands, and Effects for charms.
        /// </summary>
        AddonNames      = 46,
        AddonDescs      = 47,
        AmuletNames     = 48,
        AmuletDescs     = 49,
        ArmourNames     = 50,
        ArmourDescs     = 51,
        ArrowNames      = 52,
        ArrowStacks     = 53,
        ArrowDescs      = 54,
        CharmNames      = 55,
        CharmDescs      = 56,
        CharmEffects    = 57,
        CoinNames       = 58,
        CoinStacks      = 59,
        CoinDescs       = 60,
        FoodNames       = 61,
        FoodDescs       = 62,
        FoodLogs        = 63,
        PotionNames     = 64,
        PotionDescs     = 65,
        PotionLogs      = 66,
        RingNames       = 67,
        RingDescs       = 68,
        RuneNames       = 69,
        RuneDescs       = 70,
        ScrollNames     = 71,
        ScrollDescs     = 72,
        ScrollLogs      = 73,
        ShieldNames     = 74,
        ShieldDescs     = 75,
        TomeNames       = 76,
        TomeDescs       = 77,
        TomeLogs        = 78,
        ToolNames       = 79,
        ToolDescs       = 80,
        WandNames       = 81,
        WandDescs       = 82,
        WandLogs        = 83,
        WeaponNames     = 84,
        WeaponDescs     = 85,
        /// <summary>
        /// LegendaryNames and LegendaryDescs, 86 and 87, follow the item types rather than sitting
        /// among them alphabetically.
        /// </summary>
        LegendaryNames  = 86,
        LegendaryDescs  = 87,

        CreatureNames   = 88,
        CreatureLogs    = 89,

        TileNames       = 90,
        TileLogs        = 91,

        RIPTitles       = 92,
        MaleNames       = 93,
        FemaleNames     = 94,
        CauseOfDeath    = 95,
        DamageTypes     = 96,
        Achievements    = 97,

        TutorialNames   = 98,
        TutorialDescs   = 99,
        HeritageNames   = 100,
        HeritageDescs   = 101,

        ChallengeNames  = 102,
        ChallengeDescs  = 103,
        ChallengeTitles = 104,

        /// <summary>
        /// GameLogic through SignTexts, 105 to 123, name categories by window, screen, animation or
        /// other string source.
        /// </summary>
        GameLogic       = 105,
        GameScreen      = 106,
        LootWindow      = 107,
        EnchantWindow   = 108,
        InventoryWindow = 109,
        SpellbookWindow = 110,
        AbilityGainWindow = 111,
        TalentGainWindow  = 112,
        DialogueWindow    = 113,
        StatusBarAnim   = 114,
        ConsoleAnim     = 115,
        CursorAnim      = 116,
        EffectAnim      = 117,
        DeathScreen     = 118,
        HeroScreen      = 119,
        ErrorStrings    = 120,
        ChatStrings     = 121,
        RogueTips       = 122,
        /// <summary>
        /// SignTexts is the highest value at 123; every value is explicit, so a category appended
        /// after it needs 124 to keep the sequence without gaps.
        /// </summary>
        SignTexts       = 123
    }
}
