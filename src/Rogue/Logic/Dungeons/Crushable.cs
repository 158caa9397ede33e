/*
 * Declares crush behaviour: a message taking a prefix flag, plus three yes-or-no answers.
 */
namespace Rogue.Logic.Dungeons
{
    public interface Crushable
    {
        string onCrush(bool thePrefix);
        bool breakOnCrush();
        bool removeOnCrush();
        bool triggerOnCrush();
    }
}
