/*
 * Runs a bottom bar with hammers, chests and shop buttons. Each button has an icon, a notification
 * bubble showing a count, and a grow-and-rise animation when it is selected. Awake sets the icons,
 * the counts and the minimum size, and game-flow and economy events keep them current while the
 * bar is enabled. Pressing a button shrinks every icon, animates its own, clears its stored count
 * and opens the matching panel, replacing the previous panel when that panel came from this bar.
 * _lastClick blocks a repeat of the same button until SetIconsToMinSize clears it.
 */
using System;
using Midelio;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layout and widgets for one button; its icon moves between MinIconSize at MinYPos and MaxIconSize
/// at MaxYPos.
/// </summary>
[Serializable]
public class BottomButtonsConfig
{
    public GameObject NotifBubble;
    public TextMeshProUGUI NotifLabel;
    public Image Icon;
    public float MinIconSize;
    public float MaxIconSize;
    public float MinYPos;
    public float MaxYPos;
}

public class VBottomButtons : MonoBehaviour
{
    public BottomButtonsConfig HammerConfig;
    public BottomButtonsConfig ChestConfig;
    public BottomButtonsConfig ShopConfig;
    public Timer TimerObject;
    public String SoundName = "boton";

    /// <summary>
    /// Name of the panel shown most recently, or null after any panel hides; LastPanelIsFromHere
    /// reads it.
    /// </summary>
    private string _lastPanelName;
    /// <summary>
    /// Key of the selected button ("hammers", "chests" or "shop"), or empty when no button is
    /// selected.
    /// </summary>
    private string _lastClick = String.Empty;
    /// <summary>
    /// The current tweens, kept so SetIconsToMinSize can stop them before it resets the icons.
    /// </summary>
    private Tweener _sizeAnim;
    private Tweener _posAnim;
    public float AnimSpeed = 0.2f;

    private void OnEnable()
    {
        BFEventsGameFlow.OnPanelShown += SetLastPanel;
        BFEventsGameFlow.OnPanelHidden += ResetLastPanel;
        GameEvents.OnSetIconsToMinSize += SetIconsToMinSize;
        GameEvents.OnChestStartingOpen += UpdateChestIcon;
        GameEvents.OnChestFinishOpen += UpdateChestIcon;
        GameEvents.OnSelectedHammer += UpdateHammerIcon;
        GameEvents.OnEconomyUpdated += EconomyUpdated;
    }

    private void OnDisable()
    {
        BFEventsGameFlow.OnPanelShown -= SetLastPanel;
        BFEventsGameFlow.OnPanelHidden -= ResetLastPanel;
        GameEvents.OnSetIconsToMinSize -= SetIconsToMinSize;
        GameEvents.OnChestStartingOpen -= UpdateChestIcon;
        GameEvents.OnChestFinishOpen -= UpdateChestIcon;
        GameEvents.OnSelectedHammer -= UpdateHammerIcon;
        GameEvents.OnEconomyUpdated -= EconomyUpdated;
    }

    private void SetLastPanel(Panel panel, int panelId)
    {
        _lastPanelName = panel.PanelName;
    }

    /// <summary>
    /// Any hide clears the name, whichever panel was hidden.
    /// </summary>
    private void ResetLastPanel(Panel panel, int panelId)
    {
        _lastPanelName = null;
    }

    void Awake()
    {
        CheckNotifications();

        SetHammerIcon();
        HammerConfig.Icon.transform.localScale = Vector3.one * HammerConfig.MinIconSize;
        HammerConfig.Icon.transform.localPosition = new Vector2(HammerConfig.Icon.transform.localPosition.x, HammerConfig.MinYPos);
        SetChestIcon();
        ChestConfig.Icon.transform.localScale = Vector3.one * ChestConfig.MinIconSize;
        ChestConfig.Icon.transform.localPosition = new Vector2(ChestConfig.Icon.transform.localPosition.x, ChestConfig.MinYPos);
        ShopConfig.Icon.transform.localScale = Vector3.one * ShopConfig.MinIconSize;
        ShopConfig.Icon.transform.localPosition = new Vector2(ShopConfig.Icon.transform.localPosition.x, ShopConfig.MinYPos);
        SetIconsToMinSize();
    }

    private void EconomyUpdated()
    {
        CheckNotifications();
    }

    private void UpdateHammerIcon(int id, string name)
    {
        SetHammerIcon();
    }

    private void SetHammerIcon()
    {
        HammerConfig.Icon.sprite = GetHammerIcon();
        // SetNativeSize fits the Image rect to the newly loaded sprite; the scale set elsewhere is
        // applied on top of it.
        HammerConfig.Icon.SetNativeSize();
    }

    private void UpdateChestIcon(Chest_Instance chest)
    {
        SetChestIcon();
    }

