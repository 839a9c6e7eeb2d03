/*
 * Scene singleton that owns the tutorial character overlay: Spine character instances, one dialog
 * box and a next button under the _chars container. Stages drive it by calling ShowCharacters,
 * HideCharacters, LoadDialog and the button methods on the instance, and by raising the static
 * EVFTUECharacters events that OnEnable subscribes to for adding characters and changing
 * animations and text. Tweens use SetUpdate(true), so entrances and exits play while
 * Time.timeScale is 0, and callers get completion callbacks. Three parallel lists track added
 * characters by index.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;

/// <summary>
/// Per-character animation pair: a one-shot transition played first, then a looping stay animation
/// queued after it; either may be empty to skip it.
/// </summary>
[Serializable]
public class FTUECharactersConfig
{
	public string TransitionAnimation;
	public string StayAnimation;
}

public class FTUECharacters : Midelio.Singleton<FTUECharacters>{

	/// <summary>
	/// Parallel lists: index i in _charactersAdded, _characterSkeletons and CharacterAnimStates
	/// refers to the same character, since AddCharacter and RemoveCharacter change all three
	/// together.
	/// </summary>
	private List<string> _charactersAdded;
	private List<SkeletonGraphic> _characterSkeletons;
	private List<AnimationState> CharacterAnimStates;
	public RectTransform _chars;
	/// <summary>
	/// Becomes true as soon as ShowCharacters is called, before the slide-in ends, and false as
	/// soon as HideCharacters is called.
	/// </summary>
	public bool CharactersActive = false;
	public FTUECharactersDialog _dialog;

	public Transform _nextButton;
	/// <summary>
	/// Activates the button and, if it carries a tutorial trigger, replaces that trigger's configs
	/// with one click config that advances the given step of the given tutorial without
	/// retriggering.
	/// </summary>
	public void ShowNextButton(string stepName, string tutorialId)
	{
		_nextButton.gameObject.SetActive(true);
		var trigger = _nextButton.GetComponentInChildren<Midelio.BFTutorialTrigger>();
		if(trigger != null)
		{
			trigger.TriggerConfigs= new List<Midelio.BFTutorialTriggerConfig>{
				new Midelio.BFTutorialTriggerConfig()
				{
					Action = Midelio.TutorialAction.Next,
					ListenForRetriggers = false,
					StepName = stepName,
					Trigger = Midelio.TutorialTriggers.OnClick,
					TutorialId = tutorialId
				}
			};
		}		
	}
	public void HideNextButton()
	{
		if(_nextButton != null)
		{
			_nextButton.gameObject.SetActive(false);
		}
	}

	public void ShowCharacters( Action callback = null)
	{
		if(!CharactersActive)
		{
			_chars.gameObject.SetActive(true);
			for (int i = 0; i < _characterSkeletons.Count; i++) {
				// Copied per iteration so each completion lambda sees its own index.
				var iaux = i;
				_characterSkeletons[i].gameObject.SetActive(true);
				_characterSkeletons[i].rectTransform.DOAnchorPosY(-200, 0.25f).SetUpdate(true).OnComplete(
					()=>{
						// Only the last character's tween invokes the callback; all share a 0.25s
						// duration, so this marks the group finishing. With no characters tracked
						// and the overlay inactive, no tween starts and the callback never runs.
						if(iaux == _characterSkeletons.Count - 1 && callback != null)
						{
							callback();
						}
					}
				);				
			}
		}
		else
		{
			// Already showing: the callback runs at once without replaying the slide.
			if(callback != null)
			{
				callback();
			}
		}
		CharactersActive = true;
	}

	public void HideCharacters( Action callback = null)
	{
		// When the container or list is missing only CharactersActive is cleared and the callback
		// is not called; with no tracked characters the loop starts no tween, so the callback is
		// not called either.
		if(_chars != null && _characterSkeletons != null)
		{
			// A dialog already hidden (inactive or scaled to nothing) goes at once; the characters leave all the same.
			_dialog.transform.DOScale(0, _dialog.gameObject.activeInHierarchy && _dialog.transform.localScale.x != 0 ? 0.2f : 0f).SetUpdate(true).OnComplete(
				()=>{
					_dialog.gameObject.SetActive(false);
					// After the dialog has shrunk and been deactivated, every character slides
					// down to -1500 and is deactivated when its tween ends.
					for (int i = 0; i < _characterSkeletons.Count; i++) {
						var iaux = i;
						_characterSkeletons[i].rectTransform.DOAnchorPosY(-1500, 0.25f).SetUpdate(true).OnComplete(
							()=>{
								_characterSkeletons[iaux].gameObject.SetActive(false);
								// The last index deactivates the container and fires the callback.
								if(iaux == _characterSkeletons.Count - 1)
								{
									_chars.gameObject.SetActive(false);
									if(callback != null)
									{
										callback();
									}
								}
							}
						);	
					}
				}
			);
		}
		CharactersActive = false;
	}	

	private void OnEnable()
	{
		// Lists are recreated on each enable, dropping any record of characters tracked before.
		_charactersAdded = new List<string>();
		_characterSkeletons = new List<SkeletonGraphic>();
		CharacterAnimStates = new List<AnimationState>();
		EVFTUECharacters.OnHideDialog += HideDialog;
		EVFTUECharacters.OnShowDialog += ShowDialog;
		EVFTUECharacters.OnChangeCharacterState += ChangeCharacterState;
        EVFTUECharacters.OnHideCharacter += HideCharacterAnimation;
		EVFTUECharacters.OnChangeCharacterStates += ChangeCharacterStates;
		EVFTUECharacters.OnAddCharacter += AddCharacter;
	}
	private void OnDisable()
	{
		EVFTUECharacters.OnHideDialog -= HideDialog;
		EVFTUECharacters.OnShowDialog -= ShowDialog;
		EVFTUECharacters.OnChangeCharacterState -= ChangeCharacterState;
        EVFTUECharacters.OnHideCharacter -= HideCharacterAnimation;
        EVFTUECharacters.OnChangeCharacterStates -= ChangeCharacterStates;
		EVFTUECharacters.OnAddCharacter -= AddCharacter;
	}

    private void HideCharacterAnimation()
    {
        for (int i = 0; i < _characterSkeletons.Count; i++)
        {
            _characterSkeletons[i].AnimationState.SetAnimation(0, "Disappear", false);
        }        
    }	

	/// <summary>
	/// Adds a character once per name: loads the prefab, instantiates it under _chars and tracks it
	/// only if it has a SkeletonGraphic. A missing prefab adds nothing; an instance without the
	/// component stays in the hierarchy untracked, so a later call with that name instantiates it
	/// again.
	/// </summary>
	private void AddCharacter(string bundle, string name)
	{
		if(!_charactersAdded.Contains(name))
		{
			GameObject characterPrefab = SAssetBundles.LoadFromAssetBundle<GameObject>(bundle, name, ".prefab");
			if(characterPrefab != null)
			{ 
				GameObject character = Instantiate(characterPrefab, _chars, false);
				SkeletonGraphic graphic = character.GetComponent<SkeletonGraphic>();
				if(graphic)
				{
					_charactersAdded.Add(name);
					_characterSkeletons.Add(graphic);
					// Initializes Spine here so the AnimationState stored below is not null.
					if(graphic.AnimationState==null)
						graphic.Initialize(true);
					CharacterAnimStates.Add(graphic.AnimationState);
				}
			}
		}
	}

	/// <summary>
	/// Destroys and untracks the character with this name; AddCharacter keeps names unique, so at
	/// most one entry matches.
	/// </summary>
	public void RemoveCharacter(string name)
	{
		for (int i = 0; i < _charactersAdded.Count; i++)
		{
			if(_charactersAdded[i]==name)
			{
				Destroy(_characterSkeletons[i].gameObject);
				_charactersAdded.RemoveAt(i);
				_characterSkeletons.RemoveAt(i);
				CharacterAnimStates.RemoveAt(i);
			}
		}
	}	

	/// <summary>
	/// Keeps the current dialog when its object name contains prefabName, as a Unity instance is
	/// named after its prefab plus a clone suffix. Otherwise the old dialog shrinks for 0.2s and is
	/// destroyed before the new one is made, so until then _dialog still refers to the old one.
	/// </summary>
	public void LoadDialog(string prefabName)
	{
		bool mustChange = true;
		if(_dialog != null && _dialog.name.Contains(prefabName) )
		{
			mustChange = false;	
		}		
		if(mustChange)
		{
			if(_dialog != null)
			{
				_dialog.transform.DOScale(0, 0.2f).SetUpdate(true).OnComplete( ()=>{
					Destroy(_dialog.gameObject);
					GameObject dialogPrefab = SAssetBundles.LoadFromAssetBundle<GameObject>("ui/ftue", prefabName, ".prefab");
					GameObject dialog = Instantiate(dialogPrefab, _chars);
					_dialog = dialog.GetComponent<FTUECharactersDialog>();
				});
			}
			else
			{
				GameObject dialogPrefab = SAssetBundles.LoadFromAssetBundle<GameObject>("ui/ftue", prefabName, ".prefab");
				GameObject dialog = Instantiate(dialogPrefab, _chars);
				_dialog = dialog.GetComponent<FTUECharactersDialog>();
			}
		}		
	}

	private void ShowDialog()
	{
		_dialog.gameObject.SetActive(true);
	}

	private void HideDialog()
	{
		_dialog.gameObject.SetActive(false);
	}

	private void ChangeCharacterState(FTUECharactersConfig config, string description)
	{
		ChangeCharacterStates(new FTUECharactersConfig[]{config}, description);
	}

	private void ChangeCharacterStates(FTUECharactersConfig[] configs, string description)
	{
        // Configs are applied by index and must number exactly one per tracked character; null,
        // empty or mismatched arrays return without touching animations or text. Example: with two
        // characters added, ChangeCharacterState's single-element array is ignored, dialog text
        // included.
        if (configs == null || (configs != null && configs.Length == 0 || configs.Length != _characterSkeletons.Count))
        {
            return;
        }
        
        for (int i = 0; i < configs.Length; i++)
		{
            if (!string.IsNullOrEmpty(configs[i].TransitionAnimation))
			{							
				// trackEnd at infinity keeps the transition entry from ending on its own, and the
				// stay animation added with delay 0 is queued to follow it.
				CharacterAnimStates[i].SetAnimation(0, configs[i].TransitionAnimation, false).trackEnd = float.PositiveInfinity;				
			}

			if(!string.IsNullOrEmpty(configs[i].StayAnimation))
			{
				CharacterAnimStates[i].AddAnimation(0, configs[i].StayAnimation, true, 0);				
			}

			var scaleX = _characterSkeletons[i].transform.localScale.x;
			_characterSkeletons[i].transform.localScale = new Vector3(scaleX, _characterSkeletons[i].transform.localScale.y, _characterSkeletons[i].transform.localScale.z);			
		}	

		// Empty description hides the dialog; otherwise it is reshown and popped (shrink, then
		// grow back over 0.2s each) only when the text differs or its label is inactive. The new
		// text is set at once, while the shrink still runs.
		if(string.IsNullOrEmpty(description))
		{
			HideDialog();
		}
		else if(_dialog.HasToUpdateDialog(description))
		{
			ShowDialog();
			_dialog.transform.DOScale(0, 0.2f).SetUpdate(true).OnComplete(()=>{
				_dialog.transform.DOScale(Vector3.one, 0.2f).SetUpdate(true);
			});			
			_dialog.UpdateText(description);
		}
	}

	/// <summary>
	/// Enable and Disable only scale the container to one or zero, leaving objects active and their
	/// tweens running.
	/// </summary>
	public void EnableCharacters( )
	{
		if(_chars != null)
		{
			_chars.localScale = Vector3.one;
		}
	}

	public void DisableCharacters( )
	{
		if(_chars != null)
		{
			_chars.localScale = Vector3.zero;
		}
	}
}
