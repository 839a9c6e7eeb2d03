/*
 * Configures CPlayerProgress from the stored progress string, passing FinishedLoading as its
 * callback.
 */
using Midelio;
using PlayFab.ClientModels;
using UnityEngine;

public class Loader_PlayerProgress : ILoadable
{
    public override void StartLoading()
    {
        Singleton<CPlayerProgress>.Instance.ConfigPlayerProgress(PFPlayerData.GetFromPlayerData("progress"), FinishedLoading);
    }
}
