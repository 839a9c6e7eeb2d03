/*
 * Drives one hexagon cell of the map, whose state decides its collider, overlay, price label and
 * bubble. One of four ConfigLevelMap overloads seeds the cell from world data and saved progress,
 * then SetupState draws it. Clicking a locked cell opens a confirm dialog whose OK path runs
 * BuyCell. After a purchase the cell re-runs SetupState on itself and its Adjacents, so the ring
 * of buyable cells grows. For a chest cell the unlock waits until TreasureAnimationEnded is called
 * after the opening animation. Price labels and bubbles are taken from and returned to the shared
 * ObjectPool, and the public methods at the end write setup data into the scene objects.
 */
using Midelio;
using DG.Tweening;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Both components are fetched with GetComponent and used without null checks, so the attribute
/// keeps them present.
/// </summary>
[RequireComponent(typeof(Hexagon), typeof(BoxCollider2D))]
public class CLevelMap : MonoBehaviour, IClickableMap
{
	/// <summary>
	/// Set in the scene and used by SetAdjacents to keep neighbors in the same world; runtime logic
	/// reads _worldId, which the config overloads set.
	/// </summary>
	public int WorldId;
	public LevelState State;
	public bool HasChest;
	public bool NoNeedWorld;
	/// <summary>
	/// A value of 1 means the cell borders its world's base and is buyable as soon as the world is
	/// unlocked. It also picks the price as LevelCosts[DistanceToBase - 1], so distance 2 takes
	/// LevelCosts[1], and it must be at least 1.
	/// </summary>
	public int DistanceToBase;
	public float CellAnimationTime = 0.5f;

	private TextMeshPro _priceText;
	private BoxCollider2D _levelCollider;
	private Hexagon _levelHexagon;

	private MCost _cost;
	/// <summary>
	/// Undiscounted price; ShowPrice rebuilds _cost from it on every call, so the set-bonus
	/// discount is never applied twice.
	/// </summary>
	private MCost _baseCost;
	private int _worldId;
	private int _mapRewardId;
	public	int _levelIndex;
	private float _prob;
	private LevelDifficulty _difficulty;
	private WorldState _worldState;
	public  List<CLevelMap> Adjacents;
	public  List<CObstacleMap> AdjacentObstacles;
	public  CWorldMap AdjacentBase;
	private GameMode _mode;
	private ObjectPool _pool;
	private VMapBubbleV2 _bubble;
	private bool _won;
	private bool _movingToGame;
	/// <summary>
	/// Set only by the won/played overload after its own SetupState, so that overload's bubble
	/// shows once and every later ShowBubble call is skipped.
	/// </summary>
	private bool _attackShown;
	/// <summary>
	/// True once the cell has been revealed, so reveal animations play only the first time.
	/// </summary>
	private bool _visible;
	private Animator _treasureAnim;
	/// <summary>
	/// True while a chest opens; it blocks ShowBubble until the reward panel calls
	/// ShowBubbleTreasure.
	/// </summary>
	private bool _animInProgress;

	/// <summary>
	/// BuyCell starts the TreasureOpening clip for chest cells and leaves the unlock to this
	/// method. It reads the chest definition from the "Chests" catalog by _mapRewardId, unlocks
	/// with that chest, updates the same neighbors as BuyCell, then opens the reward panel.
	/// </summary>
	public void TreasureAnimationEnded ()
	{
		Chest_Model chest = null;
		var item = PFGameData.GetItemFromCatalog("Chests", _mapRewardId.ToString());
		chest = JsonUtility.FromJson<Chest_Model>(item.CustomData);

		Singleton<CPlayerProgress>.Instance.UnlockLevel(_worldId, _levelIndex, _prob, _cost, chest, (level, reward) =>
			{
				GameEvents.CellBought(_worldId, _levelIndex, _cost);
				State = LevelState.UNLOCKED;
				ConfigUnlocked(level);
				// By now _visible is already true, because the cell was shown as buyable, so
				// forced=true is what makes the overlay clear and the bubble appear with
				// animation.
				SetupState(true, CellAnimationTime, true);
				for (var i = 0; i < Adjacents.Count; i++)
				{
					// Neighbors animate their change only once the MapFTUE tutorial is done.
					Adjacents[i].SetupState(Singleton<MidelioTutorial>.Instance.IsCompleted("MapFTUE"), CellAnimationTime);
				}
				for (var i = 0; i < AdjacentObstacles.Count; i++)
				{
					AdjacentObstacles[i].SetupVisible();
				}
				if (AdjacentBase != null)
				{
					GameEvents.BaseAvailable(AdjacentBase.WorldId);
					AdjacentBase.SetupVisible();
				}
				// ShowBubbleTreasure runs as the panel's callback, so the cell's bubble appears
				// only after the reward has been shown.
				BFEventsGameFlow.ShowPanel(IXTERELPanelNames.MapRewardFound, x => { x.GetComponent<VMapRewardFound>().ConfigChestFoundMap(WorldId, chest.Name, reward, ShowBubbleTreasure); }, 0);
			});
	}

