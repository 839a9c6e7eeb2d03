/*
 * Drives the on-screen hammer. It listens to game and enemy events to know whether the game is
 * running and whether the hammer is enabled, then reads touches each frame to smash, hold or
 * release enemies found by a raycast. ConfigureHammer runs when the game controller is
 * initialized: it fetches the current hammer, loads its Spine skeleton, configures Hammer_Damage
 * and picks the world smash effect by scene name. Damage is delegated to Hammer_Damage, while this
 * class plays the sound, shake, particles and impact animation, then fades the skeleton after each
 * strike. ConfigureHammer has to run before input or GameEnded, since _renderer and the particle
 * references are set there.
 */
using Midelio;
using DarkTonic.MasterAudio;
using Spine.Unity;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent (typeof(AutoScale))]
public class Hammer : MonoBehaviour
{
	public SkeletonAnimation HammerSkeleton;

	/// <summary>
	/// Set in ConfigureHammer from HammerSmashWorldPfxs by scene: index 1 for water scenes, 2 for
	/// grass scenes and 0 otherwise, so that array needs at least three entries.
	/// </summary>
	public ParticleSystem _currentHammerSmashWorldPfx;
	public ParticleSystem[] HammerSmashWorldPfxs;
	public ParticleSystem ImpactPFX;

	private Animator _trailAnim;
	public Color AlphaColor;

	public GameObject HoldPfx;

	public Hammer_Damage HammerDmg;

	public Vector2 HammerOffset;

	public bool IsPlayerHammer = true;

	/// <summary>
	/// Gates Update: it becomes true after game start or unpause, and false on pause or game end.
	/// </summary>
	bool _isGameRunning;
	/// <summary>
	/// The enemy currently being held, kept so it can be released when the touch moves off it, ends
	/// or is cancelled.
	/// </summary>
	Enemy _lastHoldedEnemy;
	Ray ray;
	RaycastHit hit;
	Vector3 _originalPosition;
	protected Hammer_Instance _currentHammer;
	private MeshRenderer _renderer;
	public string SoundName;
    /// <summary>
    /// Read once in Start; the key defaults to 1, so shake stays on unless a different value was
    /// stored.
    /// </summary>
    private bool _shakeEnabled;

	[Header("Impact anim speed (1 == normal)")]
	public float ImpactSpeed = 2f;

	/// <summary>
	/// Seconds the hammer stays fully opaque after a strike before ApplyAlpha starts fading it.
	/// </summary>
	public float TimeBeforeHide = 0.3f;

	void OnEnable()
	{
		GameEvents.OnGamePaused += GamePaused;

		GameEvents.OnGameEnded += GameEnded;
		GameEvents.OnGameStarted += GameStarted;
		GameEvents.OnGameControllerWasInitialized += ConfigureHammer;
		EnemyEvents.OnDisableHammer += DisableHammer;
		GameEvents.OnEnableHammer += EnableHammer;
	}

	void OnDisable()
	{
		GameEvents.OnGamePaused -= GamePaused;

		GameEvents.OnGameEnded -= GameEnded;
		GameEvents.OnGameStarted -= GameStarted;

		GameEvents.OnGameControllerWasInitialized -= ConfigureHammer;
		EnemyEvents.OnDisableHammer -= DisableHammer;
		GameEvents.OnEnableHammer -= EnableHammer;
	}

	void Start()
	{
		_originalPosition = transform.position;
        _shakeEnabled = PlayerPrefs.GetInt("ShakeCam", 1) == 1;
	}

	void GamePaused(bool isPaused)
	{
		if (isPaused)
		{
			_isGameRunning = false;
		}
		else
		{
			_isGameRunning = true;
		}
	}

	/// <summary>
	/// When false, strikes still deal damage and play sound and shake, but skip the impact
	/// animation and both particle effects.
	/// </summary>
	protected bool _hammerIsEnabled;

	/// <summary>
	/// Loads the Spine skeleton for the current hammer's ItemId into HammerSkeleton, starts the
	/// fade and loops Idle; requires _currentHammer, which ConfigureHammer sets first.
	/// </summary>
	public void ConfigHammerSkeleton()
	{
		CreateHammerFxAffinityAndParticles(_currentHammer.BaseHammer.Affinity);

		_renderer = HammerSkeleton.GetComponent<MeshRenderer>();

		var asset = SAssetBundles.LoadHammerSkeleton(_currentHammer.ItemId);
		CrashlyticsLogger.Log("current hammer "+_currentHammer.ItemId);
		HammerSkeleton.skeletonDataAsset = asset;
		HammerSkeleton.skeletonDataAsset.Clear();
		HammerSkeleton.Initialize(true);

		StartCoroutine(ApplyAlpha(TimeBeforeHide));

		var skeletonRef = HammerSkeleton.skeleton;
		// Every animation start resets bones to the setup pose, so values keyed by Impact don't
		// linger into Idle.
		HammerSkeleton.state.Start += (a) =>
		{
			skeletonRef.SetToSetupPose();
		};

		HammerSkeleton.state.SetAnimation(0, "Idle", true);
		_hammerIsEnabled = true;
	}
		
