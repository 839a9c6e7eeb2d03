/*
 * Loads account info through PFPlayerData and finishes on OnAccountInfoLoaded, subscribing only
 * once.
 */
using PlayFab;
using PlayFab.ClientModels;

public class Loader_PlayerAccountInfo : ILoadable
{
    bool _suscribed;

    public override void StartLoading()
    {
        if (!_suscribed)
        {
            _suscribed = true;
            PFPlayerData.OnAccountInfoLoaded += FinishedLoading;
        }

        PFPlayerData.LoadAccountInfo();
    }

    private void OnDestroy()
    {
        // Unsubscribing on destroy keeps the event from calling into a destroyed step.
        if (_suscribed)
        {
            PFPlayerData.OnAccountInfoLoaded -= FinishedLoading;
            _suscribed = false;
        }
    }
}
