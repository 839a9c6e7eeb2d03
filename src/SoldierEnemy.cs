/*
 * An enemy whose hit animation changes after the first hit: Hit plays first, then Hit 2 on every
 * later hit, both followed by a looping Idle 2; nothing here resets the flag.
 */
using UnityEngine;

public class SoldierEnemy : Enemy
{
    private bool _previouslyHitted;

    protected override void HitAnimation()
    {
        if(_anim != null)
        {
            if (!_previouslyHitted)
            {
                _anim.state.SetAnimation(0, "Hit", false);
                _anim.state.AddAnimation(0, "Idle 2", true, 0f);
                _previouslyHitted = true;
            }
            else
            {
                _anim.state.SetAnimation(0, "Hit 2", false);
                _anim.state.AddAnimation(0, "Idle 2", true, 0f);
            }
        }
    }
}
