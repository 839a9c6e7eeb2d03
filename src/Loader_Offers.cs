/*
 * Sets up the offer manager from the offers title data, the Offers catalog and the player's
 * current_offer entry. It then downloads one offer bundle per offer under this step's Id and
 * reports finished once all have arrived.
 */
using AssetBundles;
using Midelio;
using PlayFab.ClientModels;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Loader_Offers : ILoadable
{
    public override void StartLoading()
    {
        string offersString = PFGameData.GetFromTitleData("offers");
        Catalog offersCatalog = PFGameData.GetCatalog("Offers");
        string purchasedOffer = PFPlayerData.GetFromPlayerData("current_offer");
        COfferManager.InitOfferManager(offersString, offersCatalog, purchasedOffer);

        StartCoroutine(LoadBundles());
    }

    IEnumerator LoadBundles()
    {
        AssetBundleManager.BundleStartedDownloading(Id);

        List<MOffer> offers = COfferManager.GetOffers();

        foreach (MOffer item in offers)
        {
            // The bundle name is the offer id up to its first colon, so summer:2 loads
            // offer/summer; an id without a colon is used whole.
            string path = string.Format("offer/{0}", item.Id.Split(':')[0]);
            AssetBundleManager.LoadAssetBundle(path, false, Id);
        }

        while (!AssetBundleManager.IsEverythingDownloaded(Id))
        {
            yield return new WaitForEndOfFrame();
        }

        AssetBundleManager.BundleFinishedDownloading(Id);


        FinishedLoading();
    }
}
