/*
 * Names two genders with implicit values, Male as 0 and Female as 1.
 */
namespace Rogue.Logic.Creatures
{
    public enum Gender
    {
        Male,
        Female
    }
}
