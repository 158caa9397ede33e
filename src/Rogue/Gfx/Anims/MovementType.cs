/*
 * Names movement kinds, with Undefined as zero and Jump as four.
 */
namespace Rogue.Gfx.Anims
{
    public enum MovementType
    {
        Undefined = 0,
        Move = 1,
        Attack = 2,
        Charge = 3,
        Jump = 4
    }
}
