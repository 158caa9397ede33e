/*
 * Names creature kinds numbered 0 to 11 without gaps, with Player last at 11.
 */
namespace Rogue.Logic.Creatures
{
    public enum CreatureType
    {
        Beast = 0,
        Human = 1,
        Orc = 2,
        Daemon = 3,
        Undead = 4,
        Verman = 5,
        Elemental = 6,
        Monster = 7,
        Boss = 8,
        King = 9,
        Illusion = 10,
        Player = 11
    }
}
