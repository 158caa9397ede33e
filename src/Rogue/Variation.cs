/*
 * Names three variations, Default as zero, then Blasted and Enlarged.
 */
namespace Rogue
{
    public enum Variation
    {
        Default  = 0,
        Blasted  = 1,
        Enlarged = 2
    }
}
