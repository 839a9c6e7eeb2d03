/*
 * Reveals a chest's rewards one at a time, with each step waiting for a mouse click. An optional
 * chest view plays its Prize animation first, followed by coins, HA, each part and each hammer, in
 * that order. ConfigChestOpen stores the reward and starts the coroutine. When the last step ends,
 * the panel goes back, raises UI_Events.PrizeOpened and runs the callback.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using Midelio;
using UnityEngine.UI;
using Spine.Unity;
using PlayFab.ClientModels;
using System;
using DG.Tweening;

public class ChestOpen : MonoBehaviour
{
    public TextMeshProUGUI TitleLabel;
    [Space]
    public SkeletonGraphic ChestImage;
    public Image RewardImage;
    [Space]
    public Image FlashLight;

    private MRewardResult _rewards;

    private Action _callback;
    private bool _showChest;

    public void ConfigChestOpen(MRewardResult reward, bool showChest = true, Chest_Model chest = null, Action callback = null)
    {
        _rewards = reward;
        _showChest = showChest;
        _callback = callback;


        if(chest != null)
        {
            ChestImage.gameObject.SetActive(true);
            // Resetting the slots to the setup pose and calling LateUpdate applies the new skin's
            // attachments in this frame, before the idle loop starts.
            ChestImage.Skeleton.SetSkin(chest.Name);
            ChestImage.Skeleton.SetSlotsToSetupPose();
            ChestImage.LateUpdate();
            ChestImage.AnimationState.SetAnimation(0, "Idle", true);
        }

        ShowRewards(_showChest);
    }

    void AnimFlashLight()
    {
        // The flash goes fully opaque white, then after 0.1 s fades its alpha to 0 over 0.25 s.
        FlashLight.color = Color.white;
        FlashLight.DOColor(new Color(1, 1, 1, 0), 0.25f).SetDelay(0.1f);
    }

    public void ShowRewards(bool showChest)
    {
        StartCoroutine(ShowRewardsCo(showChest));
    }

    IEnumerator ShowRewardsCo(bool showChest)
    {
        if (showChest)
        {
            AnimFlashLight();
            RewardImage.gameObject.SetActive(false);
            ChestImage.gameObject.SetActive(true);
            TitleLabel.text = string.Empty;
            yield return WaitForClick();
            // Prize plays once, and the 0.8 s wait lets it run before the first reward replaces
            // the chest.
            ChestImage.AnimationState.SetAnimation(0, "Prize", false);
            yield return new WaitForSeconds(0.8f);
        }

        // Each currency step is skipped when its amount is 0 or less; the part and hammer lists
        // are skipped when null and show nothing when empty.
        if (_rewards.SO > 0)
        {
            AnimFlashLight();
            RewardImage.gameObject.SetActive(true);
            ChestImage.gameObject.SetActive(false);
            RewardImage.sprite = SAssetBundles.LoadCurrencyIcon("coin_prize");
            RewardImage.SetNativeSize();
            TitleLabel.text = _rewards.SO.ToString();
            yield return WaitForClick();
        }
        if (_rewards.HA > 0)
        {
            AnimFlashLight();
            RewardImage.gameObject.SetActive(true);
            ChestImage.gameObject.SetActive(false);
            RewardImage.sprite = SAssetBundles.LoadCurrencyIcon("wool_prize");
            RewardImage.SetNativeSize();
            TitleLabel.text = _rewards.HA.ToString();
            yield return WaitForClick();
        }
        if (_rewards.P != null)
        {
            RewardImage.gameObject.SetActive(true);
            ChestImage.gameObject.SetActive(false);
            foreach (var item in _rewards.P)
            {
                AnimFlashLight();
                RewardImage.sprite = SAssetBundles.LoadPartIcon(item.K);
                RewardImage.SetNativeSize();
                // Parts show their amount A with the icon for key K, while hammers instead show a
                // localized name built from hammer_ plus the item id.
                TitleLabel.text = item.A.ToString();
                yield return WaitForClick();
            }
        }

        if (_rewards.H != null)
        {
            RewardImage.gameObject.SetActive(true);
            ChestImage.gameObject.SetActive(false);
            foreach (var item in _rewards.H)
            {
                var catalogItem = PFGameData.GetItemFromCatalog("Hammers", item.ItemId);
                AnimFlashLight();
                RewardImage.sprite = SAssetBundles.LoadHammerIcon(item.ItemId);
                RewardImage.SetNativeSize();
                TitleLabel.text = Localization.Get(string.Format("hammer_{0}", item.ItemId));
                yield return WaitForClick();
            }
        }

        yield return new WaitForSeconds(.4f);
        CloseChestOpen();
    }

    IEnumerator WaitForClick()
    {
        while(!Input.GetMouseButtonDown(0))
        {
            yield return null;
        }
        // GetMouseButtonDown stays true for the whole frame of the press, so this extra frame
        // keeps the next WaitForClick from taking the same click.
        yield return null;
    }

    private void CloseChestOpen()
    {
        // Order: leave this panel, raise PrizeOpened for listeners such as ChestFoundPopup and
        // GameOver_UI, then run the callback.
        BFEventsGameFlow.Back();
        UI_Events.PrizeOpened();
        if(_callback != null)
            _callback.Invoke();
    }
}
