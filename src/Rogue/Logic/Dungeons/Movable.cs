/*
 * Mirrors the break check for pushing: a settable difficulty, its Damage, and strings for success,
 * failure, critical failure and cause of death.
 */
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
    public interface Movable
    {
        int getPushDifficulty();
        void setPushDifficulty(int difficulty);
        Damage getPushDamage();
        string onPushSuccess();
        string onPushFailure();
        string onPushCriticalFailure();
        string onPushCauseOfDeath();
    }
}
