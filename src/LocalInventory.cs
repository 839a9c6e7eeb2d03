/*
 * The player's inventory saved on the device: virtual currency balances by code and each item
 * flattened into a LocalItem. PFPlayerData rebuilds the items with LocalItem.GetItemInstance.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

[Serializable]
public class LocalInventory : MidelioSerializableObject
{
    public Dictionary<string, int> Currencies;
    public List<LocalItem> Items;

    /// <summary>
    /// Copies both collections, so later changes to the live inventory don't alter the save.
    /// </summary>
    public LocalInventory(Dictionary<string, int> currencies, List<ItemInstance> items)
    {
        Currencies = currencies != null ? new Dictionary<string, int>(currencies) : new Dictionary<string, int>();
        Items = new List<LocalItem>();
        if (items != null)
        {
            foreach (var item in items)
            {
                Items.Add(new LocalItem(item));
            }
        }
    }
}
