/*
 * Runs a single-chest prize level. Setup builds the pool from the level's enemy types, parses the
 * objective and refreshes the event through PlayFab. When a chest is smashed, the first open
 * requests a chest reward asynchronously and tries to show it at once. If the reward has not
 * arrived yet, a flag makes the reward callback show the chest-open panel later. Closing the prize
 * panel ends the game.
 */
using Midelio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChoosePrizeController : ObjectiveGameController
{
    protected int _openChest;

    private MRewardResult _chestReward;
    private bool _waitingReward;

    protected override void SetupGame(BaseLevelDTO baseDTO)
    {
        if (baseDTO.Enemies != null && baseDTO.Enemies.Length > 0)
        {
            List<MidelioPrefab> prefabs = new List<MidelioPrefab>();
            for (int i = 0; i < baseDTO.Enemies.Length; i++)
            {
                // Only the part before the first colon is used, to name the enemy config.
                string[] split = baseDTO.Enemies[i].Split(':');

                var type = Singleton<EnemyController>.Instance.GetEnemyConfig(split[0]);

                string bundle = type.AssetBundle;

                MidelioPrefab prefab = new MidelioPrefab { BundleName = bundle, PrefabName = type.Name };

                prefabs.Add(prefab);
            }
            Pool.MidelioPrefabs = prefabs;
        }

        Pool.Init(baseDTO);

        _objectiveController = gameObject.AddComponent<ObjectiveController>();
        _objectiveController.ParseObjective(baseDTO);

        Dto = baseDTO;
        GameEvents.GameControllerWasInitialized();

        // The level DTO must be an EventDTO, or this cast throws.
        var dto = (EventDTO)Dto;
        SPlayfab.UpdateEvent(dto.EventId, dto.End);
    }

    private void OnRewardWasGiven(MRewardResult reward)
    {
        _chestReward = reward;

        if (_waitingReward)
        {
            OpenRewardChest();
        }
    }

    private void OnRewardFailed(string error)
    {
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure,
            (x) => { x.GetComponent<SmartDialog>().Config("error_title", error); });
    }

    protected override IEnumerator SpawnEverySeconds(float secs)
    {
        // Yields once and ends, so this level spawns nothing on a timer.
        yield return null;
    }

    protected override void Subscribe()
    {
        GameEvents.OnEnemyChestOpen += OpenChest;
        UI_Events.OnPrizeOpened += EndGame;
        base.Subscribe();
    }

    protected override void Unsuscribe()
    {
        GameEvents.OnEnemyChestOpen -= OpenChest;
        UI_Events.OnPrizeOpened -= EndGame;
        base.Unsuscribe();
    }

    protected virtual void OpenChest(ChestEnemy chest)
    {
        // The counter limits the reward flow to the first chest opened; later smashes do nothing
        // here.
        if (_openChest < 1)
        {
            _openChest++;
            chest.OpenChest();
            var chestItem = PFGameData.GetItemFromCatalog("Chests", Dto.ChestRewardId.ToString());
            SPlayfab.OpenChest(JsonUtility.FromJson<Chest_Model>(chestItem.CustomData), null, "choose_prize", OnRewardWasGiven, OnRewardFailed);

            // Runs right after the request: it shows the panel if the callback has already stored
            // a reward, and otherwise sets the wait flag.
            OpenRewardChest();
        }
    }

    public void OpenRewardChest()
    {
        if (_chestReward == null)
        {
            _waitingReward = true;
        }
        else
        {                        
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ChestOpenUI, x => { 
                x.GetComponent<ChestOpen>().ConfigChestOpen(_chestReward);
            });
        }
    }

    protected virtual void EndGame()
    {
        GameEvents.EndGame();
    }

    protected override void DetermineResult()
    {
        // EndGame is detached before the result is resolved, so later prize-panel events no longer
        // end the game. An objective value of 1 counts as a win.
        UI_Events.OnPrizeOpened -= EndGame;
        DetermineResult(_objectiveController.IsObjectiveComplete() == 1);
    }
}
