/*
 * Serializable data for timed events and the player's per-event completion flags.
 */
using System;
using UnityEngine;

[Serializable]
public class EventDTO : BaseLevelDTO
{
    public string Start;
    public string End;
    public int EventId;
    public int Limit;
    public EventTypes EventType;
    public string Leaderboard;

    /// <summary>
    /// Parsed from the string on every access, and DateTime.Parse throws if the text is not a date.
    /// </summary>
    public DateTime StartDate => DateTime.Parse(Start);
    public DateTime EndDate => DateTime.Parse(End);
}

[Serializable]
public class EventProgress
{
    public int EventId;
    public bool Done;
}

[Serializable]
public class EventProgress_Array
{
    /// <summary>
    /// Array wrapper so JsonUtility can read the progress list.
    /// </summary>
    public EventProgress[] Progress;
}
