/*
 * One equipment slot in the UI. It keeps its slot index, its current item key and the last key
 * broadcast through OnItemSelected. A click sends that key to the slot-specific EquipItem, which
 * accepts it only when the item's group matches this slot.
 */
using UnityEngine;

namespace Midelio
{
    public class BF_ItemGruopBinder : MonoBehaviour
    {

        [Tooltip("The path of the spritesheet from resources folder.")]
        public string SpriteSheetPath = "items";

        int _slot;

        IXTERELItemKeys _itemKey;

        /// <summary>
        /// Stays NONE until an item is selected, so until then clicks do nothing. It is not cleared
        /// after equipping.
        /// </summary>
        IXTERELItemKeys _selectedItem = IXTERELItemKeys.NONE;

        [HideInInspector]
        public string Group;

        public Sprite Icon { get { return BFHelpers.GetSpriteFromSpriteSheet(SpriteSheetPath, _itemKey.ToString()); } }

        void Start()
        {
            BFEventsUser.OnItemSelected += ItemSelected;
        }

        void OnDestroy()
        {
            BFEventsUser.OnItemSelected -= ItemSelected;
        }

        public void Setup(int slot, IXTERELItemKeys itemKey, IXTERELGroupItemKeys groupKey)
        {
            _slot = slot;
            _itemKey = itemKey;
            Group = groupKey.ToString();
        }

        /// <summary>
        /// Leaves Group unchanged; EquipmentBinder uses it after an equip event.
        /// </summary>
        public void Setup(int slot, IXTERELItemKeys itemKey)
        {
            _itemKey = itemKey;
            _slot = slot;
        }

        void ItemSelected(IXTERELItemKeys key)
        {
            _selectedItem = key;
        }

        void OnClick()
        {
            if (_selectedItem != IXTERELItemKeys.NONE)
                Singleton<UserController>.Instance.Inventory.EquipItem(_selectedItem, _slot);
        }
    }
}
