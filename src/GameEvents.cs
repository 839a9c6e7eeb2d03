/*
 * Static event hub: each public Action field is a multicast delegate that components join with +=
 * and leave with -=, and each static method raises one field with its arguments. Raising uses
 * ?.Invoke, so a call with no subscribers does nothing. Since the fields are static, they keep
 * every subscribed handler's target reachable until it unsubscribes, which is why the triggers and
 * states in this document pair += in OnEnable with -= in OnDisable. The fields are public, so any
 * code can also assign or invoke them directly and bypass the methods.
 */
using System;
using UnityEngine;

/// <summary>
/// All game events should be centralized here, does not need to subscribe to an existing event that is placed in it's own class.
/// **** If other object needs to be notified, subscribe to existing event, or create a new event here. ****
/// </summary>
public static class GameEvents
{
    /// <summary>
    /// Each field has exactly one raising method below, usually named without the On prefix. The
    /// exceptions are OnEnemySpawning, raised by EnemySpawnPosition, and OnGameEnded and
    /// OnGameEndedWithResult, raised by the two EndGame overloads.
    /// </summary>
    public static Action<float> OnScaleFactor;
    public static Action OnButtonWin;
    public static Action OnSetIconsToMinSize;
    public static Action<string> OnNameChanged;
    public static Action<int, string> OnSelectedHammer;
    public static Action<int, string> OnHammerAdded;
    /// <summary>
    /// Argument order: appearing flag first, then hole id, as EnemySpawnPosition passes them.
    /// </summary>
    public static Action<bool, int> OnEnemySpawning;
    public static Action<bool> OnGamePaused;
    public static Action<bool> OnGameFlowPaused;
    public static Action OnLoadDailyMissions;
    public static Action OnClear;
    public static Action OnEnableHammer;

    public static Action OnCameraMaskClean;
    public static Action OnCameraMaskCleanWithFinger;
    public static Action OnEnemyHit;
    public static Action<SpawnPosition> OnPositionFreed;
    /// <summary>
    /// Order is seconds, sheep flag, then defense flag; both bools share a type, so the compiler
    /// won't catch a swap.
    /// </summary>
    public static Action<float,bool,bool> OnFreeze;
    public static Action OnObjectiveCompleted;

    public static Action<float> OnTookDamage;
    public static Action<float> OnHeal;
    /// <summary>
    /// OnConfigureGameUI, OnGameStarted and OnAvgFps hand every subscriber the same BaseLevelDTO
    /// reference, so a subscriber editing its fields changes what later subscribers see.
    /// </summary>
    public static Action<BaseLevelDTO> OnConfigureGameUI;
    public static Action<string,float> OnChangeEnemyAppearWeight;
    public static Action OnGameControllerWasInitialized;
    public static Action<float> OnChangeXpWon;
    public static Action<float> OnChangeStayTime;

