/*
 * Buff passive whose own work is only starting the inherited buff cycle.
 */
using UnityEngine;

public class Skill_WoolAmount : Skill_Buff
{
    public override void ApplyPassiveEffect(Hammer_Instance hammer)
    {
        base.ApplyPassiveEffect(hammer);
        StartCoroutine(StartBuffCycle(hammer));
    }
}
