/*
 * A dialog that spends HA currency to open a chest early. The timed setup shows a countdown and
 * fills the cost label from the timer's callback. The force-open setup hides the timer and sets
 * the cost at once. Open Now compares the balance with the cost, then sends a speed-up request or
 * shows a "not_enough_ha" dialog. On success, ChestOpenUI replaces this dialog and chest
 * notifications are marked as opened.
 */
using Midelio;
using DarkTonic.MasterAudio;
using System;
using TMPro;
using UnityEngine;

public class VSpeedUpChest : MonoBehaviour
{
    public string ClickSound = "boton";

    public TextMeshProUGUI Title;
    public Timer TimeLeft;
    public Spine.Unity.SkeletonGraphic ChestSkeleton;
    public TextMeshProUGUI CostLbl;

    private Chest_Instance _chest;
    /// <summary>
    /// True once a request has been sent; only a failure clears it, so taps after success do
    /// nothing.
    /// </summary>
    private bool _speededUp;
    private bool _force;

    public void ConfigVSpeedUpChest(Chest_Instance chest)
    {
        _force = false;
        Title.text = Localization.Get("speed_up_title");
        _speededUp = false;
        _chest = chest;
        Debug.Log(chest.InstanceId);
        TimeLeft.gameObject.SetActive(true);
        // In timed mode, CostLbl is set only inside this timer lambda, recomputed from the chest.
        TimeLeft.StartTimer(chest.GetRemainingTime(), null, 0, () =>
        {
            CostLbl.text = SPlayfab.GetChestSpeedupCost(chest).ToString();
        });

        ChestSkeleton.Skeleton.SetSkin(chest.BaseChest.Name);
    }

    public void ConfigVSpeedUpChestForceOpen(Chest_Instance chest)
    {
        _force = true;
        _chest = chest;
        Title.text = Localization.Get("force_open");
        TimeLeft.gameObject.SetActive(false);
        CostLbl.text = SPlayfab.GetChestSpeedupCost(chest).ToString();

        ChestSkeleton.Skeleton.SetSkin(chest.BaseChest.Name);
    }

    public void ButtonJustWait()
    {
        MasterAudio.PlaySound(ClickSound);
        BFEventsGameFlow.Back();
    }

    public void ButtonOpenNow()
    {
        MasterAudio.PlaySound(ClickSound);
        // The click sound plays even when a request is already pending.
        if (_speededUp) return;
        // Uses >=, so an exact balance is enough: 50 HA against a cost of 50 goes ahead.
        if (PFPlayerData.GetCurrencyBalance("HA") >= SPlayfab.GetChestSpeedupCost(_chest))
        {
            var chestType = (Enum_ChestTypes)Enum.Parse(typeof(Enum_ChestTypes), _chest.BaseChest.Name.ToUpper());
            SPlayfab.SpeedupChest(_chest, "myChests", _force, SpeedUpSuccess, SpeedUpFail);
            // Set straight after sending, so a second tap cannot send another request while this
            // one runs.
            _speededUp = true;
        }
        else
        {
            // Replaces this dialog with the warning instead of stacking the warning on top.
            BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.AreYouSure, (x) =>
            {
                x.GetComponent<SmartDialog>().Config("not_enough_ha", string.Empty, null, null, true);
            });
        }
    }

    private void SpeedUpSuccess(MRewardResult result)
    {
        OpenChest(result);
    }

    private void SpeedUpFail(string errorMsg)
    {
        // Clearing the flag lets the player try Open Now again after a failed request.
        _speededUp = false;
    }

    private void OpenChest(MRewardResult reward)
    {
        BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ChestOpenUI, (x) =>
        {
            x.GetComponent<ChestOpen>().ConfigChestOpen(reward, true, _chest.BaseChest, null);
        });

        NotificationEvents.OpenedNotifications("chest");
    }
}
