/*
 * A spawner enemy that surfaces at a random grid point, swims between random targets for a random
 * time, then dives and damages the player, repeating until its health reaches zero. ConfigEnemy
 * takes stats from the level DTO and a phase from the progression, then starts SwimAndHide, which
 * runs a shake intro first for bosses. Swimming plays matching animations on the creature and on a
 * separate water skeleton and sorts both by height. Children it spawns are configured one phase
 * further along.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TentacruelPhase
{
    public int HP;
    public float ST; //swimming time
    public int MT; //move time 
    public float DT; //damage 
}

[System.Serializable]
public class TentacruelProgression : BossLevelDTO
{
    public TentacruelPhase[] Phases;
}

public class SwimmingEnemy : SpawnerEnemy
{
    public Spine.Unity.SkeletonAnimation WaterAnimation;
    [Header("Swimming Enemy")]
    public bool IsBoss;

    TentacoolProgression _progression;
    int _phaseIndex;
    TentacoolPhase _phase;
    BoxCollider _hitCollider;
    Vector3 _swimmingTarget;
    BaseLevelDTO _dto;
    bool _targetReached;
    /// <summary>
    /// The looping move animation last queued by SetSwimmingAnim, resumed after a hit.
    /// </summary>
    Spine.Animation _currentSwimmingAnimation;
    MeshRenderer _animMesh;
    MeshRenderer _waterMesh;

    protected override void Start()
    {
        base.Start();
        // Every animation start goes through PunchAnimationStarted.
        _anim.state.Start += PunchAnimationStarted;
    }

    /// <summary>
    /// Poses the skeleton at time 0 of the animation that just started, so the first drawn frame
    /// already shows the new pose.
    /// </summary>
    void PunchAnimationStarted(Spine.TrackEntry trackEntry)
    {
        Spine.Skeleton s = this._anim.skeleton;
        s.PoseWithAnimation(trackEntry.Animation.Name, 0, true);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Fetched here so the collider is available when ConfigEnemy starts SwimAndHide.
        _hitCollider = GetComponent<BoxCollider>();
    }

    /// <summary>
    /// Disables the hammer, hides the creature and collider for a 2 s shake, flashes a white
    /// overlay, then re-enables the hammer and collider.
    /// </summary>
    IEnumerator IntroShakeFx()
    {
        EnemyEvents.DisableHammer();
        _anim.gameObject.SetActive(false);
        _hitCollider.enabled = false;
        float duration = 2;
        Midelio.ScreenShake.ShakeScreen(new Midelio.Shake(0.25f,duration));
        yield return new WaitForSeconds(2f);
        var whiteOverlay = SAssetBundles.LoadUIElement("UI/gameplay", "WhiteOverlay");
        var wo = Instantiate(whiteOverlay, GameUI.Instance.transform);
        yield return new WaitForSeconds(0.1f);

        GameEvents.EnableHammer();
        _hitCollider.enabled = true;

        yield return null;
    }

    /// <summary>
    /// The multipliers are set before MaxHealth and CurrentDamage are read. phase must be a valid
    /// index into prog.Phases.
    /// </summary>
    public void ConfigEnemy(BaseLevelDTO dto, TentacoolProgression prog, int phase)
    {
        _dto = dto;
        _progression = prog;
        _phaseIndex = phase;
        Config.HealthMultiplier = dto.HPMultiplier;
        Config.DamageMultiplier = dto.DMGMultiplier;
        _currentHealth = Config.MaxHealth;
        _damage = Config.CurrentDamage;
        _phase = prog.Phases[phase];
        _animMesh = _anim.GetComponent<MeshRenderer>();
        _waterMesh = WaterAnimation.GetComponent<MeshRenderer>();
        StartCoroutine(SwimAndHide());

    }

    protected IEnumerator SwimAndHide()
    {
        _anim.gameObject.SetActive(false);
        _hitCollider.enabled = false;
        if (IsBoss == true)
        {
            yield return IntroShakeFx();
        }
        // Health is checked only between full swim-and-hide cycles, so a cycle in progress
        // finishes its hide step.
        while (_currentHealth > 0)
        {
            yield return RandomSwim();
            yield return Hide();
        }
    }


    protected IEnumerator RandomSwim()
    {
        // Moves to a fresh random point while still hidden, so the Appears animation plays there.
        transform.position = GetNextTarget();
        _anim.gameObject.SetActive(true);
        _hitCollider.enabled = true;
        var entry = _anim.state.SetAnimation(0, "Appears", false);
        // Skips the first 0.05 s of Appears.
        entry.AnimationStart = 0.05f;
        entry.TrackEnd = float.PositiveInfinity;
        _anim.state.AddAnimation(0, "Idle", true, 0);
        // GetCurrent returns the Appears entry just set, so this waits out its full length before
        // swimming.
        float animTime = _anim.state.GetCurrent(0).Animation.Duration;
        yield return new WaitForSeconds(animTime);
        WaterAnimation.gameObject.SetActive(true);
        _swimmingTarget = GetNextTarget();
        SetSwimmingAnim();
        Vector3 direction = (_swimmingTarget - transform.position).normalized;
        var st = UnityEngine.Random.Range(_phase.MiST * 100, _phase.MaST * 100) / 100;
        float swimmingTime = 0;
        while (_currentHealth > 0 && swimmingTime < st)
        {
            // Once within 0.1 units of the target, it picks a new target, animation and heading.
            if (Vector3.Distance(_swimmingTarget, transform.position) < 0.1f)
            {
                _swimmingTarget = GetNextTarget();
                SetSwimmingAnim();
                direction = (_swimmingTarget - transform.position).normalized;
            }
            // Moves _phase.SS units per second along the fixed heading.
            transform.position += direction * _phase.SS * Time.deltaTime;
            swimmingTime += Time.deltaTime;
            // Lower positions draw in front, and the water draws one step above the creature: y =
            // -2 gives 2200 and 2201, while y = 3 gives 1700 and 1701.
            _animMesh.sortingOrder = (int)(-transform.position.y * 100 + 2000);
            _waterMesh.sortingOrder = (int)(-transform.position.y * 100 + 2001);
            yield return new WaitForEndOfFrame();
        }
        WaterAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// The integer Range excludes its maximum, so targets are whole-number points with x from -4 to
    /// 4 and y from -6 to 4.
    /// </summary>
    protected Vector3 GetNextTarget()
    {
        var x = UnityEngine.Random.Range(-4, 5);
        var y = UnityEngine.Random.Range(-6, 5);
        return new Vector3(x, y, 0);
    }

    /// <summary>
    /// A mostly horizontal offset picks the Right animations, and ties or vertical offsets pick Up
    /// and Down. A target to the left mirrors the object through a negative x scale.
    /// </summary>
    private void SetSwimmingAnim()
    {
        var offset = (_swimmingTarget - transform.position);
        if (Math.Abs(offset.x) > Math.Abs(offset.y))
        {
            _anim.state.SetAnimation(0, "Move Right", false).AnimationStart = 0.05f;
            WaterAnimation.state.SetAnimation(0, "Move Right", false).AnimationStart = 0.05f;
            var entry = _anim.state.AddAnimation(0, "Moving Right", true, 0);
            _currentSwimmingAnimation = entry.Animation;
            WaterAnimation.state.AddAnimation(0, "Moving Right", true, 0);
        }
        else
        {
            _anim.state.SetAnimation(0, "Move Up and Down", false).AnimationStart = 0.05f;
            WaterAnimation.state.SetAnimation(0, "Move Up and Down", false).AnimationStart = 0.05f;
            var entry = _anim.state.AddAnimation(0, "Moving Up and Down", true, 0);
            _currentSwimmingAnimation = entry.Animation;
            WaterAnimation.state.AddAnimation(0, "Moving Up and Down", true, 0);
        }

        if (offset.x < 0)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    protected IEnumerator Hide()
    {

        // Skips the first 0.05 s of Disappear.
        var entry = _anim.state.SetAnimation(0, "Disappear", false);
        entry.AnimationStart = 0.05f;
        entry.TrackEnd = float.PositiveInfinity;
        float animTime = _anim.state.GetCurrent(0).Animation.Duration;
        yield return new WaitForSeconds(animTime);
        _hitCollider.enabled = false;
        _anim.gameObject.SetActive(false);
        // The player takes damage each time the creature dives, after the Disappear animation.
        GameEvents.TookDamage(Config.CurrentDamage);
        // The wait already spent on Disappear is taken out of the random hide time.
        float ht = UnityEngine.Random.Range(_phase.MiHT * 100, _phase.MaHT * 100) / 100;
        yield return new WaitForSeconds(ht - animTime);
    }

    /// <summary>
    /// Replaces the base movement with a single frame wait, because RandomSwim does the moving.
    /// </summary>
    protected override IEnumerator Move(bool moveUp, float secs)
    {
        yield return new WaitForEndOfFrame();
    }

    protected override void HitAnimation()
    {
        if (_anim != null)
        {
            _anim.state.SetAnimation(0, "Hit", false);
            // Returns to the swimming loop that was playing before the hit.
            _anim.state.AddAnimation(0, _currentSwimmingAnimation, true, 0);
        }
    }

    protected override void SpawnChilds()
    {
        var childs = new List<Enemy>();

        for (var i = 0; i < Config.Hold_AmountOfSiblingsToSpawn; i++)
        {
            var child = _pool.GetObjectForType(Config.SiblingToSpawn, false);
            ConfigChild(childs, child, i);
        }
    }

    protected override void ConfigChild(List<Enemy> childs, GameObject child, int i)
    {
        var childEnemy = child.GetComponent<SwimmingEnemy>();
        // Children get the next phase, capped at the last one: with 3 phases, index 2 stays at 2.
        childEnemy.ConfigEnemy(_dto, _progression, Mathf.Min(_phaseIndex + 1, _progression.Phases.Length - 1));
    }

}
