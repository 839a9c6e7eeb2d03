/*
 * A panel announcing a chest found on the map. Configuring it stores the reward and callback,
 * raises the static OnMapRewardFound and sets the chest skin. A click navigates back, and only
 * once PanelAnimatorUnity reports the panel fully hidden does it replace itself with ChestOpenUI,
 * passing on the stored reward and callback.
 */
using Midelio;
using System;
using TMPro;
using UnityEngine;

public class VMapRewardFound : MonoBehaviour
{
    public static Action<int, string, MRewardResult> OnMapRewardFound;

    public Spine.Unity.SkeletonGraphic NewChest;

    private MRewardResult _reward;
    private PanelAnimatorUnity _panel;

    private Action _callback;

    private void OnEnable()
    {
        // Needs a PanelAnimatorUnity on the same object; subscribing on each enable matches the
        // removal on disable, so the handler is never added twice.
        _panel = GetComponent<PanelAnimatorUnity>();
        _panel.OnPanelFullyHidden += PanelFullyHidden; 
    }

    private void OnDisable()
    {
        _panel.OnPanelFullyHidden -= PanelFullyHidden; 
    }

    private void PanelFullyHidden()
    {
        BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ChestOpenUI, (x) =>
        {
            x.GetComponent<ChestOpen>().ConfigChestOpen(_reward, true, null, _callback);
        });
    }

    public void ConfigChestFoundMap(int worldId, string chestName, MRewardResult reward, Action callback)
    {
        _callback = callback;

        // The static event may have no subscribers, so it is null-checked before being raised.
        if(OnMapRewardFound != null)
        {
            OnMapRewardFound(worldId, chestName, reward);
        }

        NewChest.Skeleton.SetSkin(chestName);
        _reward = reward;
    }

    public void OnClick()
    {
        BFEventsGameFlow.Back();
    }
}
