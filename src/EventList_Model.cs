/*
 * Serializable container for a list of PlayerEvent_Model records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventList_Model  
{
    public List<PlayerEvent_Model> Events;
}
