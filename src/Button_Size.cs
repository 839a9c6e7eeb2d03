/*
 * Gives a UI element press feedback: on pointer down its scale shrinks by PercentageReduction
 * percent, and on pointer up it returns to the scale captured in Awake. Both listeners go on an
 * EventTrigger found on this object or one of its parents, or on a new one added to this object if
 * none exists.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class Button_Size : MonoBehaviour
{
 private Vector2 _originalSize;
 private Vector2 _reducedSize;
 public float PercentageReduction = 10f;

 // Use this for initialization
 void Awake()
 {
  AddPointers();

  _originalSize = transform.localScale;
  // Example: a scale of 1 with the default 10 gives 1 - 0.1 = 0.9.
  _reducedSize = _originalSize - (_originalSize * (PercentageReduction / 100f));
 }

 void AddPointers()
 {
  EventTrigger eventTrigger = GetComponentInParent<EventTrigger>();
  if (eventTrigger == null)
  {
   eventTrigger = gameObject.AddComponent<EventTrigger>();
  }

  EventTrigger.Entry pointerDown = new EventTrigger.Entry();
  pointerDown.eventID = EventTriggerType.PointerDown;
  pointerDown.callback.AddListener((eventData) => SizeToReduced());
  eventTrigger.triggers.Add(pointerDown);

  EventTrigger.Entry pointerUp = new EventTrigger.Entry();
  pointerUp.eventID = EventTriggerType.PointerUp;
  pointerUp.callback.AddListener((eventData) => SizeToOriginal());
  eventTrigger.triggers.Add(pointerUp);
 }

 public void SizeToReduced()
 {
  transform.localScale = _reducedSize;
 }

 public void SizeToOriginal()
 {
  transform.localScale = _originalSize;
 }
}
