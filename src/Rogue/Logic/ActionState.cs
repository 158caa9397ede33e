/*
 * Names action outcomes 1 to 3, with Undefined as zero.
 */
namespace Rogue.Logic
{
    public enum ActionState
    {
        Undefined = 0,
        CancelAction = 1,
        FinishAction = 2,
        WaitForAnim = 3,
    }
}
