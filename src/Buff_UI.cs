/*
 * Holds a buff's icon sprite, loaded from the UI asset bundle.
 */
using UnityEngine;

public class Buff_UI : MonoBehaviour {

	[HideInInspector]
	public Sprite BuffIcon;
	public void ConfigBuffUI(Skill_Buff buff)
	{
		BuffIcon = SAssetBundles.LoadUIIcon (buff.SkillModel.Img);
	}
}
