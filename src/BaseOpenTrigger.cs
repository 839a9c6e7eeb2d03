/*
 * Tutorial trigger that listens for GameEvents.OnBaseOpen while enabled. When the opened world id
 * equals WorldId, it tries each entry in TriggerConfigs in list order.
 */
using Midelio;
using UnityEngine;

public class BaseOpenTrigger : BFTutorialTrigger
{
    public int WorldId;

    protected override void OnEnable()
    {
        base.OnEnable();
        GameEvents.OnBaseOpen += BaseOpen;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEvents.OnBaseOpen -= BaseOpen;
    }

    private void BaseOpen(int w)
    {
        if (WorldId == w)
            for (int i = 0; i < TriggerConfigs.Count; i++)
                TryTriggerAction(TriggerConfigs[i]);
    }
}
