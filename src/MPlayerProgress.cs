/*
 * Saved player progress: attack queue data plus per-world progress entries.
 */
using System;
[Serializable]
public class MPlayerProgress
{
    public int QueuedAttacks;
        
    public string LastAttack;

    public MWorldProgress[] WorldProgresses;
    public MPlayerProgress()
    {

    }
}
