/*
 * Boss enemy that only takes hits while stunned by a blowfish explosion and moves through
 * health-based phases. ConfigEnemy(dto, prog) must run before any hit, since Smash reads the
 * progression. It applies the level multipliers, sets health, broadcasts phase 0 and starts
 * Undumb. Undumb keeps the stun for the current phase's DT seconds after each explosion. Smash
 * damages through the base class only while stunned and advances the phase when health drops under
 * that phase's scaled HP.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Tentacruel : Enemy
{
    private HitFxController _hitController;
    private bool _isDumb;

    #region Events
    public static System.Action OnBlowFishExploded;
    #endregion
    public static void BlowFishExploded()
    {
        if (OnBlowFishExploded != null) OnBlowFishExploded();
    }

    public static System.Action<int, float> OnPhaseAdvanced;
    private BoxCollider _hitCollider;

    #region  Enemy Methods
    public override void OnEnable()
    {
        base.OnEnable();

        _hitController = GetComponent<HitFxController>();
        _hitCollider = GetComponent<BoxCollider>();

        // The event is static, so one explosion stuns every enabled instance.
        OnBlowFishExploded += HandleBlowFishExplotion;
        _isDumb = false;
    }
    public override void OnDisable()
    {
        base.OnDisable();

        OnBlowFishExploded -= HandleBlowFishExplotion;
    }
    private void HandleBlowFishExplotion()
    {
        _isDumb = true;
        if (_anim != null) _anim.state.SetAnimation(0, "Defeated", true);
        _dumbTimer = Time.time;
    }

    TentacruelProgression _progression;
    int _phase = 0;
    float _dumbTimer = 0;
    /// <summary>
    /// While within DT seconds of _dumbTimer the boss stays stunned; afterwards the stun clears and
    /// Idle restarts only on the first frame after a stun. An explosion at 20 s with DT 5 keeps it
    /// stunned until 25 s.
    /// </summary>
    IEnumerator Undumb()
    {
        bool shouldResetAnim = false;
        while (_currentHealth > 0)
        {
            if (Time.time - _dumbTimer < _progression.Phases[_phase].DT)
            {
                _isDumb = true;
                shouldResetAnim = true;
            }
            else
            {
                _isDumb = false;

                if (shouldResetAnim)
                {
                    shouldResetAnim = false;

                    if (_anim != null) _anim.state.SetAnimation(0, "Idle", true);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        if (_isDumb)
        {
            base.Smash(damage, hitByPlayer);

            // Advances at most one phase per hit; phase HP 80 with HealthMultiplier 1.5 sets the
            // threshold at 120, so health 118 moves on.
            if (_phase < _progression.Phases.Length && _currentHealth < _progression.Phases[_phase].HP * Config.HealthMultiplier)
            {
                AdvancePhase();
            }
            _hitController.AnimateHitFX("head");
            _hitController.AnimateHitFX("eyes01");
        }
        // Returns whether the hit was applied, which is false whenever the boss is not stunned.
        return _isDumb;
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(IntroShakeFx());
    }
    /// <summary>
    /// Hides the skeleton and collider, shakes the screen for 2 s, flashes a white overlay under
    /// the game UI, and 0.1 s later reveals the boss and re-enables hammer and collider.
    /// </summary>
    IEnumerator IntroShakeFx()
    {
        // fx
        EnemyEvents.DisableHammer();
        _anim.gameObject.SetActive(false);
        _hitCollider.enabled = false;
        var duration = 2f;
        Midelio.ScreenShake.ShakeScreen(new Midelio.Shake(.25f, duration));
        yield return new WaitForSeconds(2f);
        var whiteOverlay = SAssetBundles.LoadUIElement("UI/gameplay", "WhiteOverlay");
        var wo = Instantiate(whiteOverlay, Midelio.Singleton<GameUI>.Instance.transform);
        yield return new WaitForSeconds(.1f);
        _anim.gameObject.SetActive(true);
        if (_anim != null) _anim.state.SetAnimation(0, "Idle", true);
        GameEvents.EnableHammer();
        _hitCollider.enabled = true;
        yield return null;
    }
    #endregion

    public void ConfigEnemy(BaseLevelDTO dto, TentacruelProgression prog)
    {
        // These writes go into the Config object held by EnemyController, so the multipliers stay
        // on that entry; health starts from MaxHealth, so the multiplier applies here.
        Config.HealthMultiplier = dto.HPMultiplier;
        Config.DamageMultiplier = dto.DMGMultiplier;

        _currentHealth = Config.MaxHealth;
        _damage = Config.CurrentDamage;

        _progression = prog;

        if (OnPhaseAdvanced != null)
        {
            TentacruelPhase props = _progression.Phases[0];
            OnPhaseAdvanced(props.MT, props.ST);
        }

        StartCoroutine(Undumb());
    }
    private void AdvancePhase()
    {
        _phase++;
        if (OnPhaseAdvanced != null && _phase < _progression.Phases.Length)
        {
            TentacruelPhase props = _progression.Phases[_phase];
            OnPhaseAdvanced(props.MT, props.ST);
        }
    }

    /// <summary>
    /// moveUp and secs are not used: it resets both hit slots and sinks 13 units at a rate of 1/3
    /// per second, about 3 seconds.
    /// </summary>
    protected override IEnumerator Move(bool moveUp, float secs)
    {
        yield return new WaitForEndOfFrame();

        _hitController.ResetSlot("head");
        _hitController.ResetSlot("eyes01");

        Vector3 newPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y - 13f), transform.position.z);

        float i = 0.0f;
        float rate = 1.0f / 3;
        while (i < 1f)
        {
            i += Time.deltaTime * rate;
            transform.localPosition = Vector3.Lerp(transform.localPosition, newPosition, i);
            yield return new WaitForEndOfFrame();
        }
    }
}
