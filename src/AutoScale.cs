/*
 * Scales an object by its height on screen, so things lower down (nearer the player) look bigger:
 * at TopY or above it has MinScale times its own scale, at BottomY or below MaxScale times, and
 * in between a straight blend. It is set once at Start and again each time ApplyScale is called,
 * e.g. after the object was moved to a new spawn position.
 */
using UnityEngine;

public class AutoScale : MonoBehaviour
{
    public float TopY = 4f;
    public float BottomY = -4f;
    public float MinScale = 0.8f;
    public float MaxScale = 1.2f;

    private Vector3 _baseScale;
    private bool _hasBaseScale;

    private void Awake()
    {
        _baseScale = transform.localScale;
        _hasBaseScale = true;
    }

    private void Start()
    {
        ApplyScale();
    }

    public void ApplyScale()
    {
        if (!_hasBaseScale)
        {
            Awake();
        }

        float y = transform.position.y;
        float t = Mathf.InverseLerp(TopY, BottomY, y);
        transform.localScale = _baseScale * Mathf.Lerp(MinScale, MaxScale, t);
    }
}
