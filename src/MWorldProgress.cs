/*
 * Saved per-world progress: MWorldProgress holds a world's state, tier, parts and level lists,
 * built from MAttackedLevel and MUnlockedLevel entries. MPlayerProgress keeps an array of
 * MWorldProgress.
 */
using System;

[Serializable]
public class MWorldProgress
{
    public int WorldId;

    public int State;

    public string PartName;

    public int CurrentTier;

    public int CurrentParts;

    public int NBLevels;

    public bool SetCompleted;

    public int[] LockedLevels;

    public MAttackedLevel[] AttackedLevels;

    public MUnlockedLevel[] UnlockedLevels;

    public int PlayedLevels;
}

[Serializable]
public class MAttackedLevel
{
    //I - Id
    public int I;

    //T - Time
    public string T;

    //D = Difficulty
    public int D;

    //M - Mode
    public int M;

    public MAttackedLevel()
    {
    }
}

[Serializable]
public class MUnlockedLevel
{
    //I - Id
    public int I;

    //D = Difficulty
    public int D;

    //M - Mode
    public int M;

    public MUnlockedLevel()
    {
    }
}
