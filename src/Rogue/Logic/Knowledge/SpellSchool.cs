/*
 * Numbers six spell schools 0 to 5; Undefined is -1 and Entries is 6, the school count.
 */
namespace Rogue.Logic.Knowledge
{
    public enum SpellSchool
    {
        Undefined = -1,
        Celestial = 0,
        Draconic  = 1,
        Infernal  = 2,
        Arcane    = 3,
        Bestial   = 4,
        Abyssal   = 5,
        Entries   = 6
    }
}
