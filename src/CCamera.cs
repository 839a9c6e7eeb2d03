/*
 * Drives an orthographic map camera that only takes input once FinishedLoading fires. Each frame,
 * touches are ignored whenever any of them is over UI. One finger pans, and a tap that moved less
 * than one world unit raycasts for an IClickableMap; two fingers pinch-zoom. Zoom changes
 * recompute the pan limits from fixed edges taken in Start, and every move goes through
 * UpdatePosition's clamp. The view is restored from PlayerPrefs in Start and saved on destroy once
 * the "Parts" tutorial is complete.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Midelio;

public class CCamera : MonoBehaviour
{
    public bool AllowInput = false;

    /// <summary>
    /// World-unit distance between two samples that starts a drag; after that, _moving stays true
    /// until EndInput.
    /// </summary>
    public float StartDragDistance;


    public float Sensibility;

    /// <summary>
    /// These bounds start as inspector values; after UpdateBorders they hold the allowed
    /// camera-centre range for the current zoom.
    /// </summary>
    public float MinX;
    public float MaxX;

    public float MinY;
    public float MaxY;

    /// <summary>
    /// Fixed outer map edges, computed once in Start from the inspector bounds plus margins.
    /// </summary>
    private float _leftEdge;
    private float _rightEdge;

    private float _topEdge;
    private float _botEdge;

    private Camera  _camera;
    private bool    _moving;
    /// <summary>
    /// _startInput is the gesture's first point, used for the tap test; _lastInput is the previous
    /// sample, used for the per-frame pan delta.
    /// </summary>
    private Vector3 _startInput;
    private Vector3 _lastInput;

    public float ZoomSensibility;
    public float MinSize;
    public float MaxSize;

    /// <summary>
    /// The first pinch frame only records the finger distance, so zooming begins on the next frame.
    /// </summary>
    private float _lastDistance;
    private bool  _zooming;

    private void OnEnable()
    {
        FinishedLoading.OnFinishLoading += LevelLoaded;
    }

    private void OnDisable()
    {
        FinishedLoading.OnFinishLoading -= LevelLoaded;
    }

    void LevelLoaded()
    {
        AllowInput = true;

    }

    void OnDestroy()
    {
        SaveCamera();
    }

    void SaveCamera()
    {
        // Nothing is saved before the "Parts" tutorial completes, so until then LoadCamera always
        // uses its defaults.
        if (Singleton<MidelioTutorial>.Instance.IsCompleted("Parts"))
        {
            PlayerPrefs.SetFloat("XCamPos", this.transform.position.x);
            PlayerPrefs.SetFloat("YCamPos", this.transform.position.y);
            PlayerPrefs.SetFloat("CamSize", _camera.orthographicSize);
        }
    }

    void LoadCamera()
    {
        // Defaults are used when no saved view exists.
        float x = PlayerPrefs.GetFloat("XCamPos", 43.0f);
        float y = PlayerPrefs.GetFloat("YCamPos", 16.0f);

        this.transform.position = new Vector3(x, y, -10f);
        _camera.orthographicSize = PlayerPrefs.GetFloat("CamSize", MinSize);
    }

    // Use this for initialization
    void Awake()
    {
        _camera = GetComponent<Camera>();
        AllowInput = false;
    }

    // Use this for initialization
    void Start()
    {
        float cameraSize = MinSize;

        // The margins let the view reach 4.5 units beyond the bounds sideways and 8 units
        // vertically.
        _leftEdge = MinX - 4.5f;
        _rightEdge = MaxX + 4.5f;

        _topEdge = MaxY + 8f;
        _botEdge = MinY - 8f;



        // On screens narrower than 9:16, size is set so that half-width (size*aspect) equals 4.5;
        // for example, aspect 0.5 gives size 9, which also becomes the zoom-in floor.
        if (_camera.aspect < (9f / 16f))
        {
            _camera.orthographicSize = 4.5f / _camera.aspect;
            MinSize = _camera.orthographicSize;
        }

        LoadCamera();

        // This runs after LoadCamera so the limits match the restored size and the restored
        // position is clamped.
        UpdateBorders();
    }

    // Update is called once per frame
    void Update()
    {

        if (AllowInput)
        {
            bool ignoreInput = false;

            // If any touch is over UI, the drag is cancelled rather than continued.
            ignoreInput = IsTouchingUIOnMobile();

            if (!ignoreInput)
            {
                MobileInput();
            }
            else
            {
                EndInput();
            }
        }
    }

    bool IsTouchingUIOnMobile() {
        bool result = false;

        if (Input.touchCount > 0) {
            for (int i = 0; i < Input.touchCount; i++) {
                if (IsPointerOverGameObject(Input.touches[i])) {
                    result = true;
                    break;
                }
            }
        }
        
        return result;
    }

    public bool IsPointerOverGameObject(Touch t)
    {
        // A pointer event at the touch position is raycast against every EventSystem raycaster;
        // any hit counts as over UI.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(t.position.x, t.position.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        return results.Count > 0;
    }

    /// <summary>
    /// Mouse version of MobileInput: the scroll wheel zooms and recomputes borders, and the left
    /// button pans or taps.
    /// </summary>
    void EditorInput()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f) {
            ZoomIn(ZoomSensibility);
            UpdateBorders();
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f) {
            ZoomOut(ZoomSensibility);
            UpdateBorders();
        }
        else if (Input.GetMouseButtonDown(0))
        {
            StartInput(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            MoveCamera(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            CheckClick(Input.mousePosition);
            EndInput();
        }
    }

    void MobileInput()
    {
        if (Input.touchCount > 1)
        {
            // Zooming happens only on frames where at least one of the first two fingers moved.
            if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved) {
                Zoom(Input.touches[0].position, Input.touches[1].position);
            }

        } else {
            // Leaving two-finger mode resets _zooming, so the next pinch starts from a fresh
            // distance instead of jumping.
            _zooming = false;

            if (Input.touchCount > 0) {
                if (Input.touches[0].phase == TouchPhase.Began) {
                    StartInput(Input.touches[0].position);
                } else if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary) {
                    MoveCamera(Input.touches[0].position);
                } else if (Input.touches[0].phase == TouchPhase.Ended) {
                    CheckClick(Input.touches[0].position);
                    EndInput();
                }
            }
        }

    }

    void UpdateBorders()
    {
        // Half the view width in world units. For example, size 5 and aspect 0.5625 give 2.8125,
        // so MinX = _leftEdge + 2.8125 and the view's left side stops at _leftEdge.
        float distanceX = _camera.orthographicSize * _camera.aspect;

        MinX = _leftEdge + distanceX;
        MaxX = _rightEdge - distanceX;

        MaxY = _topEdge - _camera.orthographicSize;
        MinY = _botEdge + _camera.orthographicSize;



        // The current position is re-clamped because the limits shift whenever size changes.
        UpdatePosition(this.transform.position);
    }

    void UpdatePosition(Vector3 position)
    {
        // Max is applied before Min, so if the view is wider than the map (MinX > MaxX) the centre
        // ends up at MaxX.
        float x = Mathf.Min(MaxX, Mathf.Max(MinX, position.x));
        float y = Mathf.Min(MaxY, Mathf.Max(MinY, position.y));
        _camera.transform.position = new Vector3(x, y, 0);
    }

    void ZoomIn(float sensibility)
    {
        // The step scales with frame time and is floored at MinSize; ZoomOut caps at MaxSize the
        // same way.
        _camera.orthographicSize -= Time.deltaTime * sensibility;
        _camera.orthographicSize = Mathf.Max(_camera.orthographicSize, MinSize);
    }

    void ZoomOut(float sensibility)
    {
        _camera.orthographicSize += Time.deltaTime * sensibility;
        _camera.orthographicSize = Mathf.Min(_camera.orthographicSize, MaxSize);
    }

    void Zoom(Vector3 inputA, Vector3 inputB) {
        if (!Midelio.Singleton<MidelioTutorial>.Instance.IsAnyTutorialRunning) {
            float distance = Vector3.Distance(inputA, inputB);
            if (_zooming) {
                // Fingers moving closer zooms out. The rate is change/Screen.height*200, so a 96
                // px change on a 1920 px screen gives 10, which is then multiplied by deltaTime.
                float deltaDistance = Mathf.Abs(distance - _lastDistance);
                if (distance < _lastDistance) {
                    ZoomOut(deltaDistance / Screen.height * 200f);
                } else if (distance > _lastDistance) {
                    ZoomIn(deltaDistance / Screen.height * 200f);
                }

                UpdateBorders();
            } else {
                _zooming = true;
            }
            _lastDistance = distance;
        }
    }
    void StartInput(Vector3 position)
    {
        _startInput = position;
        _lastInput = position;
    }

    void MoveCamera(Vector3 position)
    {
        // While a tutorial runs there is no panning, and _lastInput is not updated either.
        if (!Midelio.Singleton<MidelioTutorial>.Instance.IsAnyTutorialRunning) {
            Vector3 lastPosition = _camera.ScreenToWorldPoint(_lastInput);
            Vector3 currentPosition = _camera.ScreenToWorldPoint(position);

            // The threshold is checked in world units between consecutive samples, and once
            // crossed it stays crossed.
            if (Vector3.Distance(lastPosition, currentPosition) > StartDragDistance) {
                _moving = true;
            }

            if (_moving) {
                // The camera moves opposite to the finger so the map follows it, scaled by
                // Sensibility and frame time.
                Vector3 temp = _camera.transform.position + (lastPosition - currentPosition) *
                               Sensibility * Time.deltaTime;
                UpdatePosition(temp);
            }

            _lastInput = position;
        }
    }

    void CheckClick(Vector3 position)
    {
        // A tap means the gesture's start and release are less than one world unit apart, however
        // far the finger went in between.
        Vector3 lastPosition = _camera.ScreenToWorldPoint(_startInput);
        Vector3 currentPosition = _camera.ScreenToWorldPoint(position);
        if (Vector3.Distance(lastPosition, currentPosition) < 1) {
            // A 2D raycast from the tap's world point finds a collider; only one with an
            // IClickableMap component reacts.
            RaycastHit2D raycast = Physics2D.Raycast(currentPosition, Vector3.forward, 10f);
            if (raycast.collider != null) {
                IClickableMap imap = raycast.collider.gameObject.GetComponent<IClickableMap>();
                if (imap != null) {
                    imap.OnClick();
                }
            }
        }
    }

    void EndInput()
    {
        // Only clears the drag flag; the start and last points are reset by the next StartInput.
        _moving = false;
    }
}
