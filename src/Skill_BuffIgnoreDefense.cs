/*
 * While registered, lets the hammer bypass defense. Its duration is Base, or Awaken on awakened
 * hammers, rather than Duration, and removal happens even when that value is zero.
 */
using UnityEngine;
using System.Collections;

public class Skill_BuffIgnoreDefense : Skill_Buff 
{

	public override void ApplyBuff (Hammer_Instance hammer)
	{
		base.ApplyBuff (hammer);
		hammer.CanIgnoreDefense = true;
	}

	protected override IEnumerator StartBuffCycle(Hammer_Instance hammer)
	{
		BuffController.AddBuff(this);
		_currentDuration = (!hammer.Awaken ? SkillModel.Base : SkillModel.Awaken);
		while(_currentDuration>0)
		{
			this._currentDuration -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		BuffController.RemoveBuff(this);
		yield return new WaitForEndOfFrame();
	}
}
