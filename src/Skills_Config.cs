/*
 * Root wrapper for the skills JSON, because JsonUtility cannot read a bare top-level array.
 */
using UnityEngine;

[System.Serializable]
public class Skills_Config
{
	public Skill_Model[] Skills;
}
