/*
 * Reports whether an item is cookable and which Item it cooks into.
 */
namespace Rogue.Logic.Items
{
    public interface Cookable
    {
        bool isCookable();
        Item getCookedItem();
    }
}
