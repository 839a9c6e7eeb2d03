/*
 * Static event hub for changes to the user's items: owned, equipped in a slot, unlocked, selected
 * in a list, and balance changes (a negative amount is a spend). Raising an event with no
 * subscribers does nothing.
 */
using System;

namespace Midelio
{
    public static class BFEventsUser
    {
        public static Action<IXTERELItemKeys> OnItemOwned;
        public static Action<IXTERELItemKeys, int> OnItemEquipped;
        public static Action<IXTERELItemKeys> OnItemUnlocked;
        public static Action<IXTERELItemKeys> OnItemSelected;
        public static Action<IXTERELItemKeys, int> OnItemAmountChanged;

        public static void ItemOwned(IXTERELItemKeys key)
        {
            if (OnItemOwned != null)
            {
                OnItemOwned(key);
            }
        }

        public static void ItemEquipped(IXTERELItemKeys key, int slot)
        {
            if (OnItemEquipped != null)
            {
                OnItemEquipped(key, slot);
            }
        }

        public static void ItemUnlocked(IXTERELItemKeys key)
        {
            if (OnItemUnlocked != null)
            {
                OnItemUnlocked(key);
            }
        }

        public static void ItemSelected(IXTERELItemKeys key)
        {
            if (OnItemSelected != null)
            {
                OnItemSelected(key);
            }
        }

        public static void ItemAmountChanged(IXTERELItemKeys key, int amountChanged)
        {
            if (OnItemAmountChanged != null)
            {
                OnItemAmountChanged(key, amountChanged);
            }
        }
    }
}
