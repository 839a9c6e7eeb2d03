/*
 * Popup for a single offer, paid either through the app store or with the currencies HA and SO. A
 * store purchase comes back through the shop event handled in VOffer. An in-game purchase deducts
 * the costs, records a count for the offer and asks the server to grant the reward, then shows the
 * reward and closes the popup.
 */
using System.Collections.Generic;
using Midelio;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VOfferPopup : VOffer {

	public TextMeshProUGUI Title;
    public TextMeshProUGUI TimeDescription;
    public Transform RewardParent;

    public TextMeshProUGUI CostDescription;
    public TextMeshProUGUI Price;
    public Transform NotEnoughStub;

    List<string> _missingCurrency;

    GameObject _rewardGridPrefab;

    #region CONFIG

    public void ConfigureOfferPopup(MOffer offer) {
        _offer = offer;
        
        SetupCommonUI();
        SetupSpecificUI();
    }

    #endregion

    #region BUY

    public void Buy() {
        // A store offer is paid through the app store; the reward comes back through CShop.
        if (!string.IsNullOrEmpty(_offer.IdIAP)) {
            Singleton<CShop>.Instance.PurchaseItem(_offer.IdIAP);
            return;
        }

        // A balance below the cost in either currency is listed as missing and shows the stub; the
        // purchase goes ahead only when nothing is missing.
        _missingCurrency = new List<string>();
        if (PFPlayerData.GetCurrencyBalance("HA") < _offer.Cost.HA) _missingCurrency.Add("HA");
        if (PFPlayerData.GetCurrencyBalance("SO") < _offer.Cost.SO) _missingCurrency.Add("SO");

        NotEnoughStub.gameObject.SetActive(_missingCurrency.Count > 0);
        if (_missingCurrency.Count == 0) {
            DoBuyWithIngameCurrency();
        }
    }

    void DoBuyWithIngameCurrency() {
        BFHelpers.ShowSpinner();
        // Only positive costs are deducted, each as a negative update.
        if (_offer.Cost.HA > 0) PFPlayerData.UpdateCurrency("HA", _offer.Cost.HA * -1);
        if (_offer.Cost.SO > 0) PFPlayerData.UpdateCurrency("SO", _offer.Cost.SO * -1);

        // The offer's counter adds 1 per purchase and is applied locally only after the server
        // succeeds.
        List<MCounter> counters = new List<MCounter> { new MCounter { Type = _offer.Id, Amount = "1", ShouldAdd = true } };
        SPlayfab.CompleteOfferPurchase(_offer.Reward, counters, (PFBaseResponse response) => {
            PFPlayerData.SetCounters(counters, true);
            MRewardResult reward = PlayFab.Json.JsonWrapper.DeserializeObject<MRewardResult>(response.Data);
            SPlayfab.AddRewardLocal(reward);
            // Hides the spinner before the reward panel opens; closing that panel runs DoClose.
            OfferBoughtCallback(true);

            BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.ChestOpenUI, delegate (GameObject go) {
                go.GetComponent<ChestOpen>().ConfigChestOpen(reward, true, null, DoClose);
            });
        }, (string error) => OfferBoughtCallback(false));
    }

    void OfferBoughtCallback(bool result) {
        BFHelpers.HideSpinner();
        if (!result) {
            Debug.Log("Offer purchase failed: " + _offer.Id);
        }
    }

    #endregion

    #region INIT UI

    void SetupCommonUI() {
        PlayFab.ClientModels.CatalogItem item = COfferManager.GetCatalogItem(_offer.IdIAP);
        // If the store id has no catalog entry, the offer id is used as the title.
        Title.text = item != null ? item.DisplayName : _offer.Id;

        if (_offer.Cost.RM > 0) {
            // RM is in hundredths, so 499 shows as $ 4.99.
            Price.text = string.Format("$ {0}", (_offer.Cost.RM / 100f).ToString());
            CostDescription.text = string.Empty;
        }
        else {
            Price.text = string.Empty;
            // Offers with no real-money cost list both currency amounts, zeros included.
            CostDescription.text = string.Format("{0} HA {1} SO", _offer.Cost.HA, _offer.Cost.SO);
        }

        NotEnoughStub.gameObject.SetActive(false);
    }

    #endregion

    #region CONFIG UI

    void SetupSpecificUI() {
        AddTimerIfAvailable(true);
    }

    #endregion

    #region CLOSE

    public void ClosePopup() {
        BFEventsGameFlow.Back();
    }

    #endregion

    #region LOCALIZATION

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    // The store offer's reward is shown over the popup (VOffer); once it is seen, the popup closes.
    protected override void ShowRewardCallback() {
        // Passes the offer's own store id, so the match holds and the popup closes.
        BoughtIAP(_offer.IdIAP);
    }

    void BoughtIAP(string iapId) {
        if (_offer.IdIAP == iapId) {
            DoClose();
        }
    }

    void DoClose() {
        COfferManager.RefreshOfferStatus(_offer);
        // Refreshes the offer status, then closes after 0.2 s; Invoke finds ClosePopup by its
        // name.
        Invoke("ClosePopup", 0.2f);
    }

    #endregion

}
