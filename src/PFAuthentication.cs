/*
 * Logs the player in to the game server with this device's id, creating the account on the first
 * start when asked to. OnLogin reports the outcome; IsNewPlayer tells the loaders that follow
 * whether the account was just created, so the new player's data gets set up.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public enum ELoginResult
{
    SUCCESS,
    NEW_PLAYER,
    FAIL
}

public static class PFAuthentication
{
    public static Action<ELoginResult> OnLogin;

    public static bool IsNewPlayer;

    public static void LoginWithDeviceId(bool createAccount)
    {
        var request = new LoginWithAndroidDeviceIDRequest
        {
            AndroidDeviceId = GetDeviceId(),
            CreateAccount = createAccount
        };
        PlayFabClientAPI.LoginWithAndroidDeviceID(request, LoginSucceeded, LoginFailed);
    }

    /// <summary>
    /// The Android id on Android devices, Unity's device identifier elsewhere.
    /// </summary>
    private static string GetDeviceId()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return PFHelpers.GetDeviceId();
        }
        return SystemInfo.deviceUniqueIdentifier;
    }

    private static void LoginSucceeded(LoginResult result)
    {
        IsNewPlayer = result.NewlyCreated;
        PFPlayerData.SetPlayerId(result.PlayFabId);
        Loggable.Log(ELogType.Info, "Login", "Logged in as " + result.PlayFabId + (IsNewPlayer ? " (new player)" : string.Empty));
        Raise(IsNewPlayer ? ELoginResult.NEW_PLAYER : ELoginResult.SUCCESS);
    }

    private static void LoginFailed(PlayFabError error)
    {
        Loggable.Log(ELogType.Error, "Login", error.ErrorMessage);
        Midelio.Singleton<CNoConnection>.Instance.Show();
        Raise(ELoginResult.FAIL);
    }

    private static void Raise(ELoginResult result)
    {
        if (OnLogin != null)
        {
            OnLogin(result);
        }
    }
}
