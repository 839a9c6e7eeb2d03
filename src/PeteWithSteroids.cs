/*
 * Runs a boss that fights in stages. It idles with its head open to hits, then picks a random fist
 * and winds up a punch. If that fist takes enough hits during the wind-up, the punch is cancelled;
 * otherwise the punch lands, damages the player and may put a glass crack on screen. Start sets up
 * life totals, animation callbacks and the intro, and the intro ends by starting Fight, the loop
 * that moves between idle, pre-punch and punch. Smash feeds hits into that loop through shared
 * counters, and the Spine End callback PunchAnimationEnded closes each punch.
 */
using System.Collections;
using Midelio;
using Spine.Unity;
using UnityEngine;
using System;
using Spine;
using System.Collections.Generic;

public class PeteWithSteroids : Enemy
{
    /// <summary>
    /// Its center is moved to the Head, Left or Right position so hits register on whichever part
    /// is the current target; it is disabled during the intro.
    /// </summary>
    public BoxCollider HitCollider;

    [Serializable]
    public class PeteStages : BossLevelDTO
    {
        public PeteStage[] Stages;

    }

    [Serializable]
    public class PeteStage
    {
        public string StageName;
        public float IdleTime;
        public float PrepunchTime;
        public int NumberOfHitsToPreventPunch;
        public int NumberOfHitsToBeatStage;
    }

    public PeteStage[] Stages;

    private HitFxController _hitFxController;
    /// <summary>
    /// IDLE lets head hits count, PREPUNCH lets glove hits count, PUNCHING lasts from punch start
    /// until PunchAnimationEnded, and DEAD makes Smash count nothing.
    /// </summary>
    private PeteState _state;
    private bool isDead = false;
    private bool gameEnded = false;
    /// <summary>
    /// Index into Stages. It is advanced by Smash; reaching Stages.Length defeats the boss and
    /// stops the coroutines that read Stages[_stage].
    /// </summary>
    private int _stage;
    /// <summary>
    /// Glove damage in the current wind-up, reset by PrePunchForSeconds each time it starts.
    /// </summary>
    private int _numberOfHitsOnGlove;
    /// <summary>
    /// Head damage in the current stage; any surplus over the stage's target carries into the next
    /// stage.
    /// </summary>
    private int _numberOfHits;
    /// <summary>
    /// Head damage over all stages, reported against amountLife as remaining life.
    /// </summary>
    private int _totalDamage;

    private PunchSide _punchSide;

    /// <summary>
    /// Sum of NumberOfHitsToBeatStage over all stages, computed in Start; stages of 5, 8 and 10
    /// give 23.
    /// </summary>
    private float amountLife = 0;

    GameObject _glassCrack;
    bool _enableCracks = false;
    float _playerCurrentLife;
    /// <summary>
    /// A third of the player's health read in Start; each landed punch deals 1.1 times this.
    /// </summary>
    float _playerThirdOfLife;
    /// <summary>
    /// Health level at or below which ShowCrack places a crack; it starts at two thirds of health
    /// and drops by a third each time it is passed.
    /// </summary>
    float _playerLifeToShowCrack;
    /// <summary>
    /// Minimum distance between crack positions that CracksDistanceRight accepts.
    /// </summary>
    float _cracksOffset = 6;
    BaseLevelDTO _baseLevelDTO;

    public override void OnEnable()
    {
        base.OnEnable();
        // GameEnded stops the fight loop when the game finishes for any reason.
        GameEvents.OnGameEndedWithResult += GameEnded;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        GameEvents.OnGameEndedWithResult -= GameEnded;
    }

    public Transform Left;
    public Transform Right;
    public Transform Head;

    /// <summary>
    /// Positions of every crack placed so far, checked by CracksDistanceRight.
    /// </summary>
    List<Vector3> _hitPositions = new List<Vector3>();

    enum PeteState
    {
        IDLE,
        PREPUNCH,
        PUNCH,
        PUNCHING,
        DEAD
    }

    enum PunchSide
    {
        NONE,
        LEFT,
        RIGHT
    }

    public override void ConfigEnemy(SpawnPosition parent)
    {
        
    }

    /// <summary>
    /// Replaces Stages with the parsed JSON. It must run before Start, because Start totals
    /// amountLife from Stages.
    /// </summary>
    public void ConfigPete(string data, BaseLevelDTO baseLevelDTO)
    {
        var peteStages = JsonUtility.FromJson<PeteStages>(data);

        Stages = peteStages.Stages;
        _baseLevelDTO = baseLevelDTO;
    }

    public override bool Hold(float holdDamage, bool hitByPlayer)
    {
        return false;
    }

