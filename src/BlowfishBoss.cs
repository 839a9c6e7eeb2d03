/*
 * A staged boss that chases the nearest sheep, shrinks with each smash and is shoved away from the
 * touch point. Stages come from JSON through ConfigBlowfishBoss, and their health values are
 * summed into one overall maximum. Start measures the camera bounds and spawn rectangle before the
 * first ConfigNextStage, because sheep placement needs the corners and push targets are clamped to
 * those bounds. Each stage recentres the boss, respawns the sheep, resets health and scale, and
 * starts a coroutine that re-picks the nearest sheep while Update moves towards it. When a stage's
 * health runs out the next stage begins, and after the last one the kill is reported two seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class BlowfishBoss : Enemy
{
	[Space]
	[Header("Blowfish Boss Exclusive")]
	public BlowfishBossConfig[] Stages;
	/// <summary>
	/// Hits left in the current stage, reloaded from the stage config on each ConfigNextStage; the
	/// overall bar uses _hits instead.
	/// </summary>
	public int Health;
	/// <summary>
	/// Distance from the boss to the touch point of the latest smash.
	/// </summary>
	public float Distance;

	private int _stageIndex;

	[Space]
	public Transform BlowfishSkeleton;
	public Transform Corner1, Corner2;
	/// <summary>
	/// Rectangle corners in walking order A→B→C→D, with A and C taken from the two corner
	/// transforms; sheep spawn on its edges, and each sheep receives this rectangle.
	/// </summary>
	public Vector3 _cA, _cB, _cC, _cD;
	public List<Transform> Sheeps;

	/// <summary>
	/// Scale removed per hit so that the stage's last hit leaves the skeleton at MinSize.
	/// </summary>
	private float _sizeReductionStep;
	bool _alive;
	Transform _closerSheep;
	private Vector3 _mpw;
	/// <summary>
	/// Counts hits across every stage, so _maxHealth - _hits is the health left over the whole
	/// fight.
	/// </summary>
	int _hits;
	Tweener _hitMoveAnim;
	/// <summary>
	/// Push destination, carried over between hits while a push tween is still running.
	/// </summary>
	Vector3 _target;
	bool _isMoving;
	bool _gameEnded;

    // Algorithm to calculate the positions
    Vector3 _intersectPoint;
    float _minX, _maxX, _minY, _maxY;

    public override void OnEnable() 
    {
        base.OnEnable();

        GameEvents.OnGameEndedWithResult += GameEnded;
	}

    public override void OnDisable()
    {
        base.OnDisable();

        GameEvents.OnGameEndedWithResult -= GameEnded;
    }

    public override void ConfigEnemy(SpawnPosition parent)
	{
		ConfigEnemy();
	}

	/// <summary>
	/// Always false, so the boss can never be held.
	/// </summary>
	public override bool Hold(float holdDamage, bool hitByPlayer)
	{
		return false;                                   // Can't hold BlowfishBoss
	}

	protected override IEnumerator KillEnemyAfterDieAnimation()
	{
		yield return null;
	}

	public override void Release()
	{
		return;
	}

	protected override IEnumerator MoveAndDestroyAfterSeconds()
	{
		yield return null;
	}

	private void ResetBlowfishPosition()
    {
		if (_isMoving)
        {
			_hitMoveAnim.Kill(false);
		}

		// Places the boss at x = 0 and the vertical middle of the spawn rectangle, the same centre
		// the gizmo draws.
		transform.localPosition = new Vector2(0, (Corner1.position.y + Corner2.position.y) / 2f);
	}

    public override bool Smash(float damage, bool hitByPlayer)
    {
        if (!_alive)
        {
            return false;
        }

        // Counted before the base Smash so the hit event below already reports the reduced total.
        _hits++;

        base.Smash(damage, hitByPlayer);

        EnemyEvents.EnemyHit(new EnemyStatusDTO(
            this, 
            true, 
            _maxHealth - _hits, 
            _maxHealth,
            true)
        );

        // The push direction comes from the first active touch, converted to world space with z
        // flattened to 0.
        Vector3 screenTouchPosition = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
        _mpw = new Vector3(screenTouchPosition.x, screenTouchPosition.y, 0f);
        Distance = Vector3.Distance(transform.position, _mpw);
        
        if (_alive)
        {
            Vector3 sc = BlowfishSkeleton.localScale;
            // Example: Size 3, MinSize 1 and Health 4 give a step of 0.5, so four hits take the
            // scale from 3 down to 1.
            BlowfishSkeleton.localScale = new Vector3(sc.x - _sizeReductionStep, sc.y - _sizeReductionStep);

            Health--;
            if (Health > 0)
			{
                Vector3 dmpw = _mpw - transform.position;

				Vector4 newTarget = dmpw.normalized;

				if (_hitMoveAnim != null)
				{
					// Kill(false) stops the tween without completing it, so its OnComplete never
					// runs and _isMoving is left as it was.
					_hitMoveAnim.Kill(false);
				}

				if (_isMoving)
                {
					// While a push is still running, the new push is added to the old destination,
					// so quick hits stack. Example: two hits from the right with PushDistance 2
					// aim 4 units to the left of the first start point.
					_target += new Vector3(newTarget.x * Stages[_stageIndex].PushDistance * -1f, newTarget.y * Stages[_stageIndex].PushDistance * -1f, newTarget.z);
				}
                else
                {
					// The push goes opposite to the touch: a touch one unit to the right with
					// PushDistance 2 aims two units to the left.
					_target = transform.position + new Vector3(newTarget.x * Stages[_stageIndex].PushDistance * -1f, newTarget.y * Stages[_stageIndex].PushDistance * -1f, newTarget.z);
				}
				
				_isMoving = true;
                _hitMoveAnim = transform.DOMove(KeepTargetOnScreen(_target), 0.2f).OnComplete(() =>
                {
					_isMoving = false;
				});
			}
			else
			{
				_alive = false;
				_stageIndex++;
				// After the last stage the kill is reported through Invoke two seconds later.
				// Otherwise the next stage starts at once and sets _alive back to true.
				if (_stageIndex >= Stages.Length)
				{
					Invoke("EndGame", 2f);
				}
				else
				{
					ConfigNextStage();
				}
			}
		}
		// Returns true only while a stage is still alive, so the hit that ends the final stage
		// returns false.
		if (_alive)
		{
			return true;
		}
		return false;
	}

	public override IEnumerator StayForSeconds()
	{
		yield return null;
	}

	protected override void Start()
	{
		ConfigScreenLimits();
        ConfigSpawnAreaCorners();

        ConfigNextStage();
	}

	private void GameEnded(bool playerWon)
	{
		StopAllCoroutines();
		// Stops Update's chase, and StopAllCoroutines ends the nearest-sheep coroutine.
		_gameEnded = true;
	}

	public void ConfigBlowfishBoss(string data)
	{
		BlowfishStages blowfishStages = JsonUtility.FromJson<BlowfishStages>(data);
		this.Stages = blowfishStages.Stages;

		// Total Hp
		this._currentHealth = 0;
		// Example: stages with health 5 and 8 give _currentHealth and _maxHealth of 13.
		for (int i = 0; i < Stages.Length; i++)
			_currentHealth += Stages[i].Health;

        this._maxHealth = _currentHealth;
	}

	private void ConfigNextStage()
	{
        ResetBlowfishPosition();
		CreateSheeps();

		_alive = true;

		Health = Stages[_stageIndex].Health;
		// Health is divided here, so each stage config needs a non-zero Health.
		_sizeReductionStep = (Stages[_stageIndex].Size - Stages[_stageIndex].MinSize) / Health;
		BlowfishSkeleton.localScale = Vector3.one * Stages[_stageIndex].Size;

		StartCoroutine(GetCloserTargetCo());
    }

	private void CreateSheeps()
	{
		// Sheep from the previous stage are destroyed before the new set is spawned.
		for (int i = 0; i < Sheeps.Count; i++)
			Destroy(Sheeps[i].gameObject);

		Sheeps.Clear();

		int sheepsAmount = Stages[_stageIndex].SheepsAmount;
		Debug.Log($"<color=white>Sheeps to instantiate: {sheepsAmount}</color>");

		GameObject sheepAsset = SAssetBundles.LoadEnemy("sheep", "Sheep4");

		for (int i = 0; i < sheepsAmount; i++)
		{
			GameObject sheep = Instantiate(sheepAsset);
			sheep.transform.position = GetSheepPositionAlt(sheepsAmount, i);

			SheepKeepAlive sheepka = sheep.GetComponent<SheepKeepAlive>();
			// Each sheep gets the stage's movement settings and the spawn rectangle corners.
			sheepka.ConfigSheepKeepAlive(
				Stages[_stageIndex].SheepMoveRange,
				Stages[_stageIndex].SheepMoveSpeed,
				new Vector3[] { _cA, _cB, _cC, _cD }
			);

			Sheeps.Add(sheep.transform);
		}
    }

    /// <summary>
    /// This is an alternative algorithm that doesn't take size into account
    /// </summary>
    private Vector3 GetSheepPositionAlt(int sheepsAmount, int index)
    {
        Vector3 pos = Vector3.zero;

		// Sheep are spread evenly around a circle starting at 90° (straight up), each jittered by
		// up to a quarter of its slice. Example: 4 sheep give 90° slices, so sheep 0 lands
		// somewhere between 67.5° and 112.5°.
		float anglePerSheep = (360f / sheepsAmount) / 4f;
		float angle = ((360f / sheepsAmount) * index) + 90f + UnityEngine.Random.Range(-anglePerSheep, anglePerSheep);

		// A 1000-unit ray from the world origin is tested against the edges A-B, B-C, C-D and D-A
		// in that order, and the first edge it crosses gives the position.
		bool intersectionFound = IsIntersecting(_cA, _cB, Vector2.zero, GetEndPoint(angle));
		if (intersectionFound)
			return _intersectPoint;

		intersectionFound = IsIntersecting(_cB, _cC, Vector2.zero, GetEndPoint(angle));
		if (intersectionFound)
			return _intersectPoint;

		intersectionFound = IsIntersecting(_cC, _cD, Vector2.zero, GetEndPoint(angle));
		if (intersectionFound)
			return _intersectPoint;

		intersectionFound = IsIntersecting(_cD, _cA, Vector2.zero, GetEndPoint(angle));
		if (intersectionFound)
			return _intersectPoint;
        
        // Reached only when the ray crosses no edge, which leaves the sheep at the origin.
        return pos;      
	}

    private Vector3 GetEndPoint(float angle)
    {
		return Vector3.zero + Quaternion.Euler(0, 0, angle) * new Vector3(1000f, 0f, 0f);
    }

	/// <summary>
	/// Tests two segments and, on a hit, writes the crossing point to _intersectPoint, so callers
	/// must read that field right after a true result.
	/// </summary>
	private bool IsIntersecting(Vector2 l1a, Vector2 l1b, Vector2 l2a, Vector2 l2b)
	{
		bool result = false;
		// d is the cross product of the two directions, and it is zero for parallel segments,
		// which count as no intersection.
		float d = (l2b.y - l2a.y) * (l1b.x - l1a.x) - (l2b.x - l2a.x) * (l1b.y - l1a.y);
		if (d != 0)
		{
			float v = (l2b.x - l2a.x) * (l1a.y - l2a.y) - (l2b.y - l2a.y) * (l1a.x - l2a.x);
			v /= d;
			float u = (l1b.x - l1a.x) * (l1a.y - l2a.y) - (l1b.y - l1a.y) * (l1a.x - l2a.x);
			u /= d;
			// v and u are the positions of the crossing along each segment, and both must lie in
			// [0,1] for the segments themselves to meet rather than just their extended lines.
			if (v >= 0 && v <= 1 && u >= 0 && u <= 1)
			{
				var dir1 = (l1b - l1a).normalized;
				var dir2 = (l2b - l2a).normalized;

				// Each line is rewritten as normal·p = c, and the two equations are solved with
				// Cramer's rule below.
				var normal1 = new Vector2(-dir1.y, dir1.x);
				var normal2 = new Vector2(-dir2.y, dir2.x);

				float a1 = normal1.x;
				float b1 = normal1.y;

				float a2 = normal2.x;
				float b2 = normal2.y;

				float c1 = a1 * l1a.x + b1 * l1a.y;
				float c2 = a2 * l2a.x + b2 * l2a.y;

				var x = (b2 * c1 - b1 * c2) / (a1 * b2 - b1 * a2);        
                var y = (-a2 * c1 + a1 * c2) / (a1 * b2 - b1 * a2);

                _intersectPoint = new Vector2(x, y);

				result = true;
			}
		}
		return result;
	}
	
	private Vector3 GetSheepPosition(int sheepsAmount, int sheepIndex)
	{
		Vector3 pos = Vector3.zero;

		// https://stackoverflow.com/questions/29632284/dividing-a-rectangle-in-equal-parts-similar-algorithm-to-binary-space-partition

		// line iright
		float a = Vector3.Distance(_cA, _cB);

		// line up
		float b = Vector3.Distance(_cB, _cC);

		// line left
		float c = Vector3.Distance(_cC, _cD);

		// line down
		float d = Vector3.Distance(_cD, _cA);

		float length = a + b + c + d;
		// Splits the rectangle's perimeter into sheepsAmount equal steps and uses the end of step
		// sheepIndex + 1, clamped to the perimeter, to choose an edge.
		float step = length / sheepsAmount;
		float pointOnRectangle = step * ((float)sheepIndex + 1);
		pointOnRectangle = pointOnRectangle > length ? length : pointOnRectangle;
		pointOnRectangle = pointOnRectangle < 0 ? 0 : pointOnRectangle;

		if (pointOnRectangle <= a)
		{
			// Example on the first edge: a point at distance 0 gives percentDes 1 (_cB), and a
			// point at distance a gives 0 (_cA).
			float percentDes = (a - pointOnRectangle) / a;
			pos =  Vector3.Lerp(_cA, _cB, percentDes);
		}
		else if (pointOnRectangle <= a + b)
		{
			float percentDes = (a + b - pointOnRectangle) / (a + b);
			pos = Vector3.Lerp(_cB, _cC, percentDes);
		}
		else if (pointOnRectangle <= a + b + c)
		{
			float percentDes = (a + b + c - pointOnRectangle) / (a + b + c);
			pos = Vector3.Lerp(_cC, _cD, percentDes);
		}
		else
		{
			// A fraction of 1 always returns _cA for the last edge.
			float percentDes = 1f;
			pos = Vector3.Lerp(_cD, _cA, percentDes);
		}

		Debug.Log($"<color=green>{pos}</color>)");

		if (pos == Vector3.zero)
        {
			Debug.Break();
        }

		return pos;
	}

	private IEnumerator GetCloserTargetCo()
	{
		// Refreshes the chase target every half second rather than every frame.
		while (_alive && Sheeps.Count > 0)
        {
			_closerSheep = GetCloserTarget();
			yield return new WaitForSeconds(0.5f);
		}

		// The game ends if the sheep list is empty when the loop exits.
		if (Sheeps.Count == 0)
        {
			GameEvents.EndGame();
        }

		yield return null;
	}

	private Transform GetCloserTarget()
	{
		Transform closer = null;

		for (int i = 0; i < Sheeps.Count; i++)
		{
			if (closer == null)
			{
				// The first sheep seeds the comparison, and an empty list returns null, which
				// stops the chase in Update.
				closer = Sheeps[i].transform;
			}
			if (Vector3.Distance(Sheeps[i].position, transform.position) < Vector3.Distance(closer.position, transform.position))
			{
				closer = Sheeps[i].transform;
			}
		}
		return closer;
	}

	void Update()
	{
		if (_alive && !_gameEnded && Sheeps.Count > 0 && _closerSheep != null)
		{
			// Moves at the stage's MoveSpeed in units per second towards the nearest sheep cached
			// by the coroutine.
			this.transform.position = Vector3.MoveTowards(transform.position, _closerSheep.position, Stages[_stageIndex].MoveSpeed * Time.deltaTime);
		}
	}

	private void EndGame()
	{
		GameEvents.EnemyKilled(this, true);
	}

	void OnDrawGizmos()
    {
		// Recomputes the corners the same way ConfigSpawnAreaCorners does, so the rectangle shows
		// in the editor before Start has run.
		_cA = Corner1.position;
		_cB = new Vector3(Corner2.position.x, Corner1.position.y);
		_cC = Corner2.position;
		_cD = new Vector3(Corner1.position.x, Corner2.position.y);

		Vector2 center = new Vector2(0, (Corner1.position.y + Corner2.position.y) / 2f);

		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(Corner1.position, 0.25f);
		Gizmos.DrawLine(_cA, _cB);
		Gizmos.DrawLine(_cB, _cC);
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(Corner2.position, 0.25f);
		Gizmos.DrawLine(_cC, _cD);
		Gizmos.DrawLine(_cD, _cA);

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(center, 0.5f);

		Gizmos.color = Color.red;
		// Draws a circle whose radius is the current stage's Size, guarded because _stageIndex
		// runs past the last stage once the boss is beaten.
		if (_stageIndex < Stages.Length)
		    Gizmos.DrawWireSphere(transform.position, Stages[_stageIndex].Size);
	}

    private void ConfigScreenLimits()
    {
        // cache the width and height (for efficiency)
        int w = Screen.width;
        int h = Screen.height;

        // Get the minimum and maximum screen bounds
        var bottomLeft = Camera.main.ScreenToWorldPoint(Vector3.zero);
        // The world positions of the screen's bottom-left and top-right corners give the clamp
        // bounds used by KeepTargetOnScreen.
        var topRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        _minX = bottomLeft.x;
        _minY = bottomLeft.y;

        _maxX = topRight.x;
        _maxY = topRight.y;
    }

    private void ConfigSpawnAreaCorners()
    {
        _cA = Corner1.position;
        _cB = new Vector3(Corner2.position.x, Corner1.position.y);
        _cC = Corner2.position;
        _cD = new Vector3(Corner1.position.x, Corner2.position.y);
    }

    private Vector3 KeepTargetOnScreen(Vector3 target)
    {
        float x = target.x;
        float y = target.y;

        if (target.x > _maxX)
		{
			x = _maxX;
        }

		if (target.x < _minX)
        {
			x = _minX;
		}

        if (target.y > _maxY)
		{
			y = _maxY;
		}
		
		if (target.y < _minY)
		{
			y = _minY;
		}

		// Clamps x and y to the camera bounds, and z is dropped to 0.
		return new Vector3(x, y);
	}
}
