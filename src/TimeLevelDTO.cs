/*
 * Serializable level data: the level length in seconds, copied into LevelTime.
 */
using System;

[Serializable]
public class TimeLevelDTO
{
    public int Time;
}
