/*
 * Game-over tutorial stage: its extra objects are hidden on enable and shown 0.3 seconds after
 * Config, while a looping joy animation is queued on the character.
 */
using Midelio;
using Spine.Unity;
using UnityEngine;

public class FTUEGameOver : TutorialStageWithHighlight
{
    public GameObject[] ToShow;

    public SkeletonAnimation MadScientist;

    protected override void OnEnable()
    {
        foreach (var obj in this.ToShow)
        {
            obj.SetActive(false);
        }
        base.OnEnable();
    }

    public override void Config(TutorialConfig config)
    {
        base.Config(config);
        this.Invoke("ShowStuff", 0.3f);
        // An infinite TrackEnd keeps the queued loop playing on track 0 without ending.
        MadScientist.AnimationState.AddAnimation(0, "joy loop", true, 0f).TrackEnd =
            float.PositiveInfinity;
    }

    private void ShowStuff()
    {
        foreach (var obj in this.ToShow)
        {
            obj.SetActive(true);
        }
    }
}
