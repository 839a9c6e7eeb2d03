/*
 * When a cell is reported bought for exactly this WorldId and LevelIndex, tries every trigger
 * config; the cost sent with the event is not used.
 */
using UnityEngine;

public class CellBoughtTrigger : Midelio.BFTutorialTrigger
{
	public int WorldId;
	public int LevelIndex;

	protected override void OnEnable()
	{
		base.OnEnable();
		GameEvents.OnCellBought += CellBought;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEvents.OnCellBought -= CellBought;    
	}

	private void CellBought(int w, int l, MCost cost)
	{
		if(WorldId == w && LevelIndex == l)
		{
			for (int i = 0; i < TriggerConfigs.Count; i++) {
				TryTriggerAction(TriggerConfigs[i]);
			}
		}
	}
}
