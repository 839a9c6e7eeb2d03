/*
 * Buff passive that passes EnemyName and SkillModel.Base to GameEvents.ChangeEnemyAppearWeight,
 * then starts the inherited StartBuffCycle coroutine for the hammer.
 */
using UnityEngine;

public class Skill_Increase_Enemy_Chance : Skill_Buff
{
    [Tooltip("All enemies containing this keyword will be affected")]
    public string EnemyName;

    public override void ApplyPassiveEffect(Hammer_Instance hammer)
    {
        base.ApplyPassiveEffect(hammer);

        GameEvents.ChangeEnemyAppearWeight(EnemyName, SkillModel.Base);

        StartCoroutine(StartBuffCycle(hammer));
    }
}
