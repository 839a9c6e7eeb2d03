/*
 * Profile view that shows the player's id when enabled, plays the click sound on request, and
 * forwards each edited name to GameEvents.NameChanged.
 */
using Midelio;
using Facebook.Unity;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class VProfile : MonoBehaviour
{
    public TextMeshProUGUI UserId;
    public TMP_InputField NewNameInput;
    public Image UserPicture;
    public string ClickSound = "boton";

    private void OnEnable()
    {
        // The id is prefixed with "ID" and a space, for example ID 1234.
        UserId.text = $"ID {PFPlayerData.GetPlayerId()}";
    }

    public void PlaySound()
    {
        MasterAudio.PlaySound(ClickSound);
    }

    public void TMPValueChanged(string newName)
    {
        GameEvents.NameChanged(newName);
    }
}
