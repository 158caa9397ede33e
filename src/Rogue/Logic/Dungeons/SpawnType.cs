/*
 * Names three spawn kinds, First to Third, numbered 0 to 2.
 */
namespace Rogue.Logic.Dungeons
{
    public enum SpawnType
    {
        First  = 0,
        Second = 1,
        Third  = 2
    }
}
