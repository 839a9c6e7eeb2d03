/*
 * Loads all catalogs through PFGameData and finishes on OnAllCatalogsLoaded.
 */
using PlayFab;
using PlayFab.ClientModels;

public class Loader_PFCatalogs : ILoadable
{
    bool _suscribed = false;

    public override void StartLoading()
    {
        // The flag keeps repeated calls from adding the handler twice, which would run
        // FinishedLoading once per copy.
        if (!_suscribed)
        {
            PFGameData.OnAllCatalogsLoaded += FinishedLoading;
            _suscribed = true;

        }

        PFGameData.LoadAllCatalogs();
    }

    private void OnDestroy()
    {
        if (_suscribed)
        {
            PFGameData.OnAllCatalogsLoaded -= FinishedLoading;
            _suscribed = false;
        }
    }
}
