/*
 * Binds the equipment slots to the slot widgets: binder i shows slot i, set up from the saved
 * inventory at Start and refreshed on each equip event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Midelio
{
    public class EquipmentBinder : MonoBehaviour
    {
        public List<BF_ItemGruopBinder> ItemGroupBinders;

        void Start()
        {
            Init();

            BFEventsUser.OnItemEquipped += ItemEquipped;
        }

        void OnDestroy()
        {
            BFEventsUser.OnItemEquipped -= ItemEquipped;
        }

        void Init()
        {
            // Assumes there are at least as many binders as equipment slots, since index i walks
            // the slots.
            int i = 0;

            foreach (var item in Singleton<UserController>.Instance.Inventory.Data.Equipment)
            {
                ItemGroupBinders[i].Setup(i, item.ItemKey, item.GroupKey);
                i += 1;
            }
        }

        void ItemEquipped(IXTERELItemKeys key, int slot)
        {
            // Only the binder for the affected slot is refreshed.
            ItemGroupBinders[slot].Setup(slot, key);
        }
    }
}
