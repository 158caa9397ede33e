/*
 * Numbers every map tile kind from 0 to 75 without gaps: WALL and FLOOR first, then fifty D
 * entries, then the feature tiles from CHASM to CREATURE.
 */
namespace Rogue.Logic.Dungeons
{
    public enum MapTile
    {
        WALL = 0,
        FLOOR = 1,

        /// <summary>
        /// D00 through D49 run from 2 to 51 in blank-line groups of five, so each Dnn equals nn
        /// plus 2; D17, for example, is 19.
        /// </summary>
        D00 = 2,
        D01 = 3,
        D02 = 4,
        D03 = 5,
        D04 = 6,
        
        D05 = 7,
        D06 = 8,
        D07 = 9,
        D08 = 10,
        D09 = 11,
        
        D10 = 12,
        D11 = 13,
        D12 = 14,
        D13 = 15,
        D14 = 16,
        
        D15 = 17,
        D16 = 18,
        D17 = 19,
        D18 = 20,
        D19 = 21,
        
        D20 = 22,
        D21 = 23,
        D22 = 24,
        D23 = 25,
        D24 = 26,
        
        D25 = 27,
        D26 = 28,
        D27 = 29,
        D28 = 30,
        D29 = 31,
        
        D30 = 32,
        D31 = 33,
        D32 = 34,
        D33 = 35,
        D34 = 36,
        
        D35 = 37,
        D36 = 38,
        D37 = 39,
        D38 = 40,
        D39 = 41,
        
        D40 = 42,
        D41 = 43,
        D42 = 44,
        D43 = 45,
        D44 = 46,
        
        D45 = 47,
        D46 = 48,
        D47 = 49,
        D48 = 50,
        D49 = 51,

        /// <summary>
        /// CHASM follows D49 at 52, and the remaining kinds count up by one to CREATURE at 75;
        /// every value is explicit, so a new member needs its own number.
        /// </summary>
        CHASM  = 52,
        DOOR   = 53,
        EXIT_UP = 54,
        EXIT_DN = 55,
        TRAP    = 56,
        SIGN    = 57,
        GATE    = 58,
        LEVER   = 59,
        TORCH   = 60,
        GRAVE   = 61,
        BLOOD   = 62,
        DECAL   = 63,
        PILLAR  = 64,
        BRIDGE  = 65,
        SHROOM  = 66,
        BOULDER = 67,
        TRAINER = 68,
        SPAWNER = 69,
        STORAGE = 70,
        TRIGGER = 71,
        ALARMER = 72,
        CRUSHER = 73,
        CLOSER  = 74,
        CREATURE = 75
    }
}
