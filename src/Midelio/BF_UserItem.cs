/*
 * An item the player has: the base item fields plus ItemAmount. Callers pass 1 when equipping an
 * unseen item, 0 when unlocking, and the change amount when it arrives through an event.
 */
using System;
using System.Collections.Generic;

namespace Midelio
{
    [Serializable]
    public class BF_UserItem : BF_Item
    {
        public int ItemAmount;

        public BF_UserItem(string name, IXTERELItemKeys itemKey, string description, IXTERELGroupItemKeys group, List<BF_Stat> stats, int amount)
        {
            this.Name = name;
            this.ItemKey = itemKey;
            this.Description = description;
            this.GroupKey = group;
            // A copy of each stat, so upgrading the user's item leaves the store's catalogue as it is.
            this.ItemStats = stats?.ConvertAll(s => new BF_Stat { StatKey = s.StatKey, Name = s.Name, UpgradeLevel = s.UpgradeLevel, MinValue = s.MinValue, MaxValue = s.MaxValue, CurrentValue = s.CurrentValue, HigherIsBetter = s.HigherIsBetter });
            this.ItemAmount = amount;
        }
    }
}
