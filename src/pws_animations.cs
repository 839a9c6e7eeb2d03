/*
 * Keyboard driver for a Spine character. Number keys 1 to 4 set animations on track 0 of the
 * SkeletonAnimation that Start finds on this object or its children.
 */
using UnityEngine;
using Spine.Unity;

public class pws_animations : MonoBehaviour
{
    // Start is called before the first frame update
    private SkeletonAnimation _anim;
    void Start()
    {
        _anim = GetComponentInChildren<SkeletonAnimation>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
           var track = _anim.state.SetAnimation(0,"Left Prepare", false);
           // An infinite TrackEnd keeps the entry applied after it finishes instead of removing
           // it, so the last pose holds.
           track.TrackEnd = float.PositiveInfinity;
           // A delay of 0 queues the looping hit to start when "Left Prepare" ends.
           _anim.state.AddAnimation(0,"Left Prepare Hit", true,0f);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))  
        {
           var track = _anim.state.SetAnimation(0,"Left Prepare", false);
           track.TrackEnd = float.PositiveInfinity;
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))  
        {
           var track = _anim.state.SetAnimation(0,"Left Prepare Hit", false);
           track.TrackEnd = float.PositiveInfinity;
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))  
        {
            var defeatedTrack = _anim.state.SetAnimation(0, "Defeated", false);
            defeatedTrack.TrackEnd = float.PositiveInfinity;
            // A positive delay counts from the start of "Defeated", so "Hit" begins 0.667 s after
            // it.
            var track = _anim.state.AddAnimation(0, "Hit",false, 0.667f);
            track.TrackEnd = float.PositiveInfinity;
        }
    }
}
