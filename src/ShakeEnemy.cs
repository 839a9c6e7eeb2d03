/*
 * An enemy shielded until the device is shaken. FixedUpdate low-pass filters the gyroscope's user
 * acceleration. Once any axis reaches ShakeTreshold, it hides the shield sprite and lets Smash and
 * Freeze through.
 */
using UnityEngine;

public class ShakeEnemy : Enemy
{
    [Header("ShakeEnemy Config")]
    public float ShakeTreshold;
    public SpriteRenderer Shake_Defense;

    private bool _canBeHit;

    /// <summary>
    /// Smoothing factor computed in Start as update interval over kernel width: (1/60)/1 ≈ 0.0167.
    /// </summary>
    private float LowPassFilterFactor;
    private Vector3 lowPassValue;
    private float LowPassKernelWidthInSeconds = 1f;
    private float AccelerometerUpdateInterval = 1.0f / 60.0f;

    public override void ConfigEnemy(SpawnPosition parent)
    {
        // Each configuration starts locked, with the shield shown and the filter emptied.
        _canBeHit = false;
        Shake_Defense.enabled = true;
        lowPassValue = Vector3.zero;
        base.ConfigEnemy(parent);
        // Draws the shield two sorting steps above the body, using the value read after base
        // configuration.
        Shake_Defense.sortingOrder = _sortingOrder + 2;
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        if (!_canBeHit)
        {
            return false;
        }

        return base.Smash(damage, hitByPlayer);
    }

    public override void Freeze(float seconds, bool canFreezeSheep, bool canIgnoreDefense)
    {
        if (this._canBeHit || canIgnoreDefense)
            base.Freeze(seconds, canFreezeSheep, canIgnoreDefense);
    }

    protected override void Start()
    {
        Input.gyro.enabled = true;

        LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;

        base.Start();
    }

    private void Shaken()
    {
        _canBeHit = true;
        Shake_Defense.enabled = false;
    }

    private void FixedUpdate()
    {
        if (!_canBeHit)
        {
            var accValues = Input.gyro.userAcceleration;
            var myAcceleration = LowPassFilter(accValues);
            if (Mathf.Abs(myAcceleration.x) >= ShakeTreshold)
            {
                Shaken();
            }
            else if (Mathf.Abs(myAcceleration.y) >= ShakeTreshold)
            {
                Shaken();
            }
            else if (Mathf.Abs(myAcceleration.z) >= ShakeTreshold)
            {
                Shaken();
            }
        }
    }

    private Vector3 LowPassFilter(Vector3 newSample)
    {
        // Moves the filtered value about 1.7% of the way to each sample; a steady 1.0 on x,
        // starting from zero, reaches about 0.5 after roughly 41 FixedUpdate steps.
        lowPassValue = Vector3.Lerp(lowPassValue, newSample, LowPassFilterFactor);
        return lowPassValue;
    }
}
