/*
 * Tries every trigger config whenever a game ends with a win; the event also fires for losses,
 * which are ignored here.
 */
using UnityEngine;

public class GameWonTrigger : Midelio.BFTutorialTrigger
{
	protected override void OnEnable()
	{
		GameEvents.OnGameEndedWithResult += GameEnded;
		base.OnEnable();
	}
    protected override void OnDisable()
    {		
		GameEvents.OnGameEndedWithResult -= GameEnded;
		base.OnDisable();
    }

	private void GameEnded(bool won)
	{
		if(won) 
		{
			for (int i = 0; i < TriggerConfigs.Count; i++) 
			{
				TryTriggerAction(TriggerConfigs[i]);
			}	
		}
	}
}
