/*
 * Static relay for matchmaking state changes and found opponents; with no subscribers, the calls
 * do nothing.
 */
using System;
using UnityEngine;

public static class Matchmaking_Events
{
    public static Action<int> OnStateChanged;
    public static Action<int, string> OnOpponentFound;

    public static void StateChanged(int status)
    {
        OnStateChanged?.Invoke(status);
    }

    public static void OpponentFound(int level, string name)
    {
        OnOpponentFound?.Invoke(level, name);
    }
}
