/*
 * Game flow steps: play again, go to menu, win, lose, pause, unpause.
 */
namespace Midelio
{
    public enum GameFlowUse
    {
        PlayAgain,
        GoToMenu,
        GameWon,
        GameLost,
        Pause,
        Unpause
    }
}
