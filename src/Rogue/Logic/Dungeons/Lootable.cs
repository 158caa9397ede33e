/*
 * Exposes a lootable Item, its count, and a removeTileAfterLooting flag.
 */
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
    public interface Lootable
    {
        Item getLootableItem();
        int getLootableItemCount();
        bool removeTileAfterLooting();
    }
}
