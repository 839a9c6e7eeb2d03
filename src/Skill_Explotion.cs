/*
 * Deals damage to each enemy on screen, through TrueDamage or Smash depending on IgnoreDefense,
 * and skips GOOD enemies when OnlyBadEnemies is set. The multiplier is Base or Awaken on use, and
 * Base when a skill-use trigger fires.
 */
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;

public class Skill_Explotion : Skill_Gameplay 
{
	public bool IgnoreDefense;
	public bool OnlyBadEnemies;
	public override void HandleUse (Hammer_Instance hammer)
	{
		base.HandleUse (hammer);


        float multiplier = !hammer.Awaken ? SkillModel.Base : SkillModel.Awaken;
		Explode(hammer, multiplier);
	}

	void Explode(Hammer_Instance hammer, float multiplier)
    {
        List<Enemy> enemies = Midelio.Singleton<GameController>.Instance._enemiesOnScreen;

        // For example, with Damage 10, hammer damage 40 and multiplier 0.25, each enemy takes 20.
        float damage = SkillModel.Damage + (hammer.Damage * multiplier);
        foreach (Enemy e in enemies)
        {

            if (this.IgnoreDefense)
            {
                if (!OnlyBadEnemies || (OnlyBadEnemies && e.Config.Type != EnemyType.GOOD) )
                {
                    e.TrueDamage(damage, true);
                }
            }
            else
            {
                if (!OnlyBadEnemies || (OnlyBadEnemies && e.Config.Type != EnemyType.GOOD))
                {
                    e.Smash(damage, true);
                }
            }
        }
    }

	public override void HandleSkillUseTrigger(Hammer_Instance hammer)
	{
		base.HandleSkillUseTrigger(hammer);
		// Data must parse as an invariant-culture float; "0.3" gives roughly a 30% chance.
		float hitChance = float.Parse(SkillModel.Data, CultureInfo.InvariantCulture);
        if(Random.Range(0f, 1f) < hitChance)
        {
            float multiplier = SkillModel.Base;
            Explode(hammer, multiplier);
        }

	}
}