	void ShowBubbleTreasure ()
	{
		_animInProgress = false;
		ShowBubble();
	}

	private void OnEnable ()
	{
		// Subscription lives with the enabled lifetime; a disabled cell gets no hammer events.
		GameEvents.OnHammerSetComplete += HammerSetComplete;
	}

	private void OnDisable ()
	{
		GameEvents.OnHammerSetComplete -= HammerSetComplete;
	}

	/// <summary>
	/// The world id is ignored: every enabled cell redraws itself without animation.
	/// </summary>
	void HammerSetComplete (int worldId)
	{
		SetupState(false, 0f, false);
	}

	/// <summary>
	/// Overload for cells with no saved mode or difficulty; price comes from DistanceToBase.
	/// </summary>
	public void ConfigLevelMap (MWorld world, WorldState worldState, LevelState levelState, int index, ObjectPool pool, bool withAnim)
	{
		_pool = pool;
		_levelHexagon = GetComponent<Hexagon>();
		_levelCollider = GetComponent<BoxCollider2D>();
		_worldId		= world.WorldId;
		_worldState		= worldState;
		_levelIndex		= index;
		_prob			= world.BossProbability;
		State			= levelState;
		_cost			= world.LevelCosts[DistanceToBase - 1];
		_baseCost		= _cost;

		SetupState(withAnim, CellAnimationTime);

		if (HasChest)
		{
			_mapRewardId = world.MapRewardId;
			_treasureAnim = GetComponentInChildren<Animator>();
			if (_treasureAnim == null)
			{
				Debug.LogError("There a missing Animator for this treasure/chest");
				return;
			}
			// Lifts the chest 0.2 up; ShowPrice moves a chest cell's label 0.4 down, so the two do
			// not overlap.
			_treasureAnim.transform.localPosition = Vector3.up * 0.2f;
			// A locked chest idles closed, while any other state shows it already open.
			if (State == LevelState.LOCKED)
			{
				_treasureAnim.Play("TreasureIdle", 0, 0f);
			}
			else
			{
				_treasureAnim.Play("TreasureOpen", 0, 0f);
			}
		}
	}

	public void ConfigLevelMap (MWorld world, WorldState worldState, LevelState levelState, MUnlockedLevel unlockedInfo, ObjectPool pool, bool withAnim)
	{
		_pool = pool;
		_levelHexagon = GetComponent<Hexagon>();
		_levelCollider = GetComponent<BoxCollider2D>();
		_worldId		= world.WorldId;
		_worldState		= worldState;
		_levelIndex		= unlockedInfo.I;
		_prob			= world.BossProbability;
		State			= levelState;
		_cost			= world.LevelCosts[DistanceToBase - 1];
		_baseCost		= _cost;

		// Runs before SetupState because ShowBubble uses _mode and _difficulty to choose the level
		// icon.
		ConfigUnlocked(unlockedInfo);
		SetupState(withAnim, CellAnimationTime);

		if (HasChest)
		{
			_mapRewardId = world.MapRewardId;
			_treasureAnim = GetComponentInChildren<Animator>();
			if (_treasureAnim == null)
			{
				Debug.LogError("There a missing Animator for this treasure/chest");
				return;
			}
			_treasureAnim.transform.localPosition = Vector3.up * 0.2f;
			if (State == LevelState.LOCKED)
			{
				_treasureAnim.Play("TreasureIdle", 0, 0f);
			}
			else
			{
				_treasureAnim.Play("TreasureOpen", 0, 0f);
			}
		}

	}

	void ConfigUnlocked (MUnlockedLevel unlockedInfo)
	{
		// Saved progress stores mode and difficulty as ints, cast back to the enums here.
		_mode = (GameMode) unlockedInfo.M;
		_difficulty = (LevelDifficulty) unlockedInfo.D;
	}

