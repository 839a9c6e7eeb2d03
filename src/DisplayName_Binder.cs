/*
 * Shows the player's display name: it is set on enable and refreshed on each username change while
 * enabled.
 */
using UnityEngine;
using TMPro;

public class DisplayName_Binder : MonoBehaviour
{
    public TextMeshProUGUI DisplayName_Label;

    private void OnEnable()
    {
        SetLabel();

        UI_Events.OnChangeUsername += SetLabel;
    }

    private void OnDisable()
    {
        UI_Events.OnChangeUsername -= SetLabel;
    }

    void SetLabel()
    {
        DisplayName_Label.text = PFPlayerData.GetPlayersDisplayname();
    }
}
