// EventDTO.EventType, read as an int from the events title data; an event of no special kind is NONE.
public enum EventTypes
{
    NONE,
    SPECIAL,
    SHEEP_HUNT
}
