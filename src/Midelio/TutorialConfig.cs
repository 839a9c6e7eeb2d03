using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Midelio
{
	[System.Serializable]
	public class TutorialConfig 
	{
		[Tooltip("Type the name of the prefab that has to be instantiated in this step. Remember that it must be part of the TutorialBundle")]
		public string Name;

		[Tooltip("Type the scene name to trigger the tutorial only in a specific scene. Leave empty if the scene doesn't matter.")]
		public string SceneName;

		public string Analytics_Description;

		[HideInInspector]
		public bool IsFinal = false;

		[Tooltip("Check for a key to trigger the event. Leave empty if it's not needed")]
		public string Key;

		[Tooltip("If the step is a milestone, the player's progress through the tutorial will be saved at this point")]
		public bool IsMilestone = false;

		[HideInInspector]
		public int StepNumber;
		[HideInInspector]
		public GameObject TriggeredBy;
	}
}
