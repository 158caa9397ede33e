/*
 * Exposes held items as a count and a list, with removeItem returning a bool.
 */
using Rogue.Logic.Items;
using System.Collections.Generic;

namespace Rogue.Logic.Dungeons
{
    public interface Browsable
    {
        int getItemCount();
        List<Item> getItems();
        bool removeItem(Item item);
    }
}
