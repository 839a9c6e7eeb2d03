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
    }

    void DoBuyWithIngameCurrency() {
    }

    void OfferBoughtCallback(bool result) {
    }

    #endregion

    #region INIT UI

    void SetupCommonUI() {
    }

    #endregion

    #region CONFIG UI

    void SetupSpecificUI() {
        AddTimerIfAvailable(true);
    }

    #endregion

    #region CLOSE

    public void ClosePopup() {
    }

    #endregion

    #region LOCALIZATION

    void OnEnable() {
    }

    void OnDisable() {

    }

    void BoughtIAP(string iapId) {
    }

    void DoClose() {
        COfferManager.RefreshOfferStatus(_offer);
        Invoke("ClosePopup", 0.2f);
    }

    #endregion

}
