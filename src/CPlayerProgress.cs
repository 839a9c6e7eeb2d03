/*
 * Holds the player's per-world progress, deserialized from a JSON string, and changes it in memory
 * as game and server events happen. ConfigPlayerProgress must run first, because every other
 * method reads Progress.WorldProgresses, mostly by looking up a world by WorldId with
 * FirstOrDefault. The server-backed methods (tier reward, unlocking a level or world, starting a
 * level) call SPlayfab and change local state only inside their success callbacks; their failure
 * callbacks do nothing. Set-completion flags are derived from owned items of class "hammer" and
 * feed GetSetBonus, whose summed BS fraction raises SO rewards.
 */
using System.Collections.Generic;
using System;
using Midelio;
using UnityEngine;
using System.Linq;
using DG.Tweening;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;





public class CPlayerProgress : Singleton<CPlayerProgress> 
{
	/// <summary>
	/// Replaced wholesale by ConfigPlayerProgress and UpdateProgressLocal; the other members mutate
	/// the world entries inside it in place.
	/// </summary>
	public MPlayerProgress Progress;

	/// <summary>
	/// Raised after the callback passed to ConfigPlayerProgress has run; OnWorldUnlocked is raised
	/// by UnlockWorld before its own callback.
	/// </summary>
	public static Action OnPlayerProgressLoaded;
	public static Action<int> OnWorldUnlocked;

	/// <summary>
	/// Set by LevelPlayed and only read here through PlayedLevel and PlayedLevelResult.
	/// </summary>
	private BaseLevelDTO _playedLevel;
	public BaseLevelDTO PlayedLevel{get { return _playedLevel;}}
	private bool _playedLevelResult;
	public bool PlayedLevelResult{get { return _playedLevelResult;}}

	#region PlayFab Callbacks
	public void ConfigPlayerProgress(string playerData, Action callback)
	{	
		CrashlyticsLogger.Log("cconfig player progress: " + playerData);
		Progress = JsonWrapper.DeserializeObject<MPlayerProgress>(playerData);
		
		bool notWorldsInserted = false;
		List<MWorldProgress> lWorldProgress = new List<MWorldProgress>();
		MWorld[] cWorlds = CWorlds.Instance.Config.Worlds;

		// Padding happens only when the config lists more worlds than the save holds. Example: 5
		// configured worlds and 3 saved ones give a new array of 5 in config order, with saved
		// entries reused by WorldId and 2 fresh UNLOCKABLE entries. If the counts are equal or the
		// save holds more, the saved array is kept as is, whatever its ids or order.
		if (cWorlds.Length > Progress.WorldProgresses.Length)
		{
			MWorldProgress[] authWorlds = new MWorldProgress[cWorlds.Length];
			for (int i = 0; i < CWorlds.Instance.Config.Worlds.Length; i++)
			{
				var world = CWorlds.Instance.Config.Worlds[i];
				var authWorld = Progress.WorldProgresses.Where(x => x.WorldId == world.WorldId).FirstOrDefault();
				if (authWorld == null)
				{
					// A fresh entry starts at tier 0 with no parts and no played levels, and its
					// locked, attacked and unlocked level arrays are null.
					authWorld = new MWorldProgress
					{
						WorldId = world.WorldId,
						CurrentTier = 0,
						CurrentParts = 0,
						PartName = world.Part,
						LockedLevels = null,
						AttackedLevels = null,
						UnlockedLevels = null,
						SetCompleted = false,
						State = (int)WorldState.UNLOCKABLE,
						PlayedLevels = 0
					};
				}
				authWorlds[i] = authWorld;
			}
			
			Progress.WorldProgresses = authWorlds;
			
		}
		// The caller's callback runs before the static OnPlayerProgressLoaded event.
		callback.Invoke();
		if (OnPlayerProgressLoaded != null)
			OnPlayerProgressLoaded();
	}

	[ContextMenu("CheckBonus")]
	public void CheckAllWorldsBonus()
	{
		List<ItemInstance> hammers = PFPlayerData.GetAllItemsOfClass("hammer");
		bool bonusChanged = false;
		
		// SetCompleted only ever goes from false to true here; worlds that already have it just
		// log a message.
		for (int i = 0; i < Progress.WorldProgresses.Length; i++)
		{
			if (!Progress.WorldProgresses[i].SetCompleted)
			{
				bool showSetCompleteAlert = true;
				int[] worldHammers = CWorlds.Instance.GetWorld(Progress.WorldProgresses[i].WorldId).Hammers;
				// The check stops at the first world hammer id that has no owned item with that
				// ItemId (compared as a string). A world whose Hammers array is empty passes and
				// is marked complete.
				for (int j = 0; j < worldHammers.Length && showSetCompleteAlert != false; j++)
				{
					var ownedHammer = hammers.Where(x => x.ItemId == worldHammers[j].ToString()).FirstOrDefault();
					if (ownedHammer == null)
						showSetCompleteAlert = false;
				}

				if (showSetCompleteAlert)
				{
					bonusChanged = true;
					Progress.WorldProgresses[i].SetCompleted = true;
				}
			}
			else
			{
				Debug.Log(string.Format("CPlayerProgress :: <color=white>World {0} has its set complete (bonus will be applied)</color>", Progress.WorldProgresses[i].WorldId));
			}
		}
	}

