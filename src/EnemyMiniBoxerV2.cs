/*
 * Enemy that guards first and can only be hurt after lowering its guard. ConfigEnemy splits the
 * stay time into a covered part and an uncovered part. StayForSeconds holds the defense animation
 * through the covered part plus any extra time, then uncovers for the rest. Hits while covering
 * only move time from the uncovered part to the covered part. A surviving hit while uncovered
 * makes it leave at once. Its timing uses Time.time, so freezing and tutorial mode do not pause
 * it.
 */
using System.Collections;
using UnityEngine;
using Midelio;

public class EnemyMiniBoxerV2 : Enemy {
  float _coverTime;
  float _extraCoverTime = 0;
  float _uncoverTime = 0;
  bool _isCovering = true;
  float _totalTime = 0;
  public GameObject CoveringObj;

  public override void ConfigEnemy(SpawnPosition parent) {
    base.ConfigEnemy(parent);

    _totalTime = Config.WhackStayTime * Midelio.Singleton<GameController>.Instance.WhackStayMultiplier;

    // The uncovered share equals CoverTimePercentage: a total of 3 with 30 gives 2.1 covered and
    // 0.9 uncovered.
    _coverTime = _totalTime - (_totalTime * (Config.CoverTimePercentage / 100));
    _uncoverTime = _totalTime - _coverTime;
    _extraCoverTime = 0;
  }

  public override IEnumerator StayForSeconds() {
    State = EnemyState.STAYING;

    _anim.state.SetAnimation(0, "defense", true).trackEnd = float.PositiveInfinity;
    _isCovering = true;

    var startCovering = Time.time + _coverTime;
    // Re-reads _extraCoverTime every frame, so guarded hits landing during the wait lengthen it.
    while (Time.time < (startCovering + _extraCoverTime)) {
      yield return null;
    }

    // If guarded hits used up the uncovered time, the enemy leaves without ever becoming
    // vulnerable.
    if (_uncoverTime > 0) {
      _anim.state.SetAnimation(0, "defense_to_uncover", false).trackEnd = float.PositiveInfinity;
      _anim.state.AddAnimation(0, "uncover", true, 0.0f);
      _isCovering = false;
      yield return new WaitForSeconds(_uncoverTime);
    }

    if (_currentHealth > 0) {
      DisappearOverSeconds();
    }
  }

  public override void ApplyDamage(float damage, bool hitByPlayer) {
    _lastHitWasPlayer = hitByPlayer;
    if (_currentHealth > 0) {
      if (_isCovering) {
        if (_uncoverTime > 0) {
          // Each guarded hit adds a share of the base cover time: cover 2.1 with 10 adds 0.21, so
          // uncover 0.9 drops to 0.69.
          var amountToAdd = _coverTime * Config.IncreaseCoverPercentage / 100f;
          _extraCoverTime = _extraCoverTime + amountToAdd;
          _uncoverTime = _uncoverTime - amountToAdd;
        }
        _anim.state.SetAnimation(0, "hit_defense", false).trackEnd = float.PositiveInfinity;
        _anim.state.AddAnimation(0, "defense", true, 0.0f);
      }
      else {
        _anim.state.SetAnimation(0, "hit_uncover", false).trackEnd = float.PositiveInfinity;
        _anim.state.AddAnimation(0, "uncover", true, 0.0f);

        _currentHealth -= damage;
        _lastHitWasPlayer = hitByPlayer;
        UpdateUI();

        // Once health is at or below zero, this override ignores further hits.
        if (_currentHealth <= 0) {
          ObjectPool objectPool = ObjectPool.Instance;
          GameObject points = objectPool.GetObjectForType("ui/gameplay", "FloatingText");
          points.transform.position = transform.position + new Vector3(0, 1.5f, 0);
          points.GetComponent<VFloatingText>().ConfigVFloatingText(Config.Points, objectPool, false);
          TimeStamp = Time.time - TimeForTimestamp;
          StopAllCoroutines();
          if (gameObject.activeSelf) {
            StartCoroutine(KillEnemyAfterDieAnimation());
          }
        }
        else {
          HitAnimation();
          DisappearOverSeconds();
        }
      }
    }
  }

  public override bool IsAlive() {
    return _currentHealth > 0;
  }

  public override float GetCurrentHealth() {
    return _currentHealth;
  }
}
