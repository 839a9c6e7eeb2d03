/*
 * An enemy that fires a lightning arrow when it dies. ConfigEnemy picks one of four directions and
 * the matching sprite. KillEnemyAfterDieAnimation casts a 30-unit ray in that direction and
 * damages other enemies it hits through HitPlayer. The ray stops once it reaches an ArrowEnemy
 * that is not yet killed. The beam effect is then stretched to the end point, and the base death
 * routine runs half a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Midelio;

public class ArrowEnemy : Enemy
{
    [Header("ArrowEnemy Config")] public Transform ArrowCenter;
    public SpriteRenderer Arrow;
    public Material ArrowMaterial;
    public Sprite[] Directions;
    public GameObject ArrowFxGo;
    public F3DLightning ArrowFxMain;
    /// <summary>
    /// Set when this arrow fires and reset in ConfigEnemy, so later rays from other arrows pass
    /// through this one instead of ending at it.
    /// </summary>
    [HideInInspector] public bool Killed;

    private Vector3 direction;

    public override void ConfigEnemy(SpawnPosition parent)
    {
        base.ConfigEnemy(parent);
        Killed = false;
        // Two coin flips: one picks the sign (right/up or left/down), the other picks the axis;
        // Directions must hold at least four sprites, ordered right, left, up, down.
        var upOrRight = UnityEngine.Random.Range(0, 2) == 0;
        direction = Vector3.zero;
        // For example, at x = 20 this is (0.5, 0, 0), so an up arrow fires along (-0.5, 1, 0) and
        // a down arrow along (0.5, -1, 0); horizontal directions stay unit vectors.
        Vector3 correctionPos = new Vector3(transform.position.x / 40f, 0f, 0f);
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            if (upOrRight)
            {
                direction = Vector3.right;
                Arrow.sprite = Directions[0];
            }
            else
            {
                direction = Vector3.right * -1;
                Arrow.sprite = Directions[1];
            }
        }
        else
        {
            if (upOrRight)
            {
                direction = Vector3.up - correctionPos;
                Arrow.sprite = Directions[2];
            }
            else
            {
                direction = Vector3.up * -1 + correctionPos;
                Arrow.sprite = Directions[3];
            }
        }

        // Uses the same sortingOrder of 2000 that the beam's LineRenderer gets at death.
        Arrow.sortingOrder = 2000;
        Arrow.sharedMaterial = ArrowMaterial;
    }

    protected override IEnumerator KillEnemyAfterDieAnimation()
    {
        // Set before the ray is cast, so any arrow that fires afterwards treats this one as
        // already killed.
        Killed = true; 
        var hits = Physics.RaycastAll(ArrowCenter.position, direction, 30f);
        // The default end is the far point of the ray, measured from transform.position rather
        // than from ArrowCenter.
        var end = transform.position + direction * 30f;
        Enemy enemyHitByArrow = null;

        foreach (var hit in hits)
        {
            if (hit.collider != null)
            {
                enemyHitByArrow = hit.collider.GetComponent<Enemy>();
            }

            // Excludes the arrow's own collider from being damaged.
            if (enemyHitByArrow != null && enemyHitByArrow != this)
            {
                var hitAnotherArrow = false;
                var arrowEnemy = enemyHitByArrow as ArrowEnemy;
                // A live ArrowEnemy still takes damage, but the beam ends at its position and no
                // further hits are processed.
                if (arrowEnemy != null && !arrowEnemy.Killed)
                {
                    end = enemyHitByArrow.transform.position;
                    hitAnotherArrow = true;
                }

                HitPlayer(enemyHitByArrow);

                if (hitAnotherArrow)
                    break;
            }
        }

        // The effect is aimed and measured from transform.position and only then moved to
        // ArrowCenter, which keeps the rotation from LookAt.
        ArrowFxGo.transform.position = transform.position;
        ArrowFxGo.transform.LookAt(end);
        var distance = Vector3.Distance(end, transform.position);
        ArrowFxGo.SetActive(true);
        ArrowFxMain.SetDistance(distance);
        ArrowFxMain.GetComponent<LineRenderer>().sortingOrder = 2000;
        ArrowFxGo.transform.position = ArrowCenter.position;
        // Gives the beam half a second on screen before the base death handling.
        yield return new WaitForSeconds(0.5f);
        yield return base.KillEnemyAfterDieAnimation();
    }

    protected override IEnumerator Move(bool moveUp, float secs)
    {
        // The arrow sprite shows only while moving up; the beam is hidden on any move.
        Arrow.gameObject.SetActive(moveUp);
        ArrowFxGo.SetActive(false);
        return base.Move(moveUp, secs);
    }

    protected virtual void HitPlayer(Enemy enemyHitByArrow)
    {
        // Damage is Config.Arrow_Damage times HPMultiplier; the player-hit flag comes from this
        // enemy's last hit.
        enemyHitByArrow.TryApplyDamage(Config.Arrow_Damage * GameController.Instance.Dto.HPMultiplier,
            _lastHitWasPlayer);
    }
}
