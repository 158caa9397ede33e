/*
 * Declares stack compatibility with another Stackable, item count, stack size and image count.
 */
namespace Rogue.Logic.Items
{
    public interface Stackable
    {
        bool stacksWith(Stackable item);
        int getItemCount();
        int getStackSize();
        int getImageCount(bool world);
        void setItemCount(int itemCount);
    }
}
