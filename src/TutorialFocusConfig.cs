/*
 * Settings for one focus: the target, the final circle radius, the animation time and a screen
 * offset.
 */
using UnityEngine;

[System.Serializable]
public class TutorialFocusConfig
{
	public Transform ObjectToFocus;
	public float BubbleRadius;
	public float CloseUpAnimationDuration;
	public Vector2 Offset;
}