	public void HammerSetComplete(int worldId)
	{
		// Marks the set complete without checking owned hammers, then raises
		// GameEvents.HammerSetComplete.
		Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault().SetCompleted = true;
		GameEvents.HammerSetComplete(worldId);
	}
	
	public void CheckWorldBonus(string itemId)
	{
		int worldId = -1;
		// The item id is read as a world id; if it does not parse, TryParse leaves worldId at 0.
		int.TryParse(itemId, out worldId);
		int hammerId = CWorlds.Instance.GetHammerOnWorld(worldId);
		List<ItemInstance> hammers = PFPlayerData.GetAllItemsOfClass("hammer");

		bool bonusChanged = false;

		// FindIndex returns -1 when no world has this id.
		int i = Progress.WorldProgresses.ToList().FindIndex(x=> x.WorldId == worldId);
		if (!Progress.WorldProgresses[i].SetCompleted)
		{
			bool showSetCompleteAlert = true;
			int[] worldHammers = CWorlds.Instance.GetWorld(Progress.WorldProgresses[i].WorldId).Hammers;
			for (int j = 0; j < worldHammers.Length && showSetCompleteAlert != false; j++)
			{
				var ownedHammer = hammers.Where(x => x.ItemId == worldHammers[j].ToString()).FirstOrDefault();
				if (ownedHammer == null)
					showSetCompleteAlert = false;
			}

			if (showSetCompleteAlert)
			{
				bonusChanged = true;
				// ultimo martillo del set para el mundo
				Progress.WorldProgresses[i].SetCompleted = true;
			}
		}		
	}

	public MRewardResult ApplySOBonusToReward(MRewardResult rewardModel)
	{
		var setBonus = GetSetBonus();
		// BS is a fraction of SO. Example: SO 200 and BS 0.15 add floor(30) = 30, giving 230; SO
		// 25 and BS 0.1 add floor(2.5) = 2.
		if (setBonus.BS > 0)
		{
			int SOSetBonus = Mathf.FloorToInt(rewardModel.SO * setBonus.BS);
			rewardModel.SO = rewardModel.SO + SOSetBonus;
		}

		return rewardModel;
	}

	
	public MSetBonus GetSetBonus()
	{
		MSetBonus setBonus = new MSetBonus{
			BS = 0,
			BXP = 0,
			BCP = 0
		};

		// Each completed world adds its configured bonus, so worlds with BS 0.1 and 0.05 give a
		// total BS of 0.15. With nothing completed, all three fields stay 0.
		for (int i = 0; i < Progress.WorldProgresses.Length; i++)
		{
			if (Progress.WorldProgresses[i].SetCompleted)
			{
				var model = CWorlds.Instance.GetWorld(Progress.WorldProgresses[i].WorldId).SetBonus;
				setBonus.BS += model.BS;
				setBonus.BXP += model.BXP;
				setBonus.BCP += model.BCP;
			}
		}
		return setBonus;
	}


	public int GetCurrentTier(int worldId)
	{
		var worldProgress = Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();
		
		return worldProgress.CurrentTier;
	}

	public MWorldProgress GetWorldProgress(int worldId)
	{
		return Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();
	}

	public MWorldProgress GetWorldProgress(string part)
	{
		return Progress.WorldProgresses.Where(x => x.PartName == part).FirstOrDefault();
	}

	public void UpdateCurrentParts(int worldId)
	{
		var worldProgress = Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();
		int partAmount = SPlayfab.GetPartAmount(worldProgress.PartName);
		// The local value is set before the server update; the server is called only when the
		// SPlayfab part count differs, and its callbacks are empty.
		if (worldProgress.CurrentParts != partAmount)
		{
			worldProgress.CurrentParts = partAmount;
			SPlayfab.UpdateCurrentParts(worldId, partAmount, onSuccess: (PFBaseResponse result) =>
			{	
			}, onFail: (string error) =>
			{
			});
		}
	}

