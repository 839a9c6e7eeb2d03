/*
 * Binds a scene object to one catalogue item by key. It resolves the store entry in Start and
 * exposes the item's name, description and icon, plus the user's current amount, for UI.
 */
using UnityEngine;

namespace Midelio
{
    public class BFItemBinder : MonoBehaviour
    {
        [Header("Item")] public IXTERELItemKeys ItemKey;

        [HideInInspector] public BF_StoreItem item;
        [Tooltip("The path of the spritesheet from resources folder.")]
        public string SpriteSheetPath = "items";
        /// <summary>
        /// Name and Description return empty strings until Start has run, or when the key has no
        /// catalogue entry.
        /// </summary>
        public string Name
        {
            get
            {
                if (item != null)
                {
                    return item.Name;
                }

                return string.Empty;
            }
        }

        public string Description
        {
            get
            {
                if (item != null)
                {
                    return item.Description;
                }

                return string.Empty;
            }
        }

        public Sprite Icon
        {
            get
            {
                // The sprite is looked up by the enum name on every access.
                return BFHelpers.GetSpriteFromSpriteSheet(SpriteSheetPath, ItemKey.ToString());
            }
        }

        public int UserItemAmount
        {
            get { return Singleton<UserController>.Instance.Inventory.GetItemAmount(ItemKey); }
        }

        protected virtual void Start()
        {
            item = Singleton<StoreController>.Instance.GetStoreItem(ItemKey);
        }
    }
}
