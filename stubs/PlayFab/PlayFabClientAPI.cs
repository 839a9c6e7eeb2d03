// Stand-in for the PlayFab SDK's client API (PlayFab.PlayFabClientAPI): each call does its work on
// the in-process server (PlayFab.Internal.PlayFabServer) at once and delivers its answer, result or
// PlayFabError, when the caller's next frame starts (UnityEngine.EngineLoop.Post). Nothing connects
// anywhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Internal;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>Runs the work, saves what changed, and posts the answer to the next frame.</summary>
        private static void Call<TResult>(PlayFabRequestCommon request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback,
            bool changes, Func<TResult> work) where TResult : PlayFabResultCommon
        {
            TResult result = null;
            PlayFabError error = null;
            try
            {
                result = work();
                result.Request = request;
                if (changes) PlayFabServer.Save();
            }
            catch (PlayFabException e)
            {
                PlayFabServer.Discard();
                error = new PlayFabError
                {
                    ErrorMessage = e.Message
                };
            }
            EngineLoop.Post(() =>
            {
                if (error == null) resultCallback?.Invoke(result);
                else errorCallback?.Invoke(error);
            });
        }

        public static bool IsClientLoggedIn()
        {
            return PlayFabServer.IsLoggedIn;
        }

        /// <summary>
        /// Like every call in this class, this one ignores customData and extraHeaders; the SDK
        /// would return customData on the result.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true,
                () => PlayFabServer.LoginWithDevice(request.AndroidDeviceId, request.CreateAccount == true));
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Always describes the logged-in player; the request has none of the SDK's fields for
            // looking up another account.
            Call(request, resultCallback, errorCallback, false, () =>
            {
                var player = PlayFabServer.Player;
                return new GetAccountInfoResult
                {
                    AccountInfo = new UserAccountInfo
                    {
                        PlayFabId = player.PlayFabId,
                        Created = player.Created,
                        TitleInfo = new UserTitleInfo { DisplayName = player.DisplayName }
                    }
                };
            });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true, () =>
            {
                var player = PlayFabServer.Player;
                var name = request.DisplayName?.Trim();
                if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25)
                    throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Invalid input parameters: DisplayName must be 3 to 25 characters");
                // A taken name is refused with InvalidParams here, whereas the SDK has its own
                // NameNotAvailable code.
                if (PlayFabServer.State.Players.Values.Any(p => p != player && p.DisplayName == name))
                    throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Name not available");
                player.DisplayName = name;
                return new UpdateUserTitleDisplayNameResult();
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, false, () =>
            {
                var player = PlayFabServer.Player;
                // Returns every key, since the request has no Keys filter.
                return new GetTitleDataResult { Data = new Dictionary<string, string>(PlayFabServer.TitleData) };
            });
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, false, () =>
            {
                var player = PlayFabServer.Player;
                // A null version is refused as unknown, whereas the SDK falls back to the title's
                // primary catalog.
                return new GetCatalogItemsResult { Catalog = PlayFabServer.Copy(PlayFabServer.Catalog(request.CatalogVersion)) };
            });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, false, () =>
            {
                var player = PlayFabServer.Player;
                if (!string.IsNullOrEmpty(request.PlayFabId) && request.PlayFabId != player.PlayFabId)
                {
                    if (!PlayFabServer.State.Players.TryGetValue(request.PlayFabId, out var other))
                        throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                    player = other;
                }
                var self = player == PlayFabServer.Player;
                var data = player.Data.Where(p => (request.Keys == null || request.Keys.Contains(p.Key))
                                                  && (self || p.Value.Permission == UserDataPermission.Public))
                    .ToDictionary(p => p.Key, p => p.Value);
                return new GetUserDataResult { Data = PlayFabServer.Copy(data) };
            });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true, () =>
            {
                var player = PlayFabServer.Player;
                // New keys are created Private and existing ones keep their permission, since the
                // request has no Permission or KeysToRemove; a null value removes the key.
                if (request.Data != null)
                    foreach (var pair in request.Data)
                        PlayFabServer.SetData(player, pair.Key, pair.Value);
                return new UpdateUserDataResult();
            });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true, () =>
            {
                var player = PlayFabServer.Player;
                PlayFabServer.Recharge(player);
                return new GetUserInventoryResult
                {
                    Inventory = PlayFabServer.Copy(player.Inventory),
                    VirtualCurrency = new Dictionary<string, int>(player.Currencies),
                    VirtualCurrencyRechargeTimes = PlayFabServer.RechargeTimes(player)
                };
            });
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true,
                () => ModifyCurrency(request.VirtualCurrency, request.Amount));
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true,
                () => ModifyCurrency(request.VirtualCurrency, -request.Amount));
        }

        private static ModifyUserVirtualCurrencyResult ModifyCurrency(string code, int change)
        {
            var player = PlayFabServer.Player;
            // The SDK's API-policy setting, which lets a title forbid clients from adding
            // currency, has no counterpart here; any nonzero amount up to a million either way is
            // accepted.
            if (change == 0 || Math.Abs(change) > 1000000)
                throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Invalid input parameters: Amount");
            return new ModifyUserVirtualCurrencyResult { Balance = PlayFabServer.AddCurrency(player, code, change) };
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, false, () =>
            {
                var player = PlayFabServer.Player;
                if (string.IsNullOrEmpty(request.StatisticName))
                    throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Invalid input parameters: StatisticName");
                // Always starts at first place and stops after 100; equal values keep the order in
                // which the players are stored.
                var entries = PlayFabServer.State.Players.Values
                    .Where(p => p.Statistics.ContainsKey(request.StatisticName))
                    .OrderByDescending(p => p.Statistics[request.StatisticName])
                    .Take(100)
                    .Select((p, i) => new PlayerLeaderboardEntry
                    {
                        DisplayName = p.DisplayName,
                        StatValue = p.Statistics[request.StatisticName],
                        Position = i
                    }).ToList();
                return new GetLeaderboardResult { Leaderboard = entries };
            });
        }

        /// <summary>Every player is in "All"; each tag the title gave the player (setPlayerTag) is a segment too.</summary>
        public static void GetPlayerSegments(GetPlayerSegmentsRequest request, Action<GetPlayerSegmentsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, false, () =>
            {
                var player = PlayFabServer.Player;
                var segments = new List<GetSegmentResult> { new GetSegmentResult { Name = "All" } };
                segments.AddRange(player.Tags.Select(t => new GetSegmentResult { Name = t }));
                return new GetPlayerSegmentsResult { Segments = segments };
            });
        }

        /// <summary>
        /// The content store is a folder "content" under the data folder; the URL is the file path of the
        /// key with the expiry query that a signed CDN URL carries (SAssetBundles splits it off).
        /// </summary>
        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, false, () =>
            {
                var player = PlayFabServer.Player;
                if (string.IsNullOrEmpty(request.Key))
                    throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Invalid input parameters: Key");
                // Gives a local file path rather than an HTTPS address; HttpMethod and ThruCDN are
                // ignored, and Expires is one hour ahead of the server clock.
                var root = Path.Combine(PlayFabServer.DataFolder, "content").Replace('\\', '/');
                var expires = ((DateTimeOffset)PlayFabServer.Now.AddHours(1)).ToUnixTimeSeconds();
                return new GetContentDownloadUrlResult { URL = root + "/" + request.Key + "?Expires=" + expires };
            });
        }

        /// <summary>
        /// A receipt is valid only if the store recorded it as a paid purchase (which the store stand-in
        /// never does unless a test set it to paid); the purchased Shop item is then given to the player.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true, () =>
            {
                var player = PlayFabServer.Player;
                if (!SA.Android.Vending.Billing.AN_Billing.Inventory.IsPaid(request.ReceiptJson, request.Signature))
                    throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "Invalid receipt: the purchase was not paid");
                var productId = (string)Newtonsoft.Json.Linq.JObject.Parse(request.ReceiptJson)["productId"];
                // The item always comes from the Shop catalog; CurrencyCode and PurchasePrice are
                // ignored.
                CloudScript.GrantItem(player, new Newtonsoft.Json.Linq.JObject { ["CatalogVersion"] = "Shop", ["ItemId"] = productId });
                return new ValidateGooglePlayPurchaseResult();
            });
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, true,
                () => CloudScript.Execute(PlayFabServer.Player, request.FunctionName, request.FunctionParameter));
        }
    }
}
