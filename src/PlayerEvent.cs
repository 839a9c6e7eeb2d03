/*
 * Serializable data: each record holds an event id, a play count and an end string, and the
 * records are gathered in one list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerEvent_Model
{
    public int Id;
    public int Plays;
    public string End;
}

[Serializable]
public class Events
{
    public List<PlayerEvent_Model> EventPlays;
}
