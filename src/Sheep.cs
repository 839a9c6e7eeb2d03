/*
 * A sheep that is either hit or captured. Smash always deals its full health as damage, and the
 * resulting death raises SheepHit. A completed hold, or TryCapture draining its health, plays
 * Rescue instead. That animation's Desintegrate event runs a shader fade, then raises
 * SheepCaptured and frees the spawn position. _wasCatpured and _gotAway stop a capture after an
 * escape, and block smashing and freezing after a capture.
 */
using System.Collections;
using UnityEngine;

public class Sheep : HoldEnemy
{
    public _2dxFX_DesintegrationFX Desintegrate;
    public Material SheepMat;
    public Shader DesintegrationShader;
    public Shader SpineShader;
    public float DesintegrationDuration = 0.3f;

    private bool _wasCatpured;
    private bool _gotAway;

    /// <summary>
    /// Prevents starting the kill coroutine twice when damage arrives after health is gone.
    /// </summary>
    private Coroutine _killEnemyAfterDieAnimationCo;

    public override void ConfigEnemy(SpawnPosition parent)
    {
        base.ConfigEnemy(parent);

        _gotAway = false;
        _wasCatpured = false;
    }

    public override void ApplyDamage(float damage, bool hitByPlayer)
    {
        _lastHitWasPlayer = hitByPlayer;

        // The blow that takes health to 0 or below (e.g. 1 health, 1 damage) shows the losing
        // floating text with Config.Points and starts the death sequence.
        if (_currentHealth > 0)
        {
            _currentHealth -= damage;
            _lastHitWasPlayer = hitByPlayer;

            UpdateUI();

            if (_currentHealth <= 0)
            {
                var pool = Midelio.ObjectPool.Instance;

                var vFloatingText = pool.GetObjectForType("ui/gameplay", "FloatingTextLose");
                vFloatingText.transform.position = transform.position + new Vector3(0, 1.5f, 0);
                vFloatingText.GetComponent<VFloatingText>().ConfigVFloatingText(Config.Points, pool, true);
                TimeStamp = Time.time - TimeForTimestamp;
                // Clears any running coroutines so only the death sequence continues.
                StopAllCoroutines();
                if (gameObject.activeSelf)
                {
                    _killEnemyAfterDieAnimationCo = StartCoroutine(KillEnemyAfterDieAnimation());
                }
            }
            else
            {
                HitAnimation();
            }
        }
        else if (_killEnemyAfterDieAnimationCo == null)
        {
            _killEnemyAfterDieAnimationCo = StartCoroutine(KillEnemyAfterDieAnimation());
        }
    }

    protected override void HandleHoldCompeted()
    {
        // Runs once, and never after the sheep got away.
        if (!_wasCatpured && !_gotAway)
        {
            _wasCatpured = true;
            // Reports the hole as free as soon as the capture begins.
            GameEvents.EnemySpawnPosition(false, _currentHoleId);

            if (_anim != null)
            {
                var entry = _anim.state.SetAnimation(0, "Rescue", false);
                // Disintegration waits for the animation's Desintegrate event rather than for the
                // animation's end.
                entry.Event += StartDesintegration;
            }

            // The vibration preference counts as on when it is unset.
            if (PlayerPrefs.GetInt("Vibration", 1) == 1)
            {
                Handheld.Vibrate();
            }
        }
    }

    private void StartDesintegration(Spine.TrackEntry entry, Spine.Event e)
    {
        if (e.Data.Name == "Desintegrate")
        {
            // Unity's .material gives this renderer its own material instance, so the shader swap
            // affects only this sheep.
            var material = GetComponentInChildren<Renderer>().material;
            material.shader = DesintegrationShader;

            StartCoroutine(DesintegrateSheep(material));
        }
    }

    private IEnumerator DesintegrateSheep(Material mat)
    {
        float currentLerpTime = 0f;
        float perc = 0f;
        float timeToLerp = DesintegrationDuration;

        // Loops while perc <= 1, so the last frame sets Desintegration to 1; 0.3 s at 60 fps takes
        // about 18 frames.
        while (perc <= 1)
        {
            currentLerpTime += Time.deltaTime;
            perc = currentLerpTime / timeToLerp;
            Desintegrate.Desintegration = Mathf.Lerp(0f, 1f, perc);
            yield return new WaitForEndOfFrame();
        }

        // The shader is restored before the capture and position events fire.
        mat.shader = SpineShader;
        EnemyEvents.SheepCaptured(this, _lastHitWasPlayer);
        GameEvents.PositionFreed(SpawnPos);
    }

    public override void Freeze(float seconds, bool canFreezeSheep, bool canIgnoreDefense)
    {
        // A freeze needs canFreezeSheep and an uncaptured sheep.
        if (!_wasCatpured)
            if (canFreezeSheep)
                base.Freeze(seconds, canFreezeSheep, canIgnoreDefense);
    }

    protected override void HandleEnemySurvival()
    {
        base.HandleEnemySurvival();
        _gotAway = true;
        EnemyEvents.SheepGotAway(this);

        if (_anim != null)
        {
            _anim.state.SetAnimation(0, "Disappear", false);
        }
    }

    protected override void HandleEnemyDeath()
    {
        base.HandleEnemyDeath();

        if (!_wasCatpured)
        {
            EnemyEvents.SheepHit(this, _lastHitWasPlayer);
        }
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        if (_wasCatpured)
        {
            return false;
        }

        // Ignores the incoming damage and passes the full MaxHealth instead.
        return base.Smash(Config.MaxHealth, hitByPlayer);
    }

    public virtual void TryCapture(float damage)
    {
        if (!_wasCatpured)
        {
            // Capture drains the same health as damage, but reaching 0 here counts as a capture,
            // not a death.
            _currentHealth -= damage;

            if (_currentHealth <= 0)
            {
                HandleHoldCompeted();
            }
        }
    }
}
