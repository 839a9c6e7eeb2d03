/*
 * Defines the shared behaviour of pop-up enemies and a static hub for enemy-related signals.
 * ConfigEnemy restarts an enemy's cycle for each spawn: it rises in AppearOverSeconds and waits in
 * StayForSeconds. If it is still alive it then sinks through DisappearOverSeconds and
 * MoveAndDestroyAfterSeconds, which report survival and damage. Hits go through Smash,
 * TryApplyDamage or TrueDamage into ApplyDamage; when health reaches zero, that stops the cycle
 * and runs KillEnemyAfterDieAnimation instead. Subclasses replace single steps by overriding these
 * virtual methods, and in this base class freezing only pauses the stay timer.
 */
using System.Collections;
using UnityEngine;
using Midelio;
using Spine.Unity;
using DarkTonic.MasterAudio;

/// <summary>
/// Each fire method invokes its delegate only when something is subscribed, so firing with no
/// listeners does nothing; the fields are static, so handlers stay attached until they remove
/// themselves.
/// </summary>
public static class EnemyEvents {
  #region Vars
  public static System.Action OnShowSplash;
  public static System.Action<int> OnOrderChanged;
  public static System.Action<int> OnWrongOrder;
  public static System.Action OnLinkBroken;
  public static System.Action<int, bool> OnLinkPartialBroken;
  public static System.Action OnLinkSurvived;
  public static System.Action<bool> OnEnemyHolded;
  public static System.Action OnEnemyHoldedCompleted;
  public static System.Action OnDisableHammer; // Disable gameplay

  public static System.Action<EnemyStatusDTO> OnEnemyStatusChanged;
  #endregion

  #region Sheep Vars
  public static System.Action<Enemy, bool> OnSheepCaptured;
  public static System.Action<Enemy> OnSheepGotAway;
  public static System.Action<Enemy, bool> OnSheepHit;
  #endregion

  #region Boss vars
  public static System.Action<float> OnSetBossHp;
  #endregion

  #region Fire Methods
  public static void ShowSplash() {
    if (OnShowSplash != null) OnShowSplash();
  }

  public static void OrderChanged(int newOrder) {
    if (OnOrderChanged != null) OnOrderChanged(newOrder);
  }

  public static void WrongOrder(int orderHit) {
    if (OnWrongOrder != null) OnWrongOrder(orderHit);
  }

  public static void LinkBroken() {
    if (OnLinkBroken != null) OnLinkBroken();
  }

  public static void LinkPartialBroken(int index, bool up) {
    if (OnLinkPartialBroken != null) OnLinkPartialBroken(index, up);
  }

  public static void LinkSurvived() {
    if (OnLinkSurvived != null) OnLinkSurvived();
  }

  public static void EnemyHolded(bool isHolded) {
    if (OnEnemyHolded != null) OnEnemyHolded(isHolded);
  }

  public static void EnemyHoldedCompleted() {
    if (OnEnemyHoldedCompleted != null) OnEnemyHoldedCompleted();
  }

  public static void DisableHammer() {
    if (OnDisableHammer != null) OnDisableHammer();
  }

  /// <summary>
  /// Fires OnEnemyStatusChanged with the given status object.
  /// </summary>
  public static void EnemyHit(EnemyStatusDTO statusDto) {
    if (OnEnemyStatusChanged != null) OnEnemyStatusChanged(statusDto);
  }

  public static void SheepCaptured(Enemy sheep, bool wasCapturedByPlayer) {
    if (OnSheepCaptured != null) OnSheepCaptured(sheep, wasCapturedByPlayer);
  }
  public static void SheepGotAway(Enemy en) {
    if (OnSheepGotAway != null) OnSheepGotAway(en);
  }

  public static void SheepHit(Enemy en, bool wasKilledByPlayer) {
    if (OnSheepHit != null) OnSheepHit(en, wasKilledByPlayer);
  }

  public static void BossHp(float hp) {
    if (OnSetBossHp != null) OnSetBossHp(hp);
  }

