/*
 * Static event hub for tutorial flow: each method forwards its arguments to the matching public
 * delegate, and every subscriber runs in subscription order. Raising an event with no subscribers
 * does nothing because of the null checks. Identifiers are plain strings, a tutorial id plus a
 * step or stage name, and since the delegates are public fields any code can also assign or invoke
 * them directly.
 */
using System;
using UnityEngine;

namespace Midelio
{
	public static class BFEventsTutorial
	{
		public static Action OnClicked;

		public static Action<string, string> OnStageCompleted;

		public static Action<string> OnResetTutorial;
		public static Action<string> OnSkipTutorial;

		public static Action<string,string> OnNext;

		public static Action<string,string, GameObject> OnStartStage;
		public static Action<string,string> OnStageIsReadyToStart;

		public static Action<string> OnTutorialStarted;
		/// <summary>
		/// TutorialCircleController listens here and hides the dim layer and the circle when any
		/// tutorial completes.
		/// </summary>
		public static Action<string> OnTutorialCompleted;
		public static Action<string,TutorialConfig> OnStageStarted;
		public static Action<string,TutorialConfig> OnStageEnded;

		public static void Clicked()
		{
			if(OnClicked != null)
			{
				OnClicked();
			}
		}

		public static void StageCompleted(string tutorialId, string stepName)
		{
			if(OnStageCompleted != null)
			{
				OnStageCompleted(tutorialId,stepName);
			}
		}

		public static void ResetTutorial(string tutorialId)
		{
			if(OnResetTutorial != null)
			{
				OnResetTutorial(tutorialId);
			}
		}

		public static void SkipTutorial(string tutorialId)
		{
			if(OnSkipTutorial != null)
			{
				OnSkipTutorial(tutorialId);
			}
		}

		public static void Next(string tutorialId, string stepName)
		{
			if(OnNext != null)
			{
				OnNext(tutorialId, stepName);
			}
		}

		/// <summary>
		/// The only event here that carries the triggering GameObject along with the ids.
		/// </summary>
		public static void StartStage(string tutorialId, string stepName, GameObject triggeredBy)
		{
			if(OnStartStage != null)
			{
				OnStartStage(tutorialId, stepName, triggeredBy);
			}
		}

		public static void StageIsReadyToStart(string tutorialId, string stageName)
		{
			if(OnStageIsReadyToStart != null)
			{
				OnStageIsReadyToStart(tutorialId, stageName);
			}
		}

		public static void TutorialStarted(string tutorialId)
		{
			if(OnTutorialStarted != null)
			{
				OnTutorialStarted(tutorialId);
			}
		}

		public static void TutorialCompleted(string tutorialId)
		{
			if(OnTutorialCompleted != null)
			{
				OnTutorialCompleted(tutorialId);
			}
		}

		public static void StageStarted(string tutorialId, TutorialConfig currentStage)
		{
			if(OnStageStarted != null)
			{
				OnStageStarted(tutorialId, currentStage);
			}
		}

		/// <summary>
		/// Passes the same TutorialConfig type as StageStarted, so listeners can match the start
		/// and end of a stage.
		/// </summary>
		public static void StageEnded(string tutorialId, TutorialConfig currentStage)
		{
			if(OnStageEnded != null)
			{
				OnStageEnded(tutorialId, currentStage);
			}
		}
	}
}
