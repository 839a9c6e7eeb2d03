/*
 * A tutorial step that lifts chosen objects above its overlay. HighlightDelay seconds after Start
 * it announces its tutorial ID and step number, and each matching TutorialHighlightItem answers
 * through OnHighlightItem. HighlightItem records the item's parent, local position and scale,
 * moves it under Parent or this stage as the last sibling, and can place it at its former screen
 * spot. On stage completion each recorded item is put back. Start reads _config, so Config must
 * have run before the delay ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Midelio
{
	public class TutorialStageWithHighlight : BFTutorialStage
	{
		public Transform Parent;
		public float HighlightDelay;
		/// <summary>
		/// Filled as items answer and walked in order on completion to restore them.
		/// </summary>
		private List<HighlightedItem> _highlightedObjects = new List<HighlightedItem>();

		protected override void OnEnable()
		{
			base.OnEnable();
			TutorialHighlightEvents.OnHighlightItem += HighlightItem;

		}

		protected override void OnDisable()
		{
			base.OnDisable();
			TutorialHighlightEvents.OnHighlightItem -= HighlightItem;
		}

		IEnumerator Start()
		{
			yield return new WaitForSeconds(HighlightDelay);
			TutorialHighlightEvents.HighlightTutorialShown(TutorialId, _config.StepNumber);
		}

		private void ReparentUI(GameObject item)
		{
		}

		private void HighlightItem(GameObject item, bool translatePos)
		{
			_highlightedObjects.Add(new HighlightedItem {
				Item = item,
				Parent = item.transform.parent,
				TranslatePosition = translatePos,
				LocalPosition = item.transform.localPosition,
				Scale = item.transform.localScale

			});

			// Taken before reparenting, so it is the item's original screen position.
			Vector3 worldPos = Camera.main.WorldToScreenPoint(item.transform.position);

			if(Parent != null)
			{
				item.transform.SetParent(Parent, true);
				// Toggling active state re-runs the item's OnDisable and OnEnable handlers.
				item.SetActive(false);
				item.SetActive(true);
			}
			else
			{
				item.transform.SetParent(this.transform, true);
			}

			item.transform.SetAsLastSibling();
			ReparentUI(item);

			if(translatePos)
			{
				// Converts screen pixels to canvas reference units: with reference width 1080 on a
				// 2160-pixel screen the factor is 0.5, so screen x 1000 becomes 500.
				float minWidth = FindObjectOfType<CanvasScaler>().referenceResolution.x/Screen.width;

				float minHeight = FindObjectOfType<CanvasScaler>().referenceResolution.y/Screen.height;

				item.GetComponent<RectTransform>().anchoredPosition = new Vector2(worldPos.x * minWidth, worldPos.y*minHeight);

			}
		}

		protected override void HandleStageCompletion()
		{
			base.HandleStageCompletion();

			for(int i = 0 ; i < _highlightedObjects.Count; i++)
			{
				var item = _highlightedObjects[i];
				item.Item.transform.SetParent(item.Parent, true);
				item.Item.transform.localScale = item.Scale;
				ReparentUI(item.Item);
				// Scale is always restored, but position only for items that were translated.
				if(item.TranslatePosition)
				{
					item.Item.transform.localPosition = item.LocalPosition;
				}
			}
		}
	}

	/// <summary>
	/// An item's state before highlighting, used to put it back.
	/// </summary>
	public class HighlightedItem
	{
		public GameObject Item;
		public Transform Parent;
		public bool TranslatePosition;
		public Vector3 LocalPosition;
		public Vector3 Scale;
	}
}
