/*
 * Holds the static events for daily mission progress and the serializable mission models that
 * JsonUtility reads and writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

public static class DailyEvents
{
    public static System.Action<string, int, bool> OnDailyUpdated;
    public static System.Action OnResetMissionsProgress;
    public static System.Action OnSaveMissionsProgress;

    /// <summary>
    /// Each raiser checks for subscribers first, so raising an event with none attached does
    /// nothing. onlyLocal defaults to true.
    /// </summary>
    public static void DailyUpdated(string id, int amount, bool onlyLocal = true)
    {
        if(OnDailyUpdated != null)
        {
            OnDailyUpdated(id, amount, onlyLocal);
        }
    }

    public static void ResetMissionsProgress()
    {
        if(OnResetMissionsProgress != null)
        {
            OnResetMissionsProgress();
        }
    }

    public static void SaveMissionsProgress()
    {
        if(OnSaveMissionsProgress != null)
        {
            OnSaveMissionsProgress();
        }
    }
}

[Serializable]
public class DailyMission_Model
{
    public string Id;
    public int Amount;
    public int Total;
    public bool IsComplete;
    public bool IsCollected;
    public MRewardResult Reward; 
    /// <summary>
    /// Marked NonSerialized, so JSON round trips drop this flag.
    /// </summary>
    [NonSerialized]public bool NeedsToSync;
}

[Serializable]
public class DailyMissions
{
    /// <summary>
    /// A wrapper object is needed because JsonUtility serializes objects, not a top-level list.
    /// </summary>
    public List<DailyMission_Model> Missions;
}
