/*
 * Buff that, while applied, lets the hammer freeze on hit for SkillModel.Base, and on removal
 * turns freezing off and zeroes the duration.
 */
using UnityEngine;

public class Skill_FreezeOnHitBuff : Skill_Buff
{
	public override void ApplyBuff(Hammer_Instance hammer)
	{
		base.ApplyBuff (hammer);

		hammer.OnHitFreezeDuration = SkillModel.Base;
		hammer.CanFreeze = true;
	}

	public override void RemoveBuff(Hammer_Instance hammer)
	{
		base.RemoveBuff (hammer);

		hammer.CanFreeze = false;
		hammer.OnHitFreezeDuration = 0;
	}	
}
