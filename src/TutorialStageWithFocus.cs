/*
 * A tutorial stage that points the circle at the object that triggered it when configured, and
 * clears or closes the circle when it completes.
 */
using UnityEngine;
using Midelio;

public class TutorialStageWithFocus : BFTutorialStage
{
	public float TargetRadius = .113f;
	public float AnimDuration = .5f;
	public Vector2 CircleOffset;

	public bool ClearFocusWhenStepEnds;
	public bool CloseWhenStepEnds;

	public override void Config (TutorialConfig config)
	{
		base.Config (config);

		TutorialFocusConfig circleConfig = new TutorialFocusConfig();
		circleConfig.BubbleRadius = TargetRadius;
		circleConfig.CloseUpAnimationDuration = AnimDuration;
		circleConfig.ObjectToFocus = config.TriggeredBy.transform;
		circleConfig.Offset = CircleOffset;

		CircleTutorialEvents.FocusOnTarget(circleConfig);
	}

	protected override void HandleStageCompletion()
	{
		// Clearing wins over closing if both flags are set, and with neither set the circle stays
		// on the target.
		if(ClearFocusWhenStepEnds)
		{
			CircleTutorialEvents.ClearTarget();
		}
		else if(CloseWhenStepEnds)
		{
			CircleTutorialEvents.TurnBlack(AnimDuration);
		}
	}
}
