/*
 * Names cloak styles 0 to 5; Entries gets 6, the number of styles before it.
 */
namespace Rogue.Logic.Creatures
{
    public enum CloakStyle
    {
        None = 0,
        Back = 1,
        Left = 2,
        Right = 3,
        LeftBack = 4,
        RightBack = 5,
        Entries
    }   
}
