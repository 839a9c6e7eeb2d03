/*
 * Moves a sheep in two layers. The object travels between world-space waypoints, stepping at
 * random to the next or previous one at each arrival. The Skeleton child wanders inside a square
 * around its starting local position at a quarter of the speed. Nothing moves until
 * ConfigSheepKeepAlive sets the waypoints and enables Update, and touching a BlowfishBoss removes
 * the sheep from the boss's Sheeps list and destroys it.
 */
using UnityEngine;

public class SheepKeepAlive : MonoBehaviour
{
    public GameObject Skeleton;

    private float Speed;
    private Vector3 RightUp;
    private Vector3 LeftDown;
    private Vector2 _rightUp;
    private Vector2 _leftDown;
    private Vector3 _centerPosition;
    private Vector3 _randomTarget;

    private Vector3[] _targets;

    private bool _enableMovement;
    private int _index = -1;
    /// <summary>
    /// Wander speed is Speed divided by this, e.g. a speed of 2 wanders at 0.5 units per second.
    /// </summary>
    private float _rndSpeedDivisor = 4f;

    public void ConfigSheepKeepAlive(float moveSize, float moveSpeed, Vector3[] targets)
    {
        _targets = targets;
        // The wander centre is the skeleton's local position at configuration time.
        _centerPosition = Skeleton.transform.localPosition;

        Speed = moveSpeed;
        // Half-size of the wander square: moveSize 0.5 allows offsets from -0.5 to 0.5 on x and y.
        RightUp = new Vector2(moveSize, moveSize);
        LeftDown = new Vector2(-moveSize, -moveSize);
        _rightUp = RightUp;
        _leftDown = LeftDown;

        _randomTarget = _centerPosition + GetNewRandomPosition();
        // Travel starts from the nearest waypoint.
        _index = GetClosestTargetIndex();

        _enableMovement = true;
    }

    private void Update()
    {
        if (_enableMovement)
        {
            TargetMove();
            RandomMove();
        }
    }

    private void TargetMove()
    {
        // MoveTowards lands exactly on the target once within one step, so this equality detects
        // arrival.
        if (transform.position == _targets[_index])
        {
            GetNextTargetIndex();
        }
        else
        {
            // Move our position a step closer to the target.
            transform.position = Vector3.MoveTowards(transform.position, _targets[_index], Speed * Time.deltaTime);
        }
    }

    private int GetClosestTargetIndex()
    {
        // Returns -1 for an empty array; on ties the strict < keeps the first index.
        int auxIndex = -1;
        float nearestDist = Mathf.Infinity;

        for (int i = 0; i < _targets.Length; i++)
        {
            float dist = Vector3.Distance(transform.position, _targets[i]);

            if (dist < nearestDist)
            {
                nearestDist = dist;
                auxIndex = i;
            }
        }

        return auxIndex;
    }

    private void GetNextTargetIndex()
    {
        // Random direction of movement
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            _index++;

            if (_index > (_targets.Length - 1))
                _index = 0;
        }
        else
        {
            _index--;
            if (_index < 0)
                _index = _targets.Length - 1;
        }
    }

    private void RandomMove()
    {
        Skeleton.transform.localPosition = Vector3.MoveTowards(Skeleton.transform.localPosition, _randomTarget, (Speed / _rndSpeedDivisor) * Time.deltaTime);

        // A new wander target is drawn only on arrival.
        if (Skeleton.transform.localPosition == _randomTarget)
        {
            _randomTarget = _centerPosition + GetNewRandomPosition();
        }
    }

    private Vector3 GetNewRandomPosition()
    {
        // Float Random.Range includes both ends, and z stays 0, so the wandering stays flat.
        return new Vector3(UnityEngine.Random.Range(_leftDown.x, _rightUp.x), UnityEngine.Random.Range(_leftDown.y, _rightUp.y), 0);
    }

    private void OnDrawGizmos()
    {
        // The box is drawn from RightUp and LeftDown in world coordinates around the origin, not
        // around the sheep.
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(new Vector3(LeftDown.x, LeftDown.y, 0), new Vector3(RightUp.x, LeftDown.y, 0));
        Gizmos.DrawLine(new Vector3(LeftDown.x, RightUp.y, 0), new Vector3(RightUp.x, RightUp.y, 0));
        Gizmos.DrawLine(new Vector3(LeftDown.x, LeftDown.y, 0), new Vector3(LeftDown.x, RightUp.y, 0));
        Gizmos.DrawLine(new Vector3(RightUp.x, LeftDown.y, 0), new Vector3(RightUp.x, RightUp.y, 0));
        Gizmos.DrawWireSphere(transform.position, 0.15f);
    }

    /// <summary>
    /// Collision and trigger contact behave the same way.
    /// </summary>
    private void OnCollisionEnter(Collision col)
    {
        BlowfishBoss bboss = col.gameObject.GetComponent<BlowfishBoss>();
        if (bboss != null)
        {
            bboss.Sheeps.Remove(transform);
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        BlowfishBoss bboss = col.gameObject.GetComponent<BlowfishBoss>();
        if (bboss != null)
        {
            bboss.Sheeps.Remove(transform);
            Destroy(gameObject);
        }
    }
}
