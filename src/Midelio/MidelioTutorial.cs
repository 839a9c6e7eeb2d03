/*
 * Single scene-wide manager holding every tutorial controller and a list of progress records
 * stored as JSON under "tutorial_progress" through PFPlayerData. While enabled it subscribes to
 * BFEventsTutorial and forwards step requests and completions to the controller whose TutorialID
 * matches. LoadTutorialProgression must run first: it fills TutorialProgress, which stays null
 * until then and which the save and reset methods read. It also tracks which tutorial is running
 * from stage-started and tutorial-completed events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Midelio
{
	[ExecuteInEditMode]
	public class MidelioTutorial : Singleton<MidelioTutorial>
	{
		public bool SkipTutorials = false;
		/// <summary>
		/// In-memory copy of the stored records; every write sends the whole list.
		/// </summary>
		private List<BFTutorialProgress> TutorialProgress;
		public BFTutorialController[] Tutorials;

		public bool IsAnyTutorialRunning
		{
			get
			{
				return _isAnyTutorialRunning;
			}
		}

		public string TutorialRunning
		{
			get
			{
				// Null whenever no stage has started since the last completion or reset.
				if(_isAnyTutorialRunning)
				{
					return _tutorialRunning;
				}
				return null;
			}
		}

		private bool _isAnyTutorialRunning = false;
		private string _tutorialRunning;





		void OnEnable()
		{
			BFEventsTutorial.OnStageCompleted += StageCompleted;
			BFEventsTutorial.OnStartStage += StartStage;
			BFEventsTutorial.OnSkipTutorial += SkipTutorial;
			BFEventsTutorial.OnResetTutorial += ResetTutorials;
			BFEventsTutorial.OnTutorialCompleted += TutorialCompleted;

			BFEventsTutorial.OnStageStarted += StageStarted;
		}

		void OnDisable()
		{
			BFEventsTutorial.OnStageCompleted -= StageCompleted;
			BFEventsTutorial.OnStartStage -= StartStage;
			BFEventsTutorial.OnSkipTutorial -= SkipTutorial;
			BFEventsTutorial.OnResetTutorial -= ResetTutorials;
			BFEventsTutorial.OnTutorialCompleted -= TutorialCompleted;

			BFEventsTutorial.OnStageStarted -= StageStarted;

		}

		private void ResetTutorials(string tutorialId)
		{
			var tut = GetTutorial(tutorialId);
			tut.ResetTutorials();
		}


		public void SkipTutorial(string tutorialId)
		{
			// Builds a snapshot from each controller's in-memory stage number, with the skipped
			// tutorial set to 100, and writes it before the controller's own skip saves again
			// through SaveTutorialProgress.
			List<BFTutorialProgress> allTutorialsProgress = new List<BFTutorialProgress>();
			foreach(var tut in Tutorials)
			{
				int cachedStepNumber = tut.CurrentStageNumber;
				if(tut.TutorialID == tutorialId)
				{
					cachedStepNumber = 100;
				}
				allTutorialsProgress.Add(new BFTutorialProgress {
					TutorialID = tut.TutorialID,
					CurrentStage = cachedStepNumber
				});
			}
			Dictionary<string, string> data = new Dictionary<string, string>();
			data.Add("tutorial_progress", Newtonsoft.Json.JsonConvert.SerializeObject(allTutorialsProgress));

			PFPlayerData.SetPlayerData(data, true, null);
			var tutorialToSkip = Tutorials.Where(x => x.TutorialID.Equals(tutorialId)).FirstOrDefault();
			if(tutorialToSkip != null)
			{
				tutorialToSkip.SkipTutorial();
			}
		}

		private void StartStage(string tutorialId, string stepName, GameObject triggeredBy)
		{
			var tut = GetTutorial(tutorialId);
			if(tut != null)
				tut.StartStage(stepName, triggeredBy);
		}


		private void StageCompleted(string tutorialId, string stepName)
		{
			var tut = GetTutorial(tutorialId);
			if(tut != null)
				tut.StageCompleted(stepName);
		}

		private void TutorialCompleted(string tutorialId)
		{
			_isAnyTutorialRunning = false;
			_tutorialRunning = null;
		}
			
		private void StageStarted(string tutId, TutorialConfig cfg)
		{
			_isAnyTutorialRunning = true;
			_tutorialRunning = tutId;
		}




		public void LoadTutorialProgression()
		{
			// With nothing stored, a zero record is created for each controller and saved before
			// loading.
			TutorialProgress = PFPlayerData.GetFromPlayerData<List<BFTutorialProgress>>("tutorial_progress");
			if(TutorialProgress == null)
			{
				TutorialProgress = new List<BFTutorialProgress>();
				for(int i = 0; i < Tutorials.Length; i ++)
				{
					TutorialProgress.Add(new BFTutorialProgress {
						TutorialID = Tutorials[i].TutorialID,
						CurrentStage = 0,
					});
				}

				SaveTutorialProgress();
				LoadTutorialProgress();

			}
			else
			{
				LoadTutorialProgress();
			}

			// These values are set in memory only; nothing here writes them to player data.
			if(SkipTutorials)
			{
				for(int i = 0; i < Tutorials.Length; i ++)
				{
					Tutorials[i].CurrentStageNumber = 50;
					TutorialProgress[i].CurrentStage = 50;
				}
			}
		}

		private void LoadTutorialProgress()
		{
			foreach(var progress in TutorialProgress)
			{
				var tut = Tutorials.Where((x) => {
					return x.TutorialID == progress.TutorialID;
				}).FirstOrDefault();
				if(tut != null)
				{
					tut.LoadTutorialProgression(progress);
				}
			}
		}

		/// <summary>
		/// Lets each controller holding a record save itself, so the milestone rule decides the
		/// stored number.
		/// </summary>
		public void SaveTutorialProgression()
		{
			foreach(var progress in TutorialProgress)
			{
				var tut = Tutorials.Where((x) => {
					return x.TutorialID == progress.TutorialID;
				}).FirstOrDefault();
				if(tut != null)
				{
					tut.SaveTutorialProgression();
				}
			}
		}

		private void SaveTutorialProgress()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data.Add("tutorial_progress", Newtonsoft.Json.JsonConvert.SerializeObject(TutorialProgress));
			PFPlayerData.SetPlayerData(data, true, null);
		}


		public void ResetTutorial(string id)
		{
			var tutorial = GetTutorial(id);
			tutorial.ResetTutorials();
			_isAnyTutorialRunning = false;
			_tutorialRunning = null;
		}

		public void ResetAllTutorials()
		{
			// Changes only the stored records; controllers keep their numbers until progress is
			// loaded again.
			for(int i = 0; i < TutorialProgress.Count; i++)
			{
				TutorialProgress[i].CurrentStage = 0;

			}
			SaveTutorialProgress();
		}

		public void SkipAllTutorials()
		{
			for(int i = 0; i < TutorialProgress.Count; i++)
			{
				TutorialProgress[i].CurrentStage = 999;
			}
			SaveTutorialProgress();	
		}

		/// <summary>
		/// Updates the record with the same ID or appends a new one, then writes the whole list.
		/// </summary>
		public void SaveTutorialProgress(BFTutorialProgress progress)
		{
			bool found = false;
			for(int i = 0; i < TutorialProgress.Count; i ++)
			{
				if(TutorialProgress[i].TutorialID == progress.TutorialID)
				{
					TutorialProgress[i].CurrentStage = progress.CurrentStage;
					found = true;
					break;
				}
			}

			if(found == false)
			{
				TutorialProgress.Add(progress);
			}

			SaveTutorialProgress();
		}

		public bool IsCompleted()
		{
			// Uses the last controller in the array; an empty array throws on index -1.
			return IsCompleted(Tutorials[Tutorials.Length-1].TutorialID);
		}

		public bool IsCompleted(string tutId)
		{
			var tut = GetTutorial(tutId);
			// An unknown ID counts as not completed.
			return tut != null && tut.IsCompleted();
		}

		private BFTutorialController GetTutorial(string tutorialId)
		{
			// Returns the first controller with this ID, or null when none matches.
			return Tutorials.Where(x => x.TutorialID == tutorialId).FirstOrDefault();
		}
	}
}
