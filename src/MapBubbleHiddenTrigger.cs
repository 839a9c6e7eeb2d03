/*
 * Tries every trigger config each time the map-bubble-hidden event fires; the event carries no
 * data, so nothing filters it.
 */
using UnityEngine;

public class MapBubbleHiddenTrigger : Midelio.BFTutorialTrigger
{
	protected override void OnEnable()
	{
		base.OnEnable();
		GameEvents.OnMapBubbleHidden += MapBubbleHidden;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEvents.OnMapBubbleHidden -= MapBubbleHidden;    
	}

	private void MapBubbleHidden()
	{
			for (int i = 0; i < TriggerConfigs.Count; i++) 
			{
				TryTriggerAction(TriggerConfigs[i]);
			}
	}
}