	public void GetTierReward(int worldId, Action<MRewardResult> callback)
	{
		SPlayfab.GetTierReward(worldId, onSuccess: (PFBaseResponse result) =>
		{
			var reward = JsonWrapper.DeserializeObject<MRewardResult>(result.Data);

			var worldProgress = Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();
			var cWorld = CWorlds.Instance.GetWorld(worldId);
			// The cost is that of the tier just claimed, because CurrentTier is advanced only
			// afterwards.
			SPlayfab.SubstractCostLocal(cWorld.Tiers[worldProgress.CurrentTier].Cost);

			SPlayfab.AddRewardLocal(reward);
			// The tier stops at the last index. With 3 tiers it goes 0, then 1, then 2, and stays
			// at 2 on later claims; parts reset to 0 each time.
			if (worldProgress.CurrentTier < (cWorld.Tiers.Length - 1))
			{
				worldProgress.CurrentTier++;
			}
			worldProgress.CurrentParts = 0;
			
			// The new tier is also stored as a string counter, for example "world_4_tier" = "2".
			string counterKey = string.Format("world_{0}_tier", worldProgress.WorldId);
			MCounter counter = new MCounter{
				Type = counterKey,
				Amount = worldProgress.CurrentTier.ToString()
			};
			PFPlayerData.SetCounter(counter, true);

			callback(reward);
		}, onFail: (string error) =>
		{
		});
	}

	public void UnlockLevel(int worldId, int levelIndex, float bossProb,  MCost cost, Chest_Model chest, Action<MUnlockedLevel, MRewardResult> callback)
	{
		var world = CWorlds.Instance.GetWorld(worldId);
		int levelNumber = world.NBLevels;
		SPlayfab.UnlockLevel(worldId, levelIndex, levelNumber, bossProb, cost, chest, delegate (PFBaseResponse result)
		{
			SPlayfab.SubstractCostLocal(cost);
			// Deserializar recompensa (result.data);
			var resultDictionary = JsonWrapper.DeserializeObject<Dictionary<string, object>>(result.Data);

			var worldProgress = Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();

			// quitar nivel de niveles bloqueados
			var unlockedLevel = JsonWrapper.DeserializeObject<MUnlockedLevel>(resultDictionary["Level"].ToString());
			// Precondition: levelIndex appears exactly once in LockedLevels, since the new array
			// is one shorter and every matching entry is skipped.
			int[] lockedLevels = new int[worldProgress.LockedLevels.Length - 1];
			int lockedLevelIndex = 0;
			for (int i = 0; i < worldProgress.LockedLevels.Length; i++)
			{
				bool levelIsUnlocked = (worldProgress.LockedLevels[i] == levelIndex);
				if (!levelIsUnlocked)
				{
					lockedLevels[lockedLevelIndex] = worldProgress.LockedLevels[i];
					lockedLevelIndex++;
				}
			}
			worldProgress.LockedLevels = lockedLevels;
			// agregar nivel a niveles desbloqueados
			MUnlockedLevel[] unlockedLevels = new MUnlockedLevel[worldProgress.UnlockedLevels.Length + 1];
			for (int i = 0; i < worldProgress.UnlockedLevels.Length; i++)
			{
				unlockedLevels[i] = worldProgress.UnlockedLevels[i];
			}
			// The level returned by the server is added at the end of UnlockedLevels.
			unlockedLevels[(unlockedLevels.Length - 1)] = unlockedLevel;
			worldProgress.UnlockedLevels = unlockedLevels;

			MRewardResult reward = null;
			// The "Reward" value is itself a PFBaseResponse in JSON, and its Data holds the reward
			// JSON.
			if (resultDictionary["Reward"] != null)
			{
				var playFabReward = JsonWrapper.DeserializeObject<PFBaseResponse>(resultDictionary["Reward"].ToString());
				reward = JsonWrapper.DeserializeObject<MRewardResult>(playFabReward.Data);
				SPlayfab.AddRewardLocal(reward);
			}

			callback(unlockedLevel, reward);
		}, delegate (string error)
		{
		});
	}

	public void UnlockWorld(int worldId, MCost cost, Action callback)
	{
		SPlayfab.UnlockWorld(worldId, cost, delegate (PFBaseResponse result)
		{
			SPlayfab.SubstractCostLocal(cost);
			var worldProgress = Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();
			// State changes only after the server confirms and the cost is subtracted locally;
			// listeners then run before the caller's callback.
			worldProgress.State = (int)WorldState.UNLOCKED;
			if (OnWorldUnlocked != null)
				OnWorldUnlocked(worldId);
			callback();
		}, delegate (string error)
		{
		});
	}