    private void SetChestIcon()
    {
        ChestConfig.Icon.sprite = GetChestIcon();
        ChestConfig.Icon.SetNativeSize();
    }

    /// <summary>
    /// A bubble is shown only for a count above zero, with the count as its label; a count of zero
    /// or less hides it.
    /// </summary>
    private void CheckNotifications()
    {
        int hammerNotifs = GetHammersNotifications();
        int chestNotifs = GetChestsNotifications();
        int shopNotifs = GetShopNotifications();

        if (hammerNotifs > 0)
        {
            HammerConfig.NotifBubble.SetActive(true);
            HammerConfig.NotifLabel.text = hammerNotifs.ToString();
        }
        else
        {
            HammerConfig.NotifBubble.SetActive(false);
        }

        if (chestNotifs > 0)
        {
            ChestConfig.NotifBubble.SetActive(true);
            ChestConfig.NotifLabel.text = chestNotifs.ToString();
        }
        else
        {
            ChestConfig.NotifBubble.SetActive(false);
        }

        if (shopNotifs > 0)
        {
            ShopConfig.NotifBubble.SetActive(true);
            ShopConfig.NotifLabel.text = shopNotifs.ToString();
        }
        else
        {
            ShopConfig.NotifBubble.SetActive(false);
        }
    }

    private Sprite GetHammerIcon()
    {
        var hammer = SPlayfab.GetCurrentHammer();
        return SAssetBundles.LoadHammerIcon(hammer.ItemId);
    }
    /// <summary>
    /// Picks the icon of an opened chest that is still counting down and runs TimerObject for its
    /// remaining time, or uses the "empty" icon when no such chest is found. The timer is stopped
    /// first, so it runs only when a counting chest is found.
    /// </summary>
    private Sprite GetChestIcon()
    {
        var iconName = "empty";
        TimerObject.StopTimer();
        var chests = PFPlayerData.GetAllItemsOfClass("shop_chest");
        for (int i = 0; i < chests.Count; i++)
        {
            var chest = Chest_Instance.GetInstance(chests[i]);
            if (!string.IsNullOrEmpty(chest.TimeOpened))
            {
                var remainingTime = chest.GetRemainingTime();
                // A chest already past its time ends the search. The icon chosen so far is
                // returned, which is "empty" if no earlier chest was counting, and the timer is
                // left as it stands.
                if (remainingTime.TotalSeconds < 0)
                {
                    return SAssetBundles.LoadChestIcon(iconName);
                }
                iconName = chest.BaseChest.Name;
                // When several chests are counting, the icon comes from the last one in the list.
                TimerObject.StartTimer(remainingTime, null);
            }
        }
        return SAssetBundles.LoadChestIcon(iconName);
    }

    /// <summary>
    /// Reads the stored NEW_HAMMER count; a missing key or a value of zero or less gives 0.
    /// </summary>
    private int GetHammersNotifications()
    {
        int hammers = 0;
        int newHammer = PlayerPrefs.GetInt(BottomNotificationType.NEW_HAMMER.ToString(), 0);
        if (newHammer > 0)
        {
            hammers += newHammer;
        }
        return hammers;
    }

    /// <summary>
    /// Adds the stored NEW_CHEST count to the number of opened chests whose time has run out; for
    /// example, 1 stored plus 2 ready chests gives 3.
    /// </summary>
    private int GetChestsNotifications()
    {
        int chests = 0;
        int newChest = PlayerPrefs.GetInt(BottomNotificationType.NEW_CHEST.ToString(), 0);
        if (newChest > 0)
        {
            chests += newChest;
        }

        var chestsItems = PFPlayerData.GetAllItemsOfClass("shop_chest");
        for (int i = 0; i < chestsItems.Count; i++)
        {
            var chest = Chest_Instance.GetInstance(chestsItems[i]);
            if (!string.IsNullOrEmpty(chest.TimeOpened))
            {
                var remainingTime = chest.GetRemainingTime();
                if (remainingTime.TotalSeconds < 0)
                {
                    chests++;
                }
            }
        }
        return chests;
    }

    /// <summary>
    /// Returns 1 when the first available offer differs from the saved current_offer, then passes
    /// that offer to COfferManager.UpdateCurrentOffer. If that call stores it as current_offer,
    /// later checks return 0 until the first offer changes.
    /// </summary>
    private int GetShopNotifications()
    {
        int shop = 0;
        var currentOffer = PFPlayerData.GetFromPlayerData<MOffer>("current_offer");
        var firstOffer = COfferManager.GetFirstOffer();
        if (firstOffer != null && !firstOffer.IsEqual(currentOffer))
        {
            shop = 1;
            COfferManager.UpdateCurrentOffer(firstOffer);
        }
        return shop;
    }

