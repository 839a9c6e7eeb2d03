/*
 * A tentacle enemy that carries a blowfish skeleton. When its Attack animation fires the "Attack"
 * event, it damages the player, shakes the screen and reports its screen quadrant for splats.
 * Smashing it plays hit animations on both skeletons, and at zero health the blowfish explodes.
 * ConfigEnemy faces it by side, resets the blowfish and reads the player's health, which sets the
 * attack damage.
 */
using UnityEngine;
using System;
using Spine.Unity;
using Midelio;

public class Tentacle : Enemy
{
    public SkeletonAnimation BlowFish;
    float _playerCurrentLife;
    float _playerThirdOfLife;
    public float MinBlowFishRotation = -110f;
    public float MaxBlowFishRotation = -75f;
    protected override void Start()
    {
        base.Start();
        BlowFish.state.End += HandleAnimEnded;
        _anim.state.Event += HandleEvent;
    }

    protected override void Destroy()
    {
        // Removes the handlers added in Start.
        base.Destroy();
        BlowFish.state.End -= HandleAnimEnded;
        _anim.state.Event -= HandleEvent;
    }

    void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "Attack")
        {
            // Only an active tentacle hides its blowfish and starts moving out; the damage below
            // applies either way.
            if (gameObject.activeSelf)
            {
                BlowFish.gameObject.SetActive(false);
                StartCoroutine(MoveAndDestroyAfterSeconds());
            }

            // 1.1 thirds of the health read in ConfigEnemy, so three attacks exceed that health.
            GameEvents.TookDamage(_playerThirdOfLife * 1.1f);
            ScreenShake.ShakeScreen(new Shake(0.25f, 0.3f));
            BlowFishSplatController.TentacleAttacked(GetQuadrant());
        }
    }

    /// <summary>
    /// Returns 1 for top-right, 2 for top-left, 3 for bottom-left and 4 for bottom-right. Points
    /// lying on either axis also return 1.
    /// </summary>
    int GetQuadrant()
    {
        if (transform.position.x < 0 && transform.position.y < 0)
        {
            return 3;
        }
        else if (transform.position.x < 0 && transform.position.y > 0)
        {
            return 2;
        }
        else if (transform.position.x > 0 && transform.position.y < 0)
        {
            return 4;
        }
        return 1;
    }

    public override void ConfigEnemy(SpawnPosition parent)
    {
        base.ConfigEnemy(parent);
        // Tentacles on the left half are turned 180 degrees about the y axis to face inward.
        if (transform.position.x<0 )
        {
            transform.localEulerAngles = Vector3.up * 180;
        }
        else
        {
            transform.localEulerAngles = Vector3.zero;
        }

        _playerCurrentLife = SPlayfab.GetPlayerHealth();
        _playerThirdOfLife =_playerCurrentLife/3;

        BlowFish.skeleton.SetToSetupPose();
        BlowFish.transform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(MinBlowFishRotation,MaxBlowFishRotation);
        // The blowfish's animation state is cleared when it is disabled, so each reuse starts
        // fresh.
        BlowFish.clearStateOnDisable = true;
        BlowFish.state.SetAnimation(0, "Idle", true);
        BlowFish.gameObject.SetActive(true);
        // A damage multiplier of zero leaves the Attack event as the source of player damage.
        Config.DamageMultiplier = 0;
        transform.localScale = Vector3.one * 0.8f;
    }

    /// <summary>
    /// The empty override keeps the base class's animation-start handling from running.
    /// </summary>
    protected override void HandleAnimStarted(Spine.TrackEntry trackEntry)
    {
    }

    /// <summary>
    /// Subscribed to the blowfish's End event in Start, so this hides the blowfish once Explode
    /// finishes.
    /// </summary>
    protected override void HandleAnimEnded(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == "Explode")
        {
            BlowFish.gameObject.SetActive(false);
        }
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        // Hits during the attack-and-disappear sequence are ignored and report false.
        if (State == EnemyState.DISAPPEARING)
            return false;

        var hit = base.Smash(damage, hitByPlayer);

        _anim.state.SetAnimation(0, "Hit", false).TrackEnd = float.PositiveInfinity;
        if (BlowFish != null)
        {
            BlowFish.state.SetAnimation(0, "Hit", false);
            BlowFish.state.AddAnimation(0, "Idle", true, 0);
        }

        // At zero health the blowfish explodes; HandleAnimEnded hides it when that animation
        // finishes.
        if (_currentHealth <= 0)
        {
            BlowFish.state.SetAnimation(0, "Explode", false);
            Tentacruel.BlowFishExploded();
        }

        return hit;
    }

    public override void DisappearOverSeconds()
    {
        if (_anim != null)
        {
            _anim.state.SetAnimation(0, "Attack", false);
            _anim.state.AddAnimation(0, "Disappear", false, 0);
        }
        State = EnemyState.DISAPPEARING;
    }
}
