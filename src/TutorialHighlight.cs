/*
 * Static events connecting highlight stages to highlightable objects. A stage calls
 * HighlightTutorialShown, and each enabled TutorialHighlightItem whose TutorialId and Step match
 * replies with HighlightItem, passing itself to OnHighlightItem subscribers such as
 * TutorialStageWithHighlight. The null checks make both calls harmless without subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class TutorialHighlightEvents
{
	public static Action<string, int> OnHighlightTutorialShown;
	public static Action<GameObject, bool> OnHighlightItem;

	public static void HighlightTutorialShown(string tutorialId, int step)
	{
		if(OnHighlightTutorialShown != null)
		{
			OnHighlightTutorialShown(tutorialId, step);
		}
	}

	public static void HighlightItem(GameObject itemToHighlight, bool translatePos)
	{
		if(OnHighlightItem != null)
		{
			OnHighlightItem(itemToHighlight, translatePos);
		}
	}
}

public class TutorialHighlightItem : MonoBehaviour
{
	public int Step;
	public string TutorialId;
	/// <summary>
	/// Forwarded to the stage to decide whether the item is moved to its former screen position.
	/// </summary>
	public bool TranslatePosition;

	void OnEnable()
	{
		TutorialHighlightEvents.OnHighlightTutorialShown += HighlightTutorialShown;
	}

	void OnDisable()
	{
		TutorialHighlightEvents.OnHighlightTutorialShown -= HighlightTutorialShown;
	}

	private void HighlightTutorialShown(string tutorialId, int step)
	{
		if(tutorialId == TutorialId && step == Step)
		{
			TutorialHighlightEvents.HighlightItem(this.gameObject, TranslatePosition);
		}
	}
}