	//Call from GameController
	protected virtual void ConfigureHammer()
	{
		_currentHammer = SPlayfab.GetCurrentHammer();

		ConfigHammerSkeleton();

		HammerDmg.ConfigureHammer(_currentHammer, IsPlayerHammer);

		switch (GameController.Instance.Dto.SceneName)
		{
			case "Water":
			case "WaterBoss":
			case "WaterWeekly":
				_currentHammerSmashWorldPfx = HammerSmashWorldPfxs[1];
				break;

			case "Grass":
			case "GrassBoss":
			case "GrassWeekly":
				_currentHammerSmashWorldPfx = HammerSmashWorldPfxs[2];
				break;

			default:
				_currentHammerSmashWorldPfx = HammerSmashWorldPfxs[0];
				break;
		}
		_currentHammerSmashWorldPfxMain = _currentHammerSmashWorldPfx.main;
		// The chosen effect must have a ParticleSystem on its first child; the main modules of
		// both are cached.
		_currentHammerSmashWorldChildPfx = _currentHammerSmashWorldPfx.transform.GetChild(0).GetComponent<ParticleSystem>();
		_currentHammerSmashWorldChildPfxMain = _currentHammerSmashWorldChildPfx.main;
		_currentHammerSmashWorldPfx.gameObject.SetActive(true);
	}

	/// <summary>
	/// Adds 1 to a daily-event counter keyed by the hammer's affinity; affinities other than the
	/// three listed report nothing.
	/// </summary>
	public void CreateHammerFxAffinityAndParticles(Enum_Affinity affinity)
	{
		switch (affinity)
		{
			case Enum_Affinity.FIRE:
				DailyEvents.DailyUpdated("dm_hammer_fire", 1);
				break;
			case Enum_Affinity.WATER:
				DailyEvents.DailyUpdated("dm_hammer_water", 1);
				break;
			case Enum_Affinity.GRASS:
				DailyEvents.DailyUpdated("dm_hammer_grass", 1);
				break;
		}
	}
	private string Capitalize(string s)
	{
		return Regex.Replace(s, @"\b\w", delegate (Match match) {
			return match.ToString().ToUpper();
		});
	}

	/// <summary>
	/// Touch input is read only while the game runs and the first touch is not over a UI element.
	/// </summary>
	public void Update()
	{
        if (_isGameRunning && !IsTouchingUI())
        {   
            HandleTouchInput();
        }
    }

