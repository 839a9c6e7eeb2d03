/*
 * On click, opens the pause panel and, once the panel object is available, pauses the game through
 * it.
 */
using UnityEngine;
using Midelio;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class PauseButton : MonoBehaviour
{
    public void OnClick()
    {
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.PauseUI, (go) => {
                var panel = go.GetComponent<PausePanel>();
                panel.PauseGame();
        });
    }
}
