/*
 * Declares consume, applied to a Creature and returning a bool.
 */
using Rogue.Logic.Creatures;

namespace Rogue.Logic.Items
{
    public interface Consumable
    {
        bool consume(Creature creature);
    }
}
