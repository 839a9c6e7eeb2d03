/*
 * Counts kills of BAD and SPECIAL enemies and tries every trigger config when the count equals
 * Amount.
 */
using Midelio;
using UnityEngine;
using System.Collections
	;

public class EnemiesKilledTrigger : BFTutorialTrigger {

	public int Amount;
	private int _currentAmount;
	
	protected override void OnEnable() {
		base.OnEnable();
		GameEvents.OnEnemyKilled += Count;
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		GameEvents.OnEnemyKilled -= Count;
	}

	private void Count(Enemy e, bool b)
	{
		if(e.Config.Type == EnemyType.BAD || e.Config.Type == EnemyType.SPECIAL){
			_currentAmount++;
		}
		// Checked after every kill, counted or not: a GOOD kill while the count sits at Amount
		// fires again; past Amount nothing fires.
		if(_currentAmount == Amount)
		{
			for (int i = 0; i < TriggerConfigs.Count; i++) 
			{
				TryTriggerAction(TriggerConfigs[i]);
			}	
		}
	}
}
