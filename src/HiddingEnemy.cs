/*
 * Enemy that alternates between shielded and exposed phases. The loop started on configuration
 * waits TimeToHide, hides the defense sprite and allows hits, then after TimeToShow blocks hits
 * and shows the sprite again. While shielded, Smash calls the HitWhileHiding hook instead of
 * dealing damage and reports a miss, and Freeze applies only when the caller may ignore defense.
 * Both exit paths clear the alive flag, so the loop ends after its current wait rather than
 * immediately.
 */
using UnityEngine;
using System.Collections;

public class HiddingEnemy : Enemy
{
    [Header("HiddingEnemy Config")]
    public float TimeToHide;
    public float TimeToShow;

    public SpriteRenderer Defense_Sprite;
    private bool _canBeHit;
    private bool _isAlive;

    public override void ConfigEnemy(SpawnPosition parent)
    {
        _canBeHit = false;
        _isAlive = true;
        base.ConfigEnemy(parent);
        StartCoroutine(ShowCycle());
	}

    private IEnumerator ShowCycle()
    {
        while(_isAlive)
        {
            yield return new WaitForSeconds(TimeToHide);
            HandleEnemyHide();
            _canBeHit = true;
            yield return new WaitForSeconds(TimeToShow);
            _canBeHit = false;
            HandleEnemyShow();
        }
    }

    protected override IEnumerator KillEnemyAfterDieAnimation()
    {
        _isAlive = false;
        yield return base.KillEnemyAfterDieAnimation();
    }

    protected override IEnumerator MoveAndDestroyAfterSeconds()
    {
        _isAlive = false;
        yield return base.MoveAndDestroyAfterSeconds();
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        if (!_canBeHit)
        {
            HitWhileHiding();
            return false;
        }
        base.Smash(damage, hitByPlayer);
        return true;
    }

    public override void Freeze(float seconds, bool canFreezeSheep, bool canIgnoreDefense)
    {
        if(_canBeHit || canIgnoreDefense)
        {
            base.Freeze(seconds, canFreezeSheep, canIgnoreDefense);
        }
    }

    protected virtual void HitWhileHiding()
    {

    }

    protected virtual void HandleEnemyHide()
    {
        Defense_Sprite.enabled = false;
    }

    protected virtual void HandleEnemyShow()
    {
        Defense_Sprite.enabled = true;
        // The shield is drawn two sorting orders above the enemy so it covers the body.
        Defense_Sprite.sortingOrder = _sortingOrder + 2;
    }
}