	/// <summary>
	/// Attacked overload: it sets no price and no chest, only the attack's mode and difficulty.
	/// </summary>
	public void ConfigLevelMap (MWorld world, WorldState worldState, LevelState levelState, MAttackedLevel attackInfo, ObjectPool pool, bool withAnim)
	{
		_pool = pool;
		_levelHexagon		= GetComponent<Hexagon>();
		_levelCollider		= GetComponent<BoxCollider2D>();
		_worldId			= world.WorldId;
		_worldState			= worldState;
		_levelIndex			= attackInfo.I;
		_prob				= world.BossProbability;
		State				= levelState;

		ConfigAttacked(attackInfo);
		SetupState(withAnim, CellAnimationTime);
	}

	void ConfigAttacked (MAttackedLevel attackInfo)
	{
		_mode = (GameMode) attackInfo.M;
		_difficulty = (LevelDifficulty) attackInfo.D;
	}

	/// <summary>
	/// Overload for the played level: forced=true lets SetupState show the result bubble, and
	/// _attackShown then blocks any later bubble.
	/// </summary>
	public void ConfigLevelMap (MWorld world, WorldState worldState, LevelState levelState, int index, bool won, ObjectPool pool)
	{
		_pool = pool;
		_levelHexagon = GetComponent<Hexagon>();
		_levelCollider = GetComponent<BoxCollider2D>();
		_worldId = world.WorldId;
		_worldState = worldState;
		_levelIndex = index;
		_prob = world.BossProbability;
		State = levelState;
		_won = won;

		SetupState(false, 0f, true);
		_attackShown = true;
	}

	/// <summary>
	/// Draws the cell for its State: a locked cell is hidden or buyable, unlocked and attacked
	/// cells are cleared with a bubble, and any other state is cleared.
	/// </summary>
	private void SetupState (bool withAnim = false, float animTime = 0f, bool forced = false)
	{
		if (State == LevelState.LOCKED)
		{
			// Example: the world is unlocked, DistanceToBase is 3 and one neighbor is UNLOCKED, so
			// levelsUnlocked becomes true. The cell then gets a collider, a soft overlay and a
			// price; with no such neighbor it gets a hard overlay and no clicks.
			var levelsUnlocked = false;
			if (_worldState == WorldState.UNLOCKED || NoNeedWorld)
			{
				if (DistanceToBase == 1)
				{
					levelsUnlocked = true;
				}
				for (int i = 0; i < Adjacents.Count; i++)
				{
					if (Adjacents[i].State != LevelState.LOCKED)
					{
						levelsUnlocked = true;
						break;
					}
				}
			}
			_levelCollider.enabled = levelsUnlocked;
			if (levelsUnlocked)
			{
				ShowOverlaySoft(withAnim && !_visible, animTime);
				// The price fades in over half the overlay time.
				ShowPrice(withAnim && !_visible, animTime / 2);
			}
			else
			{
				ShowOverlayHard(false, animTime);
			}
			_visible = levelsUnlocked;
		}
		else if (State == LevelState.UNLOCKED)
		{
			PoolPrice();
			_levelCollider.enabled = true;
			// Animates when the cell is newly revealed; otherwise the caller's forced flag
			// decides.
			ClearOverlay(withAnim && !_visible ? true : forced, animTime);
			ShowBubble(withAnim && !_visible ? true : forced);
			_visible = true;
		}
		else if (State == LevelState.ATTACKED)
		{
			_levelCollider.enabled = true;
			ClearOverlay();
			ShowBubble(withAnim && !_visible);
			_visible = true;
		}
		else
		{
			// Other states, such as the played-level result, show a bubble only when forced.
			if (forced)
			{
				ShowBubble(false);
			}
			ClearOverlay();
		}
	}

   	/// <summary>
   	/// The label is taken from the pool once and faded to 0.4 alpha after an animTime delay. The
   	/// discount is recomputed on every call and truncated: SO 1500 with BCP 0.25 gives a reduction
   	/// of 375 and a price of 1125.
   	/// </summary>
   	private void ShowPrice (bool withAnim = false, float animTime = 0f)
	{
		if (_priceText == null)
		{
			var go = _pool.GetObjectForType("map", "PriceText");
			go.transform.SetParent(transform);
			_priceText = go.GetComponent<TextMeshPro>();
			if (HasChest)
			{
				go.transform.localPosition = Vector3.down * 0.4f;
			}
			else
			{
				go.transform.localPosition = Vector3.zero;
			}
			go.transform.localScale = Vector3.one;
			_priceText.alpha = 0f;
			_priceText.DOFade(0.4f, animTime).SetDelay(animTime);
		}
		var setBonus = Singleton<CPlayerProgress>.Instance.GetSetBonus();
		var reduction = (int) (_baseCost.SO * setBonus.BCP);
		_cost = new MCost
		{
			SO = _baseCost.SO - reduction
		};

		// <sprite=0> is a TextMeshPro inline sprite tag placed before the amount.
		_priceText.text = string.Format("<sprite=0> {0}", _cost.SO.ToString());
	}

