/*
 * Names shirt colours 0 to 7; Entries takes the next value, 8, the colour count.
 */
namespace Rogue.Logic.Creatures
{
    public enum ShirtColor
    {
        Black  = 0,
        Red    = 1,
        Green  = 2,
        Blue   = 3,
        Orange = 4,
        Yellow = 5,
        Pink   = 6,
        White  = 7,
        Entries
    }
}
