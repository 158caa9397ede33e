/*
 * Describes a snare check whose difficulty depends on the Creature passed in, while the setter
 * takes a single int; flags cover floaters, ethereals, climbing and swimming.
 */
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
    public interface Snareable
    {
        int getSnareDifficulty(Creature creature);
        void setSnareDifficulty(int difficulty);
        bool canSnareFloaters();
        bool canDamageEthereals();
        bool requiresClimbCheck();
        bool requiresSwimCheck();
        Damage getSnareDamage();
        /// <summary>
        /// Moving out has a fatigue outcome that resting lacks; both sets end with a cause-of-death
        /// string.
        /// </summary>
        string onMoveOutSuccess();
        string onMoveOutFailure();
        string onMoveOutCriticalFailure();
        string onMoveOutFatigue();
        string onMoveOutCauseOfDeath();
        string onRestSuccess();
        string onRestFailure();
        string onRestCriticalFailure();
        string onRestCauseOfDeath();
    }
}
