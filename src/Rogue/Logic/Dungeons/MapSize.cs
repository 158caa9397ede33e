/*
 * Names map sizes 0 to 3, with Random as the extra value 4.
 */
namespace Rogue.Logic.Dungeons
{
    public enum MapSize
    {
        Small = 0,
        Wide = 1,
        Tall = 2,
        Large = 3,
        Random = 4
    }
}
