// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): records each event as a line, in the
// SDK's own event shape (design "a:b:c" 1, resource Sink:HA 40 shop:chest, progression Start:w:d:m 3,
// business USD 199 item:id shop); nothing is sent.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2
    }

    public enum GAProgressionStatus
    {
        Start = 1,
        Complete = 2,
        Fail = 3
    }

    public static class GameAnalytics
    {
        /// <summary>Every event recorded, oldest first.</summary>
        public static readonly List<string> Events = new List<string>();

        public static void Initialize()
        {
        }

        public static void SetCustomId(string customId)
        {
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Events.Add("design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Events.Add($"resource {flowType}:{currency} {amount.ToString(CultureInfo.InvariantCulture)} {itemType}:{itemId}");
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03, int score)
        {
            Events.Add($"progression {status}:{progression01}:{progression02}:{progression03} {score}");
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Events.Add($"business {currency} {amount} {itemType}:{itemId} {cartType}");
        }
    }
}
