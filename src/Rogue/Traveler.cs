/*
 * Numbers fourteen travelers 0 to 13 in blank-line groups of six, six and two; Entries is 14, the
 * count.
 */
namespace Rogue
{
    public enum Traveler
    {
        Bear = 0,
        Drake = 1,
        Floater = 2,
        Glutopod = 3,
        Infernal = 4,
        Mamalob = 5,

        Wraith = 6,
        Banshee = 7,
        AirElemental = 8,
        EarthElemental = 9,
        FireElemental = 10,
        WaterElemental = 11,

        Troll = 12,
        Demonrat = 13,
        Entries = 14
    }
}
