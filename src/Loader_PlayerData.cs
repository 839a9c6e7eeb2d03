/*
 * Loads player data through PFPlayerData and finishes on OnPlayerDataLoaded, subscribing only
 * once.
 */
using PlayFab;
using PlayFab.ClientModels;

public class Loader_PlayerData : ILoadable
{
    bool _suscribed;

    public override void StartLoading()
    {
        if(!_suscribed)
        {
            PFPlayerData.OnPlayerDataLoaded += FinishedLoading;
            _suscribed = true;
        }

        PFPlayerData.LoadPlayerData();
    }

    private void OnDestroy()
    {
        // Unsubscribing on destroy keeps the event from calling into a destroyed step.
        if(_suscribed)
        {
            PFPlayerData.OnPlayerDataLoaded -= FinishedLoading;
            _suscribed = false;
        }
    }
}
