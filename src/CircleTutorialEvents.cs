/*
 * Static relay between tutorial steps and the circle overlay. Each method raises its delegate only
 * when something has subscribed, so a call with no listener does nothing instead of throwing.
 */
using System;
using UnityEngine;

public static class CircleTutorialEvents 
{
	public static Action<TutorialFocusConfig> OnFocusOnTarget;
	public static Action<float> OnTurnBlack;
	public static Action OnClearTarget;
	public static Action<float> OnClearTargetWithAlpha;

	public static void FocusOnTarget(TutorialFocusConfig config)
	{
		if(OnFocusOnTarget != null)
		{
			OnFocusOnTarget(config);
		}
	}

	public static void TurnBlack(float duration)
	{
		if(OnTurnBlack != null)
		{
			OnTurnBlack(duration);
		}
	}

	public static void ClearTarget()
	{
		if(OnClearTarget != null)
		{
			OnClearTarget();
		}
	}

	public static void ClearTargetWithAlpha(float duration)
	{
		if(OnClearTargetWithAlpha != null)
		{
			OnClearTargetWithAlpha(duration);
		}
	}
}
