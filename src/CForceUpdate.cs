/*
 * Shows a blocking update panel when game data raises a force-update event, and lets a button open
 * a store link. The _showing flag lets the panel show only once. Nothing here resets that flag, so
 * later events are ignored.
 */
using UnityEngine;
using System.Collections;
using WellFired;
using System.Collections.Generic;
using Midelio;

public class CForceUpdate : MonoBehaviour {

    public GameObject Panel;
    public string AndroidURL;
    public string IosURL;

    bool _showing;

    PanelAnimator _panelAnimator;

    void OnEnable()
    {
        PFGameData.OnForceUpdate += ShowForceUpdate;
    }

    void OnDisable()
    {
        PFGameData.OnForceUpdate -= ShowForceUpdate;
    }

    /// <summary>
    /// Panel must carry a PanelAnimator; it is fetched once here for ShowPanel to use.
    /// </summary>
    private void Awake()
    {
        _panelAnimator = Panel.GetComponent<PanelAnimator>();
    }

    public void GoToStore()
    {
        Application.OpenURL(AndroidURL);
    }

    public void ShowForceUpdate()
    {
        if (!_showing)
        {
            _showing = true;
            ShowPanel();
        }
    }

    void ShowPanel()
    {
        Panel.SetActive(true);
        float animDuration = 0;
        _panelAnimator.PanelStartedShowing();
        animDuration = _panelAnimator.PlayForward();
        StartCoroutine(WaitUntilPanelFullyShown(animDuration));
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the panel is marked fully shown after its
    /// animation even while the game is paused.
    /// </summary>
    IEnumerator WaitUntilPanelFullyShown(float animDuration)
    {
        yield return new WaitForSecondsRealtime(animDuration);
        _panelAnimator.PanelFullyShown();
    }
}
