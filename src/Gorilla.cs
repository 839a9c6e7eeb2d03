/*
 * Runs a multi-phase boss that appears in a grass hole, charges an energy ball, fires at the
 * player and hides again, in a loop. ConfigEnemy sets up health, renderers and the player-life
 * thresholds, then starts IntroShakeFx, which starts the Fight coroutine. Fight moves a small
 * state machine through Charging, Shooting, Hidden and Idle using _currentStateTime. The boss can
 * only be damaged while Idle, and it reaches Idle only when a linked minion's link breaks and
 * Electrocute runs. Each shot costs the player a third of the life read at setup and may place a
 * glass crack on screen.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;
using UnityEngine.SceneManagement;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using Midelio;

public class Gorilla : Enemy {
    [Header("Gorilla Config")]
    public MeshRenderer Mesh;
    public MeshRenderer EnergyBallMesh;

    public ParticleSystem Shield;
    public ParticleSystem ShockParticles;
    public ParticleSystem BackPS;
    public ParticleSystem EnergyBallPS;
    public ParticleSystem EnergyAroundBallPS;
    /// <summary>
    /// Cached in ConfigEnemy so that StartChargingWeapon can re-sort these renderers each time the
    /// boss moves to a new hole.
    /// </summary>
    private ParticleSystemRenderer _backRenderer, _ballRenderer, _ballAroundRenderer;

    /// <summary>
    /// Module handles for EnergyBallPS. Fight writes to them every Charging frame to grow the ball.
    /// </summary>
    private ParticleSystem.ShapeModule _shape;
    private ParticleSystem.MainModule _main;
    public float EnergyBallPSMaxSize;
    public float EnergyBallPSMinSize;
    public float EnergyBallPSMinLife;
    public float EnergyBallPsMaxLife;

    public ParticleSystem[] Lightnings;
    private ParticleSystemRenderer[] _lightningsRenderer;

    private SkeletonAnimation _energyBallAnim;

    private GorillaProgression _progression;
    private int _phaseIndex;
    private GorillaPhase _phase;
    private Vector3 _swimmingTarget;
    private BaseLevelDTO _dto;

    /// <summary>
    /// Fight only reads Charging, Shooting, Hidden and Idle. Dead is set in Smash after Fight has
    /// been stopped.
    /// </summary>
    enum GorillaState { Charging, Shooting, Idle, Hidden, Dead }

    /// <summary>
    /// Damage summed over all phases. EnemyHit reports _maxHealth minus this value as the remaining
    /// health.
    /// </summary>
    private float _totalDamage;
    /// <summary>
    /// Health left in the current phase. A negative value carries over into the next phase.
    /// </summary>
    private float _phaseHealth;
    private bool _dead = false;
    private GorillaState _state;
    /// <summary>
    /// Seconds spent in the current state. Each Start* method and Electrocute reset it to 0, and
    /// Fight adds Time.deltaTime after each frame.
    /// </summary>
    private float _currentStateTime;
    private ObjectPool _pool;
    private int _currentEnemiesKilled;
    private BlackOverlayFlash _blackOverlayFlash;
    private float _initialDelay;
    List<LinkEnemy> _linkEnemies;

    /// <summary>
    /// Player life as counted by this boss, set in ConfigEnemy and reduced by one third on each
    /// shot in ShowCrack.
    /// </summary>
    float _playerCurrentLife;
    /// <summary>
    /// One third of the player's health at setup. It is both the damage step per shot and the step
    /// between crack thresholds.
    /// </summary>
    float _playerThirdOfLife;
    float _playerLifeToShowCrack;
    GameObject _glassCrack;
    bool _enableCracks;
    [SerializeField] float _cracksOffset = 6;
    /// <summary>
    /// Screen positions of cracks already placed, so that new cracks can keep _cracksOffset away
    /// from them.
    /// </summary>
    List<Vector3> _hitPositions = new List<Vector3>();
    public float RndHitX = 5;
    public float RndHitY = 7;

    public override void OnEnable() {
        EnemyEvents.OnLinkBroken += Electrocute;
        GameEvents.OnEnemyKilled += RemoveFromLinks;
        GameEvents.OnGameEnded += EndGame;
        base.OnEnable();
    }

    public override void OnDisable() {
        EnemyEvents.OnLinkBroken -= Electrocute;
        GameEvents.OnEnemyKilled -= RemoveFromLinks;
        GameEvents.OnGameEnded -= EndGame;
        base.OnDisable();
    }

    /// <summary>
    /// Drops a killed minion from _linkEnemies so that StartHidden and StartShooting skip it. Kills
    /// reported for the boss itself are ignored by its name.
    /// </summary>
    private void RemoveFromLinks(Enemy enemy, bool player) {
        if (enemy.NameInPlayfab != "Gorilla") {
            if (_linkEnemies.Contains((LinkEnemy)enemy)) {
                _linkEnemies.Remove((LinkEnemy)enemy);
            }
        }
    }

    /// <summary>
    /// Stops Fight and any Move coroutine. Invoke calls that are already scheduled are not
    /// coroutines and are not cancelled here.
    /// </summary>
    private void EndGame() {
        StopAllCoroutines();
    }

    /// <summary>
    /// Shakes the screen for two seconds with the hammer disabled, then shows a white overlay and
    /// starts the fight. _initialDelay has to be set from the overlay before Fight starts, because
    /// Fight reads it right away to wait until the overlay has faded.
    /// </summary>
    IEnumerator IntroShakeFx() {
        EnemyEvents.DisableHammer();

        float duration = 2.0f;
        ScreenShake.ShakeScreenMaster(new Shake(0.25f, duration));

        yield return new WaitForSeconds(2.0f);

        GameObject whiteOverlay = SAssetBundles.LoadUIElement("UI/gameplay", "WhiteOverlay");
        GameObject wo = Instantiate(whiteOverlay, GameUI.Instance.transform);
        WhiteOverlay woConfig = wo.GetComponent<WhiteOverlay>();
        _initialDelay = woConfig.StayWhiteTime + woConfig.TimeToFade;

        StartCoroutine(Fight());

        yield return new WaitForSeconds(0.1f);

        if (_anim != null) {
            _anim.state.SetAnimation(0, "Idle", true);
        }

        GameEvents.EnableHammer();

        yield return null;
    }

    /// <summary>
    /// Must run before anything else on the boss. Example: with 90 player health, the third is 30
    /// and the first crack threshold is 60.
    /// </summary>
    public void ConfigEnemy(BaseLevelDTO dto, GorillaProgression prog) {
        _playerCurrentLife = SPlayfab.GetPlayerHealth();
        _playerThirdOfLife = _playerCurrentLife / 3f;
        _playerLifeToShowCrack = _playerCurrentLife - _playerThirdOfLife;
        _glassCrack = SAssetBundles.LoadUIElement("bosses", "GlassCrack"); ;
        _enableCracks = false;

        _anim.gameObject.SetActive(false);
        _energyBallAnim = EnergyBallMesh.GetComponent<SkeletonAnimation>();

        _dto = dto;
        _progression = prog;
        _phaseIndex = 0;

        //We setup the values
        Config.HealthMultiplier = dto.HPMultiplier;
        Config.DamageMultiplier = dto.DMGMultiplier;
        _damage = Config.CurrentDamage;
        _maxHealth = 0;
        _totalDamage = 0;
        // Total health is the sum of all phase values. With phases of 100 and 50, _maxHealth is
        // 150 and the first _phaseHealth is 100.
        foreach (GorillaPhase ph in prog.Phases) {
            _maxHealth += ph.PH;
        }
        _currentHealth = _maxHealth;

        _phase = prog.Phases[_phaseIndex];
        _phaseHealth = _phase.PH;

        _backRenderer = BackPS.gameObject.GetComponent<ParticleSystemRenderer>();
        _ballRenderer = EnergyBallPS.gameObject.GetComponent<ParticleSystemRenderer>();
        _ballAroundRenderer = EnergyAroundBallPS.gameObject.GetComponent<ParticleSystemRenderer>();
        _lightningsRenderer = new ParticleSystemRenderer[Lightnings.Length];
        for (int i = 0; i < Lightnings.Length; i++) {
            _lightningsRenderer[i] = Lightnings[i].gameObject.GetComponent<ParticleSystemRenderer>();
        }
        _shape = EnergyBallPS.shape;
        _main = EnergyBallPS.main;

        _pool = GameObject.Find("Pool").GetComponent<ObjectPool>();
        _state = GorillaState.Hidden;
        // Enters Hidden with a time already past the phase hide time.
        _currentStateTime = _phase.HT + 1;

        StartCoroutine(IntroShakeFx());
    }

    /// <summary>
    /// Waits for the intro overlay plus 0.5 s, then checks the current state's timer once per frame
    /// until _dead.
    /// </summary>
    IEnumerator Fight() {

        yield return new WaitForSeconds(_initialDelay + 0.5f);

        StartChargingWeapon();
        while (!_dead) {
            switch (_state) {
                case GorillaState.Charging:
                    // Scales the ball linearly with charge progress. Example: with WCT 4 and
                    // multiplier 1, at 2 s the radius is halfway between min and max size. The
                    // lifetime below follows the same formula.
                    _shape.radius = (_currentStateTime / (_phase.WCT * GameController.Instance.WhackStayMultiplier) * (EnergyBallPSMaxSize - EnergyBallPSMinSize)) + EnergyBallPSMinSize;
                    _main.startLifetime = (_currentStateTime / (_phase.WCT * GameController.Instance.WhackStayMultiplier)) * (EnergyBallPsMaxLife - EnergyBallPSMinLife) + EnergyBallPSMinLife;

                    if (_currentStateTime > _phase.WCT * GameController.Instance.WhackStayMultiplier) {
                        StartShooting();
                    }

                    break;
                case GorillaState.Shooting:
                    // Shooting lasts three times the length of the track-0 animation, which
                    // StartShooting set to Attack.
                    if (_currentStateTime > _anim.state.GetCurrent(0).Animation.Duration * 3) {
                        StartHidden();
                    }
                    break;
                case GorillaState.Hidden:
                    if (_currentStateTime > _phase.HT * GameController.Instance.WhackStayMultiplier) {
                        StartChargingWeapon();
                    }
                    break;
                // Idle is entered only through Electrocute and lasts DT before the boss hides.
                case GorillaState.Idle:
                    if (_currentStateTime > _phase.DT * GameController.Instance.WhackStayMultiplier) {
                        StartHidden();
                    }
                    break;
            }
            yield return null;
            _currentStateTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Moves the boss into a random grass hole, spawns its link minions and queues the appear,
    /// transition and charge animations. The charge visuals start after the first animation,
    /// through ChargingAnimation.
    /// </summary>
    private void StartChargingWeapon() {
        SpawnPos = GameController.Instance.GetSpawnPosition(Enum_Affinity.GRASS);
        _currentHoleId = SpawnPos.GetInstanceID();

        transform.parent = SpawnPos.transform;
        transform.localPosition = new Vector3(0, -6, 0);
        int holeSortingLayerOrder = SpawnPos.Mask.GetComponent<SpriteRenderer>().sortingOrder;
        if (Mesh != null) {
            // Layers the parts above the hole mask: back particles at +2, body at +3, ball and
            // lightnings at +4, and the aura and ball mesh at +5.
            Mesh.sortingOrder = holeSortingLayerOrder + 3;
            _backRenderer.sortingOrder = holeSortingLayerOrder + 2;
            _ballRenderer.sortingOrder = holeSortingLayerOrder + 4;
            _ballAroundRenderer.sortingOrder = holeSortingLayerOrder + 5;
            for (int i = 0; i < _lightningsRenderer.Length; i++) {
                _lightningsRenderer[i].sortingOrder = holeSortingLayerOrder + 4;
            }
            EnergyBallMesh.sortingOrder = holeSortingLayerOrder + 5;
        }

        _autoScale.ApplyScale();

        SpawnLinks();

        _currentStateTime = 0f;
        _currentEnemiesKilled = 0;
        _state = GorillaState.Charging;

        GameEvents.EnemySpawnPosition(true, _currentHoleId);

        _anim.gameObject.SetActive(true);

        _anim.state.SetAnimation(0, "Appears", false);
        _anim.state.AddAnimation(0, "ChargeTransition", false, 0);
        _anim.state.AddAnimation(0, "Charge", true, 0F);
        StartCoroutine(Move(true, Config.WhackAppearTime));
        // GetCurrent(0) is still Appears here, so the charge visuals start when Appears ends.
        Invoke("ChargingAnimation", _anim.state.GetCurrent(0).Animation.Duration);
    }

    private void ChargingAnimation() {
        foreach (var lighting in Lightnings) {
            lighting.gameObject.SetActive(true);
        }
        BackPS.gameObject.SetActive(true);

        var emission = Shield.emission;
        emission.enabled = true;
        Shield.Play();
        ShockParticles.gameObject.SetActive(false);
        _energyBallAnim.gameObject.SetActive(true);
        _energyBallAnim.state.SetAnimation(0, "Grow", false);
        _energyBallAnim.state.AddAnimation(0, "Loop", true, 0);
    }

    /// <summary>
    /// Handler for a broken link. It cancels the charge visuals and puts the boss in Idle, the only
    /// state in which Smash applies damage.
    /// </summary>
    private void Electrocute() {
        foreach (var lighting in Lightnings) {
            lighting.gameObject.SetActive(false);
        }
        BackPS.gameObject.SetActive(false);
        var emission = Shield.emission;
        emission.enabled = false;
        ShockParticles.gameObject.SetActive(true);
        _energyBallAnim.gameObject.SetActive(false);
        _currentStateTime = 0f;
        _state = GorillaState.Idle;
        _anim.state.SetAnimation(0, "Shock", true);
        PlayBlackOverlayFlash();
    }

    /// <summary>
    /// Loads the flash overlay on first use and then reuses it, drawing it at the sorting layer and
    /// order of the boss's own mesh.
    /// </summary>
    private void PlayBlackOverlayFlash() {
        if (_blackOverlayFlash == null) {
            GameObject blackOvPrefab = SAssetBundles.LoadUIElement("UI/gameplay", "BlackOverlayFlash");
            GameObject blackOvObject = Instantiate(blackOvPrefab, transform);
            _blackOverlayFlash = blackOvObject.GetComponent<BlackOverlayFlash>();
        }

        if (_blackOverlayFlash != null) {
            MeshRenderer meshRenderer = _anim.GetComponent<MeshRenderer>();
            _blackOverlayFlash.ConfigBlackOverlayFlash(meshRenderer.sortingLayerName, meshRenderer.sortingOrder);
            _blackOverlayFlash.PlayShockAnim();
        }
    }
    /// <summary>
    /// Removes the remaining minions, plays Disappear and lowers the boss. When Disappear ends,
    /// FreePosition hides the model and releases the hole.
    /// </summary>
    private void StartHidden() {

        foreach (LinkEnemyBoss e in _linkEnemies) {
            e.DisappearOverSeconds();
        }

        _currentStateTime = 0f;
        _state = GorillaState.Hidden;
        ShockParticles.gameObject.SetActive(false);
        _anim.state.SetAnimation(0, "Disappear", false);
        StartCoroutine(Move(false, Config.WhackAppearTime));

        if (_blackOverlayFlash != null) {
            _blackOverlayFlash.StopShockAnim();
        }

        Invoke("FreePosition", _anim.state.GetCurrent(0).Animation.Duration);
    }

    private void FreePosition() {
        _anim.gameObject.SetActive(false);
        SpawnPos = null;
    }

    /// <summary>
    /// Ends the charge, plays Attack with a white flash, removes the minions and applies the shot's
    /// damage and crack through ShowCrack.
    /// </summary>
    private void StartShooting() {
        foreach (var lighting in Lightnings) {
            lighting.gameObject.SetActive(false);
        }
        BackPS.gameObject.SetActive(false);
        _energyBallAnim.gameObject.SetActive(false);
        _currentStateTime = 0f;
        _state = GorillaState.Shooting;
        _anim.state.SetAnimation(0, "Attack", false);
        //Generate white flash

        GameObject whiteOverlay = SAssetBundles.LoadUIElement("UI/gameplay", "WhiteOverlay");
        GameObject wo = Instantiate(whiteOverlay, GameUI.Instance.transform);

        var emission = Shield.emission;
        emission.enabled = false;

        foreach (LinkEnemyBoss e in _linkEnemies) {
            e.DisappearOverSeconds();
        }

        ShowCrack();
    }

    /// <summary>
    /// Gets the boss minion from the pool at its own grass hole, 6 units below the surface. It then
    /// rebuilds _linkEnemies from that minion plus the minions its ConfigEnemy returns for the
    /// current phase.
    /// </summary>
    void SpawnLinks() {
        GameObject enemy = _pool.GetObjectForType(Config.SiblingToSpawn, false, string.Empty);
        SpawnPosition spawnPosition = GameController.Instance.GetSpawnPosition(Enum_Affinity.GRASS);

        enemy.transform.parent = spawnPosition.transform;
        enemy.transform.localPosition = new Vector3(0, -6, 0);

        if (_linkEnemies == null) {
            _linkEnemies = new List<LinkEnemy>();
        } else {
            _linkEnemies.Clear();
        }
        LinkEnemyBoss linkEnemyBoss = enemy.GetComponent<LinkEnemyBoss>();
        _linkEnemies.Add(linkEnemyBoss);
        List<LinkEnemy> LinkEnemies = linkEnemyBoss.ConfigEnemy(spawnPosition, _phase);
        _linkEnemies.AddRange(LinkEnemies);
    }

    /// <summary>
    /// Waits the configured stay time, scaled by the global multiplier, then stops the flash and
    /// hides the boss if it is still alive.
    /// </summary>
    public override IEnumerator StayForSeconds() {
        float timeStaying = 0;
        float stayTime = Config.WhackStayTime * GameController.Instance.WhackStayMultiplier;
        while (timeStaying < stayTime) {
            timeStaying += Time.deltaTime;
            yield return null;
        }

        if (_blackOverlayFlash != null) {
            _blackOverlayFlash.StopShockAnim();
        }

        if (_currentHealth > 0) {
            DisappearOverSeconds();
        }
    }

    /// <summary>
    /// Damage counts only while Idle. The method returns true in every state.
    /// </summary>
    public override bool Smash(float damage, bool hitByPlayer) {
        if (_state == GorillaState.Idle) {
            _currentHealth -= damage;
            _phaseHealth -= damage;
            _totalDamage += damage;
            // An infinite TrackEnd keeps Hit on the track until the queued Shock loop takes over.
            _anim.state.SetAnimation(0, "Hit", false).TrackEnd = float.PositiveInfinity;
            _anim.state.AddAnimation(0, "Shock", true, 0);
            PlayBlackOverlayFlash();

            EnemyEvents.EnemyHit(new EnemyStatusDTO(this, true, _maxHealth - _totalDamage, _maxHealth, true));

            // Loops so that one large hit can clear several phases. Example: phases of 100 and 50
            // with 100 left, and a hit of 120, leave -20. The next phase adds 50, giving 30.
            while (_phaseHealth <= 0 && !_dead) {
                _phaseIndex++;
                if (_phaseIndex >= _progression.Phases.Length) {
                    if (_blackOverlayFlash != null) {
                        _blackOverlayFlash.StopShockAnim();
                    }
                    _anim.state.SetAnimation(0, "Die", false).TrackEnd = float.PositiveInfinity;
                    _dead = true;
                    // Invoke still fires after StopAllCoroutines, so the kill is reported two
                    // seconds later, after Die has played.
                    Invoke("EnemyKilled", 2);
                    _state = GorillaState.Dead;
                    StopAllCoroutines();
                    //Gorilla defeated
                } else {
                    _anim.state.SetAnimation(0, "Die", false).TrackEnd = float.PositiveInfinity;
                    _phase = _progression.Phases[_phaseIndex];
                    _phaseHealth += _phase.PH;
                }
            }
        }
        return true;
    }

    private void EnemyKilled() {
        GameEvents.EnemyKilled(this, true);
    }

    /// <summary>
    /// Subtracts a third of life and reports that third, scaled by 1.1, as damage. It adds a crack
    /// once the counted life reaches the current threshold. Example with 90 health: the first shot
    /// brings life to 60, which meets the threshold of 60, so a crack appears and the threshold
    /// drops to 30.
    /// </summary>
    private void ShowCrack() {
        _playerCurrentLife -= _playerThirdOfLife;
        GameEvents.TookDamage((_playerThirdOfLife) * 1.1f);
        if (_playerCurrentLife <= 0 || _playerCurrentLife <= _playerLifeToShowCrack) {
            _enableCracks = true;
            _playerLifeToShowCrack -= _playerThirdOfLife;
        }

        if (_glassCrack != null && _enableCracks) {
            GameObject go = Instantiate(_glassCrack);
            go.transform.localScale = Vector3.one * Random.Range(0.8f, 1.2f);
            int index = 0;
            // Random.Range with int arguments excludes the maximum, so each side is chosen with
            // equal odds.
            if (Random.Range(0, 2) == 0) {
                Vector3 randPos = GetRandomHitPosition(false);
                index = 0;
                // Makes up to 10 more attempts to stay _cracksOffset away from earlier cracks.
                // After that, the last position is used even if it is too close.
                while (!CracksDistanceRight(randPos) && index < 10) {
                    randPos = GetRandomHitPosition(false);
                    index++;
                }
                _hitPositions.Add(randPos);
                go.transform.position = randPos;
            } else {
                Vector3 randPos = GetRandomHitPosition(true);
                index = 0;
                while (!CracksDistanceRight(randPos) && index < 10) {
                    randPos = GetRandomHitPosition(true);
                    index++;
                }
                _hitPositions.Add(randPos);
                go.transform.position = randPos;
            }
        }

        _enableCracks = false;
    }

    /// <summary>
    /// Returns true when the position is at least _cracksOffset from every stored crack, including
    /// when none have been placed yet.
    /// </summary>
    private bool CracksDistanceRight(Vector3 lastHit) {
        foreach (Vector3 lastPositions in _hitPositions) {
            float distance = Vector3.Distance(lastHit, lastPositions);
            Debug.Log("Distance between cracks: " + distance);
            if (distance < _cracksOffset) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Passing true draws x from -RndHitX to 0 and false draws x from 0 to RndHitX. In both cases y
    /// is drawn from -RndHitY to RndHitY.
    /// </summary>
    private Vector3 GetRandomHitPosition(bool right) {
        float startXRight = 7;
        float startXLeft = 0;
        if (right) {
            float randomX = Random.Range(-RndHitX, startXLeft);
            float randomY = Random.Range(-RndHitY, RndHitY);
            return new Vector3(randomX, randomY);
        } else {
            float randomX = Random.Range(startXLeft, RndHitX);
            float randomY = Random.Range(-RndHitY, RndHitY);
            return new Vector3(randomX, randomY);
        }

    }
}
