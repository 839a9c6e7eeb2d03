/*
 * Loads an asset bundle for every hammer the player owns. Before the inherited loading runs,
 * BundlesToLoad is replaced with one hammers/ path per hammer-class inventory item.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

public class Loader_MyHammersAB : Loader_AssetBundles
{
    public override void StartLoading()
    {
        List<ItemInstance> hammersDownloaded = PFPlayerData.GetAllItemsOfClass("hammer");

        string[] hammersPath = new string[hammersDownloaded.Count];
        for (int i = 0; i<hammersDownloaded.Count; i++)
        {
            hammersPath[i] = $"hammers/{hammersDownloaded[i].ItemId}";
        }

        BundlesToLoad = hammersPath;

        base.StartLoading();
    }
}
