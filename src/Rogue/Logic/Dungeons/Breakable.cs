/*
 * Declares a break check: a settable integer difficulty, the Damage it carries, and strings for
 * success, failure, critical failure and cause of death.
 */
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
    public interface Breakable
    {
        int getBreakDifficulty();
        void setBreakDifficulty(int difficulty);
        Damage getBreakDamage();
        string onBreakSuccess();
        string onBreakFailure();
        string onBreakCriticalFailure();
        string onBreakCauseOfDeath();
    }
}
