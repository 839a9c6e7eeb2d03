/*
 * Builds the map scene on Awake. It fills in missing per-world progress from the cells placed in
 * the scene, turns elapsed time into random attacks, configures each CWorldMap and the events, and
 * saves progress if anything changed. Attacks accrue one per TimeBetweenAttacks minutes since
 * LastAttack, capped so the queue never exceeds TotalAttacks. Queued attacks are then spent on
 * eligible worlds picked in random order. Worlds, the world config and WorldProgresses are indexed
 * in parallel, so entry i must be the same world in all three. The context-menu tools forward
 * setup work to every world.
 */
using Midelio;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class CMap : MonoBehaviour
{
	public CWorldMap[] Worlds;
	public CEventMap Events;
	public ObjectPool Pool;
	/// <summary>
	/// Indices of cells attacked during this load, passed to every ConfigWorldMap call.
	/// </summary>
	private List<int> _newAttacks;

	/// <summary>
	/// Raised after AddAttacks whenever no queued attack remains.
	/// </summary>
	public static Action OnNoRandomAttacks;

	private void Awake ()
	{
		Time.timeScale = 1f;
		ConfigMap();
	}

	private void Start()
	{
		SPlayfab.SendMapEvent();
	}

	private void ConfigMap ()
	{
		Pool.Init(null);
		_newAttacks = new List<int>();
		var worldInfo = Singleton<CWorlds>.Instance.Config;
		var worlds = worldInfo.Worlds;
		var progress = Singleton<CPlayerProgress>.Instance.Progress;
		var worldProgresses = progress.WorldProgresses;
		var needsSave = false;
		for (var i = 0; i < worlds.Length; i++)
		{
		   	// A null LockedLevels means this world has no saved cell states yet. They are seeded
		   	// from the scene cells' own State, with unlocked cells stored as NORMAL and CLASSIC.
		   	if (worldProgresses[i].LockedLevels == null)
			{
				needsSave = true;
				var locked = new List<int>();
				var unlocked = new List<MUnlockedLevel>();
				for (var j = 0; j < Worlds[i].Levels.Length; j++)
				{
					if (Worlds[i].Levels[j].State == LevelState.LOCKED)
					{
						locked.Add(j);
					}
					else if (Worlds[i].Levels[j].State == LevelState.UNLOCKED)
					{
						unlocked.Add(new MUnlockedLevel {
							I = j,
							D = (int) LevelDifficulty.NORMAL,
							M = (int) GameMode.CLASSIC,
						});
					}
				}
				worldProgresses[i].LockedLevels = locked.ToArray();
				worldProgresses[i].UnlockedLevels = unlocked.ToArray();
				worldProgresses[i].AttackedLevels = new MAttackedLevel[0];
				worldProgresses[i].PlayedLevels = Worlds.Where(x => x.WorldId == worldProgresses[i].WorldId).FirstOrDefault().PlayedLevels;
				worldProgresses[i].NBLevels = worldProgresses[i].PlayedLevels;
			}
		}
		// AddAttacks comes first in the || so it always runs, and it runs before ConfigWorldMap so
		// the worlds draw the new attacks.
		needsSave = AddAttacks(worldInfo, progress) || needsSave;
		for (var i = 0; i < worlds.Length; i++)
		{
		   	Worlds[i].ConfigWorldMap(worlds[i], worldProgresses[i], _newAttacks, Pool);
		}
		Events.ConfigEvents();
		if (needsSave)
		{
			Singleton<CPlayerProgress>.Instance.UpdateProgress(worldProgresses);
		}
	}

	/// <summary>
	/// Example: LastAttack was 95 minutes ago, TimeBetweenAttacks is 30, TotalAttacks is 5 and
	/// QueuedAttacks is 4. That gives 3 attacks capped to 1, and finalTime = LastAttack + 30
	/// minutes, so the remaining 65 minutes still count toward the next attack.
	/// </summary>
	private bool AddAttacks (MWorlds worldInfo, MPlayerProgress progress)
	{
		var needsSave = false;
		var currentTime = SPlayfab.GetServerUtcTime();
		var finalTime = currentTime;
		if (!string.IsNullOrEmpty(progress.LastAttack))
		{
			var lastAttack = DateTime.Parse(progress.LastAttack);
			var timeDiff = currentTime - lastAttack;
			var diffInMins = (int) timeDiff.TotalMinutes;
			var attackQuantity = diffInMins / worldInfo.TimeBetweenAttacks;
			var totalQuantity = Math.Min(attackQuantity, worldInfo.TotalAttacks - progress.QueuedAttacks);
			if (totalQuantity > 0)
			{
				needsSave = true;
				finalTime = lastAttack.AddMinutes(totalQuantity * worldInfo.TimeBetweenAttacks);
				progress.QueuedAttacks += totalQuantity;
			}
			for (var i = 0; i < progress.WorldProgresses.Length; i ++)
			{
				var world = progress.WorldProgresses[i];
				var list = new List<MAttackedLevel>();
				for (var j = 0; j < world.AttackedLevels.Length; j++)
				{
					var attacks = DateTime.Parse(world.AttackedLevels[j].T);
					// Attacks older than TotalAttacks * TimeBetweenAttacks minutes expire and are
					// dropped.
					if ((int) (currentTime - attacks).TotalMinutes < worldInfo.TotalAttacks * worldInfo.TimeBetweenAttacks)
					{
						list.Add(world.AttackedLevels[j]);
					}
				}
				world.AttackedLevels = list.ToArray();
			}
		}
		var worldId = GetWorldToAddAttack(worldInfo, progress);
		while (progress.QueuedAttacks > 0 && worldId > -1)
		{
			var worldProgress = progress.WorldProgresses.Where(x => x.WorldId == worldId).FirstOrDefault();
			var world = worldInfo.Worlds.Where(x => x.WorldId == worldId).FirstOrDefault();
			var worldMap = Worlds.Where(x => x.WorldId == worldId).FirstOrDefault();
			// Only cells that are in none of the saved lists and are not the level being played
			// stay available.
			var availableLevels = new List<int>();
			for (var i = 0; i < worldMap.Levels.Length; i++)
			{
				availableLevels.Add(i);
			}
			for (var i = 0; i < worldProgress.UnlockedLevels.Length; i++)
			{
				availableLevels.Remove(worldProgress.UnlockedLevels[i].I);
			}
			for (var i = 0; i < worldProgress.LockedLevels.Length; i++)
			{
				availableLevels.Remove(worldProgress.LockedLevels[i]);
			}
			for (var i = 0; i < worldProgress.AttackedLevels.Length; i++)
			{
				availableLevels.Remove(worldProgress.AttackedLevels[i].I);
			}
			if (Singleton<CPlayerProgress>.Instance.PlayedLevel != null && worldId == Singleton<CPlayerProgress>.Instance.PlayedLevel.WorldId)
			{
				availableLevels.Remove(Singleton<CPlayerProgress>.Instance.PlayedLevel.LevelIndex);
			}
			if (availableLevels.Count == 0)
			{
				// No played cell is left to attack: the attacks stay queued.
				break;
			}

			var luckyLevel = Random.Range(0, availableLevels.Count);
			// The integer Random.Range excludes its upper bound, so difficulty is 0, 1 or 2.
			var difficulty = Random.Range(0, 3);
			var mode = (int) GameMode.CLASSIC;
			// A boss is possible only once the progress count reaches the world's NBLevels. A boss
			// resets the count to 0 and a classic attack adds 1, so bosses need a run of classic
			// attacks between them.
			if (world.NBLevels <= worldProgress.NBLevels)
			{
				var towerRnd = Random.Range(0f, 1f);
				if (towerRnd < world.BossProbability)
				{
					mode = (int) GameMode.BOSS;
				}
			}

			// The array is grown by one and copied, with the new attack placed last.
			var attackedLevels = new MAttackedLevel[worldProgress.AttackedLevels.Length + 1];
			for (var i = 0; i < worldProgress.AttackedLevels.Length; i++)
			{
				attackedLevels[i] = worldProgress.AttackedLevels[i];
			}
			var attacked = new MAttackedLevel
			{
				I = availableLevels[luckyLevel],
				D = difficulty,
				M = mode,
				T = currentTime.ToString()
			};
			GameEvents.AttackAppear(worldId, difficulty, mode);
			attackedLevels[attackedLevels.Length - 1] = attacked;
			_newAttacks.Add(attacked.I);
			worldProgress.AttackedLevels = attackedLevels;
			if (mode == (int) GameMode.CLASSIC)
			{
				worldProgress.NBLevels += 1;
			}
			else
			{
				worldProgress.NBLevels = 0;
			}
			progress.QueuedAttacks -= 1;
			worldId = GetWorldToAddAttack(worldInfo, progress);

			needsSave = true;
		}

		if (progress.QueuedAttacks == 0)
		{
			OnNoRandomAttacks?.Invoke();
		}

		if (needsSave)
		{
			// When no attack accrued in this call but some were spent or pruned, finalTime is
			// still the current server time.
			progress.LastAttack = finalTime.ToString();
		}

		return needsSave;
	}

	/// <summary>
	/// Shuffles the unlocked world ids by random removal, then returns the first one whose played
	/// cells reach (attacks + 1) * UnlockedCellsPerAttack and whose attacks are at most MaxAttacks.
	/// For example, with 4 cells per attack and 1 attack, 8 played cells are needed. It returns -1
	/// when no world qualifies.
	/// </summary>
	int  GetWorldToAddAttack (MWorlds worldInfo, MPlayerProgress progress)
	{
		var chosenWorld = -1;
		var worldIdsUnsorted = new List<int>();
		var worldIds = new List<int>();
		for (var i = 0; i < progress.WorldProgresses.Length; i++)
		{
			if (progress.WorldProgresses[i].State == (int) WorldState.UNLOCKED)
			{
				worldIds.Add(progress.WorldProgresses[i].WorldId);
			}
		}
		while (worldIds.Count > 0)
		{
			var index = Random.Range(0, worldIds.Count);
			worldIdsUnsorted.Add(worldIds[index]);
			worldIds.RemoveAt(index);
		}
		for (var i = 0; i < worldIdsUnsorted.Count; i++)
		{
			var progr = progress.WorldProgresses.Where(x => x.WorldId == worldIdsUnsorted[i]).FirstOrDefault();
			var worldDef = worldInfo.Worlds.Where(x => x.WorldId == worldIdsUnsorted[i]).FirstOrDefault();
			var played = progr.PlayedLevels;
			var limit = (progr.AttackedLevels.Length + 1) * worldInfo.UnlockedCellsPerAttack;
			if (played >= limit && progr.AttackedLevels.Length <= worldDef.MaxAttacks)
			{
				chosenWorld = worldDef.WorldId;
				break;
			}
		}
		return chosenWorld;
	}

	#region TOOLS

	/// <summary>
	/// Each tool below forwards one setup step to every world.
	/// </summary>
	[ContextMenu("SetColliders")]
	public void SetLevelCollidersSize ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].SetLevelCollidersSize();
		}
	}

	[ContextMenu("SetLevels")]
	public void SetLevelsForWorlds ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].SetLevels();
		}
	}

	[ContextMenu("SetAdjacents")]
	public void SetAdjacentsForLevels ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].SetAdjacentsForLevels();
		}
	}

	[ContextMenu("RemoveAdjacents")]
	public void RemoveAdjacentsFromLevels ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].RemoveAdjacentsFromLevels();
		}
	}

	[ContextMenu("SetChests")]
	public void SetChests ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].SetChests();
		}
	}

	[ContextMenu("SetDistances")]
	public void SetLevelsDistanceToBase ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].SetLevelsDistanceToBase();
		}
	}

	[ContextMenu("SetHexagonNames")]
	public void SetHexagonNames ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].SetHexagonNames();
		}
	}

	[ContextMenu("RemoveTexts")]
	public void RemoveTexts ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].RemoveTexts();
		}
	}

	[ContextMenu("SetAdjacentLevelsForObstacles")]
	public void SetAdjacentLevelsForObstacles ()
	{
		for (var i = 0; i < Worlds.Length; i++)
		{
			Worlds[i].SetAdjacentLevelsForObstacles();
		}
	}

	#endregion
}
