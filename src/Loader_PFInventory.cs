/*
 * Loads the player's inventory and finishes this step in the load callback.
 */
using PlayFab;
using PlayFab.ClientModels;

public class Loader_PFInventory : ILoadable
{
    public override void StartLoading()
    {
        PFPlayerData.LoadUserInventory(() =>
        {
            FinishedLoading();
        });
    }
}
