/*
 * Names tile kinds 0 to 19 in alphabetical order, apart from MapTile's numbering; Door here is 4
 * while MapTile.DOOR is 53.
 */
namespace Rogue.Logic.Dungeons
{
    public enum TileType
    {
        Blood    = 0,
        Boulder  = 1,
        Bridge   = 2,
        Decal    = 3,
        Door     = 4,
        Entrance = 5,
        Extra    = 6,
        Gate     = 7,
        Grave    = 8,
        Lamp     = 9,
        Lever    = 10,
        Pillar   = 11,
        Shroom   = 12,
        Sign     = 13,
        Spawner  = 14,
        Storage  = 15,
        Torch    = 16,
        Trainer  = 17,
        Trap     = 18,
        Trigger  = 19
    }
}
