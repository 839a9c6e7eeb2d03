/*
 * Lists panel names as public static strings that callers pass to the panel controller, and can
 * return all of them at once through reflection. The controller treats None as meaning no starting
 * panel and opens AreYouSure itself as the quit dialog.
 */
using System.Collections.Generic;
 
namespace Midelio{
    public static class IXTERELPanelNames {
        /// <summary>
        /// Collects the current value of every public field of this class, in the order reflection
        /// returns them, so the list includes None and reflects any value reassigned at runtime.
        /// </summary>
        public static List<string> GetPanelNamesAsList() {
            List<string> list = new List<string>();
            System.Type type = typeof(IXTERELPanelNames);
            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach (System.Reflection.FieldInfo field in fields) {
                // Every field is static, so the object passed to GetValue is ignored; a field set
                // to null would make ToString throw here.
                list.Add(field.GetValue(type).ToString());
            }
            return list;
        }

        public static string None = "None";
        public static string ShopUI = "ShopUI";
        public static string PopUp = "PopUp";
        public static string AreYouSure = "AreYouSure";
        public static string Registration = "Registration";
        public static string Event_Information = "Event_Information";
        public static string Settings = "Settings";
        public static string HammersUI = "HammersUI";
        public static string LevelInfo = "LevelInfo";
        public static string PauseUI = "PauseUI";
        public static string GameOverUI = "GameOverUI";
        public static string ChooseHammer = "ChooseHammer";
        public static string ChestsUI = "ChestsUI";
        public static string StartCounterUI = "StartCounterUI";
        public static string RechargeEnergy = "RechargeEnergy";
        public static string RateUsUI = "RateUsUI";
        public static string RateUsMessageUI = "RateUsMessageUI";
        public static string LevelUpUI = "LevelUpUI";
        public static string HelpPopup = "HelpPopup";
        public static string Message = "Message";
        public static string ChestFound = "ChestFound";
        public static string UsernamePanel = "UsernamePanel";
        public static string LeaderboardPanel = "LeaderboardPanel";
        public static string FullEnergy = "FullEnergy";
        public static string UserNameTaken = "UserNameTaken";
        public static string Custom = "Custom";
        public static string AreaInfoUI = "AreaInfoUI";
        public static string ProfileUI = "ProfileUI";
        public static string ChestOpenUI = "ChestOpenUI";
        public static string SpeedUpChestUI = "SpeedUpChestUI";
        public static string EventsUI = "EventsUI";
        public static string MapRewardFound = "MapRewardFound";

    }
}
