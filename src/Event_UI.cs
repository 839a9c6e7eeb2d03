/*
 * Binds one event row. Config_EventUI writes the name, description and energy cost, shows the
 * leaderboard button for special events, greys the row out when it cannot be played and sets its
 * icon. The row's buttons either open the leaderboard panel behind a spinner, or open the level
 * info panel, which starts the event's level once shown.
 */
using Midelio;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Event_UI : MonoBehaviour
{
    [Header("Value Binders")]
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI Energy_Cost;

    public GameObject LeaderboardButton;
    public GameObject PlayButton;

    public Image[] Backgrounds;

    public Material DisabledMaterial;

    EventDTO _model;

    public void Config_EventUI(EventDTO model, bool canPlay)
    {
        _model = model;

        Name.text = _model.Name;
        Description.text = _model.Description;
        Energy_Cost.text = _model.EnergyCost.ToString();

        // The button is only switched on here, so for other event types it keeps whatever state
        // the prefab gives it.
        if(_model.EventType == EventTypes.SPECIAL)
            LeaderboardButton.SetActive(true);

        if(canPlay == false)
        {
            PlayButton.SetActive(false);
            SetDisabledMaterial();
        }

        // The icon is looked up by the event's Name in the icon bundle, and Backgrounds needs at
        // least two entries.
        Backgrounds[1].sprite = SAssetBundles.LoadIcon("ui/event_icons", "Events DM Icons", _model.Name);
    }

    private void SetDisabledMaterial()
    {
        for (int i = 0; i < Backgrounds.Length; i++)
        {
            Backgrounds[i].material = DisabledMaterial;
        }
    }

    public void ShowLeaderboard()
    {
        BFHelpers.ShowSpinner();
        // Both result callbacks hide the spinner, so it is cleared whether the request succeeds or
        // fails.
        SPlayfab.GetLeaderboard(_model.Leaderboard, OnShowLeaderboardSuccess, OnShowLeaderboardFail);
    }

    public void OnShowLeaderboardSuccess(GetLeaderboardResult result)
    {
        BFHelpers.HideSpinner();
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.LeaderboardPanel, (go) =>
        {
            go.GetComponent<LeaderboardController>().ConfigLeaderboard(_model.Name, result.Leaderboard);
        });
    }

    public void OnShowLeaderboardFail()
    {
        BFHelpers.HideSpinner();
    }

    public void OnActionClick()
    {
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.LevelInfo, EventInformationShown);
    }

    private void EventInformationShown(GameObject eventInformationPanel)
    {
        SPlayfab.PlayLevel(_model);
    }
}
