/*
 * Extends the base enemy so that a Ninja can report hits, take a set health value on boss levels,
 * and harm the player only when it leaves without having been hit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Ninja : Enemy {

    private bool _wasHit;
    private bool _bossLevel;
    /// <summary>
    /// Marks the hit, applies the base damage and plays the hit animation. On a boss level it also
    /// withdraws the ninja into its hole after 0.5 s, then raises NinjaWasHit.
    /// </summary>
    public override bool Smash(float damage, bool hitByPlayer) {
        _wasHit = true;
        base.Smash(damage, hitByPlayer);
        Debug.Log(damage);
        Debug.Log(_currentHealth);
        HitAnimation();
        if (_bossLevel) {
            StartCoroutine(Move(false, Config.WhackHitDisappearTime, 0.5f));
        }
        NinjaEvents.NinjaWasHit(this);
        return true;
    }

    public float GetNinjaHP() {
        return _currentHealth;
    }

    public float GetTotalHP() {
        return _maxHealth;
    }

    /// <summary>
    /// Sets health directly and marks a boss level, so later hits make the ninja withdraw.
    /// </summary>
    public void SetNinjaHP(float hp) {
        _currentHealth = hp;
        _bossLevel = true;
    }

    protected override void HandleEnemySurvival() {
        if (_anim != null) {
            _anim.state.SetAnimation(0, "Disappear", false);
        }
        HoldParticles(false);
        State = EnemyState.HIDDEN;
        GameEvents.EnemySurvived(this);
        // Deals the configured damage only if the ninja was not hit this time. Otherwise it clears
        // the flag for the next appearance.
        if (!_wasHit) {
            GameEvents.TookDamage(Config.CurrentDamage);
        } else {
            _wasHit = false;
        }
    }
}
