/*
 * Names game states with implicit values, WaitForInput as 0 through WaitForNextFrame as 8.
 */
namespace Rogue.Logic
{
    public enum GameState
    {
        WaitForInput,
        WaitForJump,
        WaitForTravel,
        WaitForDeath,
        WaitForAnim,
        LossOfControl,
        CreatureLoop,
        ObserveDecideAct,
        WaitForNextFrame
    }
}
