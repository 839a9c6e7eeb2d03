/*
 * Spawn phase that forces sheep into the rotation and interrupts itself with one character dialog
 * at the first GOOD enemy kill. The dialog stops spawning, pauses the game and blocks advancing:
 * while it is up, Next hides the characters instead, and the hide callback unpauses, re-arms Next
 * and restarts spawning. A later Next advances the stage.
 */
using Midelio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SheepPhase : PhaseFTUE
{
	public Image LayerImage;

	public string Character;
	public string DialogPrefab;
	public FTUECharactersConfig DialogConfig;
	public string DialogText;
	public float EnableNextAfterSeconds;

	private bool _canNext;
	private bool _shown;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		GameEvents.OnEnemyKilled += EnemyKilled;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		GameEvents.OnEnemyKilled -= EnemyKilled;
	}

	private void EnemyKilled(Enemy e, bool p)
	{
		if(e.Config.Type == EnemyType.GOOD && !_shown)
		{
			ShowCharacter();
		}
	}

	public override void Config(Midelio.TutorialConfig config)
	{
		// Set before base.Config, which starts spawning right away.
		_canNext = true;
		_shown = false;
		base.Config(config);
	}

	protected override void SpawnLoop()
	{		
		// Alternates waves: after a random pick other than Sheep1 the next wave is one Sheep1, and
		// after a Sheep1 wave it picks randomly again. Example: a random wave of two X is followed
		// by one Sheep1, then a random wave.
		if(string.IsNullOrEmpty(_enemyToSpawn) || _enemyToSpawn == "Sheep1")
		{
			base.SpawnLoop();
		}
		else
		{
			_enemyToSpawn = "Sheep1";
			_gController.SpawnSpecificEnemies(_enemyToSpawn, 1, false);
		}		
	}

	private void ShowCharacter()
	{
		LayerImage.enabled = true;

		// Cleared only in Config, so only the first GOOD kill per configuration shows the dialog.
		_shown = true;
		_canNext = false;
		// Runs before the callback starts the button coroutine, so only spawning is cancelled.
		StopAllCoroutines();

		EVFTUECharacters.AddCharacter("ui/ftue", Character);
		Singleton<FTUECharacters>.Instance.LoadDialog(DialogPrefab);
		Singleton<FTUECharacters>.Instance.ShowCharacters(ShowCharacterCallback);

	}
	
	private IEnumerator EnableNextButtonAfter( float secs )
	{
		yield return new WaitForSecondsRealtime(secs);
		Singleton<FTUECharacters>.Instance.ShowNextButton(_config.Name, TutorialId);		
	}

	private void ShowCharacterCallback()
	{
		GameEvents.GamePaused(true);
		Time.timeScale = 0;
		EVFTUECharacters.ChangeCharacterState(DialogConfig, Localization.Get(DialogText));		
		StartCoroutine(EnableNextButtonAfter(EnableNextAfterSeconds));
	}

	public override void Next()
	{
		if(_canNext)
		{
			base.Next();
		}
		else
		{
			HideCharacter();
		}
	}

	private void HideCharacter()
	{
		Singleton<FTUECharacters>.Instance.HideCharacters(HideCharacterCallback);		
	}

	private void HideCharacterCallback()
	{
		LayerImage.enabled = false;
		_canNext = true;
		GameEvents.GamePaused(false);
		Time.timeScale = 1;
		Singleton<FTUECharacters>.Instance.HideNextButton();

		// Restarts spawning, beginning again with the one-frame wait.
		SpawnEnemies();
	}
}
