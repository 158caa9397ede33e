/*
 * Names four short and four long hair styles, 0 to 7; Entries takes 8.
 */
namespace Rogue.Logic.Creatures
{
    public enum HairStyle
    {
        Short1 = 0,
        Short2 = 1,
        Short3 = 2,
        Short4 = 3,
        Long1 = 4,
        Long2 = 5,
        Long3 = 6,
        Long4 = 7,
        Entries
    }
}
