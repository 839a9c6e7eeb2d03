/*
 * Offers to refill energy for hard currency. Start reads the price from title data.
 * TryRechargeEnergy shows either a confirm dialog or a not-enough-currency dialog. A confirmed
 * recharge runs a cloud script, and its result decides whether local balances change.
 */
using System.Collections.Generic;
using UnityEngine;
using Midelio;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using System;

public class EnergyPopUp : MonoBehaviour
{
    public string RechargeEnergyKey = "energy_recharge_cost";

    public TextMeshProUGUI LabelCost;

    public int HardCurrencyCost = 5;

    void Start()
    {
        // The title data value replaces the inspector default, and int.Parse throws if that value
        // is not an integer.
        HardCurrencyCost = int.Parse(PFGameData.GetFromTitleData(RechargeEnergyKey));

        LabelCost.text = HardCurrencyCost.ToString();
    }

    public void TryRechargeEnergy()
    {
        // Only the local balance is checked here, and the cost is also sent to the cloud script.
        if(PFPlayerData.GetCurrencyBalance("HA") >= HardCurrencyCost)
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, (panel) =>
            {
                panel.GetComponent<SmartDialog>().Config("are_you_sure", string.Empty, RechargeEnergy, null, false);
            });
        }
        else
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, (panel) =>
            {
                panel.GetComponent<SmartDialog>().Config("not_enough_ha", string.Empty, null, null, true);
            });
        }
    }

    private void RechargeEnergy()
    {
        var requestData = new Dictionary<string, object>()
        {
			{"cost", HardCurrencyCost }
		};
        BFHelpers.ShowSpinner();
        PFCloudScript.ExecuteCloudScript("rechargeEnergy", requestData, RechargeSuccess, RechargeError);
    }

    private void RechargeSuccess(ExecuteCloudScriptResult result)
    {
        PlayFab.Json.JsonObject json = (PlayFab.Json.JsonObject)result.FunctionResult;
        object parseStatus = null;
        json?.TryGetValue("status", out parseStatus);

        // Status is true only when the result contains "status" and its text parses as a boolean
        // true.
        bool status = parseStatus != null && Boolean.Parse(parseStatus.ToString());

        if (status)
        {
            int energyBalance = PFPlayerData.GetCurrencyBalance("EN");
            int maxAmount = PFPlayerData.GetCurrencyMax("EN");

            PFPlayerData.AddLocalCurrency("HA", HardCurrencyCost * -1);

            // Fills energy to its maximum, so a balance of 3 with a max of 10 adds 7.
            PFPlayerData.AddLocalCurrency("EN", maxAmount - energyBalance);
        }

        // The spinner is hidden and the panel closed whether or not the status was true.
        BFHelpers.HideSpinner();
        HidePanel();
    }

    private void RechargeError(PlayFabError error)
    {
        // On error the panel stays open and the no-connection screen is shown.
        BFHelpers.HideSpinner();
        CNoConnection.Instance.Show();
        Debug.Log(error.ErrorMessage);
    }

    public void HidePanel()
    {
        BFEventsGameFlow.Back();
    }
}
