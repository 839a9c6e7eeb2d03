/*
 * Holds the event configuration and the player's event progress, and each Config method replaces
 * one of them whole from JSON. GetEvents and MarkAsDone read these fields, so the three event
 * configs and the progress must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Midelio;

public class EventsController : Singleton<EventsController>
{
    public DailyEventConfig DailyEvents;
    public WeeklyEventConfig WeeklyEvents;
    public SpecialEventConfig SpecialEvents;
    public EventProgress_Array Progress;

    public void ConfigDailyEvents(string jsonData)
    {
        DailyEvents = JsonUtility.FromJson<DailyEventConfig>(jsonData);
    }

    public void ConfigWeeklyEvents(string jsonData)
    {
        WeeklyEvents = JsonUtility.FromJson<WeeklyEventConfig>(jsonData);
    }


    public void ConfigSpecialEvents(string jsonData)
    {
        SpecialEvents = JsonUtility.FromJson<SpecialEventConfig>(jsonData);
    }

    public void ConfigProgress(string jsonData)
    {
        Progress = JsonUtility.FromJson<EventProgress_Array>(jsonData);
    }

    public List<EventDTO> GetEvents()
    {
        // An event is active when its start is at or before DateTime.UtcNow and its end is after
        // it. Active daily, weekly and special events are merged into one list.
        return DailyEvents.DailyEvents
            .Where(e => e.StartDate <= DateTime.UtcNow && e.EndDate > DateTime.UtcNow)
            .Union(WeeklyEvents.WeeklyEvents.Where(e => e.StartDate <= DateTime.UtcNow && e.EndDate > DateTime.UtcNow))
            .Union(SpecialEvents.SpecialEvents.Where(e => e.StartDate <= DateTime.UtcNow && e.EndDate > DateTime.UtcNow)).ToList();
    }

    public void MarkAsDone(int eventId)
    {
        // An unknown eventId changes nothing and saves nothing.
        EventProgress progress = Progress.Progress.Where(e => e.EventId == eventId).FirstOrDefault();

        if(progress != null)
        {
            progress.Done = true;
            Dictionary<string, string> data = new Dictionary<string, string>();

            // The whole progress array is written, not only the changed entry.
            data.Add("event_progress", JsonUtility.ToJson(Progress));

            PFPlayerData.SetPlayerData(data);
        }
    }
}