    protected override IEnumerator KillEnemyAfterDieAnimation()
    {
        yield return null;
    }

    public override void Release()
    {
    }

    protected override IEnumerator MoveAndDestroyAfterSeconds()
    {
        yield return null;
    }

    /// <summary>
    /// Called by name through Invoke two seconds after defeat, so the Defeated animation has time
    /// to play.
    /// </summary>
    private void EndGame()
    {
        GameEvents.EnemyKilled(this, true);
    }

    /// <summary>
    /// Always returns true. Hits only count in IDLE (head) or PREPUNCH (glove); in PUNCHING or DEAD
    /// nothing changes.
    /// </summary>
    public override bool Smash(float damage, bool hitByPlayer)
    {
        if (_state == PeteState.IDLE)
        {
            // Play hit animation on head
            _hitFxController.AnimateHitFX("head_01");
            _anim.state.SetAnimation(0, "Hit", false).TrackEnd = float.PositiveInfinity;
            _anim.state.AddAnimation(0, "Idle", true, 0);

            // The int cast drops fractions, so damage of 1.7 counts as 1.
            _numberOfHits += (int) damage;
            _totalDamage += (int) damage;

            EnemyEvents.EnemyHit(new EnemyStatusDTO(this, true, (amountLife - _totalDamage), amountLife
                , true));

            // Example: with a target of 5, going from 4 to 6 hits leaves 1 hit counted toward the
            // next stage.
            if (_numberOfHits >= Stages[_stage].NumberOfHitsToBeatStage)
            {
                _numberOfHits -= Stages[_stage].NumberOfHitsToBeatStage;
                _stage++;

                // Beating the last stage sets gameEnded so Fight's loop condition fails, and DEAD
                // so later hits count nothing. StopAllCoroutines does not cancel Invoke, so
                // EndGame still fires.
                if (_stage >= Stages.Length)
                {
                    // Enemy destroyed Stop coroutines
                    _anim.state.SetAnimation(0, "Defeated", false).TrackEnd = float.PositiveInfinity;
                    gameEnded = true;
                    Invoke("EndGame", 2f);
                    _state = PeteState.DEAD;
                    StopAllCoroutines();
                }
            }
        } else if (_state == PeteState.PREPUNCH)
        {
            // Glove hits are counted whichever side is raised; only the animation and hit effect
            // depend on _punchSide.
            _numberOfHitsOnGlove += (int) damage;

            if (_punchSide == PunchSide.LEFT)
            {
                _anim.state.SetAnimation(0, "Left Prepare Hit", false).TrackEnd = float.PositiveInfinity;
                _anim.state.AddAnimation(0, "Left Prepare Idle", true, 0);
                _hitFxController.AnimateHitFX("left_fist");
            }
            else if (_punchSide == PunchSide.RIGHT)
            {
                _anim.state.SetAnimation(0, "Right Prepare Hit", false).TrackEnd = float.PositiveInfinity;
                _anim.state.AddAnimation(0, "Right Prepare Idle", true, 0);
                _hitFxController.AnimateHitFX("right_fist");
            }
        }

        return true;
    }

    public override IEnumerator StayForSeconds()
    {
        yield return null;
    }

    protected override void Start()
    {
        // Does not call base.Start; everything this boss needs is set up here.
        GameEvents.GameStarted(_baseLevelDTO);

        //Calculate max amount of damage
        foreach (var item in Stages)
        {
            amountLife += item.NumberOfHitsToBeatStage;
        }

        _state = PeteState.IDLE;
        _playerCurrentLife = SPlayfab.GetPlayerHealth();
        // Example: health 90 gives a third of 30 and a first crack threshold of 60.
        _playerThirdOfLife = _playerCurrentLife / 3;
        _playerLifeToShowCrack = _playerCurrentLife - _playerThirdOfLife;

        _hitFxController = this.GetComponent<HitFxController>();
        _anim = GetComponentInChildren<SkeletonAnimation>();

        _anim.state.SetAnimation(0, "Intro", true).TrackEnd = float.PositiveInfinity;
        Skeleton s = _anim.skeleton;
        // Every animation start resets the skeleton to its setup pose, so bones keyed by the
        // previous animation do not carry over.
        _anim.state.Start += (TrackEntry) =>
        {
            s.SetToSetupPose();
        };
        // End fires for every finished entry; PunchAnimationEnded filters for the punch
        // animations.
        _anim.state.End += PunchAnimationEnded;
        _glassCrack = SAssetBundles.LoadUIElement("bosses", "GlassCrack");
        _enableCracks = false;

        HitCollider.center = Head.position;
        StartCoroutine(IdleForSeconds(4f));
        StartCoroutine(IntroShakeFx());
    }