  #endregion
}

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(AutoScale))]
public class Enemy : MonoBehaviour {
  #region Vars
  public string NameInPlayfab;
  public ParticleSystem HoldPfx;
  public Color HoldPfxColor;

  [HideInInspector]
  public EnemyConfig Config;
  [HideInInspector]
  public EnemyState State;
  [HideInInspector]
  public SpawnPosition SpawnPos;

  [Header("Other")]
  protected bool _lastHitWasPlayer;
  protected SkeletonAnimation _anim;
  protected AutoScale _autoScale;
  protected float _currentHealth;
  protected float _maxHealth;
  protected float _damage;
  public int _sortingOrder;
  public enum EnemyState {
    APPEARING,
    STAYING,
    DISAPPEARING,
    HIDDEN
  }
  protected bool _isFrozen = false;
  public string DieSoundName;
  /// <summary>
  /// Instance ID of the last SpawnPosition given to ConfigEnemy, sent with every EnemySpawnPosition
  /// event; it keeps its old value when ConfigEnemy gets null.
  /// </summary>
  public int _currentHoleId;
  /// <summary>
  /// Set only by the two-argument ConfigEnemy; while true, the stay timer never advances.
  /// </summary>
  protected bool _isTutorial;
  Coroutine _killEnemyAfterDieAnimationCo = null;
  #endregion

  #region Unity Methods
  [Header("Multiplayer Enemy")]
  public int ServerId;
  /// <summary>
  /// Seconds from the start of appearing to the killing hit; reset to 0 on each appearance and left
  /// at 0 if the enemy survives.
  /// </summary>
  [HideInInspector]
  public float TimeStamp;
  public bool IsMine;
  protected float TimeForTimestamp;
  protected float _disappearTimeIfKilledByPlayer;

  [Header("Points bubble")]
  public float WonYPos = 1.5f;
  public float LostYPos = 1.5f;

  virtual public void SetupGame(BaseLevelDTO dto) { }
  /// <summary>
  /// Looks up this enemy's settings by NameInPlayfab; on no match Config becomes null and only a
  /// log line is written.
  /// </summary>
  virtual protected void ConfigEnemy() {
    Config = Midelio.Singleton<EnemyController>.Instance.GetEnemyConfig(NameInPlayfab);
    if (Config == null) {
      Debug.Log(string.Format("No Enemy with name {0} found on Playfab", NameInPlayfab));
    }
  }

  void Awake() {
    _anim = GetComponentInChildren<SkeletonAnimation>();
    ConfigEnemy();
    _autoScale = GetComponent<AutoScale>();
  }
  virtual protected void Start() {
    var skeleton = _anim.skeleton;
    _anim.state.Start += HandleAnimStarted;
    _anim.state.End += HandleAnimEnded;
  }
  /// <summary>
  /// Returns the skeleton to its setup pose whenever any animation starts, so bones or slots
  /// changed by the previous animation do not carry over.
  /// </summary>
  virtual protected void HandleAnimStarted(Spine.TrackEntry trackEntry) {
    _anim.skeleton.SetToSetupPose();
  }
  virtual protected void HandleAnimEnded(Spine.TrackEntry trackEntry) {

  }
  virtual public void OnEnable() {
    GameEvents.OnFreeze += Freeze;
  }
  virtual public void OnDisable() {
    GameEvents.OnFreeze -= Freeze;
    CancelInvoke();
  }
  /// <summary>
  /// The two flags are not used here; each call starts its own DoFreeze, which pauses the stay
  /// timer for the given seconds.
  /// </summary>
  virtual public void Freeze(float seconds, bool canFreezeSheep, bool canIgnoreDefense) {
    StartCoroutine(DoFreeze(seconds));
  }
  IEnumerator DoFreeze(float seconds) {
    _isFrozen = true;
    yield return new WaitForSeconds(seconds);
    _isFrozen = false;
  }
  #endregion

