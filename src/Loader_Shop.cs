/*
 * Builds the shop list from HA_item entries in the Shop catalog, followed by shop_chest entries in
 * the Chests catalog. It then sets up the offer manager from the offers title data, the Shop
 * catalog and the player's current_offer entry, and downloads one bundle per offer before
 * finishing.
 */
using AssetBundles;
using Midelio;
using PlayFab.ClientModels;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Loader_Shop : ILoadable
{
    public override void StartLoading()
    {
        Catalog hammersCatalog = PFGameData.GetCatalog("Shop");
        Catalog chestsCatalog = PFGameData.GetCatalog("Chests");


        List<CatalogItem> temp = new List<CatalogItem>();
        // Class names are compared exactly, so items of any other class are left out of the shop.
        temp.AddRange(hammersCatalog.CatalogItems.Where(x => x.ItemClass == "HA_item").ToList());
        temp.AddRange(chestsCatalog.CatalogItems.Where(x => x.ItemClass == "shop_chest").ToList());
        //shop config
        Singleton<CShop>.Instance.InitShopController(temp);

        //offer config
        string offersString = PFGameData.GetFromTitleData("offers");
        string purchasedOffer = PFPlayerData.GetFromPlayerData("current_offer");
        COfferManager.InitOfferManager(offersString, hammersCatalog, purchasedOffer);

        StartCoroutine(LoadBundles());
    }

    IEnumerator LoadBundles()
    {
        AssetBundleManager.BundleStartedDownloading(Id);

        List<MOffer> offers = COfferManager.GetOffers();

        foreach (MOffer item in offers)
        {
            // The path is offer/ plus the offer id up to its first colon.
            string path = string.Format("offer/{0}", item.Id.Split(':')[0]);
            AssetBundleManager.LoadAssetBundle(path, false, Id);
        }

        while (!AssetBundleManager.IsEverythingDownloaded(Id))
        {
            yield return new WaitForEndOfFrame();
        }

        AssetBundleManager.BundleFinishedDownloading( Id);
        FinishedLoading();
    }
}
