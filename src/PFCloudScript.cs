/*
 * Runs a cloud script function on the game server by name, with an argument object that is sent
 * as the function's parameter. The server's answer comes back through onSuccess; a failed call,
 * or a function that threw on the server, comes back through onError.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

public static class PFCloudScript
{
    public static void ExecuteCloudScript(string functionName, object args, Action<ExecuteCloudScriptResult> onSuccess, Action<PlayFabError> onError)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = functionName,
            FunctionParameter = args
        };

        PlayFabClientAPI.ExecuteCloudScript(request,
            result =>
            {
                // A script that threw answers with no FunctionResult, which every caller reads.
                if (result.Error != null)
                {
                    Loggable.Log(ELogType.Error, functionName, result.Error.Message);
                    if (onError != null)
                    {
                        onError(new PlayFabError { ErrorMessage = result.Error.Message });
                    }
                    return;
                }

                if (onSuccess != null)
                {
                    onSuccess(result);
                }
            },
            error =>
            {
                if (onError != null)
                {
                    onError(error);
                }
            });
    }
}
