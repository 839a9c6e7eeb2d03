/*
 * Active skill whose cooldown is Base, or Awaken on awakened hammers, and whose use raises the
 * game-wide Clear event.
 */
using UnityEngine;

public class Skill_Clear : Skill_Gameplay 
{
	public override void ConfigSkill (Skill_Model skillConfig, Hammer_Instance hammer, bool isPlayer)
	{
		base.ConfigSkill (skillConfig, hammer, isPlayer);
		this.SkillModel.Cooldown = (!hammer.Awaken ? skillConfig.Base : skillConfig.Awaken);
	}

	public override void HandleUse (Hammer_Instance instance)
	{
		base.HandleUse (instance);
		GameEvents.Clear();
	}
}
