/*
 * Fills each stat viewer with an item's stats, preferring the user's own copy of the item over the
 * catalogue entry so that upgraded values are shown. It refreshes the viewers when an upgrade for
 * the same item is confirmed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Midelio
{
    [RequireComponent(typeof(BFStoreItemBinder))]
    public class BFItemStats : MonoBehaviour
    {
        public List<BFStatViewer> Stats;
        
        private BFStoreItemBinder _binder;

        private void Start()
        {
            _binder = GetComponent<BFStoreItemBinder>();

            UpdateStats();

            BFEventsStore.OnUpgradeConfirmed += UpgradeConfirmed;
        }

        /// <summary>
        /// Unsubscribing here keeps the static event from calling a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            BFEventsStore.OnUpgradeConfirmed -= UpgradeConfirmed;
        }

        private void UpdateStats()
        {
            for (int i = 0; i < Stats.Count; i++)
            {
                // The catalogue entry is looked up here rather than read from _binder.item, which the
                // binder sets in its own Start, which may run after this one.
                BF_Stat storeStat = Singleton<StoreController>.Instance.GetStoreItem(_binder.ItemKey).GetStat(Stats[i].StatKey);
                if (Singleton<UserController>.Instance.Inventory.GetItem(_binder.ItemKey) != null)
                {
                    storeStat = Singleton<UserController>.Instance.Inventory.GetItem(_binder.ItemKey).GetStat(Stats[i].StatKey);
                }
                
                Stats[i].UpdateUI(storeStat);
            }
        }

        private void UpgradeConfirmed(IXTERELItemKeys key, UpgradeData upgrade)
        {
            if (key == _binder.item.ItemKey)
            {
                UpdateStats();
            }
        }
    }
}
