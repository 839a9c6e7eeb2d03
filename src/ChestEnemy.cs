/*
 * An enemy that acts as a chest over a trapdoor hole. SetupChest attaches the visual object, its
 * Spine animation and its config, and draws it two sorting steps above the hole mask. The first
 * Smash raises the chest-open game event instead of taking damage. Once the chest is kept open, a
 * smash only plays a hit clip and then idles. OpenChest and CloseChest play the hole animation and
 * an appear or disappear clip, and slide the visual up or down over time.
 */
using Midelio;
using System.Collections;
using UnityEngine;

public class ChestEnemy : Enemy
{
    public string Key;

    protected GameObject _enemy;
    protected Spine.Unity.SkeletonAnimation _enemyAnim;
    protected TrapdoorSpawnPosition _hole;
    protected bool _opened;

    protected override void ConfigEnemy()
    {
        _hole = GetComponent<TrapdoorSpawnPosition>();
    }

    /// <summary>
    /// This empty override means the base Start logic never runs; the chest waits for SetupChest
    /// instead.
    /// </summary>
    protected override void Start()
    {
        
    }

    public void SetupChest(GameObject go, string key, EnemyConfig config)
    {
        Key = key;
        _enemy = go;
        Config = config;

        _enemyAnim = go.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        var r = go.GetComponentInChildren<MeshRenderer>();
        if(r != null)
        {
            r.sortingOrder = _hole.Mask.gameObject.GetComponent<SpriteRenderer>().sortingOrder + 2;
        }    

        go.GetComponent<AutoScale>().ApplyScale();
    }

    /// <summary>
    /// Returns true whether or not the chest is open.
    /// </summary>
    public override bool Smash(float damage, bool hitByPlayer)
    {
        if (_opened)
        {
            _enemyAnim.state.SetAnimation(0, "Hit", false);
            _enemyAnim.state.AddAnimation(0, "Idle", true, 0f);
        }
        else
        {
            GameEvents.EnemyChestOpen(this);
        }

        return true;
    }

    public void OpenChest()
    {
        ChestAnimation(true);
    }

    public void CloseChest(bool keepOpen)
    {
        // Passing keepOpen true makes the following ChestAnimation skip the hole and the slide and
        // just loop Idle.
        _opened = keepOpen;
        ChestAnimation(false);
    }

    private void ChestAnimation(bool opening)
    {
        if (!_opened)
        {
            _hole.HoleAnimation(opening);

            if (_enemyAnim != null)
            {
                if (opening)
                {
                    _enemyAnim.state.SetAnimation(0, "Appears", false);
                }
                else
                {
                    _enemyAnim.state.SetAnimation(0, "Disappear", false);
                }

                StartCoroutine(Move(opening, Config.WhackAppearTime));
            }
        }
        else
        {
            _enemyAnim.state.SetAnimation(0, "Idle", true);
        }
    }

    protected override IEnumerator Move(bool moveUp, float secs)
    {
        Vector3 newPosition;

        if (moveUp)
        {
            // The target is MovementInY plus one unit above the current local y, and z is taken
            // from the world position.
            newPosition = new Vector3(_enemy.transform.localPosition.x, _enemy.transform.localPosition.y + Config.MovementInY + 1, _enemy.transform.position.z);
        }
        else
        {
            newPosition = new Vector3(_enemy.transform.localPosition.x, _enemy.transform.localPosition.y - Config.MovementInY - 1, _enemy.transform.position.z);
        }

        float i = 0.0f;
        float rate = 1.0f / secs;

        while (i < 1)
        {
            i += Time.deltaTime * rate;
            // i grows by rate per second, so the chest reaches the target when i hits 1. For
            // example, secs 0.5 gives rate 2, so the slide takes about half a second at any frame
            // rate.
            _enemy.transform.localPosition = Vector3.Lerp(_enemy.transform.localPosition, newPosition, i);
            yield return new WaitForEndOfFrame();
        }
    }

}
