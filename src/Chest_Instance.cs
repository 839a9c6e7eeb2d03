/*
 * Runtime record of one owned chest. GetInstance fills it from an item instance, and BaseChest
 * loads the shared Chest_Model definition. GetRemainingTime and CanBeOpened derive a countdown
 * from that model's Time and the server clock.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class Chest_Instance
{
    public string InstanceId;
    public string ItemId;
    public string TimeOpened;
    public int Order;

    private Chest_Model _baseChest;

    /// <summary>
    /// Slack in seconds: CanBeOpened turns true once fewer than this many seconds remain, including
    /// any negative remainder.
    /// </summary>
    private int _graceTime = 5;

    public Chest_Instance()
    {
    }

    public Chest_Model BaseChest
    {
        get
        {
            // Loaded from the catalog once per instance and then cached, so ItemId must already be
            // set.
            if (_baseChest == null)
            {
                CatalogItem item = PFGameData.GetItemFromCatalog("Chests", ItemId);
                _baseChest = JsonUtility.FromJson<Chest_Model>(item.CustomData);
            }
            return _baseChest;
        }
    }

    public static Chest_Instance GetInstance(ItemInstance chestItemInstance)
    {
        Dictionary<string, string> customData = chestItemInstance.CustomData;

        Chest_Instance chest = new Chest_Instance();
        if (customData.ContainsKey("TimeOpened"))
            chest.TimeOpened = customData["TimeOpened"];

        // Order is required and must be numeric. A missing TimeOpened stays null, and
        // GetRemainingTime then returns the full duration.
        chest.Order = int.Parse(customData["Order"]);

        chest.InstanceId = chestItemInstance.ItemInstanceId;
        chest.ItemId = chestItemInstance.ItemId;
        return chest;
    }

    public bool CanBeOpened()
    {
        return GetRemainingTime().TotalSeconds < _graceTime;
    }

    public TimeSpan GetRemainingTime()
    {
        if (string.IsNullOrEmpty(TimeOpened))
            return new TimeSpan(0, BaseChest.Time, 0);

        // TimeOpened is read as milliseconds since the Unix epoch. With Time 60 and the server 45
        // minutes past that start, the result is 15 minutes.
        System.DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        var startDate = startTime.AddMilliseconds(double.Parse(TimeOpened));

        var endDate = startDate.AddMinutes(BaseChest.Time);

        return endDate - SPlayfab.GetServerUtcTime();
    }
}
