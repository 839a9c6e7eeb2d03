/*
 * Shows the first offer whose shop-banner list contains AreaId in the FeaturedOffer banner, or
 * hides the banner and shows NoOffer when none matches. When that offer is removed from the
 * manager, it reruns Start to pick the next one.
 */
using System;
using System.Linq;
using UnityEngine;

public class COfferFeatured : MonoBehaviour {
  public VOfferShopBanner FeaturedOffer;
  public GameObject NoOffer;
  public string AreaId;
  private MOffer _featuredOffer;
  
  // Start is called before the first frame update
  void Start() {
    _featuredOffer = COfferManager.GetOffers().Where(offer => offer.ShowMode.ShowShopBanner.Contains(AreaId)).FirstOrDefault();
    if (_featuredOffer != null) {
      FeaturedOffer.ConfigureOfferShopBanner(_featuredOffer);
      FeaturedOffer.gameObject.SetActive(true);
    }
    else {
      FeaturedOffer.gameObject.SetActive(false);
      if (NoOffer != null) {
        NoOffer.SetActive(true);
      }
    }
  }

  /// <summary>
  /// The handler is subscribed only while enabled, so removals made while the object is disabled
  /// are not seen.
  /// </summary>
  private void OnEnable() {
    COfferManager.OnOfferRemoved += OfferRemoved;
  }
  
  private void OnDisable() {
    COfferManager.OnOfferRemoved -= OfferRemoved;
  }

  private void OfferRemoved(string offerId) {
    if (_featuredOffer != null && _featuredOffer.Id == offerId) {
      _featuredOffer = null;
      Start();
    }
  }
}