	private void PoolPrice ()
	{
	   	// The reference is cleared so that the next ShowPrice fetches a fresh label.
	   	if (_priceText != null)
		{
			_pool.PoolObject(_priceText.gameObject, true);
		   	_priceText = null;
		}
	}

	private void ShowOverlayHard (bool withAnim = false, float animTime = 0f)
	{
		_levelHexagon.SetOverlayStatus(OverlayValues.HARD, withAnim, animTime);
	}

	private void ShowOverlaySoft (bool withAnim = false, float animTime = 0f)
	{
		_levelHexagon.SetOverlayStatus(OverlayValues.SOFT, withAnim, animTime);
	}

	private void ClearOverlay (bool withAnim = false, float animTime = 0f)
	{
		_levelHexagon.SetOverlayStatus(OverlayValues.DISABLED, withAnim, animTime);
	}

    /// <summary>
    /// Replaces any earlier bubble. Unlocked and attacked cells show the icon of the level for this
    /// world, difficulty and mode; any other state shows the icon of the played level, plus a
    /// second "check" icon if won or "done" if not, for two seconds.
    /// </summary>
    private void ShowBubble(bool withAnim = false)
    {
        if (!_attackShown && !_animInProgress)
        {
            PoolBubble();
            var bubbleGo = _pool.GetObjectForType("map", "MapBubble");
            bubbleGo.transform.SetParent(transform);
            bubbleGo.transform.localPosition = Vector3.zero;
            _bubble = bubbleGo.GetComponent<VMapBubbleV2>();
            if (State == LevelState.ATTACKED || State == LevelState.UNLOCKED)
            {
                var levelForBubble = Singleton<CLevels>.Instance.GetLevelForWorld(_worldId, _difficulty, _mode);
                
                _bubble.ConfigVMapBubbleV2(levelForBubble.IconName, _difficulty, State == LevelState.ATTACKED, this);
				_bubble.Show(withAnim);
            }
            else
            {
                _bubble.ConfigVMapBubbleV2(Singleton<CPlayerProgress>.Instance.PlayedLevel.IconName, _difficulty, State == LevelState.ATTACKED, this);
                var icon = _won ? "check" : "done";
                _bubble.LoadSecondIcon(icon);
                _bubble.ShowForTime(2f);
            }
        }
    }

	private void PoolBubble ()
	{
	   	if (_bubble != null)
		{
			_pool.PoolObject(_bubble.gameObject, true);
		   	_bubble = null;
		}
	}

	/// <summary>
	/// Nothing happens when the SO balance is below the discounted _cost. A chest cell only starts
	/// the opening clip here, while a plain cell unlocks at once with a null chest.
	/// </summary>
	void BuyCell ()
	{
		if (PFPlayerData.GetCurrencyBalance("SO") >= _cost.SO)
		{
			GameEvents.BuyingCell(_worldId, _levelIndex);
			Chest_Model chest = null;
			if (HasChest)
			{
				_animInProgress = true;
				_treasureAnim.Play("TreasureOpening");
			}
			else
			{
				Singleton<CPlayerProgress>.Instance.UnlockLevel(_worldId, _levelIndex, _prob, _cost, chest, (level, reward) =>
				{
					GameEvents.CellBought(_worldId, _levelIndex, _cost);
					State = LevelState.UNLOCKED;
					ConfigUnlocked(level);
					SetupState(true, CellAnimationTime, true);
					for (var i = 0; i < Adjacents.Count; i++)
					{
						Adjacents[i].SetupState(Singleton<MidelioTutorial>.Instance.IsCompleted("MapFTUE"), CellAnimationTime);
					}
					for (var i = 0; i < AdjacentObstacles.Count; i++)
					{
						AdjacentObstacles[i].SetupVisible();
					}
					if (AdjacentBase != null)
					{
						GameEvents.BaseAvailable(AdjacentBase.WorldId);
						AdjacentBase.SetupVisible();
					}
				});
			}

		}
	}