    /// <summary>
    /// The bool is EnemyKilled's wasHitByPlayer argument, passed through unchanged.
    /// </summary>
    public static Action<Enemy, bool> OnEnemyKilled;
    public static Action<Enemy> OnEnemySurvived;
    public static Action OnGameEnded;
    public static Action<bool> OnGameEndedWithResult;
    public static Action<BaseLevelDTO> OnGameStarted;
    public static Action OnGameReset;
    public static Action OnGameEndedFromPause;
    public static Action<int> OnNewHighscore;
    public static Action<int, int> OnPointsScored;
    public static Action<GameObject, int> OnForceEnemySpawn;
    public static Action<int> OnRate;
    public static Action OnNewPlayer;
    public static Action<ChestEnemy> OnEnemyChestOpen;
    public static Action<int> OnCounter;
    public static Action<int> OnStartCounter;
    public static Action OnEconomyUpdated;
    public static Action OnShopBannerRewardShown;
    public static Action<string> OnChestFound;
    /// <summary>
    /// The two opening events carry the per-item Chest_Instance, while the chest events after them
    /// carry the shared Chest_Model definition.
    /// </summary>
    public static Action<Chest_Instance> OnChestStartingOpen;
    public static Action<Chest_Instance> OnChestFinishOpen;
    public static Action<Chest_Model, string> OnChestOpen;
    public static Action<Chest_Model, MCost, string, bool> OnChestSpeededUp;
    public static Action<Chest_Model, MCost, MRewardResult> OnChestBought;
    public static Action<Chest_Model, MRewardResult, string, bool> OnChestOpenReward;
    public static Action<string> OnChestDiscarded;
    public static Action<int> OnHammerSetComplete;
    public static Action<int> OnWorldUnlocked;
    public static Action OnMapBubbleHidden;
    /// <summary>
    /// Cell events give the world id first, then the level index.
    /// </summary>
    public static Action<int, int, MCost> OnCellBought;
    public static Action<int> OnBaseAvailable;
    public static Action<int, int> OnBuyingCell;
    public static Action<int, int> OnGoToBuyCell;
    public static Action<int, int> OnCancelBuyCell;
    /// <summary>
    /// OnBoughtBase and OnBaseOpen carry a world id that the tutorial triggers compare with their
    /// WorldId; OnBaseClosed carries none.
    /// </summary>
    public static Action<int, MCost> OnBoughtBase;
    public static Action<int> OnBuyingBase;
    public static Action<int> OnGoToBuyBase;
    public static Action<int> OnCancelBuyBase;
    public static Action<int> OnBaseOpen;
    public static Action OnBaseClosed;
    public static Action OnPartsAnimationsEnded;
    public static Action OnPlayLevel;
    /// <summary>
    /// Order is world id, difficulty, then mode; all three are int, so a swapped argument still
    /// compiles.
    /// </summary>
    public static Action<int, int, int> OnAttackAppear;
    /// <summary>
    /// Order is world id, current tier, reward result, then cost.
    /// </summary>
    public static Action<int, int, MRewardResult, MCost> OnBaseRewardCollected;
    public static Action<float> OnLevelLoaded;
    public static Action<float> OnMapLoaded;
    public static Action<BaseLevelDTO, float> OnAvgFps;
    public static Action<string, MRewardResult> OnLevelUpReward;
    public static Action<string, MRewardResult> OnGameWonReward;
    /// <summary>
    /// Each method reads its field once through ?.Invoke, so handlers run in subscription order on
    /// the caller's thread before the method returns. If one handler throws, the rest are skipped
    /// and the exception reaches the caller.
    /// </summary>
    public static void ScaleFactor(float value)
    {
        OnScaleFactor?.Invoke(value);
    }
    public static void ButtonWin()
    {
        OnButtonWin?.Invoke();
    }

    public static void SetIconsToMinSize()
    {
        OnSetIconsToMinSize?.Invoke();
    }

    public static void NameChanged(string newName)
    {
        OnNameChanged?.Invoke(newName);
    }

    public static void SelectedHammer(int id, string name)
    {
        OnSelectedHammer?.Invoke(id, name);
    }

    public static void HammerAdded(int id, string name)
    {
        OnHammerAdded?.Invoke(id, name);
    }
    /// <summary>
    /// Raises OnEnemySpawning, not a field named after this method.
    /// </summary>
    public static void EnemySpawnPosition(bool isAppearing, int holeId)
    {
        OnEnemySpawning?.Invoke(isAppearing,holeId);
    }
    public static void GamePaused(bool isPaused)
    {
        OnGamePaused?.Invoke(isPaused);
    }
    public static void GameFlowPaused(bool isPaused)
    {
        OnGameFlowPaused?.Invoke(isPaused);
    }

    public static void LoadDailyMissions()
    {
        OnLoadDailyMissions?.Invoke();
    }

    public static void Clear()
    {
        OnClear?.Invoke();
    }

    public static void EnableHammer()
    {
        OnEnableHammer?.Invoke();
    }
    public static void CameraMaskClean()
    {
        OnCameraMaskClean?.Invoke();
    }
    public static void CameraMaskCleanWithFinger()
    {
        OnCameraMaskCleanWithFinger?.Invoke();
    }
    public static void EnemyHit()
    {
        OnEnemyHit?.Invoke();
    }
    public static void PositionFreed(SpawnPosition position)
    {
        OnPositionFreed?.Invoke(position);
    }
    /// <summary>
    /// Passes the three values straight through; no range check is made on seconds.
    /// </summary>
    public static void Freeze(float seconds,bool canFreezeSheep,bool canIgnoreDefense)
    {
        
        OnFreeze?.Invoke(seconds, canFreezeSheep,canIgnoreDefense);
    }
    public static void ObjectiveCompleted()
    {
        OnObjectiveCompleted?.Invoke();
    }

