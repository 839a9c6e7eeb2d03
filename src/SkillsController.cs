/*
 * Singleton holding skill definitions parsed from JSON by ConfigSkillsController, which must run
 * before GetSkill; GetSkill returns the first model with that ID, or null.
 */
using UnityEngine;
using System.Linq;


public class SkillsController : Midelio.Singleton<SkillsController>
{
	public Skills_Config Skills;

	public void ConfigSkillsController(string jsonData)
	{		
		this.Skills = JsonUtility.FromJson<Skills_Config> (jsonData);
	}	

    public Skill_Model GetSkill(string id)
    {
        return this.Skills.Skills.Where(s => s.ID == id).FirstOrDefault();
    }
}
