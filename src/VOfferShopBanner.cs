/*
 * Shop banner for a store offer. It shows the price and feature image, starts an unlocalized timer
 * and buys through the shop. It raises an event once the purchased reward has been seen, and shows
 * an info bubble for a reward icon while that icon is pressed.
 */
using System;
using Midelio;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class VOfferShopBanner : VOffer {

	public Image FeatureImage;
    public TextMeshProUGUI Price;
    public Transform BubbleInfo;
    public TextMeshProUGUI BubbleInfoText;
    public Transform[] InfoIcons;
    int _currentInfoIndex;

    #region CONFIG

    public void ConfigureOfferShopBanner(MOffer offer) {
        _offer = offer;

        SetupCommonUI();
        SetupSpecificUI();
    }

    #endregion

    #region CALLBACKS

    public void Buy() {
        Singleton<CShop>.Instance.PurchaseItem(_offer.IdIAP);
    }

    #endregion

    #region CONFIG UI

    void SetupCommonUI() {
        // Cost.RM is read in hundredths, so 1999 shows as $ 19.99.
        Price.text = string.Format("$ {0}", (_offer.Cost.RM / 100f).ToString());

        FeatureImage.sprite = COfferManager.GetShopBannerImageForOffer(_offer.Id);
        FeatureImage.SetNativeSize();
    }

    void SetupSpecificUI() {
        AddTimerIfAvailable();
    }

    #endregion

    #region CALLBACKS

    protected override void ShowRewardCallback() {
        GameEvents.ShopBannerRewardShown();
    }

    #endregion

    #region INFO

    public void ShowInfo(int index) {
        _currentInfoIndex = index;
        BubbleInfo.localPosition = InfoIcons[index].localPosition;

        string txt = string.Empty;
        switch(index) {
            case 0:
                txt = string.Format("{0}\n{1}", _offer.Reward.SO, Localization.Get("coins"));
            break;
            case 1:
                // Takes the text after the first 'x' in P and before any second one, so "Ax12"
                // gives 12.
                txt = string.Format("{0}\n{1}", _offer.Reward.P.Split('x')[1], Localization.Get("materials"));
                break;
            case 2:
                txt = string.Format("1 {0}", Localization.Get("hammer"));
            break;
        }

        // Any other index leaves the bubble empty.
        BubbleInfoText.text = txt;
        BubbleInfo.localScale = Vector3.zero;
        // The bubble pops from zero to full scale over 0.25 s.
        BubbleInfo.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack);
    }

    public void HideInfo(int index) {
        // Only the icon that opened the bubble can hide it, so releasing an older icon leaves a
        // newer bubble in place.
        if(_currentInfoIndex == index) {
            BubbleInfo.DOScale(0.0f, 0.25f);
        }
    }

    #endregion
}
