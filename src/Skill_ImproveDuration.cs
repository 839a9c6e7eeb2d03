/*
 * Passive that multiplies the active skill's Base and Awaken by its Duration, for example 3 × 1.5
 * = 4.5.
 */
using UnityEngine;

public class Skill_ImproveDuration : Skill_Gameplay
{
    public override void ApplyPassiveEffect(Hammer_Instance hammer)
    {
        base.ApplyPassiveEffect(hammer);

        hammer.GetActiveSkill().Base *= SkillModel.Duration;
        hammer.GetActiveSkill().Awaken *= SkillModel.Duration;
    }
}
