/*
 * Badge view for an offer. It sets the badge image and an unlocalized timer, opens the offer popup
 * on click when the offer manager allows it, and destroys itself when the manager removes its
 * offer.
 */
using System;
using Midelio;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class VOfferBadge : VOffer {

	public Image BadgeIcon;
    public TextMeshProUGUI Label;

    #region CONFIG

    public void ConfigureOfferBadge(MOffer offer) {
        _offer = offer;

        SetupCommonUI();
        SetupSpecificUI();
    }

    #endregion

    #region CALLBACKS

    public void OnClick() {
        // The popup is stacked over the current panel and configured with this badge's offer.
        if (COfferManager.ShowOfferPopup(_offer, "offer_badge", false)) {
            BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.PopUp, go => go.GetComponent<VOfferPopup>().ConfigureOfferPopup(_offer));
        }
    }

    #endregion

    #region CONFIG UI

    void SetupCommonUI() {
        BadgeIcon.sprite = COfferManager.GetBadgeImageForOffer(_offer.Id);
    }

    void SetupSpecificUI() {
        AddTimerIfAvailable();
    }

    #endregion

    void OnEnable() {
        COfferManager.OnOfferRemoved += OfferRemoved;
    }

    void OnDisable() {
        COfferManager.OnOfferRemoved -= OfferRemoved;
    }

    void OfferRemoved(string offerId) {
        if(_offer.Id == offerId) {
            Destroy(gameObject);
        }
    }
}
