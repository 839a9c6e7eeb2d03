/*
 * Tutorial trigger that listens for GameEvents.OnBoughtBase while enabled. When the bought world
 * id matches WorldId, it tries each entry in TriggerConfigs in list order.
 */
using Midelio;
using UnityEngine;

public class BaseBoughtTrigger : BFTutorialTrigger
{
    public int WorldId;

    protected override void OnEnable()
    {
        base.OnEnable();
        GameEvents.OnBoughtBase += BaseBought;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEvents.OnBoughtBase -= BaseBought;
    }

    private void BaseBought(int w,MCost cost)
    {
        if (WorldId == w)
            for (int i = 0; i < TriggerConfigs.Count; i++)
                TryTriggerAction(TriggerConfigs[i]);
    }
}
