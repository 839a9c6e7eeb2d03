/*
 * Calls CheckAllWorldsBonus on CPlayerProgress, then reports this loading step finished.
 */
using Midelio;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

public class Loader_PlayerHammers : ILoadable
{
    public override void StartLoading()
    {
        List<ItemInstance> hammersDownloaded = PFPlayerData.GetAllItemsOfClass("hammer");
        Singleton<CPlayerProgress>.Instance.CheckAllWorldsBonus();
        FinishedLoading();
    }


}
