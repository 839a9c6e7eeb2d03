/*
 * Starts the buff timer as soon as the passive is applied, registering it with BuffController.
 */
using UnityEngine;

public class Skill_ExtraCoins : Skill_Buff 
{

	public override void ApplyPassiveEffect (Hammer_Instance hammer)
	{
		base.ApplyPassiveEffect (hammer);
		StartCoroutine (StartBuffCycle(hammer));
	}

}
