/*
 * Serializable wrappers that let JsonUtility read the daily and weekly event arrays.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyEventConfig
{
    public EventDTO[] DailyEvents;
}

[Serializable]
public class WeeklyEventConfig
{
    public EventDTO[] WeeklyEvents;
}
