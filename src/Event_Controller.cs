/*
 * Fills EventTable with one row per event from EventsController. At start it loads the row prefab
 * from an asset bundle, then marks each row playable or not from the play counts SPlayfab returns.
 */
using Midelio;
using PlayFab.ClientModels;
using System.Linq;
using UnityEngine;

public class Event_Controller : MonoBehaviour
{
    public Transform EventTable;

    GameObject _eventPrefab;


    void Start()
    {
        _eventPrefab = SAssetBundles.LoadEventPrefab("ui/events", "Event");

        InstanciateEventInformation();
    }

    private void InstanciateEventInformation()
    {

        Events PlayerEvents = SPlayfab.GetEvents();

        foreach (EventDTO currentEvent in Singleton<EventsController>.Instance.GetEvents())
        {

            GameObject go = GameObject.Instantiate(_eventPrefab, EventTable);
            go.name = $"B_{go.name}";
            Event_UI eventUI = go.GetComponent<Event_UI>();

            bool canPlay = true;
            PlayerEvent_Model playerEventPlays = null;

            if (PlayerEvents != null)
            {
                playerEventPlays = PlayerEvents.EventPlays.Where(x => x.Id == currentEvent.EventId).FirstOrDefault();
            }

            // Play is blocked only when a play record exists, the event has a positive Limit and
            // Plays has reached it: Limit 3 with 3 plays disables the row, while Limit 0 never
            // does.
            if (PlayerEvents != null && playerEventPlays != null && currentEvent.Limit >0 && playerEventPlays.Plays >= currentEvent.Limit)
            {
                canPlay = false;
            }

            eventUI.Config_EventUI(currentEvent, canPlay);
        }
    }
}
