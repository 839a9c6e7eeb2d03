/*
 * Shows a no-connection panel on demand, hides it on Reconnect and then reloads the game through a
 * named level. The _showing flag keeps repeated Show or Reconnect calls from restarting the
 * animations. Each step waits in real time for the PanelAnimator duration before marking the panel
 * fully shown or hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Midelio;

public class CNoConnection : Singleton<CNoConnection> {

	public GameObject Panel;

	PanelAnimator _panelAnimator;
	bool _showing;

	/// <summary>
	/// The new keyword hides the base class's Awake, so base.Awake is called to keep the base
	/// class's own Awake work.
	/// </summary>
	protected new void Awake()
	{
		base.Awake();
		_panelAnimator = Panel.GetComponent<PanelAnimator>();
	}

	public void Show()
	{
		if (!_showing)
		{
			_showing = true;
			ShowPanel();
		}
	}

	public void Reconnect()
	{
		if (_showing)
		{
			_showing = false;
			HidePanel();
		}
	}

	#region Showing
	void ShowPanel()
	{
		Panel.SetActive(true);
		float animDuration = 0;
        _panelAnimator.PanelStartedShowing();
		animDuration = _panelAnimator.PlayForward();
		StartCoroutine(WaitUntilPanelFullyShown(animDuration));
	}

	IEnumerator WaitUntilPanelFullyShown(float animDuration)
	{
		yield return new WaitForSecondsRealtime(animDuration);
        _panelAnimator.PanelFullyShown();
	}
	#endregion

	#region Hidding
	void HidePanel()
	{
        _panelAnimator.PanelStartedHiding();
		float animDuration = _panelAnimator.PlayBackwards();
		StartCoroutine(WaitUntilPanelFullyHidden(animDuration));
	}

	/// <summary>
	/// The level loads only after the hide animation has finished and the panel has been
	/// deactivated.
	/// </summary>
	IEnumerator WaitUntilPanelFullyHidden(float animDuration)
	{
		yield return new WaitForSecondsRealtime(animDuration);

		_panelAnimator.PanelFullyHidden();
		Panel.SetActive(false);

        BFHelpers.Instance.LoadLevel("00b Loaders", true);
	}
	#endregion
}
