/*
 * Static event hub for the store: an item's stat upgrade was confirmed by the player.
 */
using System;

namespace Midelio
{
    public static class BFEventsStore
    {
        public static Action<IXTERELItemKeys, UpgradeData> OnUpgradeConfirmed;

        public static void UpgradeConfirmed(IXTERELItemKeys key, UpgradeData upgrade)
        {
            if (OnUpgradeConfirmed != null)
            {
                OnUpgradeConfirmed(key, upgrade);
            }
        }
    }
}
