/*
 * Static event hub for the UI and game flow. The show/back/hide requests carry the id of the
 * PanelController meant to handle them; -1, the default, addresses every controller. Controllers
 * answer with PanelShown, PanelHidden and PanelStackIsEmpty. Raising an event with no subscribers
 * does nothing.
 */
using System;
using UnityEngine;

namespace Midelio
{
    public static class BFEventsGameFlow
    {
        // Requests to panel controllers: panel name, callback given the shown panel, controller id.
        public static Action<string, Action<GameObject>, int> OnShowPanel;
        public static Action<string, Action<GameObject>, int> OnShowPanelAndKeepPrevious;
        public static Action<string, Action<GameObject>, int> OnShowPanelAndHidePrevious;
        public static Action<string, Action<GameObject>, int> OnShowPanelAndRemovePrevious;
        public static Action<Panel, Action<GameObject>, int> OnShowNewPanel;
        public static Action<int> OnBack;
        public static Action<string, int> OnHidePanel;
        public static Action<int> OnShowPanelController;
        public static Action<int> OnHidePanelController;
        public static Action<bool> OnEnableHardwareBackButton;
        public static Action OnShowOverlay;
        public static Action OnHideOverlay;

        // Answers from panel controllers.
        public static Action<Panel, int> OnPanelShown;
        public static Action<Panel, int> OnPanelHidden;
        public static Action OnPanelStackIsEmpty;

        // Game flow.
        public static Action OnTryAgain;
        public static Action OnGoToMenu;
        public static Action OnGameWon;
        public static Action OnGameLost;
        public static Action OnPause;
        public static Action OnUnpause;

        /// <summary>
        /// Shows the panel and hides the current one, which stays in the stack for Back.
        /// </summary>
        public static void ShowPanel(string panelName, Action<GameObject> callback = null, int panelId = -1)
        {
            if (OnShowPanel != null)
            {
                OnShowPanel(panelName, callback, panelId);
            }
        }

        /// <summary>
        /// Shows the panel over the current one, which stays visible.
        /// </summary>
        public static void ShowPanelAndKeepPrevious(string panelName, Action<GameObject> callback = null, int panelId = -1)
        {
            if (OnShowPanelAndKeepPrevious != null)
            {
                OnShowPanelAndKeepPrevious(panelName, callback, panelId);
            }
        }

        public static void ShowPanelAndHidePrevious(string panelName, Action<GameObject> callback = null, int panelId = -1)
        {
            if (OnShowPanelAndHidePrevious != null)
            {
                OnShowPanelAndHidePrevious(panelName, callback, panelId);
            }
        }

        /// <summary>
        /// Shows the panel and drops the current one from the stack, so Back skips it.
        /// </summary>
        public static void ShowPanelAndRemovePrevious(string panelName, Action<GameObject> callback = null, int panelId = -1)
        {
            if (OnShowPanelAndRemovePrevious != null)
            {
                OnShowPanelAndRemovePrevious(panelName, callback, panelId);
            }
        }

        /// <summary>
        /// Adds a panel entry built at run time to the controller with this exact id and shows it.
        /// </summary>
        public static void ShowNewPanel(Panel panel, Action<GameObject> callback, int panelId)
        {
            if (OnShowNewPanel != null)
            {
                OnShowNewPanel(panel, callback, panelId);
            }
        }

        public static void Back(int panelId = -1)
        {
            if (OnBack != null)
            {
                OnBack(panelId);
            }
        }

        public static void HidePanel(string panelName, int panelId = -1)
        {
            if (OnHidePanel != null)
            {
                OnHidePanel(panelName, panelId);
            }
        }

        public static void EnableHardwareBackButton(bool isEnabled)
        {
            if (OnEnableHardwareBackButton != null)
            {
                OnEnableHardwareBackButton(isEnabled);
            }
        }

        public static void PanelShown(Panel panel, int panelId)
        {
            if (OnPanelShown != null)
            {
                OnPanelShown(panel, panelId);
            }
        }

        public static void PanelHidden(Panel panel, int panelId)
        {
            if (OnPanelHidden != null)
            {
                OnPanelHidden(panel, panelId);
            }
        }

        public static void PanelStackIsEmpty()
        {
            if (OnPanelStackIsEmpty != null)
            {
                OnPanelStackIsEmpty();
            }
        }

        public static void TryAgain()
        {
            if (OnTryAgain != null)
            {
                OnTryAgain();
            }
        }

        public static void GoToMenu()
        {
            if (OnGoToMenu != null)
            {
                OnGoToMenu();
            }
        }

        public static void GameWon()
        {
            if (OnGameWon != null)
            {
                OnGameWon();
            }
        }

        public static void GameLost()
        {
            if (OnGameLost != null)
            {
                OnGameLost();
            }
        }

        public static void Pause()
        {
            if (OnPause != null)
            {
                OnPause();
            }
        }

        public static void Unpause()
        {
            if (OnUnpause != null)
            {
                OnUnpause();
            }
        }
    }
}
