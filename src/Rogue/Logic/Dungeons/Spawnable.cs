/*
 * Supplies a Creature to spawn, a spawnAlways flag, and tile-entry and end-of-turn hooks.
 */
using Rogue.Logic.Creatures;

namespace Rogue.Logic.Dungeons
{
    public interface Spawnable
    {
        Creature getSpawn();
        bool spawnAlways();

        void handleTileEntry();
        void handleEndOfTurn();
    }
}
