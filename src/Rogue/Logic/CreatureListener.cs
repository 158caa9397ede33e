/*
 * Declares a single callback, handleCreatureEvent, taking a CreatureEvent.
 */
namespace Rogue.Logic
{
    public interface CreatureListener
    {
        void handleCreatureEvent(CreatureEvent e);
    }
}
