/*
 * Clicking the object loads scene "03 Game" with this button's stored level configuration.
 */
using UnityEngine;
using Midelio;

public class LevelButton : MonoBehaviour 
{
	protected ISceneDTO levelConfig;
	void OnMouseDown()
	{
		OnClick();
	}

	public virtual void OnClick()
	{
        BFHelpers.Instance.LoadLevelWithConfig("03 Game", levelConfig);
	}
}
