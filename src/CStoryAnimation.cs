/*
 * Runs the intro story as a loading step. StartLoading finishes at once when the FTUE tutorial is
 * already complete; otherwise it starts the story and waits for Continue to report that loading is
 * finished. Start derives the orthographic camera size from the screen aspect, and Update
 * re-applies it every frame. PathStarted and PathEnded change the text of the continue button, and
 * PathEnded also bounces the button in and then pulses it forever.
 */
using Midelio;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CStoryAnimation : ILoadable {

	public static bool Shown = false;

	public Camera _cam;
	public Animator CameraAnimator;
	public GameObject FullImage;
	public TextMeshProUGUI ContinueButton;

	private float _sizeRatio;
	public static System.Action OnStartStory;

	public float ScaleTime = 3f;
	public float SizeFactor = 7.5f;

	private void Start()
	{
		AdjustCameraSize();
	}

	[ContextMenu("AdjustCameraSize")]
	void AdjustCameraSize()
	{
		// With the default factor, an aspect of 0.5625 gives a ratio of 1 and a size of 7.5. A
		// wider aspect of 0.75 gives a ratio of about 1.33 and a size of 5.625.
		_sizeRatio = _cam.aspect / 0.5625f;
		_cam.orthographicSize = (SizeFactor) / _sizeRatio;
	}

	public override void StartLoading()
	{
		if (Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"))
		{
			Shown = true;
			FinishedLoading();
		}
		else
		{
			Shown = false;
			if (OnStartStory != null)
				OnStartStory();

			// -1 is SleepTimeout.NeverSleep, which keeps the screen awake while the story plays;
			// Continue later sets -2, SleepTimeout.SystemSetting.
			Screen.sleepTimeout = -1;
			BFHelpers.HideLoading(null);
			ContinueButton.gameObject.SetActive(true);
			CameraAnimator.enabled = true;
		}
	}

	public void PathStarted()
	{
		ContinueButton.text = Localization.Get("skip_story");
	}

	public void PathEnded()
	{
		FullImage.SetActive(true);
		ContinueButton.text = Localization.Get("tap_continue");
		ContinueButton.gameObject.transform.localScale = Vector3.zero;
		// The pulse loops without end (-1 loops, yoyo between 1 and 1.1); it starts only after the
		// 0.5 s bounce-in completes.
		ContinueButton.gameObject.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce).OnComplete(delegate
		{
			ContinueButton.gameObject.transform.DOScale(1.1f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		});
	}

	public void StartZoomOut()
	{
		StartCoroutine(ScaleAnimation());
	}

	void Update()
	{
		// Reuses the ratio cached in Start, so changes to SizeFactor apply live but aspect changes
		// after Start are not picked up.
		_cam.orthographicSize = (SizeFactor) / _sizeRatio;
	}


	System.Collections.IEnumerator ScaleAnimation()
	{
		Vector3 startPos = transform.position;
		Vector3 finalPos = new Vector3(0f, 0f, -10f);
		float initialSize = _cam.orthographicSize;
		float ct = 0;

		yield return new WaitForSeconds(0.5f);

		while (ct < ScaleTime)
		{
			yield return null;
			ct += Time.deltaTime;
		}

		yield return new WaitForSeconds(0.1f);
	}

	public void Continue()
	{
		// The Shown guard makes FinishedLoading run only once per story, however many times
		// Continue is called.
		if (!Shown)
		{
			Screen.sleepTimeout = -2;
			Shown = true;
			FinishedLoading();
		}
	}
}
