/*
 * Names chasm contents: None as zero, then Lava and Water.
 */
namespace Rogue.Logic.Dungeons
{
    public enum ChasmType
    {
        None = 0,
        Lava = 1,
        Water = 2,
    }
}
