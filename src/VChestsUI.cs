/*
 * Shows a fixed column of four chest slots made from pooled items. The slots are rebuilt each time
 * the panel is enabled and on every economy update while it stays enabled. Each slot shows the
 * chest whose Order matches its index, or an empty slot. Each filled slot is also told whether any
 * chest is still counting down. ButtonClose resets the bottom-bar icons and navigates back.
 */
using System;
using System.Collections.Generic;
using Midelio;
using DarkTonic.MasterAudio;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class VChestsUI : MonoBehaviour
{
    public static Action OnPanelOpen;
    public VerticalLayoutGroup VerticalParent;
    public string ChestItemBundleName;
    public string ChestItemPrefabName;
    public String BackBtnSound = "boton";

    private List<ChestSlotUI> _chests;

    public void ButtonClose()
    {
        MasterAudio.PlaySound(BackBtnSound);
        GameEvents.OnSetIconsToMinSize.Invoke();
        BFEventsGameFlow.Back();
    }

    private void OnEnable()
    {
        if (OnPanelOpen != null)
        {
            OnPanelOpen();
        }

        InstantiateChests();
        // Subscribed after the first build; OnDisable removes the handler so a hidden panel
        // doesn't rebuild.
        GameEvents.OnEconomyUpdated += InstantiateChests;
    }

    private void OnDisable()
    {
        GameEvents.OnEconomyUpdated -= InstantiateChests;
    }

    private void InstantiateChests()
    {
        var chests = PFPlayerData.GetAllItemsOfClass("shop_chest");
        var isOpening = AnyChestIsOpening();
        if (_chests != null)
        {
            for (int i = 0; i < _chests.Count; i++)
            {
                ObjectPool.Instance.PoolObject(_chests[i].gameObject, true);
            }
            _chests.Clear();
        }
        else
        {
            _chests = new List<ChestSlotUI>();
        }
        // The slot count is fixed at four, so chests whose Order falls outside 0 to 3 are not
        // shown.
        for (int i = 0; i < 4; i++)
        {
            var obj = ObjectPool.Instance.GetObjectForType(ChestItemBundleName, ChestItemPrefabName);
            obj.transform.parent = VerticalParent.transform;
            obj.transform.localScale = Vector3.one;

            var chestUI = obj.GetComponent<ChestSlotUI>();

            // Find returns the first chest with a matching Order, so of two chests sharing an
            // order only the earlier one in the list appears. The lambda runs inside Find, while i
            // still holds this slot's index.
            var slotChest = chests.Find(c => Chest_Instance.GetInstance(c).Order == i);
            if (slotChest != null)
            {
                var chest = Chest_Instance.GetInstance(slotChest);
                chestUI.ConfigChestSlotUI(chest, isOpening);
            }
            else
            {
                chestUI.ConfigChestSlotUIEmpty();
            }

            _chests.Add(chestUI);
        }
    }

    /// <summary>
    /// Counts only opened chests with time still left; a chest at zero seconds or below is treated
    /// as not opening.
    /// </summary>
    private bool AnyChestIsOpening()
    {
        var chests = PFPlayerData.GetAllItemsOfClass("shop_chest");
        for (int i = 0; i < chests.Count; i++)
        {
            var chest = Chest_Instance.GetInstance(chests[i]);
            if (!string.IsNullOrEmpty(chest.TimeOpened))
            {
                var remainingTime = chest.GetRemainingTime();
                if (remainingTime.TotalSeconds > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
