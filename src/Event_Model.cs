/*
 * Serializable event definition: id, name, description, start and end times, and its levels.
 */
using System;
using UnityEngine;

[Serializable]
public class Event_Model
{
    public int Id;
    public string Name;
    public string Description;
    public DateTime Start;
    public DateTime End;
    public BaseLevelDTO[] Levels;
}
