/*
 * Buff passive that sends SkillModel.Base to GameEvents.ChangeStayTime, then starts the inherited
 * buff cycle.
 */
using UnityEngine;

public class Skill_SlowerEnemies : Skill_Buff
{
    public override void ApplyPassiveEffect(Hammer_Instance hammer)
    {
        base.ApplyPassiveEffect(hammer);
        GameEvents.ChangeStayTime(SkillModel.Base);
        StartCoroutine(StartBuffCycle(hammer));
    }
}
