/*
 * Component that turns a mouse press or click into one game-flow event, chosen by the UseAs value
 * set on the object.
 */
using UnityEngine;

namespace Midelio
{
    public class GameFlowButton : MonoBehaviour
    {
        public GameFlowUse UseAs;

        private void OnMouseDown()
        {
            // Both entry points go through Action, so either input path raises the same event.
            Action();
        }

        private void OnClick()
        {
            Action();
        }

        private void Action()
        {
            switch (UseAs)
            {
                case GameFlowUse.PlayAgain:
                    BFEventsGameFlow.TryAgain();
                    break;
                case GameFlowUse.GoToMenu:
                    BFEventsGameFlow.GoToMenu();
                    break;
                case GameFlowUse.GameWon:
                    BFEventsGameFlow.GameWon();
                    break;
                case GameFlowUse.GameLost:
                    BFEventsGameFlow.GameLost();
                    break;
                case GameFlowUse.Pause:
                    // Scaled time is frozen before the Pause event is raised, so listeners already
                    // see timeScale at 0; Unpause sets it back to 1 the same way.
                    Time.timeScale = 0;
                    BFEventsGameFlow.Pause();
                    break;
                case GameFlowUse.Unpause:
                    Time.timeScale = 1;
                    BFEventsGameFlow.Unpause();
                    break;
            }

        }
    }
}
