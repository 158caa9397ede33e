/*
 * Numbers eleven equipment slots from 0 to 10; Undefined comes last at 11 rather than at zero.
 */
namespace Rogue.Logic
{
    public enum EquipmentSlot
    {
        MainHand  = 0,
        Offhand   = 1,
        Helmet    = 2,
        Armour    = 3,
        Amulet    = 4,
        Ring_1    = 5,
        Ring_2    = 6,
        Spaulders = 7,
        Vambraces = 8,
        Gloves    = 9,
        Boots     = 10,
        Undefined = 11,
    }
}
