/*
 * Dims the screen with a material that leaves a circular hole and draws a white ring image over
 * the hole, keeping both on a world object seen through Cam. Focus, clear and close requests
 * arrive through CircleTutorialEvents. Focusing animates Radius and position together in a
 * coroutine, and afterwards Update keeps following the target. The shader, the ring and the
 * raycast filter all read Radius and _size, so clicks reach the UI below only inside the circle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TutorialCircleController : MonoBehaviour, ICanvasRaycastFilter 
{
	public Canvas Canvas;
	public Camera Cam;
	public Transform ObjectToFollow;
	public Image WhiteCircle;

	[Header("Look & Feel")]
	public Color CircleDefaultColor = Color.white;
	public Color LayerDefaultColor = Color.black;

	[Header("Animation")]
	[Range(0,1)]
	public float Radius;

	Material _mat;
	Renderer _rend;
	Image _img;

	/// <summary>
	/// _size is the reference size in canvas units, and Radius times its width gives the hole's
	/// radius in those units.
	/// </summary>
	Vector2 _size;
	RectTransform _canvasRect;
	/// <summary>
	/// Stops Update from moving the circle while AnimateRadius is positioning it.
	/// </summary>
	bool _followOnUpdate = true;
	/// <summary>
	/// Set by TurnBlack so that the next animation starts at the new target instead of sliding over
	/// from the old one.
	/// </summary>
	bool _isBlack;

	[SerializeField]
	Vector2 _Offset;

	public float DefaultRadiusAnimationDuration = .5f;

	void OnEnable()
	{
		CircleTutorialEvents.OnFocusOnTarget += FocusOnTarget;
		Midelio.BFEventsTutorial.OnTutorialCompleted += TutorialCompleted;

		CircleTutorialEvents.OnClearTarget += ClearTarget;
		CircleTutorialEvents.OnClearTargetWithAlpha += ClearTargetWithAlpha;
		CircleTutorialEvents.OnTurnBlack += TurnBlack;

		_rend = GetComponent<Renderer>();
		_img = GetComponent<Image>();

		if(_rend != null)
		{
			_size = _rend.material.mainTextureScale;
			_mat = _rend.material;
		}
		else if(_img != null)
		{
			_mat = _img.material;

			_canvasRect = Canvas.GetComponent<RectTransform>();
			_size = new Vector2(_canvasRect.rect.width, _canvasRect.rect.height);
		}

		WhiteCircle.enabled = false;
		WhiteCircle.color = CircleDefaultColor;
		_mat.SetColor("_Color", LayerDefaultColor);

		_img.enabled = false;
	}

	void OnDisable()
	{
		CircleTutorialEvents.OnFocusOnTarget -= FocusOnTarget;
		Midelio.BFEventsTutorial.OnTutorialCompleted -= TutorialCompleted;

		CircleTutorialEvents.OnClearTarget -= ClearTarget;
		CircleTutorialEvents.OnClearTargetWithAlpha -= ClearTargetWithAlpha;
		CircleTutorialEvents.OnTurnBlack -= TurnBlack;
	}

	void TurnBlack(float duration)
	{
		StartCoroutine(AnimateRadius(0, duration, ObjectToFollow.position));
		// StartCoroutine runs AnimateRadius up to its first yield before this line, so this
		// closing animation does not see the flag itself.
		_isBlack = true;
	}

	void ClearTargetWithAlpha(float duration)
	{
		StartCoroutine(ClearWithAlpha(duration));
	}

	IEnumerator ClearWithAlpha(float duration)
	{
		float from = _mat.GetColor("_Color").a;
		float startTime = Time.time;

		while(Time.time - startTime < duration)
		{
			// Fades from the current alpha to zero; for example, starting at 0.8, the halfway
			// point gives 0.4.
			float a = Mathf.SmoothStep(from, 0, (Time.time - startTime)/duration);

			_mat.SetColor("_Color", new Color(0, 0, 0, a));
			WhiteCircle.color = new Color(1f, 1f, 1f, a);

			yield return new WaitForEndOfFrame();
		}

		ResetCircle();
	}

	void ClearTarget()
	{
		ResetCircle();
	}

	void TutorialCompleted(string tutId)
	{
		WhiteCircle.enabled = false;
		_img.enabled = false;
	}

	void FocusOnTarget(TutorialFocusConfig tutorialFocus)
	{
		WhiteCircle.enabled = true;
		_img.enabled = true;

		Vector3 previousPosition = ObjectToFollow != null ? ObjectToFollow.position : Cam.transform.position;
		ObjectToFollow = tutorialFocus.ObjectToFocus;
		_Offset = tutorialFocus.Offset;

		// OnEnable assigns _canvasRect only when an Image is present.
		_size = new Vector2(_canvasRect.rect.width, _canvasRect.rect.height);
		_followOnUpdate = false;
			
		StartCoroutine(AnimateRadius(tutorialFocus.BubbleRadius, tutorialFocus.CloseUpAnimationDuration, previousPosition));
	}

	void ResetCircle()
	{
		WhiteCircle.enabled = false;
		_img.enabled = false;

		_mat.SetColor("_Color", LayerDefaultColor);
		WhiteCircle.color = CircleDefaultColor;

		// Radius 1 makes the next focus shrink from fully open.
		Radius = 1f;
	}

	IEnumerator AnimateRadius(float bubbleRadius, float duration, Vector3 previousPosition = new Vector3())
	{
		if(duration <= 0)
			duration = DefaultRadiusAnimationDuration;

		if(_isBlack)
		{
			_isBlack = false;
			previousPosition = ObjectToFollow.position;
		}

		float startTime = Time.time;
		float from = Radius;
		float perc = Time.time - startTime;
		_followOnUpdate = false;

		while(Time.time - startTime < duration)
		{
			perc = (Time.time - startTime)/duration;
			// Going from 1 to 0.113 over 0.5 s, at 0.25 s perc is 0.5 and Radius is 0.5565.
			Radius = Mathf.Lerp(from, bubbleRadius, perc);

			UpdateCirclePosition(Vector3.Lerp(previousPosition, ObjectToFollow.position, perc));

			yield return new WaitForEndOfFrame();
		}

		// The loop can end before perc reaches 1, so the final radius and position are set exactly
		// here.
		Radius = Mathf.Lerp(from, bubbleRadius, 1);
		UpdateCirclePosition(Vector3.Lerp(previousPosition, ObjectToFollow.position, 1));
		_followOnUpdate = true;
	}

	void Update () 
	{
		if(ObjectToFollow != null && _followOnUpdate)
			UpdateCirclePosition(ObjectToFollow.position);
		
		// Set every frame, in edit mode as well, so changes to the Radius slider show on the
		// material.
		_mat.SetFloat("_Radius", Radius);
	}
		
	void UpdateCirclePosition(Vector3 objectPosition)
	{
		Vector3 screenPos = Cam.WorldToScreenPoint(objectPosition);
		screenPos = new Vector3 (screenPos.x + _Offset.x, screenPos.y + _Offset.y, screenPos.z);

		// y is scaled by height over width so the shader's hole stays round; at 1920x1080 with the
		// target centred this gives x 0.5 and y 0.28125.
		_mat.SetVector ("_Position", new Vector4(
			screenPos.x/Cam.pixelWidth, 
			(screenPos.y/Cam.pixelHeight) * (_size.y/_size.x), _size.x, _size.y));
		
		WhiteCircle.rectTransform.localScale = new Vector3 (Radius * 2, Radius * 2, 1);
		WhiteCircle.rectTransform.anchoredPosition = new Vector2(
			screenPos.x/Cam.pixelWidth * _size.x, screenPos.y/Cam.pixelHeight * _size.y);
	}

	bool ICanvasRaycastFilter.IsRaycastLocationValid (Vector2 sp, Camera eventCamera)
	{
		float screenPosX = sp.x / Screen.width * _size.x;

		float screenPosY = sp.y/ Screen.height * _size.y;

		Vector2 circlePos = WhiteCircle.rectTransform.anchoredPosition;

		float dist = Vector2.Distance(new Vector2(screenPosX, screenPosY), circlePos);
		// Returns true outside the circle, so the dim layer takes the click there; with a width of
		// 1080 and Radius 0.113, clicks within about 122 units of the centre pass through.
		return dist > (Radius * _size.x);
	}
}
