/*
 * Holds the store catalogue, set up in the Inspector, and the serializable item and stat types it
 * is built from. Lookups go by key: GetStoreItem returns the first catalogue entry with that item
 * key, and an item's GetStat returns the first stat with that stat key. Each returns null when
 * nothing matches. User amounts come from the user inventory, not from the catalogue.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Midelio
{
    public class StoreController : Singleton<StoreController>
    {
        [Tooltip("The minimun possible value")]
        public BF_StoreItem[] StoreItems;

        public int GetUserItemAmount(IXTERELItemKeys key)
        {
            return Singleton<UserController>.Instance.Inventory.GetItemAmount(key);
        }

        public BF_StoreItem GetStoreItem(IXTERELItemKeys key)
        {
            // Duplicate keys may exist in the array, but only the first matching entry is ever
            // returned.
            return StoreItems.Where(it => it.ItemKey == key).FirstOrDefault();
        }
    }

    [System.Serializable]
    public class BF_Item
    {
        public string Name;
        public string Description;
        public IXTERELItemKeys ItemKey;
        public IXTERELGroupItemKeys GroupKey;
        public List<BF_Stat> ItemStats;

        /// <summary>
        /// BF_StoreItem's constructor calls this one implicitly, so it sets only the name, key and
        /// consumable flag. Description, group and stats keep their defaults.
        /// </summary>
        public BF_Item()
        {
        }


        public BF_Item(string name, IXTERELItemKeys itemKey, string description, IXTERELGroupItemKeys group, List<BF_Stat> stats)
        {
            Name = name;
            ItemKey = itemKey;
            Description = description;
            GroupKey = group;
            ItemStats = stats;
        }

        public BF_Stat GetStat(IXTERELStatKeys key)
        {
            return ItemStats.Where(s => s.StatKey == key).FirstOrDefault();
        }
    }

    [System.Serializable]
    public class BF_Stat
    {
        public IXTERELStatKeys StatKey;
        public string Name;
        [Tooltip("The amount of times the stat was upgraded")]
        public int UpgradeLevel;
        [Tooltip("The worst possible value")]
        public float MinValue;
        [Tooltip("The best possible value")]
        public float MaxValue;
        [Tooltip("The current value")]
        public float CurrentValue;
        public bool HigherIsBetter = true;
    }

    [System.Serializable]
    public class BF_StoreItem : BF_Item
    {
        [Tooltip("True if can be purchased more than once")]
        public bool IsConsumable;

        public BF_StoreItem(string name, IXTERELItemKeys itemKey, bool isConsumable)
        {
            Name = name;
            ItemKey = itemKey;
            IsConsumable = isConsumable;
        }
    }
}
