/*
 * Tutorial trigger that counts good enemies that either survive or are captured, and fires every
 * configured trigger action when the count reaches Amount.
 */
using Midelio;
using UnityEngine;
using UnityEngine.UI;

public class SheepSurvivedTrigger : BFTutorialTrigger{

	public int Amount;
    private int _currentAmount;

    protected override void OnEnable(){
        base.OnEnable();
        GameEvents.OnEnemySurvived += Count;
        EnemyEvents.OnSheepCaptured += SheepCaptured;
    }

    protected override void OnDisable(){
        base.OnDisable();
        GameEvents.OnEnemySurvived -= Count;
        EnemyEvents.OnSheepCaptured -= SheepCaptured;
    }

    private void SheepCaptured(Enemy e, bool b){
        Count(e);
    }

    private void Count(Enemy e){
        if(e.Config.Type == EnemyType.GOOD){
            _currentAmount++;
        }

        // The check runs on every event, including events for enemies of other types. It tests for
        // equality, so counts past Amount do not fire.
        if(_currentAmount == Amount){
            for(int i = 0; i < TriggerConfigs.Count; i++){
                TryTriggerAction(TriggerConfigs[i]);
            }
        }
    }
}
