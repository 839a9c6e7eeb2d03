/*
 * Base for timed buffs. Using the skill, or a skill-use trigger, starts a coroutine that registers
 * the buff with BuffController, counts _currentDuration down by frame time and removes the buff at
 * zero. ApplyBuff, called by Hammer_Damage after each buff list change, does nothing here.
 */
using UnityEngine;
using System.Collections;

public class Skill_Buff : Skill_Gameplay {

	protected float _currentDuration;
	public float BuffPercentageLeft 
	{
		// For example, 2.5 seconds left of 10 gives 0.25.
		get { return Mathf.Max(0, (_currentDuration/SkillModel.Duration)); }
	}

	public override void HandleUse (Hammer_Instance hammer)
	{
		base.HandleUse (hammer);
		StartCoroutine (StartBuffCycle (hammer));
	}

	public virtual void ApplyBuff(Hammer_Instance hammer)
	{
		
	}

	public override void HandleSkillUseTrigger(Hammer_Instance hammer)
	{
		base.HandleSkillUseTrigger(hammer);
		StartCoroutine(StartBuffCycle(hammer));
	}

	public virtual void RemoveBuff(Hammer_Instance hammer)
	{

	}

	protected virtual IEnumerator StartBuffCycle(Hammer_Instance hammer)
	{
		BuffController.AddBuff(this);
		_currentDuration = SkillModel.Duration;
		// With a zero or negative duration the buff is added but never removed.
		if (_currentDuration > 0)
		{
			while(_currentDuration>0)
			{
				this._currentDuration -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			BuffController.RemoveBuff(this);
		}
		yield return new WaitForEndOfFrame();
	}
}
