/*
 * Holds the offer state in static fields: the offer list parsed from a JSON config, the catalog
 * items of class "offer", the player's current offer and a cache of offer sprites.
 * InitOfferManager creates the image cache, so it must run before the image getters. Views read
 * the list through GetOffers. RefreshOfferStatus drops offers that are no longer valid and raises
 * OnOfferRemoved. ShowOfferPopup throttles popups with a per-offer timestamp kept in player
 * counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

public static class COfferManager {
  private static List<MOffer> _availableOffers = new List<MOffer>();
  private static Dictionary<string, Sprite> _offerImages;
  private static List<CatalogItem> _offerItems = new List<CatalogItem>();
  private static MOffer _currentUserOffer;
  
  /// <summary>
  /// Listeners get the removed offer's Id.
  /// </summary>
  public static System.Action<string> OnOfferRemoved;

  public static void InitOfferManager(string jsonConfig, Catalog catalog, string currentOffer) {
    // An empty config keeps the previous offers, catalog items and image cache; a new config
    // replaces all three.
    if (!string.IsNullOrEmpty(jsonConfig)) {
      _offerImages = new Dictionary<string, Sprite>();
      _availableOffers = JsonWrapper.DeserializeObject<MOffer[]>(jsonConfig).ToList();
      
      _offerItems = catalog.CatalogItems.Where(x => x.ItemClass == "offer").ToList();
    }

    if (!string.IsNullOrEmpty(currentOffer)) {
      _currentUserOffer = JsonWrapper.DeserializeObject<MOffer>(currentOffer);
    }
  }

  public static MOffer GetCurrentOffer() {
    return _currentUserOffer;
  }

  public static void UpdateCurrentOffer(MOffer offer) {
    _currentUserOffer = offer;
    PFPlayerData.SetPlayerData("current_offer", _currentUserOffer, true, null);
  }

  public static CatalogItem GetCatalogItem(string id) {
    return _offerItems.Where(x => x.ItemId == id).FirstOrDefault();
  }

  public static void RefreshOfferStatus(MOffer offer) {
    // An offer bought or run out is taken off the list, and its badges and banners are told.
    if (!offer.IsOfferValid() && _availableOffers.Remove(offer) && OnOfferRemoved != null) {
      OnOfferRemoved(offer.Id);
    }
  }
  
  public static List<MOffer> GetOffers() {
    return _availableOffers;
  }

  public static MOffer GetFirstOffer() {
    // Returns the first offer that is still valid, or null when the list is empty or none is
    // valid.
    if (_availableOffers != null && _availableOffers.Count > 0) {
      return _availableOffers.Where(offer => offer.IsOfferValid()).FirstOrDefault();
    }

    return null;
  }

  public static bool ShowOfferPopup(MOffer offer, string origin, bool checkForTimer = false) {
    string popupCounter = PFPlayerData.GetCounter(string.Format("popup_{0}", offer.Id));
    DateTime popupTime = DateTime.MinValue;
    if (!string.IsNullOrEmpty(popupCounter)) {
      popupTime = DateTime.Parse(popupCounter);
    }
    // With no stored counter the time is DateTime.MinValue, so the interval is huge and the check
    // passes.
    var interval = (DateTime.UtcNow - popupTime).TotalSeconds;
    bool intervalPassed = interval >= offer.Interval;
    // Example: with Interval 3600 and a popup shown 1800 seconds ago, this fails when
    // checkForTimer is true; with checkForTimer false the result is always true and no time is
    // stored.
    if (intervalPassed || !checkForTimer) {
      if (checkForTimer) {
        MCounter popupCounters = new MCounter {
          Type = string.Format("popup_{0}", offer.Id),
          Amount = DateTime.UtcNow.ToString()
        };
        PFPlayerData.SetCounter(popupCounters, false);
      }
      
      return true;
    }

    return false;
  }

  public static Sprite GetBadgeImageForOffer(string offerId) {
    // Images are keyed by the part of the id before the first colon, so "spring:2" loads "badge"
    // from bundle "offer/spring" once and caches it as "spring_badge".
    string key = offerId.Split(':')[0];
    string imageKey = key + "_badge";
    if (!_offerImages.ContainsKey(imageKey)) {
      _offerImages[imageKey] = SAssetBundles.LoadFromAssetBundle<Sprite>(string.Format("offer/{0}", key), "badge", ".png");
    }

    return _offerImages[imageKey];
  }

  public static Sprite GetShopBannerImageForOffer(string offerId) {
    string key = offerId.Split(':')[0];
    string imageKey = key + "_shop_banner";
    if (!_offerImages.ContainsKey(imageKey)) {
      _offerImages[imageKey] = SAssetBundles.LoadFromAssetBundle<Sprite>(string.Format("offer/{0}", key), "shop_banner", ".png");
    }

    return _offerImages[imageKey];
  }

  public static Sprite GetPopupImageForOffer(string offerId) {
    string key = offerId.Split(':')[0];
    string imageKey = key + "_popup";
    if (!_offerImages.ContainsKey(imageKey)) {
      _offerImages[imageKey] = SAssetBundles.LoadFromAssetBundle<Sprite>(string.Format("offer/{0}", key), "popup", ".png");
    }

    return _offerImages[imageKey];
  }
}
