/*
 * Plays the gorilla's charge sequence on its own, with no fight logic, by restarting it every 10
 * seconds. Start caches the particle references and starts the first charge, and Update advances
 * the timers.
 */
using UnityEngine;
using MyBox;
using Spine.Unity;
using Midelio;

public class GorillaTest : Enemy {

    [Header("Gorilla Config")]
    public MeshRenderer Mesh;
    public MeshRenderer EnergyBallMesh;

    public ParticleSystem BackPS;
    public ParticleSystem EnergyBallPS;
    private ParticleSystemRenderer _backRenderer, _ballRenderer;

    private ParticleSystem.ShapeModule _shape;
    private ParticleSystem.MainModule _main;
    public float EnergyBallPSMaxSize;
    public float EnergyBallPSMinSize;
    public float EnergyBallPSMinLife;
    public float EnergyBallPsMaxLife;

    public SpriteRenderer[] Lightnings;
    public Sprite[] LightningSprites;
    private int _lightningIndex;
    private float _currentChargingTime;


    private SkeletonAnimation _energyBallAnim;

    private GorillaProgression _progression;
    private int _phaseIndex;
    private GorillaPhase _phase;
    private Vector3 _swimmingTarget;
    private BaseLevelDTO _dto;

    enum GorillaState { Charging, Shooting, Idle, Hidden, Dead }

    private float _totalHealth;
    private float _totalDamage;
    private float _phaseHealth;
    private bool _dead;
    private GorillaState _state;
    private float _currentStateTime;
    private ObjectPool _pool;
    private int _currentEnemiesKilled;

    /// <summary>
    /// Left empty, so the base enemy setup is replaced by the caching done in Start.
    /// </summary>
    protected override void ConfigEnemy() {

    }
    void Start() {
        _energyBallAnim = EnergyBallMesh.GetComponent<SkeletonAnimation>();
        _backRenderer = BackPS.gameObject.GetComponent<ParticleSystemRenderer>();
        _ballRenderer = EnergyBallPS.gameObject.GetComponent<ParticleSystemRenderer>();
        _shape = EnergyBallPS.shape;
        _main = EnergyBallPS.main;

        StartChargingWeapon();

    }

    /// <summary>
    /// Resets the timers and lightning index, and queues the appear, transition and charge
    /// animations. ChargingAnimation runs when Appears ends.
    /// </summary>
    private void StartChargingWeapon() {
        _currentStateTime = 0f;
        _currentEnemiesKilled = 0;
        _state = GorillaState.Charging;
        _lightningIndex = 0;

        _anim.gameObject.SetActive(true);

        _anim.state.SetAnimation(0, "Appears", false);
        _anim.state.AddAnimation(0, "ChargeTransition", false, 0);
        _anim.state.AddAnimation(0, "Charge", true, 0F);
        Invoke("ChargingAnimation", _anim.state.GetCurrent(0).Animation.Duration);
    }

    // Update is called once per frame
    void Update() {
        // Moves _lightningIndex forward roughly every 0.1 s. The charge timer restarts from 0
        // after each step.
        if (_currentChargingTime > 0.1f) {
            _currentChargingTime = 0;
            _lightningIndex++;
        }
        _currentChargingTime += Time.deltaTime;
        _currentStateTime += Time.deltaTime;

        // Once 10 s have passed, the sequence restarts. StartChargingWeapon resets
        // _currentStateTime to 0.
        if (_currentStateTime > 10) {
            StartChargingWeapon();
        }
    }
    private void ChargingAnimation() {
        foreach (var lighting in Lightnings) {
            lighting.gameObject.SetActive(true);
        }
        BackPS.gameObject.SetActive(true);
        _energyBallAnim.gameObject.SetActive(true);
        _energyBallAnim.state.SetAnimation(0, "Grow", false);
        _energyBallAnim.state.AddAnimation(0, "Loop", true, 0);
    }
}
