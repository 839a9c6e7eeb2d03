// "00b Loaders", the managers' part for the store and energy: the energy recharge watcher, and the
// item store of the game's framework as its inspector sets it: StoreController's catalogue, and the
// player's first inventory (some gold, one free equipment slot per group) that UserInventoryController
// keeps until a saved one is read.
using System.Collections.Generic;
using Midelio;
using UnityEngine;

namespace Host
{
    public static partial class Managers
    {
        public const int StartingGold = 100;

        private static void Store(Transform managers)
        {
            var recharge = Scenes.Add<PFEnergyRecharge>("PFEnergyRecharge", managers);
            recharge.CurrencyKey = "EN";
            recharge.MaxEnergyLocalNotificationId = "energy_full";

            managers.GetComponentInChildren<StoreController>().StoreItems = new[]
            {
                StoreItem("Gold", IXTERELItemKeys.GOLD, true, IXTERELGroupItemKeys.Other),
                StoreItem("Ticket", IXTERELItemKeys.TICKET, true, IXTERELGroupItemKeys.Other),
                StoreItem("Mine", IXTERELItemKeys.MINES, false, IXTERELGroupItemKeys.Mine,
                    new BF_Stat { StatKey = IXTERELStatKeys.Damage, Name = "Damage", MinValue = 1f, MaxValue = 10f, CurrentValue = 1f }),
                StoreItem("Shipyard", IXTERELItemKeys.SHIPYARD, false, IXTERELGroupItemKeys.Shipyard,
                    new BF_Stat { StatKey = IXTERELStatKeys.Speed, Name = "Speed", MinValue = 5f, MaxValue = 1f, CurrentValue = 5f, HigherIsBetter = false })
            };

            var data = managers.GetComponentInChildren<UserInventoryController>().Data;
            data.Items.Add(new BF_UserItem("Gold", IXTERELItemKeys.GOLD, "", IXTERELGroupItemKeys.Other, new List<BF_Stat>(), StartingGold));
            foreach (var group in new[] { IXTERELGroupItemKeys.Mine, IXTERELGroupItemKeys.Shipyard })
            {
                data.Equipment.Add(new BF_UserItem("", IXTERELItemKeys.NONE, "", group, new List<BF_Stat>(), 0));
            }
        }

        private static BF_StoreItem StoreItem(string name, IXTERELItemKeys key, bool consumable, IXTERELGroupItemKeys group, params BF_Stat[] stats)
        {
            return new BF_StoreItem(name, key, consumable) { Description = name, GroupKey = group, ItemStats = new List<BF_Stat>(stats) };
        }
    }
}
