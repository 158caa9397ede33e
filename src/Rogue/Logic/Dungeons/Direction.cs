/*
 * Names the four directions, North 0, South 1, East 2, West 3.
 */
namespace Rogue.Logic.Dungeons
{
    public enum Direction
    {
        North = 0,
        South = 1,
        East  = 2,
        West  = 3
    }
}
