/*
 * Names hair colours 0 to 7; Entries takes 8, the number of colours.
 */
namespace Rogue.Logic.Creatures
{
    public enum HairColor
    {
        Black = 0,
        Grey = 1,
        White = 2,
        Light = 3,
        Dark = 4,
        Ginger = 5,
        Copper = 6,
        Blonde = 7,
        Entries
    }
}
