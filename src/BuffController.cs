/*
 * Keeps a static list of active Skill_Buff instances and raises a per-buff event and a whole-list
 * event after each add or remove. ResetBuffList must run before the first AddBuff or RemoveBuff,
 * because the list starts unset.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BuffController
{
    private static List<Skill_Buff> _buffs;

    /// <summary>
    /// Listeners get the same list instance that this class keeps.
    /// </summary>
    public static System.Action<List<Skill_Buff>> OnBuffListChanged;
    public static System.Action<Skill_Buff> OnBuffAdded;
    public static System.Action<Skill_Buff> OnBuffRemoved;

    public static void ResetBuffList()
    {
        _buffs = new List<Skill_Buff>();
    }

    public static void AddBuff(Skill_Buff buff)
    {
        _buffs.Add(buff);

        if(OnBuffAdded != null)
            OnBuffAdded(buff);

        if (OnBuffListChanged != null)
            OnBuffListChanged(_buffs);
    }

    public static void RemoveBuff(Skill_Buff buff)
    {
        _buffs.Remove(buff);
        if (OnBuffRemoved != null)
            OnBuffRemoved(buff);

        if (OnBuffListChanged != null)
            OnBuffListChanged(_buffs);
    }
}
