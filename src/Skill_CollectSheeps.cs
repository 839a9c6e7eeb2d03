/*
 * On use, each GOOD enemy on screen is cast to Sheep and sent TryCapture with SkillModel.Damage
 * plus hammer damage times Base or Awaken: 5 + 20 × 0.5 = 15.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_CollectSheeps : Skill_Gameplay 
{
	public override void HandleUse (Hammer_Instance hammer)
	{
		base.HandleUse (hammer);


		List<Enemy> enemies =  Midelio.Singleton<GameController>.Instance._enemiesOnScreen;

        float val = !hammer.Awaken ? SkillModel.Base : SkillModel.Awaken;
        float damage = SkillModel.Damage + (hammer.Damage * val);
		foreach (Enemy e in enemies)
		{
			if (e.Config.Type == EnemyType.GOOD)
			{
				((Sheep)e).TryCapture(damage);
			}
		}
			
	}
}
