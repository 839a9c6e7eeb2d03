/*
 * Passes a press and a release on a reward icon to the banner's ShowInfo and HideInfo with this
 * icon's Index, which must be a valid index into InfoIcons.
 */
using Midelio;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VOfferShopBannerInfo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public VOfferShopBanner Banner;
    public int Index;

    public void OnPointerDown(PointerEventData eventData) {
        Banner.ShowInfo(Index);
    }

    public void OnPointerUp(PointerEventData eventData) {
        Banner.HideInfo(Index);
    }
}
