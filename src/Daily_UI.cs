/*
 * Shows one daily mission and lets the player claim its reward. Config_DailyUI stores the model
 * and sets the button, name prefix, background materials and icon from its state. BtnCollectReward
 * marks the model collected and asks SPlayfab to grant the reward. When the callback arrives, the
 * chest panel opens.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Midelio;
using PlayFab.ClientModels;

public class Daily_UI : MonoBehaviour
{
    private DailyMission_Model _model;

    [HideInInspector]
    public string Title => _model != null ? Localization.Get(_model.Id) : "No Title";
    [HideInInspector]
    public string Description => _model != null ? Localization.Get(_model.Id + "_description") : "No description available";
    [HideInInspector]
    public string Progress => _model != null ? string.Format("{0}/{1}", _model.Amount, _model.Total) : string.Empty;

    public Image[] Backgrounds;
    public Material DisabledMaterial;

    public GameObject BtnCompleted;

    public void Config_DailyUI(DailyMission_Model model)
    {
        _model = model;

        if (_model.IsCollected)
        {
            BtnCompleted.SetActive(false);
            name = "Z_" + name;

            SetDisabledMaterial();
        }
        else if (_model.IsComplete)
        {
            name = "X_" + name;
            BtnCompleted.SetActive(true);
        }
        else
        {
            name = "Y_" + name;
            BtnCompleted.SetActive(false);
        }

        Sprite icon = SAssetBundles.LoadIcon("ui/event_icons", "Events DM Icons", _model.Id);

        // The icon goes to the second background, so Backgrounds needs at least two entries.
        Backgrounds[1].sprite = icon;

    }

    public void BtnCollectReward()
    {
        NotificationEvents.OpenedNotifications("daily");
        SetDisabledMaterial();
        Debug.Log("Reward button pressed...");


        BtnCompleted.SetActive(false);
        // The model and visuals switch to collected before the server call returns.
        _model.IsComplete = true;
        _model.IsCollected = true;
        name = "Z_" + name;
        SPlayfab.CollectReward(_model.Id, RewardCollected, null);
    }

    private void SetDisabledMaterial()
    {
        for(int i =0; i < Backgrounds.Length; i++)
        {
            Backgrounds[i].material = DisabledMaterial;
        }
    }

    private void RewardCollected(MRewardResult reward)
    {

        // Opens the chest panel and configures it with the granted reward.
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ChestOpenUI, (panel) =>
        {
            panel.GetComponent<ChestOpen>().ConfigChestOpen(reward, true);
        });
    }
}
