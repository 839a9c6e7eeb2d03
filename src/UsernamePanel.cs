/*
 * Submits the label text as the player's display name while a spinner is shown. On success it
 * raises the username-changed event and goes back; on failure it shows the name-taken panel.
 */
using Midelio;
using TMPro;
using UnityEngine;

public class UsernamePanel : MonoBehaviour {
    
    public TextMeshProUGUI NameLabel;

    public void Confirm() {
        BFHelpers.ShowSpinner();
        PFPlayerData.SetPlayerDisplayName(NameLabel.text, ConfirmCallback, ErrorCallback);
    }

    void ConfirmCallback() {
        UI_Events.ChangeUsername();
        BFHelpers.HideSpinner();
        Cancel();
    }

    void ErrorCallback() {
        BFHelpers.HideSpinner();
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.UserNameTaken);
    }

    public void Cancel() {
        BFEventsGameFlow.Back();
    }
}
