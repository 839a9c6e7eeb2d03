/*
 * Fills a grid with one tile per item whose amount is above zero, then adds tiles as OnItemOwned
 * reports new ones. Tiles are never removed, even when an amount drops to zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Midelio
{
    public class InventoryBinder : MonoBehaviour
    {
        public Transform Grid;
        public GameObject ItemBinderPrefab;

        /// <summary>
        /// Keys that already have a tile, which guards against adding a tile twice for the same
        /// key.
        /// </summary>
        List<IXTERELItemKeys> _listed;

        void Start()
        {
            Init();
            BFEventsUser.OnItemOwned += AddUserItem;
        }

        void OnDestroy()
        {
            BFEventsUser.OnItemOwned -= AddUserItem;
        }

        void Init()
        {
            _listed = new List<IXTERELItemKeys>();
            List<BF_UserItem> items = Singleton<UserController>.Instance.Inventory.Data.Items;
            foreach (var item in items)
            {
                if (item.ItemAmount > 0)
                {
                    //Add de item key to list;
                    _listed.Add(item.ItemKey);
                    GameObject go = GameObject.Instantiate(ItemBinderPrefab, Grid);
                    BF_UserItemBinder bub = go.GetComponent<BF_UserItemBinder>();
                    bub.ItemKey = item.ItemKey;
                    bub.Setup(item.Name);
                }
            }
        }

        void AddUserItem(IXTERELItemKeys key)
        {
            // ItemBalanceChanged has already updated Data before raising the event, so the item is
            // found. For example, a first purchase (amount 1) adds a tile, and a second purchase
            // is already listed and skipped.
            BF_UserItem item = Singleton<UserController>.Instance.Inventory.GetItem(key);
            if (item.ItemAmount > 0 && !_listed.Contains(key))
            {
                _listed.Add(key);
                GameObject go = GameObject.Instantiate(ItemBinderPrefab, Grid);
                BF_UserItemBinder bub = go.GetComponent<BF_UserItemBinder>();
                bub.ItemKey = item.ItemKey;
                bub.Setup(item.Name);
            }
        }
    }
}
