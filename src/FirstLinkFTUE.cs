/*
 * Tutorial stage that spawns one Link enemy with the game flow paused, then after SecondsToWait of
 * scaled time walks through a sequence of character dialogs. Each dialog pauses the game and later
 * shows a next button; each Next shows the following dialog until the index reaches the array end,
 * when the characters are hidden and the game resumes. The stage itself advances through Next once
 * the dialogs are done, or at once if none was ever shown.
 */
using Midelio;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstLinkFTUE : BFTutorialStage
{
	public Image LayerImage;
	private int _linksKilled;
	private GameController _gController;
	private BaseLevelDTO _dto;

	public string Character;
	public FTUECharactersConfig[] DialogConfigs;
	public string[] DialogPrefabs;
	public string[] DialogTexts;
	public float EnableNextAfterSeconds;
	
	private int _dialogIndex;
	private bool _dialogShown;
	private bool _dialogCompleted;

	protected override void OnEnable()
	{
		base.OnEnable();
		EnemyEvents.OnLinkBroken += StopCheck;
		GameEvents.OnEnemyKilled += EnemyKilled;
	}	
	
	protected override void OnDisable()
	{
		base.OnDisable();
		EnemyEvents.OnLinkBroken -= StopCheck;
		GameEvents.OnEnemyKilled -= EnemyKilled;
	}

	public float SecondsToWait = 4;
	public int Links = 3;

	/// <summary>
	/// Assigns _config directly instead of calling base.Config, and resets dialog progress and the
	/// link kill count before spawning.
	/// </summary>
	public override void Config(TutorialConfig config)
	{
		_dialogIndex = 0;
		_dialogShown = false;
		_config = config;
		_linksKilled = 0;
		_gController = FindObjectOfType<GameController>();
		_dto = _gController.Dto;		
		GameEvents.GameFlowPaused(true);
		_gController.SpawnSpecificEnemies("Link", 1, true);
		StartCoroutine(Check());
	}

	IEnumerator Check()
	{
		yield return new WaitForSeconds(SecondsToWait);
		ShowCharacter();
	}

	private void ShowCharacter()
	{		
		// DialogPrefabs sets the dialog count; DialogConfigs and DialogTexts are read at the same
		// index, so they need at least as many entries.
		if(_dialogIndex < DialogPrefabs.Length)
		{
			LayerImage.enabled = true;			
			_dialogShown = true;
			
			EVFTUECharacters.AddCharacter("ui/ftue", Character);
			Singleton<FTUECharacters>.Instance.LoadDialog(DialogPrefabs[_dialogIndex]);
			Singleton<FTUECharacters>.Instance.ShowCharacters(ShowCharacterCallback);
		}
		else
		{
			Singleton<FTUECharacters>.Instance.HideCharacters(HideCharacterCallback);
		}
	}
	
	private IEnumerator EnableNextButtonAfter( float secs )
	{
		yield return new WaitForSecondsRealtime(secs);
		// Skips the button if the sequence finished during the wait.
		if(!_dialogCompleted)
		{
			Singleton<FTUECharacters>.Instance.ShowNextButton(_config.Name, TutorialId);
		}
	}

	private void ShowCharacterCallback()
	{
		GameEvents.GamePaused(true);
		Time.timeScale = 0;
		EVFTUECharacters.ChangeCharacterState(DialogConfigs[_dialogIndex], Localization.Get(DialogTexts[_dialogIndex]));
		// Incremented after use, so _dialogIndex counts dialogs shown, which Next compares to
		// DialogPrefabs.Length.
		_dialogIndex++;		
		StartCoroutine(EnableNextButtonAfter(EnableNextAfterSeconds));
	}

	private void HideCharacterCallback()
	{
		LayerImage.enabled = false;
		GameEvents.GamePaused(false);
		Time.timeScale = 1;
		_dialogCompleted = true;
		Singleton<FTUECharacters>.Instance.HideNextButton();
	}

	public override void Next()
	{
		// && binds tighter than ||: advance if no dialog was shown, or all were shown and the hide
		// completed. Example with two prefabs: the first Next shows the second dialog, the second
		// Next hides the characters, and only a Next after that hide advances.
		if(!_dialogShown || _dialogIndex == DialogPrefabs.Length && _dialogCompleted)
		{
			GameEvents.GameFlowPaused(false);
			base.Next();
		}
		else
		{			
			ShowCharacter();
		}		
	}

	private void StopCheck()
	{
		// A broken link cancels every coroutine here: the pending dialog wait and any pending
		// next-button delay.
		StopAllCoroutines();
	}

	private void EnemyKilled(Enemy e, bool p)
	{
		// Counts SPECIAL kills and calls Next when the count equals Links; with dialogs still open
		// that Next moves the dialog sequence on instead of ending the stage.
		if(e.Config.Type == EnemyType.SPECIAL)
		{
			_linksKilled++;
			if(_linksKilled == Links)
			{
				Next();
			}
		}		
	}
	
}
