/*
 * Lists cursor kinds numbered 0 to 11, and Equalizer takes the next implicit value, 12.
 */
namespace Rogue.Gfx.Anims
{
    public enum CursorType
    {
        Undefined = 0,
        Attack = 1,
        Charge = 2,
        Shoot = 3,
        Throw = 4,
        Cast = 5,
        Look = 6,
        Focus = 7,
        Amulet = 8,
        Scroll = 9,
        Wand = 10,
        Rune = 11,
        Equalizer
    }
}
