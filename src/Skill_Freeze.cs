/*
 * Freezes enemies in three ways. Use raises the Freeze event for Base or Awaken seconds, and a
 * skill-use trigger does so for Duration seconds with probability Data. A hammer hit arms the
 * hammer instance's freeze flag.
 */
using UnityEngine;
using System.Globalization;
using System.Collections;

public class Skill_Freeze : Skill_Gameplay
{
	public bool CanFreezeSheep;
	public bool IgnoresDefenses;
	public override void HandleUse (Hammer_Instance instance)
	{
		base.HandleUse (instance);
		float val = !instance.Awaken ? SkillModel.Base : SkillModel.Awaken;
        GameEvents.Freeze(val, CanFreezeSheep, this.IgnoresDefenses);
	}

	public override void HandleSkillUseTrigger(Hammer_Instance hammer)
	{
		base.HandleSkillUseTrigger(hammer);
		float hitChance = float.Parse(SkillModel.Data, CultureInfo.InvariantCulture);
		if(Random.Range(0f, 1f) < hitChance)
		{
            GameEvents.Freeze(SkillModel.Duration, this.CanFreezeSheep, this.IgnoresDefenses);
		}
	}

	public override void HandleHammerHitTrigger(Hammer_Instance hammer)
	{
		base.HandleHammerHitTrigger(hammer);
		float hitChance = float.Parse(SkillModel.Data, CultureInfo.InvariantCulture);
		if(Random.Range(0f, 1f) < hitChance)
		{
			// Hammer_Damage.SmashEnemy reads this flag right after the triggers; CancelFreezing
			// clears it at the end of the frame, so only hits in this frame freeze for Duration
			// seconds.
			hammer.CanFreeze = true;
			hammer.OnHitFreezeDuration = SkillModel.Duration;
			StartCoroutine(CancelFreezing(hammer));
		}
	}

	IEnumerator CancelFreezing(Hammer_Instance hammer)
	{
		yield return new WaitForEndOfFrame();
        hammer.CanFreeze = false;
        hammer.OnHitFreezeDuration = 0;
	}

	public override void HandleSkillHitTrigger (Hammer_Instance hammer)
	{
		base.HandleSkillHitTrigger (hammer);
	}
}