  #region Init Methods
  virtual public void ConfigEnemy(SpawnPosition parent, bool isTutorial) {
    _isTutorial = isTutorial;
    ConfigEnemy(parent);
  }
  /// <summary>
  /// Stops invokes and coroutines left from an earlier cycle, so an old stay or disappear timer
  /// cannot act on the new spawn, then reloads Config. Health comes from BaseHealth, so
  /// HealthMultiplier has no effect here.
  /// </summary>
  virtual public void ConfigEnemy(SpawnPosition parent) {
    CancelInvoke();
    StopAllCoroutines();
    _isFrozen = false;
    ConfigEnemy();
    HoldParticles(false);

    if (parent != null) {
      _currentHoleId = parent.GetInstanceID();
      // Draws the skeleton two sorting orders above the hole's mask sprite; a mask at 10 puts the
      // enemy at 12.
      var rend = GetComponentInChildren<MeshRenderer>();
      if (rend != null)
        rend.sortingOrder = parent.Mask.gameObject.GetComponent<SpriteRenderer>().sortingOrder + 2;
      SpawnPos = parent;
    }
    _currentHealth = Config.BaseHealth;
    _maxHealth = Config.BaseHealth;
    _damage = Config.CurrentDamage;
    _autoScale.ApplyScale();
    StartCoroutine(AppearOverSeconds(Config.WhackAppearTime));
  }
  #endregion

  #region Appear Methods
  /// <summary>
  /// Marks the hole occupied, starts the upward move and, after the appear time, hands over to
  /// StayForSeconds as a separate coroutine; TimeForTimestamp stores when appearing began.
  /// </summary>
  virtual public IEnumerator AppearOverSeconds(float seconds) {
    GameEvents.EnemySpawnPosition(true, _currentHoleId);
    TimeStamp = 0;
    TimeForTimestamp = Time.time;
    if (_anim != null) {
      _anim.state.SetAnimation(0, "Appears", false);
    }
    State = EnemyState.APPEARING;
    // StartCoroutine fails on an inactive object, so the move is only started while active.
    if (gameObject.activeSelf) {
      StartCoroutine(Move(true, seconds));
    }

    yield return new WaitForSeconds(seconds);

    StartCoroutine(StayForSeconds());
  }
  /// <summary>
  /// Counts only unfrozen, non-tutorial frame time; WhackStayTime 3 with a multiplier of 1.5 needs
  /// 4.5 such seconds. In a tutorial the count never grows, so the enemy stays until killed. A kill
  /// stops this coroutine, so it only leaves when still alive.
  /// </summary>
  virtual public IEnumerator StayForSeconds() {
    var timeStaying = 0f;

    if (_anim != null) _anim.state.SetAnimation(0, "Idle", true).trackEnd = float.PositiveInfinity;

    State = EnemyState.STAYING;

    float stayTime = Config.WhackStayTime * Midelio.Singleton<GameController>.Instance.WhackStayMultiplier;

    while (timeStaying < stayTime) {
      if (!_isFrozen && !_isTutorial) {
        timeStaying += Time.deltaTime;
      }
      yield return null;
    }

    if (_currentHealth > 0) {
      DisappearOverSeconds();
    }
  }

  virtual public void DisappearOverSeconds() {
    if (_anim != null) {
      _anim.state.SetAnimation(0, "Disappear", false);
    }

    HoldParticles(false);

    State = EnemyState.DISAPPEARING;
    if (gameObject.activeSelf) {
      StartCoroutine(MoveAndDestroyAfterSeconds());
    }
  }
  #endregion

  #region Hold Methods
  public void HoldParticles(bool enableParticles) {
    if (HoldPfx != null) {
      if (enableParticles) {
        HoldPfx.gameObject.SetActive(true);
      }
      else {
        HoldPfx.gameObject.SetActive(false);
      }

    }
  }
  #endregion

