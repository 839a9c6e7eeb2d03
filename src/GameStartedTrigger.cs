/*
 * Tries every trigger config each time a game starts; the level data passed with the event is not
 * used to filter.
 */
using UnityEngine;

public class GameStartedTrigger : Midelio.BFTutorialTrigger
{
	protected override void OnEnable()
	{
		GameEvents.OnGameStarted += GameStarted;
		base.OnEnable();
	}
    protected override void OnDisable()
    {		
		GameEvents.OnGameStarted -= GameStarted;
		base.OnDisable();
    }

	private void GameStarted(BaseLevelDTO dto)
	{
		for (int i = 0; i < TriggerConfigs.Count; i++) 
		{
			TryTriggerAction(TriggerConfigs[i]);
		}	
	}
}
