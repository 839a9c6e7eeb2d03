/*
 * Pressing P plays the named Animator state, and also plays the named Spine animation once on
 * track 0, without looping, at three times normal speed.
 */
using UnityEngine;
using Spine.Unity;

public class GameTest_Animations : MonoBehaviour
{
    [Header("Animator")]
    public Animator Anim;
    public string AnimName;
    
    [Header("Spine")]
    public SkeletonAnimation SkeletonAnim;
    public string SkeletonAnimName;

    private void Start()
    {
        Debug.Log("Press P key to play Animation");
    }

    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            Anim.Play(AnimName);
            var animation = SkeletonAnim.state.SetAnimation(0, SkeletonAnimName, false);
            animation.TimeScale = 3;
        }
    }
}
