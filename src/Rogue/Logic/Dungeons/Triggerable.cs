/*
 * Pairs an integer trigger action with a target Location, both readable and settable.
 */
namespace Rogue.Logic.Dungeons
{
    public interface Triggerable
    {
        int getTriggerAction();
        Location getTriggerTarget();
        void setTriggerAction(int action);
        void setTriggerTarget(Location location);
    }
}