    /// <summary>
    /// Disables the hammer and collider for a 2 s shake, flashes a white overlay, and 0.1 s later
    /// returns to Idle, re-enables input and starts Fight.
    /// </summary>
    IEnumerator IntroShakeFx()
    {
        EnemyEvents.DisableHammer();
        HitCollider.enabled = false;
        float duration = 2;
        ScreenShake.ShakeScreen(new Shake(0.25f,duration));
        yield return new WaitForSeconds(2f);
        var whiteOverlay = SAssetBundles.LoadUIElement("UI/gameplay", "WhiteOverlay");
        var wo = Instantiate(whiteOverlay, GameUI.Instance.transform);
        yield return new WaitForSeconds(0.1f);
        _anim.state.SetAnimation(0, "Idle", true).TrackEnd = float.PositiveInfinity;

        GameEvents.EnableHammer();
        HitCollider.enabled = true;
        StartCoroutine(Fight());

        yield return null;
    }

    /// <summary>
    /// Closes a punch. Damage is 1.1 thirds of starting health, so with health 90 each punch deals
    /// 33 and three punches deal 99.
    /// </summary>
    void PunchAnimationEnded(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == "Left Punch" || trackEntry.Animation.Name == "Right Punch")
        {
            // Vibration is on unless the "Vibration" preference is stored as something other than
            // 1.
            if (PlayerPrefs.GetInt("Vibration", 1) == 1)
                Handheld.Vibrate();

            GameEvents.TookDamage(_playerThirdOfLife * 1.1f);
            _state = PeteState.IDLE;
            HitCollider.center = Head.position;
        }
    }

    /// <summary>
    /// Either result sets gameEnded, so Fight will not loop again. A win leaves the boss DEAD; a
    /// loss leaves it IDLE.
    /// </summary>
    void GameEnded(bool playerWon)
    {
        StopAllCoroutines();
        gameEnded = true;
        if (playerWon)
        {
            _state = PeteState.DEAD;
        }
        else if (!playerWon)
        {
            _state = PeteState.IDLE;
        }
    }
    
    /// <summary>
    /// Each pass in IDLE waits IdleTime, raises a random fist, moves the collider to it and waits
    /// out PrePunchForSeconds. That leaves the state IDLE (punch blocked) or PUNCHING, and in
    /// PUNCHING the loop only waits a frame per pass until PunchAnimationEnded restores IDLE.
    /// </summary>
    IEnumerator Fight()
    {
        while (!isDead && !gameEnded)
        {
            if (_state == PeteState.IDLE)
            {
                yield return StartCoroutine(IdleForSeconds(Stages[_stage].IdleTime));

                // The integer Range excludes its maximum, so the result is 0 or 1 with equal odds.
                _punchSide = UnityEngine.Random.Range(0, 2) == 0 ? PunchSide.LEFT : PunchSide.RIGHT;
                
                Debug.LogFormat("<color=white>Random Result: {0}</color>", _punchSide.ToString());

                if (_punchSide == PunchSide.LEFT)
                {
                    HitCollider.center = Left.position;
                    _anim.state.SetAnimation(0, "Left Prepare", false).TrackEnd = float.PositiveInfinity;
                    _anim.state.AddAnimation(0, "Left Prepare Idle", true, 0);
                }
                else if (_punchSide == PunchSide.RIGHT)
                {
                    HitCollider.center = Right.position;
                    _anim.state.SetAnimation(0, "Right Prepare", false).TrackEnd = float.PositiveInfinity;
                    _anim.state.AddAnimation(0, "Right Prepare Idle", true, 0);
                }

                _state = PeteState.PREPUNCH;
                // Stage is read again because head hits during the idle wait may have advanced it.
                yield return StartCoroutine(PrePunchForSeconds(Stages[_stage].PrepunchTime));
            }

            yield return new WaitForEndOfFrame();
        }
    }

    void OnDestroy()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Resets the glove counter, waits the wind-up time while Smash counts glove hits, then either
    /// cancels the punch or throws it.
    /// </summary>
    IEnumerator PrePunchForSeconds(float secs)
    {
        _numberOfHitsOnGlove = 0;
        yield return new WaitForSeconds(secs);

        // Example: with NumberOfHitsToPreventPunch 3, exactly 3 glove hits cancel the punch.
        if (_numberOfHitsOnGlove >= Stages[_stage].NumberOfHitsToPreventPunch)
        {
            _state = PeteState.IDLE;

            if (_punchSide == PunchSide.LEFT)
            {
                //Back to idle from prepare hit
                _anim.state.SetAnimation(0, "Left Prepare to Idle", false);
            }
            else if (_punchSide == PunchSide.RIGHT)
            {
                //Back to idle from prepare hit
                _anim.state.SetAnimation(0, "Right Prepare to Idle", false);
            }

            _anim.state.AddAnimation(0, "Idle", true, 0).TrackEnd = float.PositiveInfinity;
            HitCollider.center = Head.position;
        }
        else
        {
            _state = PeteState.PUNCHING;

            if (_punchSide == PunchSide.LEFT)
            {
                ScreenShake.ShakeScreen(new Shake(0.3f, 0.3f));
                TrackEntry punch = _anim.state.SetAnimation(0, "Left Punch", false);
                punch.TrackEnd = float.PositiveInfinity;
                // Plays the punch at double speed, which shortens the time until
                // PunchAnimationEnded applies damage.
                punch.TimeScale = 2;
                _anim.state.AddAnimation(0, "Idle", true, 0);
            }
            else if (_punchSide == PunchSide.RIGHT)
            {
                ScreenShake.ShakeScreen(new Shake(0.3f, 0.3f));
                TrackEntry punch = _anim.state.SetAnimation(0, "Right Punch", false);
                punch.TrackEnd = float.PositiveInfinity;
                punch.TimeScale = 2;
                _anim.state.AddAnimation(0, "Idle", true, 0);
            }
            // The crack is placed when the punch starts, before the End callback applies the
            // damage.
            ShowCrack();
        }
    }

    /// <summary>
    /// Keeps its own copy of player health, lowered by a third per punch. With health 90 the
    /// threshold is 60: punch one leaves 60 (crack, threshold 30), punch two leaves 30 (crack,
    /// threshold 0), punch three leaves 0 (crack).
    /// </summary>
    void ShowCrack()
    {
        _playerCurrentLife -= _playerThirdOfLife;
        if (_playerCurrentLife <= 0 || _playerCurrentLife <= _playerLifeToShowCrack)
        {
            _enableCracks = true;
            _playerLifeToShowCrack -= _playerThirdOfLife;
        }


        if (_glassCrack != null && _enableCracks)
        {
            var go = Instantiate(_glassCrack);
            // Each crack gets a random size between 0.8 and 1.2.
            go.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.8f, 1.2f);
            int numOfTries = 0;

            // A left punch puts the crack on the positive-x half and a right punch on the
            // negative-x half. Up to 10 redraws look for a spot at least _cracksOffset from
            // earlier cracks, and the last draw is used even if it is still too close.
            if (_punchSide == PunchSide.LEFT)
            {
                var lastHit = GetRandomHitPosition(false);
                for (numOfTries = 0; (!CracksDistanceRight(lastHit) && numOfTries < 10); numOfTries++)
                {
                    lastHit = GetRandomHitPosition(false);
                }
                _hitPositions.Add(lastHit);
                go.transform.position = lastHit;
            }
            else if (_punchSide == PunchSide.RIGHT)
            {
                var lastHit = GetRandomHitPosition(true);
                for (numOfTries = 0; (!CracksDistanceRight(lastHit) && numOfTries < 10); numOfTries++)
                {
                    lastHit = GetRandomHitPosition(true);
                }
                _hitPositions.Add(lastHit);
                go.transform.position = lastHit;
            }
        }
        _enableCracks = false;
    }

    /// <summary>
    /// Returns true when no earlier crack lies within _cracksOffset, which includes the case of no
    /// cracks yet.
    /// </summary>
    bool CracksDistanceRight(Vector3 lastHit)
    {
        foreach (var position in _hitPositions)
        {
            float distance = Vector3.Distance(lastHit, position);
            Debug.Log("Distance between cracks: " + distance);

            if (distance < _cracksOffset)
                return false;
        }
        return true;
    }

    /// <summary>
    /// With right true, x is drawn from -7 to 0; otherwise from 0 to 7. y is drawn from -7 to 7,
    /// and z is always 0.
    /// </summary>
    Vector3 GetRandomHitPosition(bool right)
    {
        float distance = 7f;
        if (right)
            return new Vector3(UnityEngine.Random.Range(-distance, 0f), UnityEngine.Random.Range(-distance, distance), 0);
        else
            return new Vector3(UnityEngine.Random.Range(0f, distance), UnityEngine.Random.Range(-distance, distance), 0);
    }

    /// <summary>
    /// Only waits; Fight yields on it to hold the idle phase.
    /// </summary>
    IEnumerator IdleForSeconds(float secs)
    {
        yield return new WaitForSeconds(secs);
    }
}
