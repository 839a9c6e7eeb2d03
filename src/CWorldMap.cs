/*
 * Sets up one world on the map from its progress data. Each level gets a state, the world gets an
 * overlay that depends on its own state and its neighbours, a reward bubble appears when enough
 * parts are owned, and a click either opens an unlock flow or shows area info. A purchase re-runs
 * the level setup with fresh progress. The remaining public methods are bulk helpers over Levels
 * and Obstacles, including a shortest-path pass that sets each level's distance to the base. Level
 * indices in the progress data index directly into Levels, so the order of that array matters.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using Midelio;

[RequireComponent(typeof(BoxCollider2D))]
public class CWorldMap : MonoBehaviour, IClickableMap
{
	public int WorldId;
	public int PlayedLevels;
	public CLevelMap[] Levels;
	public CLevelMap[] Adjacents;
	public CLevelMap[] OtherWorldAdjacents;
	public List<CObstacleMap> Obstacles;
	public Hexagon[] Hexagons;
	public GameObject Overlay;
	public GameObject BackLight;

	private BoxCollider2D _collider;

	private MWorld _world;
	private MWorldProgress _worldProgress;
	private ObjectPool _pool;

	private VMapBubbleV2 _bubble;
	private bool _visible = false;

	private string _lastPanelName;
	/// <summary>
	/// Tracks the name of the panel that is currently shown so that ButtonAreaInfoUIShow can
	/// replace it instead of stacking a new one. Hiding any panel clears the name to null.
	/// </summary>
	void OnEnable()
	{
		BFEventsGameFlow.OnPanelShown += SetLastPanel;
		BFEventsGameFlow.OnPanelHidden += ResetLastPanel;
	}

	void OnDisable()
	{
		BFEventsGameFlow.OnPanelShown -= SetLastPanel;
		BFEventsGameFlow.OnPanelHidden -= ResetLastPanel;
	}

	void SetLastPanel(Panel panel, int panelId)
	{
		_lastPanelName = panel.PanelName;
	}

	void ResetLastPanel(Panel panel, int panelId)
	{
		_lastPanelName = null;
	}

	/// <summary>
	/// Entry point: the pool and progress must be stored here before ConfigLevels and CheckReward
	/// read them.
	/// </summary>
	public void ConfigWorldMap(MWorld world, MWorldProgress worldProgress, List<int> newAttacks, ObjectPool pool)
	{
		_pool = pool;
		_collider = GetComponent<BoxCollider2D>();
		_world = world;
		_worldProgress = worldProgress;
		ConfigLevels(false, newAttacks);

		CheckReward();
	}

	/// <summary>
	/// Later ConfigLevelMap calls on the same index override earlier ones. The order is therefore
	/// unlocked, attacked, the last played level, every unlisted level as PLAYED, and locked levels
	/// last. Example: with 5 levels, unlocked {0}, attacked {1} and locked {4}, the list holds
	/// {0,1,4}. Levels 2 and 3 fall through as PLAYED, and level 4 ends LOCKED.
	/// </summary>
	void ConfigLevels(bool justUnlock, List<int> newAttacks = null)
	{
		List<int> unlockedLevels = new List<int>();
		for (int i = 0; i < _worldProgress.UnlockedLevels.Length; i++)
		{
			Levels[_worldProgress.UnlockedLevels[i].I].ConfigLevelMap(_world, (WorldState)_worldProgress.State, LevelState.UNLOCKED, _worldProgress.UnlockedLevels[i], _pool, justUnlock);
			unlockedLevels.Add(_worldProgress.UnlockedLevels[i].I);
		}
		for (int i = 0; i < _worldProgress.AttackedLevels.Length; i++)
		{
			// After a purchase (justUnlock) every attacked level animates; otherwise only those
			// listed in newAttacks do.
			bool justAttacked = justUnlock;
			if (newAttacks != null)
			{
				justAttacked = justAttacked || newAttacks.Contains(_worldProgress.AttackedLevels[i].I);
			}
			Levels[_worldProgress.AttackedLevels[i].I].ConfigLevelMap(_world, (WorldState)_worldProgress.State, LevelState.ATTACKED, _worldProgress.AttackedLevels[i], _pool, justAttacked);
			unlockedLevels.Add(_worldProgress.AttackedLevels[i].I);
		}
		for (int i = 0; i < _worldProgress.LockedLevels.Length; i++)
		{
			// Locked indices go into the list only so that the PLAYED fallback loop skips them;
			// they are configured in the final loop.
			unlockedLevels.Add(_worldProgress.LockedLevels[i]);
		}
		// Event levels and levels from other worlds are skipped, so only this world's last played
		// level is marked.
		if (Singleton<CPlayerProgress>.Instance.PlayedLevel != null && !(Singleton<CPlayerProgress>.Instance.PlayedLevel is EventDTO) && Singleton<CPlayerProgress>.Instance.PlayedLevel.WorldId == WorldId)
		{
			Levels[Singleton<CPlayerProgress>.Instance.PlayedLevel.LevelIndex].ConfigLevelMap(_world, (WorldState)_worldProgress.State, LevelState.PLAYED, Singleton<CPlayerProgress>.Instance.PlayedLevel.LevelIndex, Singleton<CPlayerProgress>.Instance.PlayedLevelResult, _pool);
			unlockedLevels.Add(Singleton<CPlayerProgress>.Instance.PlayedLevel.LevelIndex);
			// Parts fly toward the world only after a win in a playable world, and not during a
			// post-purchase refresh.
			if (Singleton<CPlayerProgress>.Instance.PlayedLevelResult && _worldProgress.State == (int)WorldState.PLAYABLE && !justUnlock)
			{
				ShowFlyingParticles(Levels[Singleton<CPlayerProgress>.Instance.PlayedLevel.LevelIndex].gameObject.transform.position);
			}
		}
		for (int i = 0; i < Levels.Length; i++)
		{
			if (!unlockedLevels.Contains(i))
			{
				Levels[i].ConfigLevelMap(_world, (WorldState)_worldProgress.State, LevelState.PLAYED, i, _pool, justUnlock);
			}
		}
		for (int i = 0; i < _worldProgress.LockedLevels.Length; i++)
		{
			Levels[_worldProgress.LockedLevels[i]].ConfigLevelMap(_world, (WorldState)_worldProgress.State, LevelState.LOCKED, _worldProgress.LockedLevels[i], _pool, justUnlock);
		}

		for (int i = 0; i < Obstacles.Count; i++)
		{
			Obstacles[i].ConfigObstacle();
		}

		SetupVisible();
	}

	/// <summary>
	/// A playable world clears the overlay. Otherwise a soft overlay is shown if any level in
	/// another world that borders this one is not locked, and a hard overlay if all are locked or
	/// the list is empty.
	/// </summary>
	public void SetupVisible()
	{
		_visible = false;
		if (_worldProgress.State == (int)WorldState.PLAYABLE)
		{
			_visible = true;
			ClearOverlay();
		}
		else
		{
			for (int i = 0; i < OtherWorldAdjacents.Length; i++)
			{
				if (OtherWorldAdjacents[i].State != LevelState.LOCKED)
				{
					_visible = true;
				}
			}

			if (_visible)
			{
				ShowOverlaySoft();
			}
			else
			{
				ShowOverlayHard();
			}
		}
	}

	void ShowOverlayHard()
	{
		for (int i = 0; i < Hexagons.Length; i++)
		{
			Hexagons[i].SetOverlay(OverlayValues.HARD);
		}
		Overlay.SetActive(true);
		BackLight.SetActive(false);
	}

	void ShowOverlaySoft()
	{
		for (int i = 0; i < Hexagons.Length; i++)
		{
			Hexagons[i].SetOverlay(OverlayValues.SOFT);
		}
		Overlay.SetActive(false);
		BackLight.SetActive(true);
	}

	void ClearOverlay()
	{
		for (int i = 0; i < Hexagons.Length; i++)
		{
			Hexagons[i].SetOverlay(OverlayValues.DISABLED);
		}
		Overlay.SetActive(false);
		BackLight.SetActive(true);
	}

	/// <summary>
	/// Compares the first cost part of the current tier against the owned amount of this world's
	/// part. The null check on the bubble prevents a second bubble from being spawned.
	/// </summary>
	public void CheckReward()
	{
		if (_world.Tiers[_worldProgress.CurrentTier].Cost.P[0].A <= SPlayfab.GetPartAmount(_world.Part) && _bubble == null)
		{
			ShowBubble();
		}
	}

	void ShowBubble()
	{
		// Takes the bubble from the pool and re-parents it at the world's origin with unit scale
		// so leftover pooled transform values do not carry over.
		GameObject bubbleGO = _pool.GetObjectForType("map", "MapBubble");
		bubbleGO.transform.SetParent(transform);
		bubbleGO.transform.localPosition = Vector3.zero;
		bubbleGO.transform.localScale = Vector3.one;
		_bubble = bubbleGO.GetComponent<VMapBubbleV2>();
		_bubble.ConfigVMapBubbleV2("exclamation", LevelDifficulty.NONE, false, this);
		_bubble.Show(true);
	}

	void PoolBubble()
	{
		if (_bubble != null)
		{
			_pool.PoolObject(_bubble.gameObject, true);
			_bubble = null;
		}
	}

	/// <summary>
	/// A null or empty neighbour list counts as available. The collider is on only for UNLOCKABLE
	/// worlds that have an available neighbour.
	/// </summary>
	void SetCollider()
	{
		bool anyAdjacentAvailable = true;
		if (OtherWorldAdjacents != null && OtherWorldAdjacents.Length > 0)
		{
			anyAdjacentAvailable = false;
			for (int i = 0; i < OtherWorldAdjacents.Length; i++)
			{
				if (OtherWorldAdjacents[i].State != LevelState.LOCKED)
				{
					anyAdjacentAvailable = true;
				}
			}
		}
		_collider.enabled = (_worldProgress.State != (int)WorldState.UNLOCKABLE) ? false : anyAdjacentAvailable;
	}

	public void OnClick()
	{
		// Unlike SetCollider, a neighbour counts here only once the MapFTUE tutorial is complete;
		// a null or empty list still counts as available.
		bool anyAdjacentAvailable = true;
		if (OtherWorldAdjacents != null && OtherWorldAdjacents.Length > 0)
		{
			anyAdjacentAvailable = false;
			for (int i = 0; i < OtherWorldAdjacents.Length; i++)
			{
				if (Singleton<MidelioTutorial>.Instance.IsCompleted("MapFTUE") && OtherWorldAdjacents[i].State != LevelState.LOCKED)
				{
                    anyAdjacentAvailable = true;
                }
			}
		}

		if (_worldProgress.State == (int)WorldState.UNLOCKABLE && anyAdjacentAvailable)
		{
			// The checks run in order, player level first and then soft currency. Each failure
			// opens the same dialog with only an OK action and the specific reason.
			if (Singleton<PFUserLevelController>.Instance.CurrentLevel >= _world.LevelNeeded)
			{
				if (_world.Cost.SO <= PFPlayerData.GetCurrencyBalance("SO"))
				{
					GameEvents.GoToBuyBase(WorldId);
					BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, delegate (GameObject go)
					{
						string title = Localization.Get("unlock_world");
						string description = string.Format(Localization.Get("unlock_world_description"), _world.Cost.SO);

						go.GetComponent<SmartDialog>().Config(title, description, UnlockWorld, CancelUnlockWorld, false);
					}, 0);
				}
				else
				{
					BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, delegate (GameObject go)
					{
						string title = Localization.Get("unlock_world_error");
						string description = string.Format(Localization.Get("unlock_world_description_currency_error"), _world.Cost.SO);

						go.GetComponent<SmartDialog>().Config(title, description, null, null, true);
					}, 0);
				}
			}
			else
			{
				BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, delegate (GameObject go)
				{
					string title = Localization.Get("unlock_world_error");
					string description = string.Format(Localization.Get("unlock_world_description_level_error"), _world.LevelNeeded.ToString());

					go.GetComponent<SmartDialog>().Config(title, description, null, null, true);
				}, 0);
			}
		}
		else if (_worldProgress.State == (int)WorldState.PLAYABLE)
		{
			// Opening a playable world returns its reward bubble to the pool.
			PoolBubble();
			ButtonAreaInfoUIShow();
		}
	}

	void UnlockWorld()
	{
		GameEvents.BuyingBase(WorldId);
		// UnlockCallback runs when the purchase completes and re-reads the progress before levels
		// are refreshed.
		Singleton<CPlayerProgress>.Instance.UnlockWorld(_world.WorldId, _world.Cost, UnlockCallback);
	}

	void CancelUnlockWorld()
	{
		GameEvents.CancelBuyBase(WorldId);
	}

	void ShowFlyingParticles(Vector3 origin)
	{
		GameObject particlesGO = _pool.GetObjectForType("map", "FlyingParts");
		if (particlesGO != null)
		{
			FlyingPartsAnimation animBehaviour = particlesGO.GetComponent<FlyingPartsAnimation>();
			animBehaviour.ConfigFlyingPartsAnimation(origin, transform.position, 0.5f, _world.Part, _pool);
			animBehaviour.StartAnimation();
		}
	}

	/// <summary>
	/// True when one of these panels is the one currently shown, per the panel events tracked
	/// above.
	/// </summary>
	bool LastPanelIsFromHere()
	{
		return _lastPanelName == IXTERELPanelNames.HammersUI ||
			_lastPanelName == IXTERELPanelNames.ChestsUI ||
			_lastPanelName == IXTERELPanelNames.ShopUI ||
			_lastPanelName == IXTERELPanelNames.ProfileUI ||
			_lastPanelName == IXTERELPanelNames.AreaInfoUI;
	}

	void ButtonAreaInfoUIShow()
	{
		GameEvents.BaseOpen(WorldId);
		if (LastPanelIsFromHere())
		{
			BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.AreaInfoUI, delegate (GameObject go)
			{
				go.GetComponent<AreaInfoUI>().ConfigAreaInfoUI(_world, _worldProgress, this);
			}, 0);
		}
		else
		{
			BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreaInfoUI, delegate (GameObject go)
			{
				go.GetComponent<AreaInfoUI>().ConfigAreaInfoUI(_world, _worldProgress, this);
			}, 0);
		}
	}

	void UnlockCallback()
	{
		GameEvents.BoughtBase(WorldId, _world.Cost);

		_worldProgress = Singleton<CPlayerProgress>.Instance.GetWorldProgress(_world.WorldId);
		// Passing justUnlock as true animates every state change and suppresses the flying parts;
		// newAttacks stays null.
		ConfigLevels(true);
	}

	public void SetLevelCollidersSize()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i].SetColliderSize();
		}
	}

	public void SetLevels()
	{
		// Collects the scene's levels that have this WorldId, in the order FindObjectsOfType
		// returns them. The resulting indices are the ones the progress data refers to.
		CLevelMap[] levels = FindObjectsOfType<CLevelMap>();
		List<CLevelMap> myLevels = new List<CLevelMap>();
		for (int i = 0; i < levels.Length; i++)
		{
			if (WorldId == levels[i].WorldId)
			{
				myLevels.Add(levels[i]);
			}
		}
		Levels = new CLevelMap[myLevels.Count];
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i] = myLevels[i];
		}
	}

	public void SetAdjacentsForLevels()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i].SetAdjacents();
		}
	}

	public void RemoveAdjacentsFromLevels()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i].RemoveAdjacents();
		}
	}

	public void SetChests()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i].SetChest();
		}
	}

	/// <summary>
	/// Dijkstra-style pass with unit edge cost: levels in Adjacents start at 1 and everything else
	/// at int.MaxValue. Each round takes the closest unvisited level and relaxes its neighbours to
	/// its distance + 1. Example: adjacent A has 1, A's neighbour B gets 2, and B's neighbour C
	/// gets 3.
	/// </summary>
	public void SetLevelsDistanceToBase()
	{
		List<CLevelMap> unsortedLevels = new List<CLevelMap>();
		for (int i = 0; i < Levels.Length; i++)
		{
			unsortedLevels.Add(Levels[i]);
			Levels[i].DistanceToBase = int.MaxValue;
		}
		for (int i = 0; i < Adjacents.Length; i++)
		{
			Adjacents[i].DistanceToBase = 1;
		}

		while (unsortedLevels.Count > 0)
		{
			CLevelMap l = GetLevelWithLowestDistance(unsortedLevels);
			unsortedLevels.Remove(l);
			for (int i = 0; i < l.Adjacents.Count; i++)
			{
				int distance = l.DistanceToBase + 1;
				if (distance < l.Adjacents[i].DistanceToBase)
				{
					l.Adjacents[i].DistanceToBase = distance;
				}
			}
		}
	}

	/// <summary>
	/// Strict less-than keeps the earliest level on ties. An empty list returns null, but the
	/// caller only calls with a non-empty list.
	/// </summary>
	CLevelMap GetLevelWithLowestDistance(List<CLevelMap> levels)
	{
		CLevelMap result = null;
		for (int i = 0; i < levels.Count; i++)
		{
			if (result == null || levels[i].DistanceToBase < result.DistanceToBase)
			{
				result = levels[i];
			}
		}
		return result;
	}

	public void SetLevelTexts(TMP_FontAsset font, Color color, float fontSize)
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i].SetTextGameObject(font, color, fontSize);
		}
	}

	public void SetHexagonNames()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			// Passes the level's position in Levels, so names follow the order that SetLevels
			// produced.
			Levels[i].SetHexagonName(WorldId, i);
		}
	}

	public void RemoveTexts()
	{
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i].RemoveText();
		}
	}

	public void SetAdjacentLevelsForObstacles()
	{
		for (int i = 0; i < Obstacles.Count; i++)
		{
			Obstacles[i].SetAdjacentLevels();
		}
	}
}
