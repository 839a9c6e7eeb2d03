// Stand-in for the PlayFab SDK's model types: PlayFab.ClientModels (the client API's requests,
// results and records), PlayFab.SharedModels, PlayFabError/PlayFabErrorCode, and the namespaces
// that src imports (GroupsModels, DataModels). Plain holders, only the members the game uses.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InsufficientFunds = 1059,
        InvalidReceipt = 1065,
        NotAuthenticated = 1074,
        ItemNotFound = 1047
    }

    /// <summary>
    /// Holds only the message and details; the SDK's PlayFabError also carries the PlayFabErrorCode
    /// in Error plus HttpCode and HttpStatus. A refusal's code, kept by the server's exception,
    /// therefore never reaches callers here.
    /// </summary>
    public class PlayFabError
    {
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }
}

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    /// <summary>
    /// Results here carry only the request. The SDK's results also have a CustomData field that
    /// hands back the customData given to the call.
    /// </summary>
    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
    }
}

namespace PlayFab.GroupsModels
{
    /// <summary>Only so that `using PlayFab.GroupsModels;` resolves (GameController imports it).</summary>
    internal static class GroupsNamespace
    {
    }
}

namespace PlayFab.DataModels
{
    /// <summary>Only so that `using PlayFab.DataModels;` resolves (GameController imports it).</summary>
    internal static class DataNamespace
    {
    }
}

namespace PlayFab.ClientModels
{
    public enum UserDataPermission
    {
        Private,
        Public
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public DateTime? PurchaseDate;
        public DateTime? Expiration;
        public int? RemainingUses;
        public int? UsesIncrementedBy;
        public string Annotation;
        public string CatalogVersion;
        public string BundleParent;
        public string DisplayName;
        public string UnitCurrency;
        public uint UnitPrice;
        public List<string> BundleContents;
        public Dictionary<string, string> CustomData;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public string CustomData;
    }

    public class UserDataRecord
    {
        public string Value;
        public UserDataPermission? Permission;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public DateTime Created;
        public UserTitleInfo TitleInfo;
    }

    public class VirtualCurrencyRechargeTime
    {
        public int RechargeMax;
        public int SecondsToRecharge;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public class GetSegmentResult
    {
        public string Name;
    }

    public class ScriptExecutionError
    {
        public string Message;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public bool? CreateAccount;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon
    {
        public int Balance;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class GetContentDownloadUrlRequest : PlayFabRequestCommon
    {
        public string Key;
        public string HttpMethod;
        public bool? ThruCDN;
    }

    public class GetContentDownloadUrlResult : PlayFabResultCommon
    {
        public string URL;
    }

    /// <summary>
    /// The SDK's request also takes StartPosition and MaxResultsCount; this one names only the
    /// statistic, so no page or page size can be chosen.
    /// </summary>
    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetPlayerSegmentsRequest : PlayFabRequestCommon
    {
    }

    public class GetPlayerSegmentsResult : PlayFabResultCommon
    {
        public List<GetSegmentResult> Segments;
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string ReceiptJson;
        public string Signature;
        public string CurrencyCode;
        public uint? PurchasePrice;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    /// <summary>Named by CShop's and CAnalytics' iOS purchase events; the Android build never sends it.</summary>
    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        /// <summary>
        /// Lacks the SDK's ReceiptData field, so no receipt can be carried with this request.
        /// </summary>
        public string CurrencyCode;
        public int PurchasePrice;
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public object FunctionResult;
        public ScriptExecutionError Error;
    }
}
