/*
 * Applying the passive raises ChangeXpWon with Base and starts the buff timer.
 */
using UnityEngine;

public class Skill_ExtraXp : Skill_Buff
{
	public override void ApplyPassiveEffect (Hammer_Instance hammer)
	{
		base.ApplyPassiveEffect (hammer);
		GameEvents.ChangeXpWon(SkillModel.Base);
		StartCoroutine (StartBuffCycle(hammer));
	}
}
