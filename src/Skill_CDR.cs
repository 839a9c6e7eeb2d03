/*
 * Passively multiplies the active skill's cooldown by Base: 0.8 turns 10 seconds into 8.
 */
using UnityEngine;

public class Skill_CDR : Skill_Gameplay 
{
	public override void ApplyPassiveEffect (Hammer_Instance hammer)
	{
		base.ApplyPassiveEffect (hammer);
		hammer.GetActiveSkill().Cooldown *= SkillModel.Base;
	}
}
