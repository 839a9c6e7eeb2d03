/*
 * Schedules a local notification for when an energy currency will be full again, and reloads the
 * inventory when the next unit recharges. It reacts to each currency balance change while the
 * component is enabled.
 */
using System;
using UnityEngine;

public class PFEnergyRecharge : MonoBehaviour
{
    public string CurrencyKey;
    public string MaxEnergyLocalNotificationId;

    private void OnEnable()
    {
        PFPlayerData.OnCurrencyBalanceChanged += CheckEnergyRefill;
    }

    private void OnDisable()
    {
        PFPlayerData.OnCurrencyBalanceChanged -= CheckEnergyRefill;
    }

    private void CheckEnergyRefill()
    {
        var currentBalance = PFPlayerData.GetCurrencyBalance(CurrencyKey);
        var maxBalance = PFPlayerData.GetCurrencyMax(CurrencyKey);

        if (currentBalance < maxBalance)
        {
            var secondsForNextRefill = PFPlayerData.GetCurrencySecondsUntilRecharge(CurrencyKey);
            // These are the units still missing after the next recharge. For example, max 10,
            // balance 7, 120 s to the next unit and rate 300 give 2 here and a notification at 120
            // + 2*300 = 720 s.
            var spentRefills = (maxBalance - (currentBalance + 1));
            var refillRate = Int32.Parse(PFGameData.GetFromTitleData("energy_recharge_rate"));

            Midelio.Singleton<LocalNotificationsController>.Instance.SchedulePersistantNotification(MaxEnergyLocalNotificationId, secondsForNextRefill + spentRefills * refillRate, true);
            Invoke("RefreshCurrencies", secondsForNextRefill);
        }
    }

    private void RefreshCurrencies()
    {
        PFPlayerData.LoadUserInventory();
    }
}
