/*
 * Serializable settings for one skill, filled from JSON; Trigger must spell an Enum_SkillTrigger
 * name for Skill_Gameplay.Trigger to match.
 */
using UnityEngine;

[System.Serializable]
public class Skill_Model
{
	public Enum_TypeSkill Type;

	public string ID;
	public float Cooldown;
	public float Awaken;
	public string Trigger;
	public int Rank;
	public float Duration;
	public float Damage;
	public float Base;
    public string Data;

    public string Img;
}