  #region Move Methods
  /// <summary>
  /// Lerps from the current position with a growing fraction, so steps shrink and the target is
  /// reached once the fraction passes 1. With secs 0.3 at 60 fps the fraction grows about 0.056 per
  /// frame, finishing in roughly 18 frames. Sinking goes twice MovementInY (up 3.5, down 7), ending
  /// below the start, and then announces the position freed.
  /// </summary>
  virtual protected IEnumerator Move(bool moveUp, float secs) {
    Vector3 newPosition;
    if (moveUp) {
      newPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y + Config.MovementInY), transform.position.z);
    }
    else {
      newPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y - (Config.MovementInY * 2)), transform.position.z);
    }

    float i = 0.0f;
    float rate = 1.0f / secs;
    while (i < 1f) {
      i += Time.deltaTime * rate;
      transform.localPosition = Vector3.Lerp(transform.localPosition, newPosition, i);
      yield return new WaitForEndOfFrame();
    }
    if (!moveUp) {
      GameEvents.PositionFreed(SpawnPos);
    }
  }

  /// <summary>
  /// The target is fixed before the delay, so any motion during the wait does not shift it.
  /// </summary>
  virtual protected IEnumerator Move(bool moveUp, float secs, float delay) {
    Vector3 newPosition;
    if (moveUp) {
      newPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y + Config.MovementInY), transform.position.z);
    }
    else {
      newPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y - (Config.MovementInY * 2)), transform.position.z);
    }

    yield return new WaitForSeconds(delay);

    float i = 0.0f;
    float rate = 1.0f / secs;
    while (i < 1f) {
      i += Time.deltaTime * rate;
      transform.localPosition = Vector3.Lerp(transform.localPosition, newPosition, i);
      yield return new WaitForEndOfFrame();
    }
    if (!moveUp) {
      GameEvents.PositionFreed(SpawnPos);
    }
  }

  /// <summary>
  /// Shows a pooled floating text LostYPos above the enemy with the negated PointsLostIfNotKilled.
  /// </summary>
  public virtual void ShowPointsLost() {
    ObjectPool objectPool = ObjectPool.Instance;
    GameObject points = objectPool.GetObjectForType("ui/gameplay", "FloatingTextLose");
    points.transform.position = transform.position + new Vector3(0, LostYPos, 0);
    points.GetComponent<VFloatingText>().ConfigVFloatingText(-Config.PointsLostIfNotKilled, objectPool, true);
  }

  /// <summary>
  /// Waits one frame, then waits for the whole sinking move before reporting survival.
  /// </summary>
  virtual protected IEnumerator MoveAndDestroyAfterSeconds() {
    ShowPointsLost();
    GameEvents.EnemySpawnPosition(false, _currentHoleId);
    yield return null;
    yield return StartCoroutine(Move(false, Config.WhackHitDisappearTime));
    HandleEnemySurvival();
  }
  #endregion

  #region Handle results (Could be an event)
  /// <summary>
  /// Fires TookDamage with CurrentDamage, so Damage 2 with DamageMultiplier 1.5 sends 3.
  /// </summary>
  virtual protected void HandleEnemySurvival() {
    if (_anim != null) {
      _anim.state.SetAnimation(0, "Disappear", false);
    }
    HoldParticles(false);
    State = EnemyState.HIDDEN;
    GameEvents.EnemySurvived(this);
    GameEvents.TookDamage(Config.CurrentDamage);
  }
  #endregion

  #region Smash / apply damage Methods
  /// <summary>
  /// The three entry points differ only in gating: Smash fires EnemyHit and always applies,
  /// TryApplyDamage applies only when CanTakeDamage allows, and TrueDamage applies with neither.
  /// </summary>
  virtual public bool Smash(float damage, bool hitByPlayer) {
    GameEvents.EnemyHit();
    ApplyDamage(damage, hitByPlayer);
    return true;
  }

  virtual public bool TryApplyDamage(float damage, bool hitByPlayer) {
    if (CanTakeDamage()) {
      ApplyDamage(damage, hitByPlayer);
      return true;
    }
    else {
      return false;
    }
  }

  virtual public bool CanTakeDamage() {
    return true;
  }

  public bool TrueDamage(float damage, bool hitByPlayer) {
    ApplyDamage(damage, hitByPlayer);
    return true;
  }

  /// <summary>
  /// The hit that brings health to 0 or below shows the points bubble, records the time since
  /// appearing and stops every coroutine, so the stay or disappear sequence cannot also report
  /// survival. Health 2 with damage 1 leaves 1 and plays Hit; a second hit gives 0 and starts the
  /// kill.
  /// </summary>
  virtual public void ApplyDamage(float damage, bool hitByPlayer) {
    _lastHitWasPlayer = hitByPlayer;
    if (_currentHealth > 0) {
      _currentHealth -= damage;
      _lastHitWasPlayer = hitByPlayer;
      UpdateUI();

      if (_currentHealth <= 0) {
        ObjectPool objectPool = ObjectPool.Instance;
        GameObject points = objectPool.GetObjectForType("ui/gameplay", "FloatingText");
        points.transform.position = transform.position + new Vector3(0, WonYPos, 0);
        points.GetComponent<VFloatingText>().ConfigVFloatingText(Config.Points, objectPool, false);
        TimeStamp = Time.time - TimeForTimestamp;
        StopAllCoroutines();
        if (gameObject.activeSelf) {
          _killEnemyAfterDieAnimationCo = StartCoroutine(KillEnemyAfterDieAnimation());
        }
      }
      else {
        HitAnimation();
      }
    }
    else if (_killEnemyAfterDieAnimationCo == null) {
      // The enemy could be dying and the _currentHealth reach 0, so HandleEnemyDeath gets called
      // multiple times (because it waits till the enemy has finished playing the death animation)
      _killEnemyAfterDieAnimationCo = StartCoroutine(KillEnemyAfterDieAnimation());
    }
  }

  /// <summary>
  /// Plays Hit once and queues looping Idle after it; skipped when the skeleton has no Hit
  /// animation.
  /// </summary>
  virtual protected void HitAnimation() {
    if (_anim != null && HasAnimation("Hit")) {
      _anim.state.SetAnimation(0, "Hit", false).trackEnd = float.PositiveInfinity;
      _anim.state.AddAnimation(0, "Idle", true, 0.0f);
    }
  }

  virtual protected void UpdateUI() {

  }

  public bool HasAnimation(string animName) {
    Spine.SkeletonData data = _anim.SkeletonDataAsset.GetSkeletonData(false);
    return data.FindAnimation(animName) != null;
  }

  /// <summary>
  /// Move(false) announces the freed position first, so listeners see PositionFreed before
  /// EnemyKilled, which carries whether the last hit came from the player.
  /// </summary>
  virtual protected IEnumerator KillEnemyAfterDieAnimation() {
    if (_anim != null) {
      if (MasterAudio.SoundGroupExists(DieSoundName))
        MasterAudio.PlaySound(DieSoundName);
      if (HasAnimation("Die")) {
        _anim.state.SetAnimation(0, "Die", false);
      }
    }


    GameEvents.EnemySpawnPosition(false, _currentHoleId);
    yield return StartCoroutine(Move(false, Config.WhackHitDisappearTime));
    GameEvents.EnemyKilled(this, _lastHitWasPlayer);
    HandleEnemyDeath();
  }

  protected virtual void Destroy() {
    _anim.state.Start -= HandleAnimStarted;
    _anim.state.End -= HandleAnimEnded;
  }

  /// <summary>
  /// Empty hook run after EnemyKilled at the end of the kill sequence.
  /// </summary>
  virtual protected void HandleEnemyDeath() {

  }

  virtual public bool IsAlive() {
    return _currentHealth > 0;
  }

  virtual public float GetCurrentHealth() {
    return _currentHealth;
  }
  public virtual bool Hold(float holdDamage, bool hitByPlayer) {
    return false;
  }

  public virtual void Release() {
  }
  #endregion
}
