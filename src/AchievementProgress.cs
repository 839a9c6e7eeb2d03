/*
 * Serializable integer counters, one per tracked category, holding achievement progress.
 */
using UnityEngine;

[System.Serializable]
public class AchievementProgress
{
    public int Enemies,
        Sheeps,
        Matches,
        Upgrades;
}
