/*
 * Tries every trigger config whenever a level starts loading, whatever its name, while this
 * component is enabled.
 */
using UnityEngine;
using Midelio;

public class PlayLevelTrigger : Midelio.BFTutorialTrigger
{
	protected override void OnEnable()
	{
		base.OnEnable();
		BFHelpers.OnLevelStartLoadingEvent += PlayLevel;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		BFHelpers.OnLevelStartLoadingEvent -= PlayLevel;    
	}

	private void PlayLevel(string name)
	{
			for (int i = 0; i < TriggerConfigs.Count; i++) 
			{
				TryTriggerAction(TriggerConfigs[i]);
			}
	}
}
