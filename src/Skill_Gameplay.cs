/*
 * Base for hammer skills: ConfigSkill stores the model and the player flag, and the virtual hooks
 * do nothing unless a subclass overrides them. Trigger routes a trigger event to the matching
 * hook.
 */
using UnityEngine;

public class Skill_Gameplay : MonoBehaviour
{
	[HideInInspector]
	public Skill_Model SkillModel;
	[HideInInspector]
	public bool IsPlayer;

	public virtual void ConfigSkill(Skill_Model skillConfig, Hammer_Instance hammer, bool isPlayer)
	{		
		IsPlayer = isPlayer;

		this.SkillModel = skillConfig;
	}

	public virtual void ApplyPassiveEffect(Hammer_Instance hammer)
	{        
	}

	public virtual void HandleUse(Hammer_Instance hammer)
	{        
	}

	public virtual void HandleSkillUseTrigger(Hammer_Instance hammer)
	{
		
	}

	public virtual void HandleHammerHitTrigger(Hammer_Instance hammer)
	{
		
	}

	public virtual void HandleSkillHitTrigger(Hammer_Instance hammer)
	{
		
	}

	public void Trigger(Enum_SkillTrigger trigger, Hammer_Instance hammer)
	{
		// Only passive skills react, and only when the model's Trigger string equals the enum
		// name, such as "HAMMER_HIT"; ConfigSkill must have set SkillModel first.
		if (SkillModel.Type != Enum_TypeSkill.PASSIVE || SkillModel.Trigger != trigger.ToString()) return;


		// Any other trigger value calls no hook.
		switch(trigger)
		{
			case Enum_SkillTrigger.HAMMER_HIT:
				HandleHammerHitTrigger (hammer);
				break;
			case Enum_SkillTrigger.SKILL_USE:
				HandleSkillUseTrigger (hammer);
				break;
			case Enum_SkillTrigger.SKILL_HIT:
				HandleSkillHitTrigger (hammer);
				break;
		}
	}
}
