/*
 * Tracks where the player is in one tutorial, whose steps are the ordered Steps array, and shows
 * each step as a panel. MidelioTutorial routes events to it: StartStage goes through
 * ShowTutorialIfNeeded, which checks dependencies, step name, scene and a PlayerPrefs key before
 * loading the step prefab and configuring its BFTutorialStage. StageCompleted advances
 * CurrentStageNumber and CurrentStage together. Progress is written back through
 * MidelioTutorial.SaveTutorialProgress, but only after a milestone step. When no milestone lies
 * ahead, the stored number becomes Steps.Length, so a restored tutorial counts as completed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Midelio
{
	[System.Serializable]
	public class BFTutorialController
	{
		/// <summary>
		/// Matched against progress records and incoming event IDs; the value "FTUE" also clears
		/// the FirstLogin PlayerPrefs entry on completion.
		/// </summary>
		public string TutorialID = "TutorialXXX";
		/// <summary>
		/// Panel slot passed to ShowNewPanel when a step opens and to Back when it completes.
		/// </summary>
		public int TutorialPanelID;
		/// <summary>
		/// Every ID listed here must report completed through MidelioTutorial before any step of
		/// this tutorial is shown.
		/// </summary>
		public string[] Dependencies;

		public string TutorialBundle;
		/// <summary>
		/// Index in this array is the stage number; each Name serves both as the step name in
		/// events and as the prefab name inside TutorialBundle.
		/// </summary>
		public TutorialConfig[] Steps;


		public int CurrentStageNumber = 0;
		public string CurrentStage;
		/// <summary>
		/// Set when a step's panel is requested and cleared on completion or load, so a repeated
		/// StartStage for the running step is ignored.
		/// </summary>
		public bool CurrentStageStarted;

		/// <summary>
		/// Keeps ShowTutorialIfNeeded from announcing completion more than once; it is also set on
		/// load when the stored number is past the end.
		/// </summary>
		private bool _isCompleted =false;


		public void LoadTutorialProgression(BFTutorialProgress progress)
		{
			
			// A record for another tutorial changes nothing here and only logs an error.
			if(progress.TutorialID == TutorialID)
			{
				CurrentStageStarted = false;
				CurrentStageNumber = progress.CurrentStage;
				if(Steps.Length > 0 && CurrentStageNumber < Steps.Length )
				{
					CurrentStage = Steps[CurrentStageNumber].Name;
				}

				// Stored numbers can exceed the step count (skips store values like Steps.Length+1
				// or larger), so any value at or past the end counts as done.
				if(CurrentStageNumber >= Steps.Length)
				{
					_isCompleted = true;
				}
			}
			else
			{
				Debug.LogError("BFTutorialController :: Trying to load a tutorial with from a different tutorial progress!");
			}
		}


		/// <summary>
		/// Example with 5 steps and a milestone at index 3: at stage 2 the loop finds index 3 and
		/// stores 2; at stage 4 none remains, so 5 is stored and the tutorial loads as complete.
		/// </summary>
		public void SaveTutorialProgression()
		{
			int completedStageNumber = CurrentStageNumber;
			bool isAnyMilestone = false;
			for(int i = CurrentStageNumber; i < Steps.Length; i++)
			{
				if(Steps[i].IsMilestone)
				{
					isAnyMilestone = true;
					break;
				}
			}
			if(isAnyMilestone == false)
			{
				completedStageNumber = Steps.Length;
			}

			var tutorialManager = Singleton<MidelioTutorial>.Instance;
			var progress = new BFTutorialProgress {
				TutorialID = TutorialID,
				CurrentStage = completedStageNumber
			};
			tutorialManager.SaveTutorialProgress(progress);
		}

		[ContextMenu("Skip Tutorial")]
		public void SkipTutorialFlow()
		{
			SkipTutorial();
		}

		public void StartStage(string stepName, GameObject triggeredBy)
		{
			// && binds tighter than ||, so an empty CurrentStage passes for any step name, while a
			// set one must match and not already be started.
			if(String.IsNullOrEmpty(CurrentStage) || CurrentStage.Equals(stepName) && CurrentStageStarted == false)
			{
				ShowTutorialIfNeeded(triggeredBy, stepName);
			}
		}


		public void StageCompleted(string stageName)
		{
			// A non-matching name skips the advance, but the end-of-tutorial check below still
			// runs.
			if(stageName.Equals(CurrentStage))
			{
				var isMilestone = Steps[CurrentStageNumber].IsMilestone;
				

				// Closes the step's panel before the counters move on.
				BFEventsGameFlow.Back(TutorialPanelID);

				// Kept because StageEnded must report the step just finished, not the one the
				// counter now points to.
				var cachedStageNumber = CurrentStageNumber;
				CurrentStageNumber ++;

				// After the last step CurrentStage keeps the finished step's name, which is what
				// StageIsReadyToStart then receives.
				if(CurrentStageNumber < Steps.Length)
				{
					CurrentStage = Steps[CurrentStageNumber].Name;
				}
				CurrentStageStarted = false;

				// Saved after the increment, so the stored number is the next step, e.g. finishing
				// milestone 2 stores 3.
				if(isMilestone)
				{
					SaveTutorialProgression();	
				}
				BFEventsTutorial.StageEnded(TutorialID, Steps[cachedStageNumber]);
				BFEventsTutorial.StageIsReadyToStart(TutorialID, CurrentStage);
			}

			// Runs on every call once past the end, even for a name that did not match.
			if(CurrentStageNumber >= Steps.Length)
			{
				// A tutorial without milestones is put back to stage 0 in memory; its saved value
				// was already set to Steps.Length by the save rule.
				if(HasAnyMilestone() == false)
				{
					CurrentStageNumber = 0;
				}
			
				BFEventsTutorial.TutorialCompleted(TutorialID);


				if(TutorialID == "FTUE")
				{
					PlayerPrefs.SetInt("FirstLogin", 0);
				}
			}
		}

		private bool HasAnyMilestone()
		{
			for(int i = 0 ; i < Steps.Length; i++)
			{
				if(Steps[i].IsMilestone)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True for any number at or beyond Steps.Length, including the oversized values written by
		/// skips.
		/// </summary>
		public bool IsCompleted()
		{
			return Steps.Length <= CurrentStageNumber;
		}


		/// <summary>
		/// An empty Dependencies array passes.
		/// </summary>
		private bool MeetsDependencies()
		{
			foreach(string d in Dependencies)
			{
				if(Singleton<MidelioTutorial>.Instance.IsCompleted(d) == false)
				{
					return false;
				}
			}
			return true;
		}

		private void ShowTutorialIfNeeded(GameObject triggeredBy, string stepName)
		{
			if(MeetsDependencies() == false)
			{
				return;
			}

			if(CurrentStageNumber < Steps.Length)
			{
				TutorialConfig stageCfg = Steps[CurrentStageNumber];

				// Only the step the counter points at can be shown; requests for other steps are
				// dropped.
				if(stageCfg.Name != (stepName))
				{
					return;
				}

				// An empty SceneName allows any scene; otherwise it must equal the active scene's
				// name.
				if(String.IsNullOrEmpty(stageCfg.SceneName) || stageCfg.SceneName == SceneManager.GetActiveScene().name)
				{
					// When Key is set, the step waits until PlayerPrefs holds 1 for that key;
					// missing keys read as 0.
					if(String.IsNullOrEmpty(stageCfg.Key) == false && PlayerPrefs.GetInt(stageCfg.Key, 0) != 1)
					{
						return;
					}

					// Hardware back stays disabled while steps run; it is re-enabled only in the
					// completion branch below.
					BFEventsGameFlow.EnableHardwareBackButton(false);

					if(CurrentStageNumber == 0)
					{
						BFEventsTutorial.TutorialStarted(TutorialID);
					}

					stageCfg.StepNumber = CurrentStageNumber;
					stageCfg.Name = Steps[CurrentStageNumber].Name;
					CurrentStage = Steps[CurrentStageNumber].Name;
					CurrentStageStarted = true;
					stageCfg.TriggeredBy = triggeredBy;
					stageCfg.IsFinal = IsFinal(CurrentStageNumber);

					// Panel names look like "FTUE_2" for step 2, and the prefab loaded from
					// TutorialBundle is the step's own Name.
					var panel = new Panel {
						PanelName = string.Format("{0}_{1}",TutorialID, stageCfg.StepNumber) ,
						AcceptHardwareBack = false,
						LoadingType = PanelLoadingType.AssetBundle,
						BFPrefab = new MidelioPrefab {
							BundleName = TutorialBundle,
							PrefabName = stageCfg.Name
						}
					};

					BFEventsGameFlow.ShowNewPanel(panel, 
						(x) => {
							BFTutorialStage stage = x.GetComponent<BFTutorialStage>();
							if(stage != null)
							{
								stage.Config(stageCfg);
							}
							// Reported only after the panel exists and its stage component, if
							// any, has received the config.
							BFEventsTutorial.StageStarted(TutorialID, stageCfg);
						}, TutorialPanelID);
				}
			}
			else
			{
				if(_isCompleted == false)
				{
					BFEventsGameFlow.EnableHardwareBackButton(true);
					_isCompleted = true;
					BFEventsTutorial.TutorialCompleted(TutorialID);
				}
			}
		}

		/// <summary>
		/// True only for a milestone with no later milestone: with milestones at 1 and 3 of 5
		/// steps, step 3 is final and step 1 is not.
		/// </summary>
		private bool IsFinal(int currentStageNumber)
		{
			var stage = Steps[currentStageNumber];
			if(stage.IsMilestone == false)
			{
				return false;
			}
			

			if(currentStageNumber +1 == Steps.Length)
			{
				return true;
			}

			for(int i = currentStageNumber+1; i < Steps.Length; i ++)
			{
				if(Steps[i].IsMilestone == true)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Past the end, the save loop finds no milestone, so Steps.Length is stored.
		/// </summary>
		public void SkipTutorial()
		{
			CurrentStageNumber = Steps.Length+1;
			SaveTutorialProgression();
		}


		private void ConfigSkipPanel(GameObject go)
		{
			var dialog = go.GetComponent<SmartDialog>();
			dialog.Config("tutorial_skip_title", "tutorial_skip_desc", Skip, null, false);
		}

		/// <summary>
		/// Reports the current step completed, then moves the counter past the end.
		/// </summary>
		void Skip()
		{
			BFEventsTutorial.StageCompleted(TutorialID, CurrentStage);
			CurrentStageNumber = Steps.Length+1;
		}

		[ContextMenu("Reset Tutorial")]
		public void ResetTutorials()
		{
			// An empty CurrentStage lets StartStage pass its first check again; if Steps has no
			// milestone the save rule stores Steps.Length rather than 0.
			CurrentStage = string.Empty;
			CurrentStageStarted = false;
			CurrentStageNumber = 0;
			SaveTutorialProgression();
		}

		[ContextMenu("Jump To Last Step")]
		public void JumpToLastStep()
		{
			// Saved through the same milestone rule, so any value at or past Steps.Length is
			// stored as Steps.Length.
			CurrentStageNumber = 15;
			SaveTutorialProgression();
		}
	}
}

/// <summary>
/// One tutorial's saved stage number, serialized as part of the "tutorial_progress" JSON list.
/// </summary>
[System.Serializable]
public class BFTutorialProgress
{
	public string TutorialID;
	public int CurrentStage;
}
