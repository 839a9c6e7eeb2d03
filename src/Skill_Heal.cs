/*
 * Heal skill that raises GameEvents.Heal on active use. As a passive, it heals on hammer hits or
 * skill uses with a chance parsed from SkillModel.Data.
 */
using UnityEngine;
using System.Globalization;

public class Skill_Heal : Skill_Gameplay
{

    public override void HandleUse(Hammer_Instance hammer)
    {
        base.HandleUse(hammer);

		float skillBaseDot = SkillModel.Base;
		if(hammer.Awaken)
		{
			skillBaseDot = SkillModel.Awaken;
		}
		
		// For example, Damage 10, hammer Damage 20 and factor 0.5 heal 10 + 20 × 0.5 = 20.
		float damage = SkillModel.Damage + hammer.Damage * skillBaseDot;

        GameEvents.Heal(damage);
    }

	public override void HandleHammerHitTrigger(Hammer_Instance hammer)
	{
		base.HandleHammerHitTrigger (hammer);

		// Invariant culture makes "0.25" parse whatever the device locale; non-numeric Data throws
		// FormatException.
		float healChance = float.Parse (SkillModel.Data, CultureInfo.InvariantCulture);

		if(Random.Range(0.0f, 1.0f) <= healChance)
		{
			// Unlike HandleUse, scales by Base even when the hammer is awakened.
			float damage = SkillModel.Damage + hammer.Damage * SkillModel.Base;
			
			GameEvents.Heal(damage);
		}
	}

	public override void HandleSkillUseTrigger(Hammer_Instance hammer)
	{
		base.HandleSkillUseTrigger (hammer);
		
		float healChance = float.Parse (SkillModel.Data, CultureInfo.InvariantCulture);
		
		if(Random.Range(0.0f, 1.0f) < healChance)
		{
			float damage = SkillModel.Damage + hammer.Damage * SkillModel.Base;
			
			GameEvents.Heal(damage);
		}
	}
}
