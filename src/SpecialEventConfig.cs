/*
 * A serializable wrapper that holds an array of event definitions.
 */
using Midelio;
using UnityEngine;

[System.Serializable]
public class SpecialEventConfig
{
    public EventDTO[] SpecialEvents;
}
