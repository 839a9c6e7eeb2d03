/*
 * Loads title data through PFGameData and finishes on OnTitleDataLoaded, subscribing only once.
 */
using PlayFab;
using PlayFab.ClientModels;

public class Loader_PFTitleData : ILoadable
{
    bool _suscribed;

    public override void StartLoading()
    {
        if(!_suscribed)
        {
            _suscribed = true;
            PFGameData.OnTitleDataLoaded += FinishedLoading;
        }

        PFGameData.LoadTitleData();
    }

    private void OnDestroy()
    {
        // Unsubscribing on destroy keeps the event from calling into a destroyed step.
        if (_suscribed)
        {
            PFGameData.OnTitleDataLoaded -= FinishedLoading;
            _suscribed = false;
        }
    }
}
