/*
 * Names cloak colours 0 to 6; Entries gets 7, the colour count.
 */
namespace Rogue.Logic.Creatures
{
    public enum CloakColor
    {
        Brown = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Purple = 4,
        Black = 5,
        White = 6,
        Entries
    }
}
