/*
 * Drives a material that draws a full-screen layer with a circular window around a target. Any
 * code can call the static FocusOnTarget, and every enabled instance receives it through
 * OnFocusOnTarget, stores the target and animates Radius with a coroutine. Update sends Radius to
 * the shader each frame. Once an animation has finished, Update also moves the circle to follow
 * the target. The circle centre is sent as a screen position divided by the camera's pixel size,
 * and the texture scale read in Start corrects the aspect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackLayer : MonoBehaviour
{
    public Camera Cam;
    public Transform ObjectToFollow;
    private Material _mat;
    private Renderer _rend;

    private Vector2 _size;
    [SerializeField] private Vector2 _Offset;

    /// <summary>
    /// Instances subscribe in OnEnable and unsubscribe in OnDisable, so one call reaches every
    /// enabled layer.
    /// </summary>
    public static System.Action<Transform, float, float, float> OnFocusOnTarget;

    public float Radius = 2f;
    public float DefaultRadiusAnimationDuration = 3f;
    private bool _followOnUpdate;
    public Color LayerDefaultColor = Color.black;

    // Static instance fire the FocusTarget action
    public static void FocusOnTarget(Transform target, float startRadius, float endRadius, float duration)
    {
        // With no enabled instance the delegate is null and the call does nothing.
        if (OnFocusOnTarget != null)
            OnFocusOnTarget(target, startRadius, endRadius, duration);
    }
    private void OnEnable()
    {
        OnFocusOnTarget += FocusTarget;
    }

    private void OnDisable()
    {
        OnFocusOnTarget -= FocusTarget;
    }
    private void Start()
    {
        _rend = GetComponent<Renderer>();
        if(_rend != null)
        {
            // Reading Renderer.material gives this renderer its own material instance, so the
            // colour and shader values set here leave other objects using the same asset
            // untouched.
            _size = _rend.material.mainTextureScale;
            _mat = _rend.material;
            _mat.SetColor("_Color", LayerDefaultColor);
        }

        if(Cam == null)
        {
            Cam = Camera.main;
        }
    }
    void UpdateCirclePosition(Vector3 objectPosition)
    {
        Vector3 worldPosition = Cam.WorldToScreenPoint(objectPosition);
        worldPosition = new Vector3(worldPosition.x + _Offset.x, worldPosition.y + _Offset.y, worldPosition.z);
        // Example: pixel size 1920x1080, target at screen (960, 540), zero offset and _size (1, 2)
        // give x = 0.5 and y = 0.5 * 2 = 1.0, with _size itself passed in z and w.
        _mat.SetVector("_Position", new Vector4(worldPosition.x / Cam.pixelWidth, worldPosition.y / Cam.pixelHeight * (_size.y / _size.x), _size.x, _size.y));
    }
    private void Update()
    {
        if (ObjectToFollow != null && _followOnUpdate)
        {
            UpdateCirclePosition(ObjectToFollow.position);
        }
        // Radius reaches the shader only here, so the coroutine's changes take effect on the
        // following Update.
        _mat.SetFloat("_Radius", Radius);
    }
    void FocusTarget(Transform Target, float startRadius, float endRadius, float duration)
    {
        ObjectToFollow = Target;
        StartCoroutine(AnimateRadius(startRadius, endRadius, duration));
    }

    // Coroutine that animates the Radius of the Circle
    IEnumerator AnimateRadius(float startRadius, float endRadius, float duration)
    {
        if(duration <= 0)
        {
            duration = this.DefaultRadiusAnimationDuration;
        }

        float startTime = Time.time;
        float perc = UnityEngine.Time.time - startTime;
        // Following is paused while the radius animates, so the circle is placed once at the
        // target's current position and stays there until the animation ends.
        _followOnUpdate = false;
        UpdateCirclePosition(ObjectToFollow.position);
        while (Time.time - startTime < duration)
        {
            perc = (Time.time - startTime) / duration;
            // Example: start 2, end 0.3 and duration 4 give perc 0.5 and Radius 1.15 two seconds
            // in.
            Radius = Mathf.Lerp(startRadius, endRadius, perc);
            yield return new WaitForEndOfFrame();
        }
        // The loop stops before perc reaches 1, so the exact end value is set here.
        Radius = endRadius;
        _followOnUpdate = true;
    }

    [ContextMenu("Test")]
    public void Test()
    {
        FocusOnTarget(ObjectToFollow, 2f,0.3f,4f);
    }
}
