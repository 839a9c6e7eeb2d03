/*
 * Logs in by device id and, unless the result is FAIL, fetches server time before finishing.
 */
using Midelio;
using PlayFab;
using PlayFab.ClientModels;

public class Loader_PFLogin : ILoadable
{
    public override void StartLoading()
    {
        PFAuthentication.OnLogin += PlayerLogin;

        PFAuthentication.LoginWithDeviceId(true);
    }

    private void PlayerLogin(ELoginResult result)
    {
        if (result != ELoginResult.FAIL)
        {
            SPlayfab.FetchTimeFromServer(FinishedLoading);
        }

        // The handler is removed after the first result, so a failed login leaves the step
        // unfinished.
        PFAuthentication.OnLogin -= PlayerLogin;
    }
}
