/*
 * Tracks whether the EN currency balance has reached its maximum, rechecking on enable and after
 * each balance change. ShowPanel uses this to open either the full-energy panel or the recharge
 * panel.
 */
using UnityEngine;
using Midelio;
using PlayFab.ClientModels;

public class ShowRechargeEnergyPanel : MonoBehaviour {

    bool _full;

    int _eMaxAmount;

    private void OnEnable()
    {
        PFPlayerData.OnCurrencyBalanceChanged += CheckEnergyAmount;
        CheckEnergyAmount();
    }

    private void OnDisable()
    {
        PFPlayerData.OnCurrencyBalanceChanged -= CheckEnergyAmount;
    }

    public void ShowPanel()
    {
        if (_full)
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.FullEnergy);
        }
        else
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.RechargeEnergy);
        }
    }

    private void CheckEnergyAmount()
    {
        _eMaxAmount = PFPlayerData.GetCurrencyMax("EN");
        // A balance equal to or above the maximum counts as full, so 10 of 10 is full.
        if (PFPlayerData.GetCurrencyBalance("EN") < _eMaxAmount)
        {
            _full = false;
        }
        else
        {
            _full = true;
        }
    }
}
