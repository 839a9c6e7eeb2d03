/*
 * Passive that adds its Base to both Base and Awaken of the hammer's active skill, for example 0.5
 * + 0.2 = 0.7.
 */
using UnityEngine;

public class Skill_ImproveDMG : Skill_Gameplay
{
    public override void ApplyPassiveEffect(Hammer_Instance hammer)
    {
        base.ApplyPassiveEffect(hammer);

        hammer.GetActiveSkill().Base += SkillModel.Base;
        hammer.GetActiveSkill().Awaken += SkillModel.Base; 
    }
}
