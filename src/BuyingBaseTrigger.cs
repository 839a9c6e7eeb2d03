/*
 * Tries every trigger config while enabled whenever a base is being bought in the world matching
 * WorldId; other worlds' events are ignored.
 */
using UnityEngine;

public class BuyingBaseTrigger : Midelio.BFTutorialTrigger
{

	public int WorldId;

	protected override void OnEnable()
	{
		base.OnEnable();
		GameEvents.OnBuyingBase += BuyingBase;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEvents.OnBuyingBase -= BuyingBase;    
	}

	private void BuyingBase(int w)
	{
		if(WorldId == w)
		{
			for (int i = 0; i < TriggerConfigs.Count; i++) {
				TryTriggerAction(TriggerConfigs[i]);
			}
		}
	}
}