	public void LevelPlayed(BaseLevelDTO dto, bool result)
	{
		_playedLevel = dto;
		_playedLevelResult = result;
	}

	public void LevelStarted(BaseLevelDTO dto)
	{
		// This if guards only the SPlayfab.LevelStarted call, so nothing happens until the "FTUE"
		// tutorial is completed. Energy ("EN") is deducted by EnergyCost on success, and event
		// levels return before any list change.
		if (Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"))
		SPlayfab.LevelStarted(dto, delegate (PFBaseResponse result)
		{
			PFPlayerData.AddLocalCurrency("EN", dto.EnergyCost * -1);
			if (dto is EventDTO) return;
			bool isAttacked = false;
			var worldProgress = Progress.WorldProgresses.Where(x => x.WorldId == dto.WorldId).FirstOrDefault();
			// An attacked level takes priority. If the index is in AttackedLevels, it is removed
			// from there only; otherwise it is removed from UnlockedLevels and PlayedLevels goes
			// up by one. Either array shrinks by one, so exactly one entry must match.
			for (int i = 0; i < worldProgress.AttackedLevels.Length; i++)
			{
				if (worldProgress.AttackedLevels[i].I == dto.LevelIndex)
				{
					isAttacked =  true;
					break;
				}
			}
			if (isAttacked)
			{
				int attackedIndex = 0;
				MAttackedLevel[] newAttackedLevels = new MAttackedLevel[worldProgress.AttackedLevels.Length - 1];
				for (int i = 0; i < worldProgress.AttackedLevels.Length; i++)
				{
					if (worldProgress.AttackedLevels[i].I != dto.LevelIndex)
					{
						newAttackedLevels[attackedIndex] = worldProgress.AttackedLevels[i];
						attackedIndex++;
					}
				}
				worldProgress.AttackedLevels = newAttackedLevels;
			} else
			{
				int unlockedIndex = 0;
				MUnlockedLevel[] newUnlockedLevels = new MUnlockedLevel[worldProgress.UnlockedLevels.Length - 1];
				for (int i = 0; i < worldProgress.UnlockedLevels.Length; i++)
				{
					if (worldProgress.UnlockedLevels[i].I != dto.LevelIndex)
					{
						newUnlockedLevels[unlockedIndex] = worldProgress.UnlockedLevels[i];
						unlockedIndex++;
					}
				}
				worldProgress.UnlockedLevels = newUnlockedLevels;
				worldProgress.PlayedLevels++;	
			}
			
		});
	}
	#endregion


	

	/// <summary>
	/// Every entry with the same WorldId is replaced by the given object; with no match, nothing
	/// changes.
	/// </summary>
	public void UpdateWorld(MWorldProgress world)
	{
		for (int i = 0; i < Progress.WorldProgresses.Length; i++)
		{
			if (Progress.WorldProgresses[i].WorldId == world.WorldId)
			{
				Progress.WorldProgresses[i] = world;
			}
		}
	}

	public void UpdateProgress(MWorldProgress[] worldProgresses)
	{	
		Progress.WorldProgresses = worldProgresses;
		// Saves the whole progress under the "progress" key through PFPlayerData, whereas
		// UpdateProgressLocal only swaps the in-memory object.
		PFPlayerData.SetPlayerData<MPlayerProgress>("progress", Progress, false, null);
	}

	public void UpdateProgressLocal(MPlayerProgress progress)
	{
		Progress = progress;
	}

	public void SetLevelPlayed(int worldId, int levelIndex)
	{
		var worldProgress = Progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();
		// Same removal from UnlockedLevels as in LevelStarted, without the energy deduction or the
		// PlayedLevels increment; exactly one entry must match levelIndex.
		MUnlockedLevel[] newUnlockedLevels = new MUnlockedLevel[worldProgress.UnlockedLevels.Length - 1];
		int unlockedIndex = 0;
		for (int i = 0; i < worldProgress.UnlockedLevels.Length; i++)
		{
			if (worldProgress.UnlockedLevels[i].I != levelIndex)
			{
				newUnlockedLevels[unlockedIndex] = worldProgress.UnlockedLevels[i];
				unlockedIndex++;
			}
		}
		worldProgress.UnlockedLevels = newUnlockedLevels;
		
	}

	/// <summary>
	/// Sums PlayedLevels across all worlds, so levels started while attacked are not counted.
	/// </summary>
	public int GetTotalLevelsPlayed()
	{
		int levelsPlayed = 0;
		for (int i = 0; i < Progress.WorldProgresses.Length; i++)
		{
			levelsPlayed += Progress.WorldProgresses[i].PlayedLevels;
		}

		return levelsPlayed;
	}
}
