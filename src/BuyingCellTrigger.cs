/*
 * Tries every trigger config when a cell purchase starts for exactly this WorldId and LevelIndex;
 * both must match, so other cells do nothing.
 */
using UnityEngine;

public class BuyingCellTrigger : Midelio.BFTutorialTrigger
{
	public int WorldId;
	public int LevelIndex;

	protected override void OnEnable()
	{
		base.OnEnable();
		GameEvents.OnBuyingCell += BuyingCell;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEvents.OnBuyingCell -= BuyingCell;    
	}

	private void BuyingCell(int w, int l)
	{
		if(WorldId == w && LevelIndex == l)
		{
			for (int i = 0; i < TriggerConfigs.Count; i++) {
				TryTriggerAction(TriggerConfigs[i]);
			}
		}
	}
}
