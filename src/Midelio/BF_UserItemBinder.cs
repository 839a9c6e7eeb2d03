/*
 * One tile in the inventory grid. A click broadcasts its key as the selection for slot binders,
 * while Equip puts it straight into a slot of its group. Icon is the sprite named after the key.
 */
using UnityEngine;

namespace Midelio
{
    public class BF_UserItemBinder : MonoBehaviour
    {
        public IXTERELItemKeys ItemKey;
        public string Name;

        [Tooltip("The path of the spritesheet from resources folder.")]
        public string SpriteSheetPath = "items";

        public Sprite Icon { get { return BFHelpers.GetSpriteFromSpriteSheet(SpriteSheetPath, ItemKey.ToString()); } }

        public void Equip()
        {
            Singleton<UserController>.Instance.Inventory.EquipItem(ItemKey);
        }

        public void Setup(string name)
        {
            Name = name;
        }

        public void OnClick()
        {
            BFEventsUser.ItemSelected(ItemKey);
        }
    }
}
