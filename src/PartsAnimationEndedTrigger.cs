/*
 * Tries every trigger config each time the parts-animations-ended event is raised, with no
 * filtering, while this component is enabled.
 */
using UnityEngine;

public class PartsAnimationEndedTrigger: Midelio.BFTutorialTrigger
{
	protected override void OnEnable()
	{
		base.OnEnable();
		GameEvents.OnPartsAnimationsEnded += AnimationEnded;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEvents.OnPartsAnimationsEnded -= AnimationEnded;    
	}

	private void AnimationEnded()
	{
			for (int i = 0; i < TriggerConfigs.Count; i++) 
			{
				TryTriggerAction(TriggerConfigs[i]);
			}
	}
}
