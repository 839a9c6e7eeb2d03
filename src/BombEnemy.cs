/*
 * An enemy that explodes when killed. On death it plays its sound, the Explode animation and all
 * child particles, then waits 0.167 s. It then damages each Enemy found within Config.Bomb_Radius
 * of BombCenter and briefly tints their meshes. Finally it hides its skeleton and raises the hole
 * and kill events. When it appears, it rises an extra 1.8 units above the water, plays Appears,
 * then sinks back by the same amount.
 */
using System.Collections;
using System.Collections.Generic;
using Midelio;
using DarkTonic.MasterAudio;
using UnityEngine;

public class BombEnemy : Enemy
{
    [Header("BombEnemy Config")]
    public Transform BombCenter;
    /// <summary>
    /// All child ParticleSystems, gathered in Start and played together on death.
    /// </summary>
    ParticleSystem[] _explosionFxs;

    [Header("FX")]
    public Material FxMaterial;
    public Color HitColor;
    public Color NormalColor;
    public float HitFXDuration;

    private float _outOfWaterTimeOffset = 0f;
    /// <summary>
    /// Extra rise added to MovementInY when appearing and removed after Appears starts;
    /// _outOfWaterTimeOffset is the pause between the two.
    /// </summary>
    private float _outOfWaterOffset = 1.8f;

    protected override void Start()
    {
        base.Start();
        _explosionFxs = GetComponentsInChildren<ParticleSystem>();
    }

    public override void ConfigEnemy(SpawnPosition parent)
    {
        // The explosion hides this object, so it is re-enabled before base setup or a reconfigured
        // bomb would stay invisible.
        _anim.gameObject.SetActive(true);
        base.ConfigEnemy(parent);
    }

    protected override IEnumerator KillEnemyAfterDieAnimation()
    {
        yield return new WaitForEndOfFrame();

        if (MasterAudio.SoundGroupExists(DieSoundName))
        {
            MasterAudio.PlaySound(DieSoundName);
        }

        _anim.state.SetAnimation(0, "Explode", false);

        foreach (var fx in _explosionFxs)
        {
            fx.Play();
        }

        // This delay is the same 0.167 s that BombTest waits between Explode and hiding the
        // skeleton.
        yield return new WaitForSeconds(0.167f);
        var collidersInRadius = Physics.OverlapSphere(BombCenter.position, Config.Bomb_Radius);
        // The tint runs as its own coroutine over the same colliders, so damage is applied without
        // waiting for it.
        StartCoroutine(AnimateFX(collidersInRadius));
        foreach (Collider col in collidersInRadius)
        {
            Enemy enemyHitByBomb = col.GetComponent<Enemy>();
            if (enemyHitByBomb != null)
            {
                enemyHitByBomb.TryApplyDamage(Config.Bomb_Damage * GameController.Instance.Dto.HPMultiplier,
                    _lastHitWasPlayer);
            }
        }

        _anim.gameObject.SetActive(false);

        // Waits for the hole events, including the WhackHitDisappearTime pause, before raising
        // EnemyKilled.
        yield return StartCoroutine(DeathEvents());
        GameEvents.EnemyKilled(this, _lastHitWasPlayer);
    }

    /// <summary>
    /// Marks the hole as vacated, waits WhackHitDisappearTime, then frees SpawnPos.
    /// </summary>
    IEnumerator DeathEvents()
    {
        GameEvents.EnemySpawnPosition(false, _currentHoleId);
        yield return new WaitForSeconds(Config.WhackHitDisappearTime);
        GameEvents.PositionFreed(SpawnPos);
    }

    /// <summary>
    /// Gives each hit mesh, other than this bomb's own collider, a new copy of FxMaterial with the
    /// mesh's current main texture and HitColor. After HitFXDuration the copies switch to
    /// NormalColor but stay assigned.
    /// </summary>
    IEnumerator AnimateFX(Collider[] enemies)
    {
        var col = GetComponent<Collider>();
        List<Material> mats = new List<Material>();
        foreach (Collider enemy in enemies)
        {
            MeshRenderer meshRenderer = enemy.GetComponentInChildren<MeshRenderer>();
            if (enemy != col && meshRenderer != null)
            {
                Material mat = new Material(FxMaterial);
                mats.Add(mat);
                mat.SetTexture("_MainTex", meshRenderer.material.mainTexture);
                mat.SetColor("_AddColor", HitColor);
                meshRenderer.sharedMaterial = mat;
            }
        }

        yield return new WaitForSeconds(HitFXDuration);

        foreach (Material mat in mats)
        {
            mat.SetColor("_AddColor", NormalColor);
        }
    }

    /// <summary>
    /// Draws the blast radius in the editor when the bomb is selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(BombCenter.position, Config.Bomb_Radius);
    }

    /// <summary>
    /// Resets the timestamp and sets the state to APPEARING. Move runs only if the object is
    /// active, but StayForSeconds starts after the given seconds either way.
    /// </summary>
    public override IEnumerator AppearOverSeconds(float seconds)
    {
        GameEvents.EnemySpawnPosition(true, _currentHoleId);
        TimeStamp = 0f;
        TimeForTimestamp = Time.time;
        // An infinite TrackEnd keeps the pose from being cleared when it finishes.
        _anim.state.SetAnimation(0, "LittleBlowfish", false).TrackEnd = float.PositiveInfinity;
        State = EnemyState.APPEARING;

        if (gameObject.activeSelf)
        {
            StartCoroutine(Move(true, seconds));
        }

        yield return new WaitForSeconds(seconds);
        StartCoroutine(StayForSeconds());
    }

    /// <summary>
    /// Moves up by MovementInY plus _outOfWaterOffset, or down by MovementInY. x and y are local,
    /// while z is read from the world position.
    /// </summary>
    protected override IEnumerator Move(bool moveUp, float secs)
    {
        Vector3 newPosition;
        if (moveUp)
        {
            var pos = transform.localPosition;
            newPosition =
                new Vector3(pos.x, transform.localPosition.y + Config.MovementInY + _outOfWaterOffset,
                    transform.position.z);
        }
        else
        {
            GameEvents.EnemySpawnPosition(false, _currentHoleId);
            var pos = transform.localPosition;
            newPosition =
                new Vector3(pos.x, transform.localPosition.y - Config.MovementInY, transform.position.z);
        }

        var i = 0.0f;
        var rate = 1.0f / secs;
        // Lerps from the current position with a growing factor, so the motion eases out. For
        // example, secs = 0.5 gives rate 2 and about half a second of frames. Lerp clamps once i
        // passes 1, so the last step lands exactly on target.
        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            transform.localPosition = Vector3.Lerp(transform.localPosition, newPosition, i);
            yield return new WaitForEndOfFrame();
        }

        // Appears plays after a move in either direction.
        var track = _anim.state.SetAnimation(0, "Appears", false);
        track.TimeScale = 1f;
        track.TrackEnd = float.PositiveInfinity;
        yield return new WaitForSeconds(_outOfWaterTimeOffset);
        // Only when appearing, the bomb sinks back by _outOfWaterOffset at the same rate, ending
        // MovementInY above where it started.
        if (moveUp)
        {
            i = 0.0f;
            while (i < 1.0f)
            {
                i += Time.deltaTime * rate;
                transform.localPosition =
                    Vector3.Lerp(transform.localPosition, newPosition - new Vector3(0, _outOfWaterOffset, 0), i);
                yield return new WaitForEndOfFrame();
            }
        }

        // Only a downward move frees the spawn position.
        if (!moveUp)
        {
            GameEvents.PositionFreed(SpawnPos);
        }
    }
}
