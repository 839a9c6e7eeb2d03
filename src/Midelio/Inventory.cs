/*
 * Serializable save data made of the owned items and the equipment slots.
 */
using System;
using System.Collections.Generic;

namespace Midelio
{
    [Serializable]
    public class Inventory
    {
        [UnityEngine.Tooltip("All user items.")]
        public List<BF_UserItem> Items;
        [UnityEngine.Tooltip("Items equipped.")]
        public List<BF_UserItem> Equipment;
    }
}