    public static void TookDamage(float damage)
    {
        OnTookDamage?.Invoke(damage);
    }

    public static void Heal(float healamt)
    {
        OnHeal?.Invoke(healamt);
    }
    public static void ConfigureGameUI(BaseLevelDTO dto)
    {
        OnConfigureGameUI?.Invoke(dto);
    }
    public static void ChangeEnemyAppearWeight(string containingName,float addedWeightPercentage)
    {
        OnChangeEnemyAppearWeight?.Invoke(containingName,addedWeightPercentage);
    }
    public static void GameControllerWasInitialized()
    {
        
        OnGameControllerWasInitialized?.Invoke();
    }
    public static void ChangeXpWon(float extraPercentage)
    {
        OnChangeXpWon?.Invoke(extraPercentage);
    }
    public static void ChangeStayTime(float extraPercentage)
    {
        OnChangeStayTime?.Invoke(extraPercentage);
    }
    public static void ForceEnemySpawn(GameObject prefab, int amount)
    {
        OnForceEnemySpawn?.Invoke(prefab, amount);
    }
    public static void PointsScored(int playerId, int points)
    {
        OnPointsScored?.Invoke(playerId, points);
    }
    public static void NewHighscore(int score)
    {
        OnNewHighscore?.Invoke(score);
    }
    public static void EnemySurvived(Enemy enemy)
    {
        OnEnemySurvived?.Invoke(enemy);
    }
    public static void EnemyKilled(Enemy enemy, bool wasHitByPlayer)
    {
        OnEnemyKilled?.Invoke(enemy, wasHitByPlayer);
    }
    /// <summary>
    /// The two EndGame overloads raise different events, so a listener that needs both must
    /// subscribe to OnGameEnded and OnGameEndedWithResult separately.
    /// </summary>
    public static void EndGame()
    {
        OnGameEnded?.Invoke();
    }
    public static void EndGame(bool playerWon)
    {
        OnGameEndedWithResult?.Invoke(playerWon);
    }
    /// <summary>
    /// Called with the level's DTO; subscribers get the same reference, not a copy.
    /// </summary>
    public static void GameStarted(BaseLevelDTO dto)
    {
        OnGameStarted?.Invoke(dto);
    }
    public static void GameReset()
    {
        OnGameReset?.Invoke();
    }
    public static void GameEndedFromPause()
    {
        OnGameEndedFromPause?.Invoke();
    }
    public static void Rate(int stars)
    {
        OnRate?.Invoke(stars);
    }
    public static void NewPlayer()
    {
        OnNewPlayer?.Invoke();
    }
    public static void EnemyChestOpen(ChestEnemy chest)
    {
        OnEnemyChestOpen?.Invoke(chest);
    }
    public static void Counter(int amount)
    {
        OnCounter?.Invoke(amount);
    }
    public static void StartCounter(int amount)
    {
        OnStartCounter?.Invoke(amount);
    }
    public static void EconomyUpdated()
    {
        OnEconomyUpdated?.Invoke();
    }
    public static void ShopBannerRewardShown()
    {
        OnShopBannerRewardShown?.Invoke();
    }
    public static void ChestFound(string chestName)
    {
        OnChestFound?.Invoke(chestName);
    }
    /// <summary>
    /// Gives subscribers the instance itself, so they can read its TimeOpened and GetRemainingTime.
    /// </summary>
    public static void ChestStartingOpen(Chest_Instance chest)
    {
        OnChestStartingOpen?.Invoke(chest);
    }
    public static void ChestFinishOpen(Chest_Instance chest)
    {
        OnChestFinishOpen?.Invoke(chest);
    }
    public static void ChestOpen(Chest_Model chest, string origin)
    {
        OnChestOpen?.Invoke(chest, origin);
    }
    /// <summary>
    /// The instant flag is passed through as given; nothing here checks it against the cost.
    /// </summary>
    public static void ChestSpeededUp(Chest_Model chest, MCost cost, string origin, bool instant)
    {
        OnChestSpeededUp?.Invoke(chest, cost, origin, instant);
    }
    public static void ChestBought(Chest_Model chest, MCost cost, MRewardResult reward)
    {
        OnChestBought?.Invoke(chest, cost, reward);
    }
    public static void ChestOpenReward(Chest_Model chest, MRewardResult reward, string origin, bool instant)
    {
        OnChestOpenReward?.Invoke(chest, reward, origin, instant);
    }
    public static void ChestDiscarded(string chestName)
    {
        OnChestDiscarded?.Invoke(chestName);
    }
    public static void HammerSetComplete(int id)
    {
        OnHammerSetComplete?.Invoke(id);
    }
    public static void WorldUnlocked(int id)
    {
        OnWorldUnlocked?.Invoke(id);
    }
    public static void MapBubbleHidden()
    {
        OnMapBubbleHidden?.Invoke();
    }
    public static void CellBought(int worldId, int levelIndex, MCost cost)
    {
        OnCellBought?.Invoke(worldId, levelIndex, cost);
    }
    public static void BaseAvailable(int worldId)
    {
        OnBaseAvailable?.Invoke(worldId);
    }
    public static void BuyingCell(int worldId, int levelIndex)
    {
        OnBuyingCell?.Invoke(worldId, levelIndex);
    }
    /// <summary>
    /// BuyCellState hides its hand on this without checking either argument.
    /// </summary>
    public static void GoToBuyCell(int worldId, int levelIndex)
    {
        OnGoToBuyCell?.Invoke(worldId, levelIndex);
    }
    /// <summary>
    /// BuyCellState re-shows its hand 0.5 s after this, again ignoring the arguments.
    /// </summary>
    public static void CancelBuyCell(int worldId, int levelIndex)
    {
        OnCancelBuyCell?.Invoke(worldId, levelIndex);
    }
    /// <summary>
    /// BaseBoughtTrigger acts only when worldId equals its WorldId and ignores the cost.
    /// </summary>
    public static void BoughtBase(int worldId, MCost cost)
    {
        OnBoughtBase?.Invoke(worldId, cost);
    }
    public static void BuyingBase(int worldId)
    {
        OnBuyingBase?.Invoke(worldId);
    }
    /// <summary>
    /// BuyBaseState hides its hand on this, whatever worldId is.
    /// </summary>
    public static void GoToBuyBase(int worldId)
    {
        OnGoToBuyBase?.Invoke(worldId);
    }
    /// <summary>
    /// BuyBaseState re-shows its hand 0.5 s later, whatever worldId is.
    /// </summary>
    public static void CancelBuyBase(int worldId)
    {
        OnCancelBuyBase?.Invoke(worldId);
    }
    /// <summary>
    /// Only BaseOpenTrigger instances whose WorldId equals worldId try their actions.
    /// </summary>
    public static void BaseOpen(int worldId)
    {
        OnBaseOpen?.Invoke(worldId);
    }
    /// <summary>
    /// Takes no argument, so every enabled BaseClosedTrigger acts on each call.
    /// </summary>
    public static void BaseClosed()
    {
        OnBaseClosed?.Invoke();
    }
    public static void PartsAnimationsEnded()
    {
        OnPartsAnimationsEnded?.Invoke();
    }
    public static void PlayLevel()
    {
        OnPlayLevel?.Invoke();
    }
    public static void AttackAppear(int worldId, int difficulty, int mode)
    {
        OnAttackAppear?.Invoke(worldId, difficulty, mode);
    }
    public static void BaseRewardCollected(int worldId, int currentTier, MRewardResult reward, MCost cost)
    {
        OnBaseRewardCollected?.Invoke(worldId, currentTier, reward, cost);
    }
    public static void LevelLoaded(float time)
    {
        OnLevelLoaded?.Invoke(time);
    }
    public static void MapLoaded(float time)
    {
        OnMapLoaded?.Invoke(time);
    }
    /// <summary>
    /// Pairs the average frame rate with the level's DTO, so subscribers can attribute the value to
    /// a level.
    /// </summary>
    public static void AvgFps(BaseLevelDTO dto, float avg)
    {
        OnAvgFps?.Invoke(dto, avg);
    }
    public static void LevelUpReward(string chestName, MRewardResult reward)
    {
        OnLevelUpReward?.Invoke(chestName, reward);
    }
    public static void GameWonReward(string chestName, MRewardResult reward)
    {
        OnGameWonReward?.Invoke(chestName, reward);
    }
}
