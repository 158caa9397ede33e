/*
 * Names map types 0 to 5, with Random as the extra value 6.
 */
namespace Rogue.Logic.Dungeons
{
    public enum MapType
    {
        CellMap = 0,
        Cavern  = 1,
        Mine    = 2,
        Maze    = 3,
        Vendor  = 4,
        Custom  = 5,
        Random  = 6,
    }
}