    /// <summary>
    /// Only the first touch is checked.
    /// </summary>
    bool IsTouchingUI()
    {
        bool isTouching = false;
        if (Input.touchCount > 0)
        {
            isTouching = EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId);                
        }
        return isTouching;
    }

	void EnableHammer()
	{
		_hammerIsEnabled = true;
	}

	void DisableHammer()
	{
		_hammerIsEnabled = false;
	}

	void GameStarted(BaseLevelDTO dto)
	{
		_isGameRunning = true;
	}

	/// <summary>
	/// Alpha 0 hides the hammer; _renderer must already have been set by ConfigHammerSkeleton.
	/// </summary>
	void GameEnded()
	{
		_isGameRunning = false;
		_hammerIsEnabled = false;
		_renderer.material.color = new Color(1f, 1f, 1f, 0);
	}

	/// <summary>
	/// A click smashes any enemy hit, with no GOOD check unlike touch; holding A holds the enemy
	/// under the cursor, and releasing A lets it go.
	/// </summary>
	void HandleMouseInput()
	{
		if (Input.GetMouseButtonDown(0) && IsPlayerHammer)
		{
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			string tag = string.Empty;
			Enemy e;
			if (Physics.Raycast(ray, out hit, 100))
			{
				tag = hit.collider.tag;
				e = hit.collider.gameObject.GetComponent<Enemy>();
				if (e != null)
                {
					Smash(e);
                }
			}
			else if (tag != "Sky") 
			{
				AnimateHammerSmash(0.05f, 0.2f);
			}

			Vector3 p = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			transform.position = new Vector3 (
				p.x + (HammerOffset.x*transform.localScale.x), 
				p.y + HammerOffset.y, 
				0
			);
		}
		else if (Input.GetKeyDown(KeyCode.A) || Input.GetKey(KeyCode.A))
		{
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit, 100))
			{
				var e = hit.collider.gameObject.GetComponent<Enemy>();
				if (e != null)
				{
					_lastHoldedEnemy = e;
					Hold(e, Input.mousePosition);
				}
			}
		}
		else if (Input.GetKeyUp(KeyCode.A))
		{
			if (_lastHoldedEnemy != null) 
			{
				_lastHoldedEnemy.Release ();
				_lastHoldedEnemy = null;
			}
		}
	}



	/// <summary>
	/// Counts Stationary-phase frames over all touches until a touch ends or is cancelled; holding
	/// starts only once the count exceeds 2, which is on the third stationary frame.
	/// </summary>
	int stationarySteps;
	int skipStationarySteps = 2;
	/// <summary>
	/// Each touch is handled by phase. Began smashes non-GOOD enemies, Stationary holds, and Moved
	/// keeps holding only the same enemy. Ended or Canceled releases the held enemy or, if none is
	/// held, smashes a GOOD enemy, so those are hit on lift rather than on press.
	/// </summary>
	void HandleTouchInput()
	{
		if (Input.touchCount > 0 && IsPlayerHammer)
		{
			Touch _touch = new Touch ();
			for (int i = 0; i < Input.touches.Length; i++) {
				switch (Input.touches[i].phase) {
				case TouchPhase.Began:
					ray = Camera.main.ScreenPointToRay(Input.touches[i].position);
					string tag = string.Empty;
					if (Physics.Raycast(ray, out hit, 100))
					{
						tag = hit.collider.tag;
						var e = hit.collider.gameObject.GetComponent<Enemy>();
						if (e != null && e.Config.Type!=EnemyType.GOOD) {
							Smash (e);
						}
					}
					else if (tag != "Sky")
					{
						AnimateHammerSmash(0.05f, 0.2f);
					}

					if (Input.touches [i].position.y > 100) {
						_touch = Input.touches [i];
					}
					break;
				case TouchPhase.Stationary:
					stationarySteps++;
					ray = Camera.main.ScreenPointToRay (Input.touches [i].position);
					if (Physics.Raycast (ray, out hit, 100)) {
						var e = hit.collider.gameObject.GetComponent<Enemy> ();
						if (e != null && stationarySteps > 2) {
							Hold (e, Input.touches [i].position);
							_lastHoldedEnemy = e;
						}
					}
					break;
				case TouchPhase.Moved:
					if (_lastHoldedEnemy!=null) {
						ray = Camera.main.ScreenPointToRay (Input.touches [i].position);
						if (Physics.Raycast (ray, out hit, 100)) {
							var e = hit.collider.gameObject.GetComponent<Enemy> ();
							// A hit on a different enemy sends Release but keeps the reference;
							// only a complete miss clears it.
							if (e != null && _lastHoldedEnemy==e && stationarySteps > skipStationarySteps) {
								Hold (e, Input.touches [i].position);
							} else {
								_lastHoldedEnemy.Release ();
							}
						}
						else
						{
							_lastHoldedEnemy.Release ();
							_lastHoldedEnemy = null;
						}
					}
					break;
				case TouchPhase.Canceled:
				case TouchPhase.Ended:

					if (_lastHoldedEnemy!=null) {
						_lastHoldedEnemy.Release ();
						_lastHoldedEnemy = null;
					}
					else
					{
						ray = Camera.main.ScreenPointToRay (Input.touches [i].position);
						if (Physics.Raycast (ray, out hit, 100)) {
							var e = hit.collider.gameObject.GetComponent<Enemy> ();
							if (e != null && e.Config.Type == EnemyType.GOOD) {
								Smash (e);
							}
						}
					}
						
					stationarySteps = 0;

					break;
				}
			}
			if(Input.touchCount > 0)
			{
				// The hammer moves only when the last touch in the array has just begun.
				// HammerOffset.x is scaled by localScale.x so a mirrored hammer gets a mirrored
				// offset: an offset of 1 with scale -1 places it 1 unit left.
				Touch _t = Input.touches [Input.touches.Length -1];
				if (_t.phase == TouchPhase.Began) {
					Vector3 p = Camera.main.ScreenToWorldPoint (Input.touches [Input.touches.Length -1].position);
					_tempPosition = new Vector3 (
						p.x + (HammerOffset.x*transform.localScale.x), 
						p.y + HammerOffset.y, 
						0
					);
					transform.position = _tempPosition;
				}

			}
		}
	}

	Vector2 _tempPosition;
	public virtual void Smash(Enemy e)
	{
		HammerDmg.SmashEnemy(e, IsPlayerHammer);
		AnimateHammerSmash(0.1f, 0.2f);
		ImpactParticles();
	}

	/// <summary>
	/// Hold damage is applied on every call. For the player's hammer on an enemy whose AI_Behaviour
	/// is "Hold", a HoldPfx is spawned once as the enemy's child at seven times its scale, then
	/// moved to the touch point at z 10.
	/// </summary>
	public virtual void Hold(Enemy e, Vector2 pos)
	{
		HammerDmg.HoldEnemy (e, IsPlayerHammer);
		if (e.HoldPfx == null && e.Config.AI_Behaviour == "Hold" && IsPlayerHammer) {
			GameObject holder = GameObject.Instantiate (HoldPfx, e.gameObject.transform);
			e.HoldPfx = holder.GetComponent<ParticleSystem> ();
			holder.transform.localScale = e.transform.localScale * 7f;
			e.HoldParticles (true);
		}

		if (e.HoldPfx != null) {
			Vector3 p = Camera.main.ScreenToWorldPoint (pos);
			e.HoldPfx.transform.position = new Vector3 (p.x, p.y, 10);
		}
	}

	/// <summary>
	/// Makes the skeleton opaque, waits timeBeforeHide seconds, then lerps toward AlphaColor with t
	/// growing by deltaTime/4 per frame, so it reaches the target within about four seconds; the
	/// loop stops once alpha is at or below AlphaColor.a.
	/// </summary>
	protected IEnumerator ApplyAlpha(float timeBeforeHide)
	{
		if (_renderer != null) {
			_renderer.material.color = Color.white;
			yield return new WaitForSeconds (timeBeforeHide);

			float t = 0f;

			while (_renderer.material.color.a > this.AlphaColor.a)
			{
				_renderer.material.color = Color.Lerp(_renderer.material.color, this.AlphaColor, t);
				t += Time.deltaTime / 4f;
				yield return new WaitForEndOfFrame();
			}
		}
		yield return null;
	}

	/// <summary>
	/// amount and duration go to the screen shake. StopAllCoroutines cancels any fade in progress
	/// so each strike restarts it from opaque; Impact plays at ImpactSpeed with a looping Idle
	/// queued right after it.
	/// </summary>
	void AnimateHammerSmash(float amount, float duration)
	{
		MasterAudio.PlaySound(SoundName);

        if (_shakeEnabled)
        {
            ScreenShake.ShakeScreen(new Shake(amount, duration));
        }
        WorldSmashParticles ();

		StopAllCoroutines ();
		StartCoroutine(ApplyAlpha(this.TimeBeforeHide));

		if (_hammerIsEnabled) {
			_renderer.material.color = new Color (1, 1, 1, 1);
			HammerSkeleton.state.SetAnimation (0, "Impact", false).TimeScale = ImpactSpeed;
			StartCoroutine (TrailParticles ());
			HammerSkeleton.state.AddAnimation (0, "Idle", true, 0);
		}
	}

	IEnumerator TrailParticles()
	{
		if (_trailAnim != null) {
			_trailAnim.Play ("Impact");
		}
		yield return null;
	}

	/// <summary>
	/// Clearing and stopping a playing effect first makes a quick second strike restart it from the
	/// beginning; WorldSmashParticles does the same.
	/// </summary>
	void ImpactParticles()
	{
		if (ImpactPFX != null && _hammerIsEnabled) {
			if (ImpactPFX.isPlaying) {
				ImpactPFX.Clear();
				ImpactPFX.Stop ();
			}
			ImpactPFX.Play ();
		}
	}

	void WorldSmashParticles()
	{
		if (_currentHammerSmashWorldPfx != null && _hammerIsEnabled) {
			if (_currentHammerSmashWorldPfx.isPlaying ) {
				_currentHammerSmashWorldPfx.Clear();
				_currentHammerSmashWorldPfx.Stop ();
			}
			_currentHammerSmashWorldPfx.Play ();
		}
	}

	ParticleSystem _currentHammerSmashWorldChildPfx;
	ParticleSystem.MainModule _currentHammerSmashWorldPfxMain;
	ParticleSystem.MainModule _currentHammerSmashWorldChildPfxMain;
}
