/*
 * Runs one whack-a-mole style match. SetupGame reads a BaseLevelDTO into spawn settings, a
 * weighted enemy picker, the object pool and an ObjectiveController; StartCount shows the start
 * counter, and StartGame starts a coroutine that keeps placing pooled enemies into free spawn
 * positions. Static GameEvents and EnemyEvents drive the rest: kill, escape and capture handlers
 * score points, keep the special-enemy count and return enemies to the pool, while
 * _enemiesOnScreen tracks every enemy placed through StartWhackCycle. When OnGameEnded fires,
 * spawning stops, remaining enemies are pooled, the objective decides win or loss, XP and chests
 * are settled (through PlayFab once the map tutorial is done) and achievement totals are saved.
 * The shown subclasses call SetupGame before StartCount or StartGame, since spawning reads the Dto
 * and pool it prepares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Midelio;
using PlayFab;
using PlayFab.DataModels;
using PlayFab.ClientModels;
using PlayFab.GroupsModels;
using PlayFab.Json;
using UnityEngine.UI;

public class GameController : Singleton<GameController> {

	//Enemies Configuration
	[Header("Enemies Configuration")]
	//This is how many enemies will spawn at the same time (minimum is set to 1 amount)
	protected int MaxWhacksAtSameTime = 3;
	/// <summary>
	/// Lower bound for Random.Range in SpawnEverySeconds; SetupGame overwrites the maximum from the
	/// DTO but leaves this at 1.
	/// </summary>
	protected int MinWhacksAtSameTime = 1;
	//Timer between spawns
	protected float SpawnTime = 2;
	//This is how long the player will have to wait to start playing
	public float TimeUntilGameStarts = 2.5f;
	
	/// <summary>
	/// Holds every enemy placed through StartWhackCycle; DestroyEnemy removes it again, and the
	/// end-of-game and debug paths pool whatever is still listed.
	/// </summary>
	public List<Enemy> _enemiesOnScreen; 
	 
	/// <summary>
	/// Copied from the DTO in SetupGame and then scaled by ChangeStayTime.
	/// </summary>
	public float WhackStayMultiplier;

	[Header("Special Enemies")]
	protected int _amountSpecialEnemiesPresent;
	protected float SecondsBetweenSpecials;
	/// <summary>
	/// Holds seconds elapsed since the last special. It starts equal to SecondsBetweenSpecials,
	/// grows by the spawn interval after each unpaused cycle and drops to 0 when SpawnEnemies
	/// places a special. With a 10 s gap and a 2 s interval, five cycles must pass before the next
	/// special is accepted.
	/// </summary>
	protected float _secondsUntilNextSpecial;

	/// <summary>
	/// Weighted picker filled from the DTO's Enemies entries in SetupGame; ChangeWeight adjusts
	/// weights during play and SpawnEnemies draws from it.
	/// </summary>
	protected ProbabilityHelper EnemyProbability;
	
	//Other configs
	[Header("Other configs")]

	//Basically enemies
	public ObjectPool Pool;

	/// <summary>
	/// SpawnEverySeconds loops while this is false; the loop is stopped by StopAllCoroutines in
	/// GameEnded and the debug shortcuts.
	/// </summary>
	protected bool _gameHasEnded = false;
	protected int _levelNumber;
	public int LevelTime;
	public BaseLevelDTO Dto;

	//Types
	protected SpawnPositionController _spawnPositionCtrlr;

	/// <summary>
	/// Counts only kills credited to the player in EnemyKilled; GameAchievements adds it to the
	/// saved enemy total.
	/// </summary>
	protected int _enemiesKilledByPlayer = 0;
    private InGameHelp _inGameHelp;
	/// <summary>
	/// Set by the OnButtonWin event; Update then takes the same forced-win path as the W key.
	/// </summary>
	private bool _buttonWinPressed = false;
	/// <summary>
	/// Keeps the forced win to one run, since the button flag stays set on every later frame.
	/// </summary>
	private bool _alreadyHacked = false;

	//Current Objective
	protected ObjectiveController _objectiveController;

	/// <summary>
	/// Finds scene objects and subscribes to events before any level data arrives. The scene must
	/// hold a SpawnPositionController, an ObjectPool and an object named InGameHelp, or
	/// Find/FindObjectOfType return null and the following call throws.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		_enemiesOnScreen = new List<Enemy>();
		_spawnPositionCtrlr = FindObjectOfType<SpawnPositionController>();
		_spawnPositionCtrlr.Init();
		Pool = FindObjectOfType<ObjectPool>();
        _inGameHelp = GameObject.Find("InGameHelp").GetComponent<InGameHelp>();
		EnemyProbability = new ProbabilityHelper();

		//START LISTENING TO GAMEPLAY EVENTS
		Subscribe();
	}

	/// <summary>
	/// Counts unpaused frames and handles the debug-build shortcuts: W or the win button forces a
	/// win, L forces a loss.
	/// </summary>
	protected virtual void Update()
	{
		if (!_paused)
		{
			// Reset to 0 in StartGame, so this counts unpaused frames since the match began.
			_frames++;
		}

		//Hack. Just testing toggle - to end the gameplay
		if((Debug.isDebugBuild && Input.GetKeyDown(KeyCode.W))||_buttonWinPressed)
		{
			if (!_alreadyHacked)
			{
				HackUsed = true;
				ForceWin = true;
				_alreadyHacked = true;
				// Stopping coroutines halts the spawn loop before enemies are pooled and the
				// result decided; CancelInvoke then drops pending Invoke calls such as a delayed
				// ShowCountPanel.
				StopAllCoroutines();
				foreach(Enemy en in _enemiesOnScreen)
				{
					if(en != null)
					{
						Pool.PoolObject(en.gameObject);
					}
				}
                // Skips the objective check; unlike GameEnded, this path does not update
                // achievements.
                DetermineResult(true);
				CancelInvoke();
			}

		}

		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.L))
		{
			HackUsed = true;
			ForceWin = false;
			StopAllCoroutines();

			foreach (Enemy en in _enemiesOnScreen)
			{
				if(en != null)
				{
					Pool.PoolObject(en.gameObject);
				}
			}
            DetermineResult(false);
            CancelInvoke();
        }
	}

  /// <summary>
  /// Set by the debug shortcuts and the win button to mark a forced result; ForceWin records which
  /// result was forced.
  /// </summary>
  public bool HackUsed = false;
  public bool ForceWin = false;
   public void ShowGameOverUI()
   {	
	   if(HackUsed)
	   {
		
	   }
	   
   }

	private void ButtonWin()
	{
       _buttonWinPressed = true;
	}

	//Start listening to gameplay events
	protected virtual void Subscribe()
	{
		// Every handler added here is removed in Unsuscribe, which OnDisable calls, so overrides
		// must keep both lists matched.
		GameEvents.OnPositionFreed += PositionNowFree;
		GameEvents.OnEnemyKilled += EnemyKilled;
		GameEvents.OnEnemySurvived += EnemySurvived;
		GameEvents.OnGameEnded += GameEnded;
		
		EnemyEvents.OnSheepCaptured += SheepCaptured;
		EnemyEvents.OnSheepGotAway += SheepGotAway;
		EnemyEvents.OnSheepHit += SheepKilled;
		GameEvents.OnObjectiveCompleted += GameEndedEvent;
		GameEvents.OnChangeEnemyAppearWeight += ChangeWeight;
		GameEvents.OnChangeXpWon += ChangeXpWon;
		GameEvents.OnChangeStayTime += ChangeStayTime;
		GameEvents.OnButtonWin += ButtonWin;
		GameEvents.OnGameFlowPaused += GameFlowPaused;
	}

	protected virtual void Unsuscribe()
	{
		GameEvents.OnPositionFreed -= PositionNowFree;
		GameEvents.OnEnemyKilled -= EnemyKilled;
		GameEvents.OnEnemySurvived -= EnemySurvived;
		GameEvents.OnGameEnded -= GameEnded;
		EnemyEvents.OnSheepCaptured -= SheepCaptured;
		EnemyEvents.OnSheepGotAway -= SheepGotAway;
		EnemyEvents.OnSheepHit -= SheepKilled;
		GameEvents.OnObjectiveCompleted -= GameEndedEvent;
		GameEvents.OnChangeEnemyAppearWeight -= ChangeWeight;
		GameEvents.OnChangeXpWon -= ChangeXpWon;
		GameEvents.OnChangeStayTime -= ChangeStayTime;
		GameEvents.OnButtonWin -= ButtonWin;
		GameEvents.OnGameFlowPaused -= GameFlowPaused;
	}

	/// <summary>
	/// Scales the current multiplier rather than the DTO value, so repeated events compound: 1.0
	/// after two 1.1 events becomes 1.21.
	/// </summary>
	private void ChangeStayTime(float extraPercentage)
	{
		WhackStayMultiplier *= extraPercentage;
	}

	/// <summary>
	/// Truncates toward zero and writes into the shared Dto, e.g. HammerXp 50 × 1.25 = 62.5 becomes
	/// 62.
	/// </summary>
	private void ChangeXpWon(float extraPercentage)
	{
		Dto.HammerXp = (int)(Dto.HammerXp * extraPercentage);
	}

	void OnEnable()
	{
		
	}

	/// <summary>
	/// Subscription happens once in Awake, not in OnEnable; this removes every handler so the
	/// static events stop calling this controller.
	/// </summary>
	void OnDisable()
	{
		Unsuscribe();
	}

	private void ChangeWeight(string name, float addedWeightPercentage)
	{
		EnemyProbability.ChangeProbabilty(name, addedWeightPercentage);
	}

	/// <summary>
	/// Must run before play starts: fills spawn settings, the enemy picker and the pool from the
	/// DTO, creates the ObjectiveController and stores Dto, which StartGame, spawning and
	/// DetermineResult all read.
	/// </summary>
	protected virtual void SetupGame(BaseLevelDTO baseDTO)
	{
		SpawnTime = baseDTO.SecondsBetweenSpawns;
		MaxWhacksAtSameTime = baseDTO.MaxWhacksAtSameTime;
		WhackStayMultiplier = baseDTO.WhackStayMultiplier;
		SecondsBetweenSpecials = baseDTO.SecondsBetweenSpecial;
		//We need to get the Enemies (which is a string[] with name:probability values lik SHEEP:0.4)
		//to return a Member[] containing a list of ProbabilityObject, each with a ObjectName and a Probability
		//(with success conversion) and create a Probability Helper
		List<EnemyConfig> enemiesConfig = new List<EnemyConfig>();

		if (baseDTO.Enemies != null && baseDTO.Enemies.Length > 0)
		{
            List<MidelioPrefab> prefabs = new List<MidelioPrefab>();
			for (int i = 0; i < baseDTO.Enemies.Length; i++)
			{
				// Each entry is NAME:weight, e.g. SHEEP:0.4 splits into SHEEP and 0.4; the
				// invariant culture keeps the dot as decimal separator whatever the device locale.
				string[] arrVal = baseDTO.Enemies[i].Split(':');
				ProbabilityObject newPrObject = new ProbabilityObject(arrVal[0], float.Parse(arrVal[1], CultureInfo.InvariantCulture));
				EnemyProbability.AddObject(newPrObject);
				EnemyConfig ec = Singleton<EnemyController>.Instance.GetEnemyConfig(arrVal[0]);
				prefabs.Add(new MidelioPrefab { BundleName = ec.AssetBundle, PrefabName = ec.Name });
				enemiesConfig.Add(ec);
				// Loads each enemy's prefab from its asset bundle and lets its Enemy component
				// read the level settings before Pool.Init runs.
				SAssetBundles.LoadPrefab(ec.AssetBundle, ec.Name).GetComponent<Enemy>().SetupGame(baseDTO);
			}
			// The prefab list must be assigned before Pool.Init below, which receives the same
			// DTO.
			Pool.MidelioPrefabs = prefabs;
			
		}

		Pool.Init(baseDTO);

		// Boss levels skip the in-game help for the listed enemies.
		if(baseDTO.LevelGameMode != GameMode.BOSS)
		{
       	 _inGameHelp.ConfigInGameHelp(enemiesConfig);
		}

		// Adds a new ObjectiveController on each call; its OnEnable subscribes to scoring events
		// as soon as it is added, and ParseObjective then sets the objective it tracks.
		_objectiveController = gameObject.AddComponent<ObjectiveController>();
		_objectiveController.ParseObjective(baseDTO);

		// Starting at the full gap lets a special appear on the first spawn cycle.
		_secondsUntilNextSpecial = SecondsBetweenSpecials;
		_levelNumber = baseDTO.LevelNumber;
		Dto = baseDTO;

		// Raised last so listeners see Dto and the objective already set.
		GameEvents.GameControllerWasInitialized();
	}

	/// <summary>
	/// Before the FTUE tutorial is complete the counter is shown 0.2 s later through Invoke, which
	/// looks the method up by name, so renaming ShowCountPanel breaks that call.
	/// </summary>
	protected virtual void StartCount()
	{
		if (!Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"))
		{
			Invoke("ShowCountPanel", 0.2f);
		}
		else
		{
			ShowCountPanel();
		}
	}

	void ShowCountPanel()
	{
		// The panel callback passes StartGame to the counter as its callback.
		BFEventsGameFlow.ShowPanel(IXTERELPanelNames.StartCounterUI, delegate (GameObject go)
		{
			go.GetComponent<StartCounter>().ConfigStartCounter(StartGame);
		});
	}

	/// <summary>
	/// Records the start time, resets the frame count, announces the level start and starts the
	/// spawn loop with the DTO's interval.
	/// </summary>
	public virtual void StartGame()
	{
		_startTime = Time.time;
        _frames = 0;

		GameEvents.GameStarted(Dto);
        Singleton<CPlayerProgress>.Instance.LevelStarted(Dto);

		// The coroutine handle is never cleared, so only the first StartGame on this controller
		// starts spawning; later calls only log an error.
		if (_spawnEverySecondsCo == null)
		{
			_spawnEverySecondsCo = StartCoroutine(SpawnEverySeconds(SpawnTime));
		}
		else
		{
			Debug.LogError("GameController :: someone is trying to call another coroutine");
		}
	}
	
	private Coroutine _spawnEverySecondsCo = null;
	private bool _gameFlowPaused;

	private void GameFlowPaused(bool paused)
	{
		_gameFlowPaused = paused;
	}

	/// <summary>
	/// Objective completion only asks GameEvents to end the game; the teardown itself runs in
	/// GameEnded when OnGameEnded is raised.
	/// </summary>
	private void GameEndedEvent()
	{
		GameEvents.EndGame();
	}

	/// <summary>
	/// Spawning stops first so no new enemy appears while the remaining ones are pooled; then the
	/// result is settled and achievement totals saved.
	/// </summary>
	private void GameEnded()
	{
		StopAllCoroutines();
		foreach(Enemy en in _enemiesOnScreen)
		{
			if(en != null)
			{
				Pool.PoolObject(en.gameObject);
			}
		}
		DetermineResult();
		GameAchievements();
	}

	protected virtual void DetermineResult()
	{
		// Only 1 (player reached the goal) counts as a win; 0 and -1 are both losses.
		var isObjectiveComplete = _objectiveController.IsObjectiveComplete() == 1;

		DetermineResult(isObjectiveComplete);
	}

	/// <summary>
	/// Settles XP and chest rewards and shows the result screens. The player's level data and the
	/// catalog must already be loaded, since the tier lookup indexes Levels with CurrentLevel - 1
	/// (level 3 reads Levels[2]).
	/// </summary>
	protected virtual void DetermineResult(bool won)
	{
		PFUserLevelController levelController = Singleton<PFUserLevelController>.Instance;
		int level = levelController.CurrentLevel;
		var lvl = levelController.LevelTiers.Levels[level - 1];
		
		// The level-up chest comes from the current tier and the game-over chest from the level
		// DTO; both are read from the Chests catalog and parsed from their CustomData JSON.
		var levelUpChestItem = PFGameData.GetItemFromCatalog("Chests", lvl.ChestRewardId.ToString());
		Chest_Model levelUpChestModel = JsonUtility.FromJson<Chest_Model>(levelUpChestItem.CustomData);
		
		var gameOverChestItem = PFGameData.GetItemFromCatalog("Chests", Dto.ChestRewardId.ToString());
		Chest_Model gameOverChestModel = JsonUtility.FromJson<Chest_Model>(gameOverChestItem.CustomData);
		PFBaseResponse levelUpReward = null;
		PFBaseResponse gameOverReward = null;

		//XP to the player
		int xpToRecieve = this.Dto.PlayerXp;

		MSetBonus setBonus = Singleton<CPlayerProgress>.Instance.GetSetBonus();
		if (won)
		{
			GameEvents.EndGame(true);
			//game over sequence here
			if(setBonus.BXP > 0)
		    {
		    	xpToRecieve = this.Dto.PlayerXp;
		    	// A win with a set bonus adds the floored bonus share, e.g. 100 XP with BXP 0.25
		    	// gives 100 + 25 = 125.
		    	float amt = xpToRecieve * setBonus.BXP;
		    	xpToRecieve = xpToRecieve + Mathf.FloorToInt(amt); 
		    }
		}
		else
		{
			GameEvents.EndGame(false);
			// A loss keeps a quarter of the level XP with integer division, e.g. 150 becomes 37.
			xpToRecieve = xpToRecieve / 4;
		}
		//Store the items the player earned playing. These items will be 
		//sent to the PlayFab server
		List<MCounter> playerItems = new List<MCounter>();
		
		//This method will level up the player and update his units whenever it's necessary
		levelController.XpWon(xpToRecieve, playerItems);
		
		SetLevelPlayed (won);

		// With the map tutorial done, the result, the items XpWon filled and both chest models go
		// to PlayFab and the screens wait for its reply; before that no reward request is made.
		if(Singleton<MidelioTutorial>.Instance.IsCompleted("MapFTUE"))
		{
			SPlayfab.HandleGameOver(Dto, won, playerItems, levelUpChestModel, gameOverChestModel, setBonus.BS, (result) =>
				{
														
					// The response Data is a JSON object whose gameOverReward entry (and
					// levelUpReward after a level-up) is deserialized again into a PFBaseResponse.
					var resultDic = JsonWrapper.DeserializeObject<Dictionary<string, object>>(result.Data);
					gameOverReward =  JsonWrapper.DeserializeObject<PFBaseResponse>(resultDic["gameOverReward"].ToString());
						//Level Up - if it happens
					if (Singleton<PFUserLevelController>.Instance.LeveledUp())
					{
						levelUpReward = JsonWrapper.DeserializeObject<PFBaseResponse>(resultDic["levelUpReward"].ToString());

						// On a level-up the level-up panel appears first and receives
						// ShowGameOverUI together with the game-over chest name, result and
						// reward.
						BFEventsGameFlow.ShowPanel(IXTERELPanelNames.LevelUpUI, delegate (GameObject go) {
							LevelUpPanel lvlUp = go.GetComponent<LevelUpPanel>();
							lvlUp.ConfigLevelUp(levelUpChestModel.Name, levelUpReward, ShowGameOverUI, gameOverChestModel.Name, won, gameOverReward);
						});
					}
					else
					{
						// Only this successful server path passes true for addReward.
						ShowGameOverUI(gameOverChestModel.Name, won, gameOverReward, true);
					}
				}, delegate(string error)
				{
					// Without the server's answer the result shows with no reward.
					gameOverReward = new PFBaseResponse { Data = JsonWrapper.SerializeObject(new MRewardResult()) };
					ShowGameOverUI(gameOverChestModel.Name, won, gameOverReward, false);
				}
			);
		}
		else
		{
			// Before the map tutorial the screen gets a reward holding only the current SO
			// balance, with addReward false.
			MRewardResult rewardResult = new MRewardResult();
			rewardResult.SO = PFPlayerData.GetCurrencyBalance("SO");

			PFBaseResponse response = new PFBaseResponse();
			response.Data = JsonWrapper.SerializeObject(rewardResult);
			gameOverReward = response;
			ShowGameOverUI(gameOverChestModel.Name, won, gameOverReward, false);
		}
	}

	public void SetLevelPlayed(bool won)
	{
		Singleton<CPlayerProgress>.Instance.LevelPlayed (Dto, won);
	}

	protected virtual void ShowGameOverUI(string chestName, bool result, PFBaseResponse gameOverResponse, bool addReward)
	{
		BFEventsGameFlow.ShowPanel(IXTERELPanelNames.GameOverUI, delegate (GameObject panel)
		{

		GameOver_UI goUI = panel.GetComponent<GameOver_UI>();
		goUI.ConfigGameOverUI(chestName, result, Dto, gameOverResponse, addReward);
		});
	}

	protected void WorldAchievements()
	{
		switch(Dto.LevelNumber)
		{
			case 6:
				break;
			case 15:
				break;
			case 24:
				break;
		}
	}

	private void UpdateSheepAchivements(int currentProgress, int inc, int value)
	{
		if (currentProgress < value)
		{
			currentProgress += inc;
		}
	}

	private void UpdateEnemyAchivements(int currentProgress, int inc, int value)
	{
		if (currentProgress < value)
		{
			currentProgress += inc;
		}
	}

	private void UpdateMatchAchivements(int currentProgress, int inc, int value)
	{
		if (currentProgress < value)
		{
			currentProgress += inc;
		}
	}
	
	/// <summary>
	/// Adds this match's player kills and a win (1 only when the objective reports the player) to
	/// the achievement_progress player data, creating it with these counts when absent, and saves
	/// it back.
	/// </summary>
	protected void GameAchievements()
	{
		int wins = 0;
		if (_objectiveController.IsObjectiveComplete() == 1)
		{
			wins = 1;
		}

		AchievementProgress achievement = PFPlayerData.GetFromPlayerData<AchievementProgress>("achievement_progress");
		if (achievement != null)
		{
			//Enemies
			int lastValue = achievement.Enemies;
			achievement.Enemies += _enemiesKilledByPlayer;
			UpdateEnemyAchivements(lastValue, _enemiesKilledByPlayer, 100);
			UpdateEnemyAchivements(lastValue, _enemiesKilledByPlayer, 1000);
			UpdateEnemyAchivements(lastValue, _enemiesKilledByPlayer, 5000);
			//Matches
			lastValue = achievement.Matches;
			achievement.Matches += wins;
			UpdateMatchAchivements(lastValue, wins, 10);
			UpdateMatchAchivements(lastValue, wins, 100);
			UpdateMatchAchivements(lastValue, wins, 500);
		}
		else
		{
			achievement = new AchievementProgress
			{
				Enemies = _enemiesKilledByPlayer,
				Matches = wins,
				Upgrades = 0
			};
		}
		PFPlayerData.SetPlayerData<AchievementProgress>("achievement_progress", achievement);
	}
	
	private float _startTime;
	protected int _frames;

	protected bool _paused;

	//Spawns a enemy every spawn time, while the game is running
	protected virtual IEnumerator SpawnEverySeconds(float secs)
	{
		// With no enemies configured the coroutine ends at once and nothing spawns.
		if (Dto.Enemies != null && Dto.Enemies.Length > 0)
		{
        	while (!_gameHasEnded)
			{
				//Pause Game Flow
				if(!_gameFlowPaused)
				{
					// Integer Random.Range excludes the maximum, so Min 1 and Max 3 spawn 1 or 2
					// enemies per cycle.
					int amountToSpawn = UnityEngine.Random.Range(MinWhacksAtSameTime, MaxWhacksAtSameTime);
					SpawnEnemies(amountToSpawn);
						
					// The special timer advances only after an unpaused wait; while paused the
					// loop yields each frame and neither spawns nor advances it.
					yield return new WaitForSeconds(secs);
					_secondsUntilNextSpecial += secs;
				}
				else
				{
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Makes amountToSpawn tries; each one picks a weighted enemy type, claims a free position for
	/// its affinity and takes an instance from the pool, and a try is skipped when no position is
	/// free.
	/// </summary>
	protected virtual void SpawnEnemies(int amountToSpawn)
	{
		for (int i = 0; i < amountToSpawn; i++)
		{
			ProbabilityObject pb = EnemyProbability.Choose();
			EnemyConfig eConfig = Singleton<EnemyController>.Instance.GetEnemyConfig(pb.ObjectName);
			SpawnPosition sp = GetSpawnPosition(eConfig.Affinity);
			//Need to get the position first!
			if (sp != null)
			{
				//Tell pool to give me a instance of this prefab
				GameObject obj = null;
				if (pb != null)
				{
					obj = Pool.GetObjectForType(pb.ObjectName);
				}
				

				if (obj != null)
				{
					// A special is returned to the pool when another is on screen or too little
					// time has passed; a Link is returned when no mapping position is free. Either
					// way the claimed position is released. Only the Link check needs the spawn
					// controller to be a MappingPositionController.
					Enemy en = obj.GetComponent<Enemy>();
					// Just to prevent spawn multiple specials//
					if ((en.Config.Type == EnemyType.SPECIAL && (_amountSpecialEnemiesPresent > 0 || _secondsUntilNextSpecial < SecondsBetweenSpecials))
                        || (eConfig.Name == "Link" && GetAvailablePositions().Count == 0))
					{
						Pool.PoolObject(obj);
						PositionNowFree(sp);
						continue;
					}

					//Put that as child of right parent
					//Check pivot so everything stattes in the middle
					obj.transform.parent = sp.Mask;
					// Every spawn path parents the enemy to the position's Mask and uses this same
					// local offset.
					obj.transform.localPosition = new Vector3(0f, -6f, 0f);
					//Set it up
					//Set Mutipliers!
					en.Config.DamageMultiplier = Dto.DMGMultiplier;
					// Only this random path copies the level's damage and health multipliers, and
					// it does so before ConfigEnemy runs.
					en.Config.HealthMultiplier = Dto.HPMultiplier;
					StartWhackCycle(en, sp);
					if (en.Config.Type == EnemyType.SPECIAL)
					{
						_amountSpecialEnemiesPresent += 1;	
						// Restarts the gap so the next special waits SecondsBetweenSpecials.
						_secondsUntilNextSpecial = 0;
					}
				}
				else
				{
					Debug.Log("There are no objects in the pool! If you are adding objects to PooledObjects array manually, make sure to call Pool.Init() after doing it");
					// Frees the claimed position so it is not left reserved without an enemy.
					PositionNowFree(sp);
				}
			}
		}
    }

	/// <summary>
	/// Creates new instances with Instantiate instead of the pool. The array has one slot per
	/// requested enemy, and a slot stays null when no position was free. The special count rises,
	/// but the special timer is not reset.
	/// </summary>
	public Enemy[] SpawnSpecificEnemies(GameObject prefab, int amountToSpawn)
	{
		Enemy[] enemies = new Enemy[amountToSpawn];

		for (int i = 0; i < amountToSpawn; i++)
		{
			EnemyConfig eConfig = Singleton<EnemyController>.Instance.GetEnemyConfig(prefab.name);
			SpawnPosition sp = GetSpawnPosition(eConfig.Affinity);

			//Need to get the position first!
			if (sp != null)
			{
				//Tell pool to give me a instance of this prefab
				GameObject obj = Instantiate(prefab);

				if (obj != null)
				{

					//Put that as child of right parent
					//Check pivot so everything stattes in the middle
					obj.transform.parent = sp.Mask;
					obj.transform.localPosition = new Vector3(0f, -6f, 0f);

					//Set it up
					Enemy en = obj.GetComponent<Enemy>();
					StartWhackCycle(en, sp);
					enemies[i] = en;
					if (en.Config.Type == EnemyType.SPECIAL)
					{
						_amountSpecialEnemiesPresent += 1;
					}
				}
				else
				{
					Debug.Log("(OLD) Spawn specific enemies failed. This shouldn't be called at all!");
				}
			}
		}
		return enemies;
	}

	/// <summary>
	/// Pooled variant: slots stay null when no position is free or the pool is empty, and
	/// enemyTutorial is forwarded to ConfigEnemy.
	/// </summary>
	public Enemy[] SpawnSpecificEnemies(string name, int amountToSpawn, bool enemyTutorial = false)
	{
		Enemy[] enemies = new Enemy[amountToSpawn];

		for (int i = 0; i < amountToSpawn; i++)
		{
			EnemyConfig eConfig = Singleton<EnemyController>.Instance.GetEnemyConfig(name);
			SpawnPosition sp = GetSpawnPosition(eConfig.Affinity);

			//Need to get the position first!
			if (sp != null)
			{
				//Tell pool to give me a instance of this prefab
				GameObject obj = Pool.GetObjectForType(name);

				if (obj != null)
				{
					//Put that as child of right parent
					//Check pivot so everything stattes in the middle
					obj.transform.parent = sp.Mask;
					obj.transform.localPosition = new Vector3(0f, -6f, 0f);

					//Set it up
					Enemy en = obj.GetComponent<Enemy>();
					StartWhackCycle(en, sp, enemyTutorial);
					enemies[i] = en;
					if (en.Config.Type == EnemyType.SPECIAL)
					{
						_amountSpecialEnemiesPresent += 1;
					}
				}
				else
				{
					Debug.Log("POOL RETURNED NULL (SPAWN SPECIFIC ENEMIES)");
					PositionNowFree(sp);
				}
			}
		}

		return enemies;
	}

	/*
	 * Spawns an enemy in an specific position
	 */
	public Enemy SpawnSpecificEnemyAtPosition(string bundle, string prefab, SpawnPosition position, bool enemyTutorial = false)
	{
		((MappingPositionController)this._spawnPositionCtrlr).UseMappingPosition(position);
		// The position is first marked used through the mapping controller, which requires a
		// MappingPositionController; null is returned when the pool has no instance for this
		// bundle and prefab.
		GameObject obj = Pool.GetObjectForType(bundle, prefab);

		if(obj != null)
		{
			obj.transform.parent = position.Mask;
			obj.transform.localPosition = new Vector3(0f, -6f, 0f);
			Enemy en = obj.GetComponent<Enemy>();
			StartWhackCycle(en, position, enemyTutorial);
			if(en.Config.Type == EnemyType.SPECIAL)
			{
				_amountSpecialEnemiesPresent += 1;
			}
			return en;
		}

		return null;
	}

	/// <summary>
	/// Callers treat null as no free position for the affinity and skip that spawn.
	/// </summary>
	public virtual SpawnPosition GetSpawnPosition(Enum_Affinity affinity)
	{
		return _spawnPositionCtrlr.GetSpawnPosition(affinity);
	}
	
	/// <summary>
	/// Requires the spawn controller to be a MappingPositionController; the cast throws for any
	/// other type.
	/// </summary>
	public virtual List<MappingPosition> GetAvailablePositions()
	{
		return ((MappingPositionController)_spawnPositionCtrlr).AvailablePositions;
	}
	
	public virtual MappingPosition GetMappingPosition(SpawnPosition sp)
	{
		return ((MappingPositionController)_spawnPositionCtrlr).GetMappingPosition(sp);
	}

	/// <summary>
	/// Registers the enemy before configuring it so the end-of-game sweep can pool it.
	/// </summary>
	protected virtual void StartWhackCycle(Enemy wobj, SpawnPosition parent, bool enemyTutorial = false)
	{
		_enemiesOnScreen.Add(wobj);
		wobj.ConfigEnemy(parent, enemyTutorial);
	}

	/// <summary>
	/// A capture is scored like an escape: EnemySurvived deducts points, adjusts the special count
	/// and pools the enemy. A player capture also advances the dm_sheep daily event.
	/// </summary>
	public virtual void SheepCaptured(Enemy en, bool wasCapturedByPlayer)
	{
		EnemySurvived(en);
		if (wasCapturedByPlayer)
		{
			DailyEvents.DailyUpdated("dm_sheep", 1, true); 
			Debug.Log("DAILY EVENT: dm_sheep");
		}
	}
	
	public virtual void SheepGotAway(Enemy en)
	{
		//Handled already on enemy class	
	}
	
	/// <summary>
	/// playerId 0 credits the player and 1 the opponent in ObjectiveController.PointsScored.
	/// </summary>
	public virtual void SheepKilled(Enemy en, bool killedByPlayer)
	{
		if (killedByPlayer)
		{
			GameEvents.PointsScored(0, en.Config.Points);
		}
		else
		{
			GameEvents.PointsScored(1, en.Config.Points);
		}

		if (en.Config.Type == EnemyType.SPECIAL)
		{
			_amountSpecialEnemiesPresent -= 1;
		}

		DestroyEnemy(en);
	}
	
	//When we kill an enemy with the whack-a-mole
	//Check if this happens
	public virtual void EnemyKilled(Enemy en, bool killedByPlayer)
	{
		// GOOD enemies are neither scored nor pooled here.
		if (en.Config.Type == EnemyType.GOOD)
		{
			return;
		}

		if (killedByPlayer)
		{
			_enemiesKilledByPlayer++;
			GameEvents.PointsScored(0, en.Config.Points);
		}
		else
		{
			GameEvents.PointsScored(1, en.Config.Points);
		}

		if (en.Config.Type == EnemyType.SPECIAL)
		{
			_amountSpecialEnemiesPresent -= 1;
		}
		
		DestroyEnemy(en);
	}
	
	//When the enemy get away
	//Check if this happens
	public virtual void EnemySurvived(Enemy en)
	{
		// The amount is negated so the loss reaches listeners as a negative value, e.g.
		// PointsLostIfNotKilled 5 arrives as -5 with playerId -1.
		GameEvents.PointsScored(-1, en.Config.PointsLostIfNotKilled * -1);

		if (en.Config.Type == EnemyType.SPECIAL)
		{
			_amountSpecialEnemiesPresent -= 1;
		}

		DestroyEnemy(en);
	}
	
	/// <summary>
	/// Each exit handler goes through here so the enemy leaves _enemiesOnScreen before returning to
	/// the pool.
	/// </summary>
	protected virtual void DestroyEnemy(Enemy en)
	{
		_enemiesOnScreen.Remove(en);
		Pool.PoolObject(en.gameObject);
	}

	/*
	 * Called when the Enemy that was occupying the position is gone, making
	 * the position available again
	 */
	protected void PositionNowFree(SpawnPosition position)
	{
		HandlePositionFree(position);
	}

	/// <summary>
	/// Virtual so subclasses can change how a freed position is handled; the OnPositionFreed
	/// handler and the spawn paths all route through it.
	/// </summary>
	protected virtual void HandlePositionFree(SpawnPosition position)
	{
		_spawnPositionCtrlr.HandlePositionFree(position);
	}	
}