	void CancelBuyCell ()
	{
		GameEvents.CancelBuyCell(_worldId, _levelIndex);
	}

	public void OnClick ()
	{
		// Clicks are ignored while the "Parts" tutorial runs.
		if (Singleton<MidelioTutorial>.Instance.TutorialRunning == "Parts")
		{
			return;
		}
		
		if (State == LevelState.LOCKED)
		{
		   	var buyCellTitle = Localization.Get("buy_cell_title");
		   	// The dialog quotes the discounted _cost that BuyCell will check.
		   	var buyCellDescription = string.Format(Localization.Get("buy_cell_description"), _cost.SO);
			
			BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.AreYouSure, go =>
			{
					GameEvents.GoToBuyCell(_worldId, _levelIndex);
				go.GetComponent<SmartDialog>().Config(buyCellTitle, buyCellDescription, BuyCell, CancelBuyCell, isOk:false);
			}, 0);
		}
		else if (State == LevelState.UNLOCKED || State == LevelState.ATTACKED)
		{
			// Once a level launch has started, further clicks on this cell do nothing.
			if (!_movingToGame)
			{
				var level = Singleton<CLevels>.Instance.GetLevelForWorld(_worldId, _difficulty, _mode);
				// The launched level carries this cell's index, so the result can be mapped back
				// to it.
				level.LevelIndex = _levelIndex;
				GameEvents.PlayLevel();
				SPlayfab.PlayLevel(level);
				_movingToGame = true;
			}
		}
	}

	/// <summary>
	/// Sizes the trigger box to the hexagon footprint that SetAdjacents' cast relies on.
	/// </summary>
	public void SetColliderSize ()
	{
		_levelCollider = GetComponent<BoxCollider2D>();
		_levelCollider.isTrigger = true;
		_levelCollider.size = new Vector2(1.95f, 0.87f);
	}

	public void SetAdjacents ()
	{
		_levelCollider = GetComponent<BoxCollider2D>();
		_levelCollider.isTrigger = true;
		Adjacents = new List<CLevelMap>();
		// A circle cast of radius 1.4 along a zero direction acts as an overlap test at the cell's
		// position. Only colliders already in the scene are found, and the filter drops self,
		// duplicates and cells of other worlds.
		var hits = Physics2D.CircleCastAll(transform.position, 1.4f, Vector2.zero);
		for (var i = 0; i < hits.Length; i++)
		{
			var adjacent = hits[i].collider.GetComponent<CLevelMap>();
			if (adjacent != null && adjacent != this && !Adjacents.Contains(adjacent) && adjacent.WorldId == WorldId)
			{
				Adjacents.Add(adjacent);
			}
		}
	}

	public void RemoveAdjacents ()
	{
		Adjacents.Clear();
	}

	/// <summary>
	/// A cell counts as a chest cell if any child name contains "Treasure" or equals "Decoration".
	/// </summary>
	public void SetChest ()
	{
		HasChest = false;
		for (var i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).name.Contains("Treasure"))
			{
				HasChest = true;
			}
			if (transform.GetChild(i).name == "Decoration")
			{
				HasChest = true;
			}
		}
	}

	/// <summary>
	/// Creates the label if it is missing, then styles it on the "Front" sorting layer and leaves
	/// it inactive.
	/// </summary>
	public void SetTextGameObject (TMP_FontAsset font, Color color, float fontSize)
	{
		if (_priceText == null)
		{
			var go = new GameObject();
			go.transform.parent = transform;
			_priceText = go.AddComponent<TextMeshPro>();
		}
		_priceText.gameObject.name = "PriceText";
		_priceText.transform.localPosition = Vector3.zero;
		_priceText.font = font;
		_priceText.color = color;
		_priceText.fontSize = fontSize;
		_priceText.alignment = TextAlignmentOptions.Center;
		_priceText.sortingLayerID = SortingLayer.NameToID("Front");
		_priceText.text = "1500";
		_priceText.gameObject.SetActive(false);
	}

	public void SetHexagonName (int world, int level)
	{
		// For example, world 2 and level 5 give "World_2-Level_5".
		gameObject.name = string.Format("World_{0}-Level_{1}", world, level);
	}

	public void RemoveText ()
	{
		// DestroyImmediate removes the label object in the same call, without waiting for the end
		// of the frame.
		DestroyImmediate(_priceText.gameObject);
	}
}
