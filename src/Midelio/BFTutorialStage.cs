/*
 * Base behaviour for a tutorial step's panel object. While enabled it listens for OnStageCompleted
 * and OnNext events carrying its TutorialId and its config's step name. Config stores the step
 * and, when StageTime is positive, schedules Next to complete it automatically. Next runs
 * DelayedNext at once or after NextDelay, and DelayedNext reports completion through
 * BFEventsTutorial. Subclasses react to completion by overriding HandleStageCompletion.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Midelio
{
	public class BFTutorialStage : MonoBehaviour
	{
		public string TutorialId;
		[Tooltip("Time to complete stage. Leave 0 if you don't want to autocomplete it")]
		public float StageTime;
		[Tooltip("Once the stage is completed, how much time we should wait until Next() is executed, and the event is triggered. Leave 0 if you want no delay")]
		public float NextDelay;

		protected TutorialConfig _config;

		[Header("Music Config")]
		public string MusicName;
		public bool StartMusicOnStart;
		public bool StopMusicOnEnd;


		[Header("Audio Sfx Config")]
		public string AudioName;
		public float AudioDelay;

		protected virtual void OnEnable()
		{
			BFEventsTutorial.OnStageCompleted += StageCompleted;
			BFEventsTutorial.OnNext += NextTriggered;

			if(string.IsNullOrEmpty(AudioName) == false)
			{
				// Invoke and CancelInvoke name methods by string, so renaming Play, Next or
				// DelayedNext silently stops these calls.
				Invoke("Play", AudioDelay);
			}
		}

		protected virtual void Play()
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound(AudioName);
		}

		protected virtual void OnDisable()
		{
			BFEventsTutorial.OnStageCompleted -= StageCompleted;
			BFEventsTutorial.OnNext -= NextTriggered;
		}


		private void NextTriggered(string tutId, string stepName)
		{
			// Requires Config to have run so the step name can be compared.
			if(TutorialId == tutId && _config != null && _config.Name == stepName)
			{
				if(gameObject != null)
				{
					// Cancels a pending StageTime auto-complete so the step is not completed a
					// second time.
					CancelInvoke("Next");
				}
				Next();
			}
		}

		private void StageCompleted(string tutId, string stepName)
		{
			if(TutorialId == tutId && _config.Name == stepName)
			{
				HandleStageCompletion();
			}
		}

		protected virtual void HandleStageCompletion()
		{
		}

		public virtual void Config(TutorialConfig config)
		{
			_config = config;
			if(StageTime > 0f)
			{
				Invoke("Next", StageTime);
			}
		}

		public virtual void Next()
		{
			// Zero or negative NextDelay completes immediately.
			if(NextDelay <= 0)
			{
				DelayedNext();
			} 
			else
			{
				Invoke("DelayedNext", NextDelay);
			}		
		}
		protected virtual void DelayedNext()
		{
			BFEventsTutorial.StageCompleted(TutorialId, _config.Name);
		}


		public virtual void SkipTutorial()
		{
			BFEventsTutorial.SkipTutorial(TutorialId);
		}
	}
}
