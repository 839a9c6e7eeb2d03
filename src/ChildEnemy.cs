/*
 * Enemy that belongs to a sibling group and tracks when its spawn position is released. Kill
 * events shrink the shared sibling list, and once the list is empty it announces its position
 * freed. Freed events for its own position set a flag, so on survival it announces the release
 * only if that has not happened yet. Its Move rises or sinks by MovementInY and, unlike the base
 * version, announces nothing at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChildEnemy : Enemy {
  #region Vars
  private List<Enemy> _siblings;
  private bool _positionFreed;
  #endregion

  #region Enemy Methods
  public override void OnEnable() {
    GameEvents.OnEnemyKilled += KillSibling;
    GameEvents.OnPositionFreed += SetFreed;
    base.OnEnable();
  }
  public override void OnDisable() {
    GameEvents.OnEnemyKilled -= KillSibling;
    GameEvents.OnPositionFreed -= SetFreed;
    base.OnDisable();
  }
  public override void ConfigEnemy(SpawnPosition parent) {
    base.ConfigEnemy(parent);
    _positionFreed = false;
  }
  #endregion

  #region Custom Methods
  /// <summary>
  /// Stores the caller's list itself, not a copy, so removals made in KillSibling are seen by every
  /// holder of the same list.
  /// </summary>
  public void SetSiblings(List<Enemy> siblings) {
    _siblings = siblings;
  }
  protected void KillSibling(Enemy e, bool b) {
    if (_siblings.Contains(e)) {
      _siblings.Remove(e);
    }
    if (_siblings.Count == 0) {
      GameEvents.PositionFreed(SpawnPos);
    }
  }
  protected void SetFreed(SpawnPosition spawnPos) {
    if (spawnPos == SpawnPos) {
      _positionFreed = true;
    }
  }
  #endregion

  #region Move Methods
  protected override IEnumerator Move(bool moveUp, float secs) {
    Vector3 newPosition;
    if (moveUp) {
      newPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y + Config.MovementInY), transform.position.z);
    }
    else {
      newPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y - Config.MovementInY), transform.position.z);
    }

    float i = 0.0f;
    float rate = 1.0f / secs;
    while (i < 1f) {
      i += Time.deltaTime * rate;
      transform.localPosition = Vector3.Lerp(transform.localPosition, newPosition, i);
      yield return new WaitForEndOfFrame();
    }
  }
  #endregion

  #region Handle results
  protected override void HandleEnemySurvival() {
    base.HandleEnemySurvival();
    if (!_positionFreed) {
      GameEvents.PositionFreed(SpawnPos);
    }

  }
  #endregion
}
