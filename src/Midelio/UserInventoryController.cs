/*
 * Holds the player's inventory, meaning owned items plus a fixed list of equipment slots, and
 * writes it to a file under persistentDataPath after each change. Item-amount and upgrade events
 * arrive through subscriptions, while the binders call equipping directly. Each equipment slot
 * holds an item whose GroupKey decides which items fit there, and a slot whose item key is NONE
 * counts as free. Components that read Data at their own Start rely on LoadUserInformation having
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Midelio
{
    public class UserInventoryController : MonoBehaviour
    {

        [Tooltip("True if the application use a server to load and save user information, false if does not.")]
        public bool UseServer = false;

        public Inventory Data;

        void OnEnable()
        {
            BFEventsUser.OnItemAmountChanged += ItemBalanceChanged;
            BFEventsStore.OnUpgradeConfirmed += UpgradeItemStat;
        }

        void OnDisable()
        {
            BFEventsUser.OnItemAmountChanged -= ItemBalanceChanged;
            BFEventsStore.OnUpgradeConfirmed -= UpgradeItemStat;
        }

        public void LoadUserInformation()
        {
            if (UseServer)
            {
            }
            else
            {
                // When no inventory comes back from the file, the Data set in the inspector is
                // kept and written out as the first save.
                var localInventory = Serializer.LoadSerializableObjectFromFile<Inventory>(Application.persistentDataPath + "/localUser");
                if (localInventory == null)
                {
                    SaveUserInformation();
                }
                else
                {
                    Data = localInventory;
                }
            }
        }

        public void SaveUserInformation()
        {
            if (UseServer)
            {
            }
            else
            {
                Serializer.SaveSerializableObjectToFile(Data, Application.persistentDataPath + "/localUser");
            }
        }

        public void ItemBalanceChanged(IXTERELItemKeys key, int amountChanged)
        {
            // Only the first item with the key is changed. A key not yet owned is built from the
            // store definition with amountChanged as its starting amount, and OnItemOwned fires
            // whether the amount rose or fell.
            var item = Data.Items.Where(it => it.ItemKey == key).FirstOrDefault();
            if (item == null)
            {
                var storeItem = Singleton<StoreController>.Instance.GetStoreItem(key);
                BF_UserItem newItem = new BF_UserItem(storeItem.Name, storeItem.ItemKey, storeItem.Description, storeItem.GroupKey, storeItem.ItemStats, amountChanged);
                Data.Items.Add(newItem);
            }
            else
            {
                item.ItemAmount += amountChanged;
            }

            BFEventsUser.ItemOwned(key);
            SaveUserInformation();
        }

        public BF_UserItem GetItem(IXTERELItemKeys key)
        {
            return Data.Items.Where(it => it.ItemKey == key).FirstOrDefault();
        }

        public int GetItemAmount(IXTERELItemKeys key)
        {
            BF_UserItem item = GetItem(key);
            if (item != null)
            {
                return item.ItemAmount;
            }
            return 0;
        }

        /// <summary>
        /// Each upgrade entry moves its stat in the better direction, e.g. a lower-is-better value
        /// of 5 with an upgrade of 1 becomes 4, and raises that stat's UpgradeLevel by one.
        /// </summary>
        void UpgradeItemStat(IXTERELItemKeys itemKey, UpgradeData upgrade)
        {
            var item = GetItem(itemKey);

            foreach (var up in upgrade.Upgrade)
            {
                var stat = item.GetStat(up.StatKey);

                if (stat.HigherIsBetter)
                {
                    stat.CurrentValue += up.UpgradeValue;
                }
                else
                {
                    stat.CurrentValue -= up.UpgradeValue;
                }

                stat.UpgradeLevel++;
            }

            SaveUserInformation();
        }

        public void EquipItem(IXTERELItemKeys key, int slot)
        {
            var item = Data.Items.Where(it => it.ItemKey == key).FirstOrDefault();

            if (item == null)
            {
                //create item with amount 1
                var storeItem = Singleton<StoreController>.Instance.GetStoreItem(key);
                item = new BF_UserItem(storeItem.Name, storeItem.ItemKey, storeItem.Description, storeItem.GroupKey, storeItem.ItemStats, 1);
                Data.Items.Add(item);
            }

            // The item is equipped only if it is in no slot yet, the index is in range and the
            // slot's group matches; otherwise nothing changes, though the file is still saved.
            if (!IsEquipped(item) && slot < Data.Equipment.Count && Data.Equipment[slot].GroupKey == item.GroupKey)
            {
                Data.Equipment[slot] = item;
                BFEventsUser.ItemEquipped(item.ItemKey, slot);
            }

            SaveUserInformation();
        }

        public void EquipItem(IXTERELItemKeys key)
        {
            var item = Data.Items.Where(it => it.ItemKey == key).FirstOrDefault();

            if (item == null)
            {
                var storeItem = Singleton<StoreController>.Instance.GetStoreItem(key);
                item = new BF_UserItem(storeItem.Name, storeItem.ItemKey, storeItem.Description, storeItem.GroupKey, storeItem.ItemStats, 1);
                Data.Items.Add(item);
            }

            if (!IsEquipped(item))
            {
                // Fills the lowest free slot of the item's group, and when all are taken it
                // replaces the highest one, e.g. group slots 2 and 4 both full puts the item in
                // slot 4. With no slot for the group nothing is equipped.
                var equipmentSlots = GetEquipmentSlots(item.GroupKey);
                if (equipmentSlots.Count > 0)
                {
                    bool setted = false;
                    foreach (var slot in equipmentSlots)
                    {
                        if (slot < Data.Equipment.Count)
                        {
                            if (Data.Equipment[slot].ItemKey == IXTERELItemKeys.NONE)
                            {
                                Data.Equipment[slot] = item;
                                setted = true;
                                BFEventsUser.ItemEquipped(item.ItemKey, slot);
                                break;
                            }
                        }
                        else
                        {
                            Debug.LogError("You must to set the Equipment size equal to EquipmentKey size");
                        }
                    }

                    if (!setted)
                    {
                        Data.Equipment[equipmentSlots[(equipmentSlots.Count - 1)]] = item;
                        BFEventsUser.ItemEquipped(item.ItemKey, equipmentSlots[(equipmentSlots.Count - 1)]);
                    }
                }
                SaveUserInformation();
            }
        }

        bool IsEquipped(BF_UserItem itemToEquip)
        {
            // Membership is tested with List.Contains, so the item's Equals decides the match.
            if (Data.Equipment.Contains(itemToEquip))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indices come out in ascending order, which EquipItem relies on to pick the lowest free
        /// slot and to fall back to the highest.
        /// </summary>
        List<int> GetEquipmentSlots(IXTERELGroupItemKeys key)
        {
            List<int> allSlots = new List<int>();

            for (int i = 0; i < Data.Equipment.Count; i++)
            {
                if (Data.Equipment[i].GroupKey == key)
                {
                    allSlots.Add(i);
                }
            }

            return allSlots;
        }

        /// <summary>
        /// The item is added without checking its key, and lookups by key return the first match.
        /// </summary>
        public void UnlockItem(BF_UserItem item)
        {
            Data.Items.Add(item);
            BFEventsUser.ItemUnlocked(item.ItemKey);
            SaveUserInformation();
        }

        public void UnlockItem(BF_StoreItem item)
        {
            Debug.Log("asdas");
            // Amount 0 means the item is unlocked but gets no tile in InventoryBinder, which lists
            // only amounts above zero.
            BF_UserItem itemTO = new BF_UserItem(item.Name, item.ItemKey, item.Description, item.GroupKey, item.ItemStats, 0);
            Data.Items.Add(itemTO);
            BFEventsUser.ItemUnlocked(item.ItemKey);
            SaveUserInformation();
        }
    }
}
