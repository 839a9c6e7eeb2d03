/*
 * Shows a world's name, objective, next-reward chest and part progress, then plays an animation
 * that spends the player's parts on tier rewards. ConfigAreaInfoUI fills the labels and starts
 * CheckRewardsWonCo. For each tier the parts can reach, the coroutine fills the bar and asks
 * CPlayerProgress for the reward. It then waits on _waitingReward, which the asynchronous callback
 * clears, opens the chest panel, and waits on _showingReward, which clears when the panel closes.
 * When the parts fall short of a tier, it commits them through UpdateParts and animates the
 * partial bar, and _animating blocks ButtonOk until the whole sequence ends.
 */
using Midelio;
using DG.Tweening;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AreaInfoUI : MonoBehaviour
{
    public int TestUnseenParts;
    public int TestSeenParts;
    public TextMeshProUGUI WorldName;
    public TextMeshProUGUI ObjDescription;
    public TextMeshProUGUI CurrentParts;
    public Image BaseIcon;
    public Image PartIcon;
    public Image Reward;
    public Image ProgressBar;

    private MWorld _world;
    private MWorldProgress _worldProgress;
    /// <summary>
    /// Parts the player holds, as read from SPlayfab; compared against each tier cost and reloaded
    /// after every claimed reward.
    /// </summary>
    private int _totalParts;
    private MRewardResult _reward;
    private bool _waitingReward;
    private bool _showingReward;
    private CWorldMap _worldMap;
    private bool _animating;

    private Coroutine _checkRewardsWonCo;

    public void ConfigAreaInfoUI(MWorld world, MWorldProgress worldProgress, CWorldMap worldMap)
    {
        _world = world;
        _worldProgress = worldProgress;
        _worldMap = worldMap;

        WorldName.text = Localization.Get($"world_{_world.WorldId}_name");
        ObjDescription.text = Localization.Get($"world_{_world.WorldId}_objective");
        // A tier's cost is the amount of its first price entry, so the label reads stored progress
        // over that cost, e.g. 12/50.
        CurrentParts.text = $"{_worldProgress.CurrentParts}/{_world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A}";
        ProgressBar.fillAmount = (float)_worldProgress.CurrentParts / (float)_world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A;
        _totalParts = SPlayfab.GetPartAmount(_world.Part);

        PartIcon.sprite = SAssetBundles.LoadPartIcon(_world.Part);
        BaseIcon.sprite = SAssetBundles.LoadBaseIcon($"world_{world.WorldId}");

        ConfigNextRewardIcon(_world);

        // Guarded so a repeat configuration does not start a second reward animation on the same
        // component.
        if (_checkRewardsWonCo == null)
            _checkRewardsWonCo = StartCoroutine(CheckRewardsWonCo());
    }

    private void ConfigNextRewardIcon(MWorld world)
    {
        // Worlds 0 to 5 map in pairs to fire, water and grass chests; any other id leaves the
        // previous sprite in place.
        if (world.WorldId == 0 || world.WorldId == 3)
            Reward.sprite = SAssetBundles.LoadChestIcon("fire_normal");
        else if (world.WorldId == 1 || world.WorldId == 4)
            Reward.sprite = SAssetBundles.LoadChestIcon("water_normal");
        else if (world.WorldId == 2 || world.WorldId == 5)
            Reward.sprite = SAssetBundles.LoadChestIcon("grass_normal");
    }

    private IEnumerator CheckRewardsWonCo()
    {
        // Held for the whole run so ButtonOk cannot leave mid-animation.
        _animating = true;
        WaitForSeconds wait = new WaitForSeconds(0.1f);

        int costAcumulated = 0;

        float duration = 1f;
        bool addingParts = true;
        while (addingParts)
        {
            // Re-read on every pass so each iteration uses the tier the progress reports at that
            // moment.
            costAcumulated = _world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A;

            bool newPartsAreEnoughToReachNextTier = _totalParts >= costAcumulated;
            if (newPartsAreEnoughToReachNextTier)
            {
                ProgressBar.DOFillAmount(1f, duration);

                // The label counts up in ten even steps over one second, e.g. a cost of 50 shows
                // 5, 10, ..., 50.
                int steps = 10;
                for (int i = 0; i < steps; i++)
                {
                    float stepValue = ((float)_world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A / (float)steps) * (i + 1);

                    CurrentParts.text = $"{Mathf.FloorToInt(stepValue)}/{_world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A}";

                    yield return new WaitForSeconds(duration / steps);
                }


                GetTierReward();

                // Polls every 0.1 s until GetTierRewardCallback clears the flag.
                while (_waitingReward)
                {
                    yield return wait;
                }

                OpenChest(_reward);

                while (_showingReward)
                {
                    yield return wait;
                }

                CurrentParts.text = $"{"0"}/{_world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A}";
                ProgressBar.fillAmount = 0f;

                ConfigNextRewardIcon(_world);
            }
            else // New parts are not enough to reach next tier
            {
                // Commits the leftover parts to progress before the final partial animation.
                UpdateParts();

                addingParts = false;

                // Example: 30 parts against a cost of 50 fills the bar to 0.6.
                float fillValue = (float)_totalParts / (float)costAcumulated;

                ProgressBar.DOFillAmount(fillValue, duration);

                int steps = 10;
                for (int i = 0; i < steps; i++)
                {
                    float stepValue = ((float)_totalParts / (float)steps) * (i + 1);

                    // Max keeps the counter from dropping below the stored progress: with 30 parts
                    // and 12 stored, the first steps show 12 rather than 3, 6 and 9.
                    CurrentParts.text = $"{Math.Max(Mathf.FloorToInt(stepValue), _worldProgress.CurrentParts)}/{_world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A}";

                    yield return new WaitForSeconds(duration / steps);
                }
            }
        }

        _animating = false;
        GameEvents.PartsAnimationsEnded();
        yield return null;
    }

    private void UpdateParts()
    {
        CPlayerProgress.Instance.UpdateCurrentParts(_worldProgress.WorldId);
    }

    private void GetTierReward()
    {
        _waitingReward = true;
        // The tier is captured before the asynchronous request so the callback reports the tier
        // that was claimed, not whatever CurrentTier holds when the reward arrives.
        var tier = _worldProgress.CurrentTier;
        CPlayerProgress.Instance.GetTierReward(_worldProgress.WorldId, reward => GetTierRewardCallback(reward, tier));
    }

    private void GetTierRewardCallback(MRewardResult reward, int tier)
    {
        var price = _world.Tiers[tier].Cost;
        GameEvents.BaseRewardCollected(_world.WorldId, tier, reward, price);

        // Reloaded so the next loop pass compares against the balance as it stands after the
        // claim.
        _totalParts = SPlayfab.GetPartAmount(_world.Part);
        _reward = reward;
        _waitingReward = false;
    }

    private void OpenChest(MRewardResult reward)
    {
        _showingReward = true;
        // Opens the chest panel on top of this one; ChestClosed, passed as its close callback,
        // releases the coroutine's second wait.
        BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.ChestOpenUI, delegate (GameObject go)
        {
            go.GetComponent<ChestOpen>().ConfigChestOpen(reward, true, null, ChestClosed);
        });
    }

    private void ChestClosed()
    {
        _showingReward = false;
    }

    public void ButtonOk()
    {
        // Ignored while the parts animation runs; otherwise asks the map to check rewards, raises
        // BaseClosed and goes back one panel.
        if (!_animating)
        {
            _worldMap.CheckReward();
            GameEvents.BaseClosed();
            BFEventsGameFlow.Back();
        }
    }
}
