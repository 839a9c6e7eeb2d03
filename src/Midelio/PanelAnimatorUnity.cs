/*
 * A PanelAnimator whose show and hide animations are states of the panel's Animator, each lasting
 * AnimationTime.
 */
using UnityEngine;

namespace Midelio
{
    public class PanelAnimatorUnity : PanelAnimator
    {
        public Animator Anim;
        public string ShowState = "Show";
        public string HideState = "Hide";

        public override float PlayForward()
        {
            Play(ShowState);
            return AnimationTime;
        }

        public override float PlayBackwards()
        {
            Play(HideState);
            return AnimationTime;
        }

        private void Play(string state)
        {
            if (Anim == null)
            {
                Anim = GetComponent<Animator>();
            }
            if (Anim != null)
            {
                Anim.Play(state);
            }
        }
    }
}
