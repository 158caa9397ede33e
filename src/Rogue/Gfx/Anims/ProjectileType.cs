/*
 * Names projectile kinds from 1 to 6, keeping zero for Undefined.
 */
namespace Rogue.Gfx.Anims
{
    public enum ProjectileType
    {
        Undefined = 0,
        Spell = 1,
        Amulet = 2,
        Scroll = 3,
        Wand = 4,
        Arrow = 5,
        Item = 6,
    }
}
