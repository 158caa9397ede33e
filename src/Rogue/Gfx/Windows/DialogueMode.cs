/*
 * Names dialogue window modes 1 to 4, with zero as Undefined.
 */
namespace Rogue.Gfx.Windows
{
    public enum DialogueMode
    {
        Undefined = 0,
        Tutorial = 1,
        Dialogue = 2,
        Verdict = 3,
        Death = 4
    }
}
