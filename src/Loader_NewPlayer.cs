/*
 * Prepares player data at login. A new player, or one with no stored progress, gets data from the
 * newPlayer cloud script, which is stored locally before the step finishes; anyone else finishes
 * at once. Both paths then raise the new player event and refresh server time and user age.
 */
using Midelio;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections.Generic;
using UnityEngine;

public class Loader_NewPlayer : ILoadable
{
    public override void StartLoading()
    {
        if(PFAuthentication.IsNewPlayer || string.IsNullOrEmpty(PFPlayerData.GetFromPlayerData("progress")))
        {
            PFCloudScript.ExecuteCloudScript("newPlayer",
                null,
                r =>
                {
                    Loggable.Log(ELogType.Info, "NewPlayer", JsonWrapper.SerializeObject(r));

                    PFBaseResponse response = JsonWrapper.DeserializeObject<PFBaseResponse>(r.FunctionResult.ToString());

                    // An error in the script's response, or a failed call, shows the no-connection
                    // screen and skips FinishedLoading, so loading stops here.
                    if (string.IsNullOrEmpty(response.Error))
                    {
                        // Data is itself a JSON string mapping player data keys to string values.
                        var dict = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(response.Data);

                        PFPlayerData.SetPlayerDataLocal(dict);

                        FinishedLoading();

                        GameEvents.NewPlayer();

                        SPlayfab.UpdateServerTime();
                        PFPlayerData.UpdateUserAge();
                    }
                    else
                    {
                        Singleton<CNoConnection>.Instance.Show();
                        Loggable.Log(ELogType.Error, "NewPlayer", response.Error);
                    }
                },
                obj =>
                {
                    Singleton<CNoConnection>.Instance.Show();
                    Loggable.Log(ELogType.Error, "NewPlayer", obj.ErrorMessage);
                });
        }
        else
        {
            FinishedLoading();
            GameEvents.NewPlayer();

            SPlayfab.UpdateServerTime();
            PFPlayerData.UpdateUserAge();
        }
    }
}
