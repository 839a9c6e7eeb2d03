/*
 * The shop panel. Enabling it raises the static OnPanelOpen and starts listening for banner
 * updates, and disabling it reverses both. ConfigVShop refreshes the offer banner, returns the
 * previous item views to the pool, then builds a pooled view for each catalog item from CShop. The
 * prefab depends on the item's class. Closing plays a sound, raises the icon-resize event and
 * navigates back.
 */
using Midelio;
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VShop : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can react to the shop opening or closing; both are null-checked before
    /// use.
    /// </summary>
    public static Action OnPanelOpen;
    public static Action OnPanelClose;

    public Transform ContentParent;
    public VOfferShopBanner OfferBanner;

    [Space]
    public string ShopBundle;
    public string ShopItemPrefab;
    public string ShopItemChestPrefab;

    public string BackBtnSound = "boton";

    private List<PlayFab.ClientModels.CatalogItem> _shopItems;
    private MOffer _shopOffer;    
    private List<VShopItem> _items; 

    private void OnEnable()
    {
        if (OnPanelOpen != null) OnPanelOpen();

        GameEvents.OnShopBannerRewardShown += ConfigOfferBanner;
    }

    private void OnDisable()
    {
        if (OnPanelClose != null) OnPanelClose();

        GameEvents.OnShopBannerRewardShown -= ConfigOfferBanner;
    }

    private void ConfigOfferBanner()
    {
        // Takes the first offer, in GetOffers order, that is valid and whose ShowShopBanner
        // contains "shop"; if none matches, the banner is hidden.
        _shopOffer = COfferManager.GetOffers().Where((offer) => offer.IsOfferValid() &&
                                                 offer.ShowMode.ShowShopBanner.Contains("shop")).FirstOrDefault();

        if (_shopOffer != null)
        {
            UnityEngine.Debug.Log(_shopOffer.Id);
            OfferBanner.ConfigureOfferShopBanner(_shopOffer);
            OfferBanner.gameObject.SetActive(true);
        }
        else
        {
            OfferBanner.gameObject.SetActive(false);
        }
    }

    public void ConfigVShop()
    {
        ConfigOfferBanner();

        // The first call creates the list, and later calls pool the old views so repeated
        // configuration does not pile up duplicates.
        if (_items == null)
            _items = new List<VShopItem>();
        else
        {
            for (int i = 0; i < _items.Count; i++)
            {
                ObjectPool.Instance.PoolObject(_items[i].gameObject);
            }
            _items.Clear();
        }

        // The list is replaced on each call, so the views always reflect CShop's current items.
        _shopItems = Singleton<CShop>.Instance.GetShopItems();

        foreach (var item in _shopItems)
        {
            //Shop items must have an item class, otherwise 
            //will not be shown
            switch (item.ItemClass)
            {
                case "shop_chest":
                    SetShopItem(item, ShopItemChestPrefab);
                    break;
                case "HA_item":
                    SetShopItem(item, ShopItemPrefab);
                    break;
            }
        }
    }

    private void SetShopItem(PlayFab.ClientModels.CatalogItem item, string prefabName)
    {
        var shopItemObject = ObjectPool.Instance.GetObjectForType(ShopBundle, prefabName);
        // Passing false keeps the prefab's local layout under ContentParent instead of preserving
        // its world position.
        shopItemObject.transform.SetParent(ContentParent, false);
        shopItemObject.transform.localScale = Vector3.one;

        var shopItem = shopItemObject.GetComponent<VShopItem>();
        shopItem.ConfigVShopItem(item);
        // Tracked so that the next ConfigVShop can return this view to the pool.
        _items.Add(shopItem);
    }

    public void ButtonClose()
    {
        MasterAudio.PlaySound(BackBtnSound);
        GameEvents.OnSetIconsToMinSize();
        BFEventsGameFlow.Back();
    }
}
