/*
 * Fills Parent with one pooled world-hammer entry for each world in CWorlds every time the object
 * is enabled, after first raising the static OnPanelOpen. Earlier entries go back to the pool
 * before new ones are made. ButtonClose resets the bottom-bar icons and navigates back.
 */
using System;
using System.Collections.Generic;
using Midelio;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VCHammerWorlds : MonoBehaviour
{
    public static Action OnPanelOpen;
    public String BackBtnSound = "boton";
    public string WorldHammerBundle;
    public string WorldHammerPrefab;
    public Transform Parent;
    public int[] WorldOrder;

    private List<VHammerWorld> _worlds;

    void OnEnable()
    {
        InstanciateWorldHammers();
    }

    public void InstanciateWorldHammers()
    {
        if (OnPanelOpen != null)
        {
            OnPanelOpen();
        }

        int count = Singleton<CWorlds>.Instance.Config.Worlds.Length;

        if (_worlds != null)
        {
            for (int i = 0; i < _worlds.Count; i++)
            {
                ObjectPool.Instance.PoolObject(_worlds[i].gameObject, true);
            }
            _worlds.Clear();
        }
        else
        {
            _worlds = new List<VHammerWorld>();
        }
        for (int i = 0; i < count; i++)
        {
            var obj = ObjectPool.Instance.GetObjectForType(WorldHammerBundle, WorldHammerPrefab);
            // Assigning transform.parent keeps the world position and scale, so localScale is
            // reset to one right after.
            obj.transform.parent = Parent;
            obj.transform.localScale = Vector3.one;

            var world = obj.GetComponent<VHammerWorld>();
            // WorldOrder maps each display position to a world index, so it needs at least as many
            // entries as there are worlds; for example, {2,0,1} shows world 2 first.
            world.ConfigVHammerWorld(Singleton<CWorlds>.Instance.GetWorld(WorldOrder[i]));
            _worlds.Add(world);
        }
    }

    public void ButtonClose()
    {
        MasterAudio.PlaySound(BackBtnSound);
        GameEvents.SetIconsToMinSize();
        BFEventsGameFlow.Back();
    }
}
