/*
 * Tutorial stage that pauses the game flow and keeps spawning random enemies from EnemiestToSpawn
 * at the level's spawn interval until the stage completes. Subclasses change each wave through
 * SpawnLoop or Spawns.
 */
using Midelio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PhaseFTUE : BFTutorialStage
{
	public string[] EnemiestToSpawn;
	protected GameController _gController;
	private BaseLevelDTO _dto;
	protected string _enemyToSpawn;

	public override void Config(TutorialConfig config)
	{
		base.Config(config);
		_gController = FindObjectOfType<GameController>();
		_dto = _gController.Dto;		
		GameEvents.GameFlowPaused(true);
		SpawnEnemies();
	}

	protected void SpawnEnemies()
	{
		StartCoroutine(Spawns());
	}	

	protected virtual IEnumerator Spawns()
	{
		// Waits one frame before the first wave.
		yield return null;
		while(true)
		{
			SpawnLoop();
			yield return new WaitForSeconds(_dto.SecondsBetweenSpawns);
		}
	}

	protected virtual void SpawnLoop()
	{
		// Integer Random.Range excludes its max, so MaxWhacksAtSameTime of 3 gives 1 to 3 enemies.
		int howMany = UnityEngine.Random.Range(1, (_dto.MaxWhacksAtSameTime + 1));
		int rnd = UnityEngine.Random.Range(0, EnemiestToSpawn.Length);
		_enemyToSpawn = EnemiestToSpawn[rnd];
		_gController.SpawnSpecificEnemies(_enemyToSpawn, howMany, false);
	}
	
	protected override void HandleStageCompletion()
	{
		// The only exit from the endless spawn loop.
		StopAllCoroutines();
	}	
}
