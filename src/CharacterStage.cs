/*
 * Tutorial stage that shows one character with a localized line and waits for the player. Config
 * starts a real-time delay, then the character is added, the dialog loaded and characters slid in,
 * or with Show off the callback runs at once. That callback optionally pauses the game, sets
 * animation and text, then shows the next button later. Next hides characters first when Hide is
 * set and calls base.Next only from the hide callback.
 */
using Midelio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStage : BFTutorialStage {

	public bool InGame;
	public float CharacterDelay;
	public string Character;
	public string DialogPrefab;
	public FTUECharactersConfig DialogConfig;
	public string DialogText;
	public float EnableNextAfterSeconds;
	public bool Show = true;
	public bool Hide = true;
	
	public override void Config(TutorialConfig config)
	{
		base.Config(config);
		StartCoroutine(ShowCharacterAfer());	
	}

	protected IEnumerator ShowCharacterAfer()
	{
		// Real-time wait, so the delay runs even while Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(CharacterDelay);
		ShowCharacter();
	}

	protected void ShowCharacter()
	{
		if(Show)
		{
			EVFTUECharacters.AddCharacter("ui/ftue", Character);
			Singleton<FTUECharacters>.Instance.LoadDialog(DialogPrefab);
			Singleton<FTUECharacters>.Instance.ShowCharacters(ShowCharacterCallback);
		}
		else
		{
			ShowCharacterCallback();
		}		
	}

	private IEnumerator EnableNextButtonAfter( float secs )
	{
		yield return new WaitForSecondsRealtime(secs);
		Singleton<FTUECharacters>.Instance.ShowNextButton(_config.Name, TutorialId);		
	}

	private void ShowCharacterCallback()
	{
		if(InGame)
		{
			GameEvents.GamePaused(true);
			// Paired with the reset to 1 in HideCharacterCallback, which runs only when Hide is
			// set.
			Time.timeScale = 0;
		}
		EVFTUECharacters.ChangeCharacterState(DialogConfig, Localization.Get(DialogText));		
		StartCoroutine(EnableNextButtonAfter(EnableNextAfterSeconds));
	}

	public override void Next()
	{
		if(Hide)
		{
			Singleton<FTUECharacters>.Instance.HideCharacters(HideCharacterCallback);
		}
		else
		{
			base.Next();
		}
	}

	private void HideCharacterCallback()
	{
		if(InGame)
		{
			GameEvents.GamePaused(false);
			Time.timeScale = 1;
		}		
		Singleton<FTUECharacters>.Instance.HideNextButton();
		base.Next();
	}
}
