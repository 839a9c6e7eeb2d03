/*
 * Tutorial trigger that tries each entry in TriggerConfigs whenever GameEvents.OnBaseClosed fires.
 * That event carries no world id, so no world filtering is possible here.
 */
using Midelio;
using UnityEngine;

public class BaseClosedTrigger : BFTutorialTrigger
{
    public int WorldId;

    protected override void OnEnable()
    {
        base.OnEnable();
        GameEvents.OnBaseClosed += BaseClosed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEvents.OnBaseClosed -= BaseClosed;
    }

    private void BaseClosed()
    {
        for (int i = 0; i < TriggerConfigs.Count; i++)
            TryTriggerAction(TriggerConfigs[i]);
        
    }
}
