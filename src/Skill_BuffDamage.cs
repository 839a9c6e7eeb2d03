/*
 * While active, adds the hammer's base smash damage times Base (or Awaken for awakened hammers) to
 * BonusDamage: with 10 damage and 0.5, that is +5. A hammer hit starts the buff with probability
 * Data. Both trigger paths overwrite the model's Awaken with Base, which persists afterwards.
 */
using UnityEngine;
using System.Globalization;

public class Skill_BuffDamage : Skill_Buff 
{
	public override void ApplyBuff (Hammer_Instance hammer)
	{
		base.ApplyBuff (hammer);
		float val = !hammer.Awaken ? SkillModel.Base : SkillModel.Awaken;
		hammer.BonusDamage += hammer.BaseSmashDamage * val;
	}

	public override void HandleUse (Hammer_Instance hammer)
	{
		base.HandleUse (hammer);
	}

	public override void HandleSkillUseTrigger(Hammer_Instance hammer)
	{
		base.HandleSkillUseTrigger(hammer);
		SkillModel.Awaken = SkillModel.Base;
	}

	public override void RemoveBuff (Hammer_Instance hammer)
	{
		base.RemoveBuff (hammer);
	}

	public override void HandleHammerHitTrigger(Hammer_Instance hammer)
	{
		base.HandleHammerHitTrigger(hammer);
		float hitChance = float.Parse(SkillModel.Data, CultureInfo.InvariantCulture);
		if(Random.Range (0f, 1f) < hitChance)
		{
			SkillModel.Awaken = SkillModel.Base;
			HandleUse(hammer);
		}
	}
}
