/*
 * Loading step that starts daily mission loading and reports itself finished at once.
 */
using PlayFab;
using PlayFab.ClientModels;

public class Loader_DailyMissions : ILoadable
{

    public override void StartLoading()
    {
        GameEvents.LoadDailyMissions();
        FinishedLoading();

    }
}