    private void SetIconsToMinSize()
    {
        // Kill(true) completes a running tween before stopping it. Doing this before the resets
        // below stops a completing tween from leaving an icon at its maximum size or height.
        _sizeAnim.Kill(true);
        _posAnim.Kill(true);
        _lastClick = String.Empty;
        HammerConfig.Icon.transform.localScale = Vector3.one * HammerConfig.MinIconSize;
        HammerConfig.Icon.transform.localPosition = new Vector2(HammerConfig.Icon.transform.localPosition.x, HammerConfig.MinYPos);
        ChestConfig.Icon.transform.localScale = Vector3.one * ChestConfig.MinIconSize;
        ChestConfig.Icon.transform.localPosition = new Vector2(ChestConfig.Icon.transform.localPosition.x, ChestConfig.MinYPos);
        ShopConfig.Icon.transform.localScale = Vector3.one * ShopConfig.MinIconSize;
        ShopConfig.Icon.transform.localPosition = new Vector2(ShopConfig.Icon.transform.localPosition.x, ShopConfig.MinYPos);
    }

    /// <summary>
    /// True when the last shown panel is one this bar opens, or the profile panel; in that case the
    /// bar swaps panels instead of stacking them.
    /// </summary>
    private Boolean LastPanelIsFromHere()
    {
        return _lastPanelName == IXTERELPanelNames.HammersUI || _lastPanelName == IXTERELPanelNames.ChestsUI ||
               _lastPanelName == IXTERELPanelNames.ShopUI    || _lastPanelName == IXTERELPanelNames.ProfileUI;
    }

    public void ShowHammers()
    {
        PlaySound();
        // A repeat tap on the selected button only plays the sound.
        if (_lastClick == "hammers")
        {
            return;
        }

        // Shrinks every icon and cancels running tweens first, so only the tapped icon ends up
        // enlarged.
        SetIconsToMinSize();

        _lastClick = "hammers";
        var scale = Vector3.one * HammerConfig.MaxIconSize;
        var pos = new Vector2(HammerConfig.Icon.transform.localPosition.x, HammerConfig.MaxYPos);

        _sizeAnim = HammerConfig.Icon.transform.DOScale(scale, AnimSpeed);
        _posAnim = HammerConfig.Icon.transform.DOLocalMove(pos, AnimSpeed);

        // Opening the hammers panel clears its stored count, and CheckNotifications then hides its
        // bubble at once.
        PlayerPrefs.SetInt(BottomNotificationType.NEW_HAMMER.ToString(),0);
        CheckNotifications();

        // When the last panel came from this bar it is replaced; otherwise ShowPanel is used.
        if (LastPanelIsFromHere())
        {
            BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.HammersUI, (go) => { });
        }
        else
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.HammersUI, (go) => { });
        }
    }

    public void ShowChests()
    {
        PlaySound();
        if (_lastClick == "chests")
        {
            return;
        }

        SetIconsToMinSize();

        _lastClick = "chests";
        var scale = Vector3.one * ChestConfig.MaxIconSize;
        var pos = new Vector2(ChestConfig.Icon.transform.localPosition.x, ChestConfig.MaxYPos);
        _sizeAnim = ChestConfig.Icon.transform.DOScale(scale, AnimSpeed);
        _posAnim = ChestConfig.Icon.transform.DOLocalMove(pos, AnimSpeed);

        // Clearing NEW_CHEST drops only the stored part of the chest count, so ready chests still
        // keep the bubble visible.
        PlayerPrefs.SetInt(BottomNotificationType.NEW_CHEST.ToString(), 0);
        CheckNotifications();

        if (LastPanelIsFromHere())
        {
            BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ChestsUI, (go) => { });
        }
        else
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ChestsUI, (go) => { });
        }
    }

    public void ShowShop()
    {
        PlaySound();
        if (_lastClick == "shop")
        {
            return;
        }
        SetIconsToMinSize();

        _lastClick = "shop";
        var scale = Vector3.one * ShopConfig.MaxIconSize;
        var pos = new Vector2(ShopConfig.Icon.transform.localPosition.x, ShopConfig.MaxYPos);

        _sizeAnim = ShopConfig.Icon.transform.DOScale(scale, AnimSpeed);
        _posAnim = ShopConfig.Icon.transform.DOLocalMove(pos, AnimSpeed);

        PlayerPrefs.SetInt(BottomNotificationType.NEW_SHOP_OFFER.ToString(), 0);

        if (LastPanelIsFromHere())
        {
            // The shop panel is set up with ConfigVShop in the show callback every time it opens.
            BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ShopUI, (go) => { go.GetComponent<VShop>().ConfigVShop(); });
        }
        else
        {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ShopUI, (go) => { go.GetComponent<VShop>().ConfigVShop(); });
        }
        CheckNotifications();
    }

    private void PlaySound()
    {
        MasterAudio.PlaySound(SoundName);
    }
}
