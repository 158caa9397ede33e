/*
 * Names two cast modifiers, Stamina as 0 and Charisma as 1.
 */
namespace Rogue.Logic.Knowledge
{
    public enum CastModifier
    {
        Stamina  = 0,
        Charisma = 1
    }
}
