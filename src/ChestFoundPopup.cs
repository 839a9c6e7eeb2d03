/*
 * Shows the popup offered when the player wins a chest, and turns the player's current chest slots
 * into one of several button layouts. ConfigChestPopup reads the player's shop_chest items, counts
 * the leading filled slots and finds any chest being opened. One of two config methods then sets
 * the labels and binds _greenAction and _redAction, which GreenAction and RedAction invoke when
 * the buttons are pressed. The bound handlers call SPlayfab grant, speed-up or discard operations.
 * On success they close the popup and run the stored callback, or hand the reward to the ChestOpen
 * panel; on failure they show a SmartDialog. ConfigChestPopup must run before either button is
 * used.
 */
using System;
using DarkTonic.MasterAudio;
using Midelio;
using PlayFab;
using PlayFab.ClientModels;
using Spine.Unity;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class ChestFoundPopup : MonoBehaviour
{
    public string ClickSound = "boton";
    public TextMeshProUGUI SecondText;
    public SkeletonGraphic OpeningChest;
    public Timer TimerObject;
    public SkeletonGraphic NewChest;
    public GameObject GreenButton;
    public GameObject Diamond;
    public TextMeshProUGUI Price;
    public GameObject RedButton;
    public TextMeshProUGUI GreenLabel;
    public TextMeshProUGUI RedLabel;

    private Action _greenAction;
    private Action _redAction;
    
    private Chest_Instance _openingChest;
    private Enum_ChestTypes _chestWon;
    private Chest_Model _baseChestWon;
    private Chest_Model _baseOpeningChest;
    private int _freeSlot;
    private int _speedUpCost;

    private Action _callback;

    void Start()
    {
        // Closes the popup when ChestOpen finishes revealing a prize and raises
        // UI_Events.PrizeOpened; OnDestroy removes the handler so the event no longer calls this
        // destroyed component.
        UI_Events.OnPrizeOpened += CloseFoundPopup;
    }
    void OnDestroy()
    {
        UI_Events.OnPrizeOpened -= CloseFoundPopup;
    }

    public void ConfigChestPopup(Enum_ChestTypes chestWon, Action callback, bool instantaneous)
    {
        _callback = callback;
        _chestWon = chestWon;
        var chests = PFPlayerData.GetAllItemsOfClass("shop_chest");
        // Holds one flag per slot, indexed by each chest's Order; four slots are assumed here and
        // by the _freeSlot < 4 checks below.
        bool[] slots = new bool[4];
        foreach (var instance in chests)
        {
            var chestInstance = Chest_Instance.GetInstance(instance);
            slots[chestInstance.Order] = true;
            // A chest with a TimeOpened value is taken as the one being opened; if several have
            // one, the last one seen wins.
            if(!string.IsNullOrEmpty(chestInstance.TimeOpened))
            {
                _openingChest = chestInstance;
            }
        }
        // _freeSlot becomes the index of the first empty slot, counting filled slots only until a
        // gap: filled slots 0, 1 and 3 give 2, while all four filled give 4, meaning there is no
        // room to store.
        _freeSlot = 0;
        foreach (var slot in slots)
        {
            if(slot)
            _freeSlot ++;
            else
            break;
        }

        if(instantaneous)
        {   
            ConfigInstantaneousChestPopup();
        }
        else
        {
            ConfigStorableChestPopup();
        }
    }

    /// <summary>
    /// Used when the chest must be opened at once rather than stored: only the green button shows,
    /// labelled with the won chest's speed-up cost, and the ChestOpen panel later shows the won
    /// chest's skin.
    /// </summary>
    void ConfigInstantaneousChestPopup()
    {
        CatalogItem catalogItem = PFGameData.GetItemFromCatalog("Chests", ((int)_chestWon).ToString());
        _baseChestWon = JsonUtility.FromJson<Chest_Model>(catalogItem.CustomData);
        NewChest.Skeleton.SetSkin(_baseChestWon.Name);
        NewChest.transform.parent.gameObject.transform.localScale = Vector3.one * 1.4f;
        GreenLabel.text = string.Format(Localization.Get("open_with_cost"), SPlayfab.GetChestSpeedupCost(_baseChestWon));
        _greenAction = GrantAndOpen;
        OpeningChest.transform.parent.gameObject.SetActive(false);
        RedButton.SetActive(false);
        _baseOpeningChest = _baseChestWon;
        SecondText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks one of four layouts from two facts: whether a chest is already opening and whether a
    /// slot is free. _speedUpCost is cached here for the HA balance checks made before paying.
    /// </summary>
    void ConfigStorableChestPopup()
    {
        CatalogItem catalogItem = PFGameData.GetItemFromCatalog("Chests", ((int)_chestWon).ToString());
        _baseChestWon = JsonUtility.FromJson<Chest_Model>(catalogItem.CustomData);
        _speedUpCost = SPlayfab.GetChestSpeedupCost(_baseChestWon);

        NewChest.Skeleton.SetSkin(_baseChestWon.Name);
        if (_openingChest != null)
        {
            // Another chest is already opening, so with a free slot the only offer is to store the
            // new chest; the red button is hidden and _redAction is not set here.
            if (_freeSlot < 4)
            {
                OpeningChest.transform.parent.gameObject.SetActive(false);
                NewChest.transform.parent.gameObject.transform.localScale = Vector3.one * 1.4f;
                SecondText.gameObject.SetActive(false);
                RedButton.SetActive(false);
                GreenLabel.text = Localization.Get("store");
                _greenAction = Store;
            }
            else
            {
                // Slots are full, so the popup shows the opening chest and its remaining time, and
                // the green button pays to finish that chest while granting the new one; the price
                // comes from the opening chest, not the won one.
                OpeningChest.Skeleton.SetSkin(_openingChest.BaseChest.Name);
                OpeningChest.transform.parent.gameObject.SetActive(true);
                SecondText.gameObject.SetActive(true);
                TimerObject.StartTimer(_openingChest.GetRemainingTime(), ConfigAgain, 0, () => { });
                GreenLabel.text = string.Format(Localization.Get("open_with_cost"), SPlayfab.GetChestSpeedupCost(_openingChest));
                RedLabel.text = Localization.Get("discard");
                // ChestOpen will show the opening chest's skin, because its reward is the one
                // revealed.
                _baseOpeningChest = _openingChest.BaseChest;
                _greenAction = TrySpeedUpAndGrant;
                _redAction = Discard;
            }
        }
        else
        {
            // No chest is opening, so the won chest is both the one granted and the one shown by
            // ChestOpen.
            _baseOpeningChest = _baseChestWon;
            if (_freeSlot < 4)
            {
                OpeningChest.transform.parent.gameObject.SetActive(false);
                NewChest.transform.parent.gameObject.transform.localScale = Vector3.one * 1.4f;
                SecondText.gameObject.SetActive(false);
                GreenLabel.text = Localization.Get("open");
                RedLabel.text = Localization.Get("store");
                // With room and no active opening, green grants the chest into _freeSlot and
                // starts opening it, while red stores it unopened.
                _greenAction = GrantAndStartOpening;
                _redAction = Store;
            }
            else
            {
                OpeningChest.transform.parent.gameObject.SetActive(false);
                NewChest.transform.parent.gameObject.transform.localScale = Vector3.one * 1.4f;
                SecondText.gameObject.SetActive(false);
                GreenLabel.text = string.Format(Localization.Get("open_with_cost"), SPlayfab.GetChestSpeedupCost(_baseChestWon));
                RedLabel.text = Localization.Get("discard");
                // No room: green pays the won chest's speed-up cost to grant and open it at once,
                // and red drops it.
                _greenAction = TryGrantAndSpeedUp;
                _redAction = Discard;
            }
        }
    }

    private void ConfigAgain()
    {
    }

    void GrantAndStartOpening()
    {
        BFHelpers.ShowSpinner();
        // _freeSlot is passed as the slot for the new chest; the spinner is hidden again in the
        // success handler.
        SPlayfab.GrantAndStartOpeningChest(_chestWon, _freeSlot, GrantChestAndStartOpenSuccess, Failed);
    }

    private void GrantChestAndStartOpenSuccess(ItemInstance obj)
    {
        // Bumps the new-chest badge counter and adds the granted item to the local inventory
        // before closing, so later inventory reads include the new chest.
        UpdateChestNotification();
        PFPlayerData.AddItemToPlayerInventory(obj);
        BFHelpers.HideSpinner();
        CloseFoundPopup();
        if(_callback != null)
            _callback.Invoke();
    }

    void TryGrantAndSpeedUp()
    {
        // Compares the HA balance with the cost cached in ConfigStorableChestPopup. With enough
        // HA, a confirmation dialog is given GrantAndSpeedUp and _callback; otherwise a
        // not_enough_ha dialog is shown with no actions.
        if (PFPlayerData.GetCurrencyBalance("HA") >= _speedUpCost)
        {
            BFEventsGameFlow.ShowPanelAndHidePrevious(IXTERELPanelNames.AreYouSure, x =>
            {
                x.GetComponent<SmartDialog>().Config("are_you_sure", string.Empty, GrantAndSpeedUp, _callback);
            });
        }
        else
        {
            BFEventsGameFlow.ShowPanelAndHidePrevious(IXTERELPanelNames.AreYouSure, x =>
            {
                x.GetComponent<SmartDialog>().Config("not_enough_ha", string.Empty, null, null, true);
            });
        }
    }

    private void GrantAndSpeedUp()
    {
        BFHelpers.ShowSpinner();
        // The HA charge is recomputed from the won chest, matching the price shown on the green
        // label.
        MCost cost = new MCost()
        {
            HA = SPlayfab.GetChestSpeedupCost(_baseChestWon),
        };
        SPlayfab.GrantAndSpeedupChest(_baseChestWon, cost, "chestFound", OnGrantAndSpeedUpSuccess, Failed);
    }
    void GrantAndOpen()
    {
        BFHelpers.ShowSpinner();
        // Sends the same grant-and-open request as GrantAndSpeedUp, but with an MCost whose fields
        // are left unset.
        MCost cost = new MCost();
        SPlayfab.GrantAndSpeedupChest(_baseChestWon, cost, "chestFound", OnGrantAndSpeedUpSuccess, Failed);
    }

    private void OnGrantAndSpeedUpSuccess(MRewardResult reward)
    {
        SpeedUpSuccess(reward);
    }

    void TrySpeedUpAndGrant()
    {
        // The check uses the opening chest's price because that chest is the one finished in
        // SpeedUpAndGrant.
        if (PFPlayerData.GetCurrencyBalance("HA") >= SPlayfab.GetChestSpeedupCost(_openingChest))
        {
            BFEventsGameFlow.ShowPanelAndHidePrevious(IXTERELPanelNames.AreYouSure, x =>
            {
                x.GetComponent<SmartDialog>().Config("are_you_sure", string.Empty, SpeedUpAndGrant, _callback);
            });
        }
        else
        {
            BFEventsGameFlow.ShowPanelAndHidePrevious(IXTERELPanelNames.AreYouSure, x =>
            {
                x.GetComponent<SmartDialog>().Config("not_enough_ha", string.Empty, null, null, true);
            });
        }
    }

    private void SpeedUpAndGrant()
    {
        // One request finishes _openingChest and grants _chestWon; the result carries both the
        // granted item and the finished chest's reward.
        SPlayfab.SpeedupChestAndGrantChest(_openingChest, _chestWon, "chestFound", SpeedUpAndGrantSuccess, Failed);
    }

    private void SpeedUpAndGrantSuccess(SpeedUpAndGrant_Model result)
    {
        UpdateChestNotification();
        PFPlayerData.AddItemToPlayerInventory(result.Granted);
        // Records the new chest locally, then OpenChest reveals the finished chest's reward.
        OpenChest(result.Reward);
    }

    void TrySpeedUp()
    {
        if (PFPlayerData.GetCurrencyBalance("HA") >= _speedUpCost)
        {
            BFEventsGameFlow.ShowPanelAndHidePrevious(IXTERELPanelNames.AreYouSure, x =>
            {
                x.GetComponent<SmartDialog>().Config("are_you_sure", string.Empty, SpeedUp, _callback);
            });
        }
        else
        {
            BFEventsGameFlow.ShowPanelAndHidePrevious(IXTERELPanelNames.AreYouSure, x =>
            {
                x.GetComponent<SmartDialog>().Config("not_enough_ha", string.Empty, null, null, true);
            });
        }
    }

    private void SpeedUp()
    {
        SPlayfab.SpeedupChest(_openingChest, "chestFound", false, SpeedUpSuccess, Failed);
    }

    private void SpeedUpSuccess(MRewardResult reward)
    {
        OpenChest(reward);
    }

    void OpenChest(MRewardResult reward)
    {
        // ShowPanelAndRemovePrevious swaps this popup for ChestOpen; _baseOpeningChest chooses the
        // chest skin, and _callback is handed on to run after the last reward is dismissed.
        BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ChestOpenUI, x =>
        {
            x.GetComponent<ChestOpen>().ConfigChestOpen(reward, true, _baseOpeningChest, _callback);
        });
        NotificationEvents.OpenedNotifications("chest");
    }
    
    void Discard()
    {
        // Nothing is sent to PlayFab here; the chest is only reported as discarded under its
        // lowercased name.
        GameEvents.ChestDiscarded(_baseChestWon.Name.ToLower());
        CloseFoundPopup();
        if (_callback != null)
            _callback.Invoke();
    }

    void Store()
    {
        BFHelpers.ShowSpinner();
        // Grants the chest into _freeSlot without starting to open it.
        SPlayfab.GrantChest(_chestWon, _freeSlot, OnChestGiven, Failed);
    }

    private void OnChestGiven(ItemInstance chestWon)
    {
        UpdateChestNotification();
        PFPlayerData.AddItemToPlayerInventory(chestWon);
        BFHelpers.HideSpinner();
        CloseFoundPopup();
        if(_callback != null)
            _callback.Invoke();
    }

    void Failed(string error)
    {
        // ShowPanel keeps this popup beneath the error dialog; the error text goes in as the
        // dialog's first argument and _callback is passed as its action.
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, x =>
        {
            x.GetComponent<SmartDialog>().Config (error, string.Empty, _callback, null, true);
        });
    }

    void UpdateChestNotification()
    {
        // Increments the persistent NEW_CHEST badge count, starting from 0 when it is unset: a
        // stored 2 becomes 3.
        var chestNotification = 0;
        var key = BottomNotificationType.NEW_CHEST;
        chestNotification = PlayerPrefs.GetInt(key.ToString(), chestNotification);
        chestNotification++;
        PlayerPrefs.SetInt(BottomNotificationType.NEW_CHEST.ToString(), chestNotification);
    }

    void CloseFoundPopup()
    {
        BFEventsGameFlow.Back();
    }

    public void GreenAction()
    {
        MasterAudio.PlaySound(ClickSound);
        // Invokes whatever handler the last config bound. Every layout sets _greenAction, while
        // _redAction is set only in the layouts that show the red button.
        _greenAction.Invoke();
    }
    public void RedAction()
    {
        MasterAudio.PlaySound(ClickSound);
        _redAction.Invoke();
    }
}
