/*
 * Copies a game service item record into a flat object that can be saved on the device, and
 * rebuilds the record from it. The constructor copies each field and turns the bundle list and
 * custom data into JSON text. GetItemInstance reverses this, parsing that text back into a list
 * and a string dictionary, so a round trip restores the same item.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;

[Serializable]
public class LocalItem : MidelioSerializableObject
{
    public string ItemId;
    public string ItemInstanceId;
    public string ItemClass;
    public DateTime? PurchaseDate;
    public DateTime? Expiration;
    public int? RemainingUses;
    public int? UsesIncrementedBy;
    public string Annotation;
    public string CatalogVersion;
    public string BundleParent;
    public string DisplayName;
    public string UnitCurrency;

    public uint UnitPrice;

    /// <summary>
    /// JSON array text, for example a bundle of two items becomes an array of two strings, read
    /// back as List&lt;string&gt;.
    /// </summary>
    public string BundleContents;
    public string CustomData;

    /// <summary>
    /// instance must not be null, since every field is read from it.
    /// </summary>
    public LocalItem(ItemInstance instance)
    {
        ItemId = instance.ItemId;
        ItemInstanceId = instance.ItemInstanceId;
        ItemClass = instance.ItemClass;
        PurchaseDate = instance.PurchaseDate;
        Expiration = instance.Expiration;
        RemainingUses = instance.RemainingUses;
        UsesIncrementedBy = instance.UsesIncrementedBy;
        Annotation = instance.Annotation;
        CatalogVersion = instance.CatalogVersion;
        BundleParent = instance.BundleParent;
        DisplayName = instance.DisplayName;
        UnitCurrency = instance.UnitCurrency;
        UnitPrice = instance.UnitPrice;
        BundleContents = JsonWrapper.SerializeObject(instance.BundleContents);
        CustomData = JsonWrapper.SerializeObject(instance.CustomData);
    }

    public ItemInstance GetItemInstance()
    {
        // The JSON shapes here must match what the constructor wrote.
        return new ItemInstance
        {
            ItemId = ItemId,
            ItemInstanceId = ItemInstanceId,
            ItemClass = ItemClass,
            PurchaseDate = PurchaseDate,
            Expiration = Expiration,
            RemainingUses = RemainingUses,
            UsesIncrementedBy = UsesIncrementedBy,
            Annotation = Annotation,
            CatalogVersion = CatalogVersion,
            BundleParent = BundleParent,
            DisplayName = DisplayName,
            UnitCurrency = UnitCurrency,
            UnitPrice = UnitPrice,
            BundleContents = JsonWrapper.DeserializeObject<List<string>>(BundleContents),
            CustomData = JsonWrapper.DeserializeObject<Dictionary<string, string>>(CustomData),
        };
    }
}
