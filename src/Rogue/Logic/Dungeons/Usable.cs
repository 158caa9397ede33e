/*
 * Declares a use check like the break check, but its difficulty depends on a Creature and a
 * critical-success string is added.
 */
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
    public interface Usable
    {
        int getUseDifficulty(Creature creature);
        void setUseDifficulty(int difficulty);
        Damage getUseDamage();
        string onUseCriticalSuccess();
        string onUseSuccess();
        string onUseFailure();
        string onUseCriticalFailure();
        string onUseCauseOfDeath();
    }
}
