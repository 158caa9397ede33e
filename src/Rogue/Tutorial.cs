/*
 * Numbers tutorial steps 0 to 27 without gaps, with UNDEFINED at -1 outside that range.
 */
namespace Rogue
{
    public enum Tutorial
    {
        UNDEFINED = -1,
        /// <summary>
        /// The two INTRODUCTION steps and the two TALENT_GAIN steps sit at consecutive values, 0
        /// and 1, and 16 and 17.
        /// </summary>
        INTRODUCTION_1 = 0,
        INTRODUCTION_2 = 1,
        MOVE_BUTTONS   = 2,
        BASIC_ATTACK   = 3,
        USE_BUTTON     = 4,
        LOOT_BUTTON    = 5,
        REST_BUTTON    = 6,
        SATIATED_REST  = 7,
        EQUIP_BUTTON   = 8,
        OFFHAND_EQUIP  = 9,
        MOUSE_EQUIP    = 10,
        DROP_BUTTON    = 11,
        THROW_BUTTON   = 12,
        ATTACK_BUTTON  = 13,
        REARM_BUTTON   = 14,
        USE_ENTRANCES  = 15,
        TALENT_GAIN_1  = 16,
        TALENT_GAIN_2  = 17,
        USE_TALENTS    = 18,
        CAST_SPELLS    = 19,
        BIND_HOTKEYS   = 20,
        ORDER_BUTTON   = 21,
        TRAVEL_BUTTON  = 22,
        SEARCH_BUTTON  = 23,
        JUMP_BUTTON    = 24,
        LOOK_BUTTON    = 25,
        SORT_BUTTON    = 26,
        GAIN_HERITAGE  = 27
    }

}
