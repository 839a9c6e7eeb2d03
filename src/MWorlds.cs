/*
 * World configuration: MWorlds holds attack timing and limits plus MWorld entries. Each MWorld has
 * its costs, per-level costs, set bonus and tiers, and each MTier pairs an MCost with an
 * MRewardRequest.
 */
using System;

[Serializable]
public class MWorlds
{
    public int TimeBetweenAttacks;
    public int TotalAttacks;
    public int UnlockedCellsPerAttack;
    public MWorld[] Worlds;
}
[Serializable]
public class MWorld
{
    public int WorldId;
    public string Name;
    public int LevelNeeded;
    public MCost Cost;
    public string Part;
    public MCost[] LevelCosts;
    public int NBLevels;
    public float BossProbability;
    public int MapRewardId;
    public int[] Hammers;
    public MSetBonus SetBonus;
    public MTier[] Tiers;
    public int MaxAttacks;
}
[Serializable]
public class MTier
{
    public MCost Cost;
    public MRewardRequest Reward;
}
