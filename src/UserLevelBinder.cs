/*
 * Binds the player's name, level and progress bar to the UI and opens the profile panel. It
 * records the name of the last panel shown and clears it on any panel hide, then uses it to decide
 * whether the profile replaces the current panel or stacks on top of it. A name change appears at
 * once and is then sent to the player data service, whose callbacks settle the label.
 */
using UnityEngine;
using UnityEngine.UI;
using Midelio;
using DarkTonic.MasterAudio;
using TMPro;

public class UserLevelBinder : MonoBehaviour
{
    [Tooltip("Wit name label")]
    public TextMeshProUGUI NameLabel;

    [Tooltip("Wit level label")]
    public TextMeshProUGUI LevelLabel;

    [Tooltip("Progress bar")]
    public Image ProgessBar;

    [Tooltip("Sound name")]
    public string SoundName = "boton";

    PFUserLevelController _controller;
    string _lastPanelName;
    string _newName;

    void OnEnable()
    {
        BFEventsGameFlow.OnPanelShown += SetLastPanel;
        BFEventsGameFlow.OnPanelHidden += ResetLastPanel;
        GameEvents.OnNameChanged += NameChanged;
    }

    void OnDisable()
    {
        BFEventsGameFlow.OnPanelShown -= SetLastPanel;
        BFEventsGameFlow.OnPanelHidden -= ResetLastPanel;
        GameEvents.OnNameChanged -= NameChanged;
    }

    void SetLastPanel(Panel panel, int panelId)
    {
        _lastPanelName = panel.PanelName;
    }

    void ResetLastPanel(Panel panel, int panelId)
    {
        _lastPanelName = null;
    }

    void NameChanged(string newName)
    {
        _newName = newName;
        NameLabel.text = _newName;
        // If the change fails, the label shows the player id rather than the previous name.
        PFPlayerData.SetPlayerDisplayName(newName, NameChangeSuccess, NameChangeError);
    }

    void NameChangeSuccess()
    {
        NameLabel.text = _newName;
    }

    void NameChangeError()
    {
        NameLabel.text = PFPlayerData.GetPlayerId();
    }

    void Start()
    {
        // Level and progress are read once, here, and this class does not refresh them.
        _controller = Singleton<PFUserLevelController>.Instance;
        NameLabel.text = PFPlayerData.GetPlayersDisplayname();
        LevelLabel.text = _controller.CurrentLevel.ToString();
        ProgessBar.fillAmount = _controller.CurrentPercentage;
    }

    public void ButtonProfileShow()
    {
        MasterAudio.PlaySound(SoundName);

        // From the hammers, chests, shop or profile panel, the profile replaces the previous
        // panel. From anywhere else, or after a hide has cleared the name, it is added on top.
        if (LastPanelIsFromHere())
        {
            BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ProfileUI, delegate
            {
            });
        }
        else
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ProfileUI, delegate
            {
            });
        }
    }

    bool LastPanelIsFromHere()
    {
        return _lastPanelName == IXTERELPanelNames.HammersUI || _lastPanelName == IXTERELPanelNames.ChestsUI || _lastPanelName == IXTERELPanelNames.ShopUI || _lastPanelName == IXTERELPanelNames.ProfileUI;
    }
}
