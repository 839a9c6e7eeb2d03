/*
 * Initial base area that opens the profile panel when clicked, but only after FinishedLoading
 * fires and while no tutorial runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Midelio;

public class CInitialBaseMap : MonoBehaviour, IClickableMap {
    private bool _allonInput;

    private void OnEnable() {
        FinishedLoading.OnFinishLoading += LevelLoaded;
    }

    private void OnDisable() {
        FinishedLoading.OnFinishLoading -= LevelLoaded;
    }

    void LevelLoaded() {
        _allonInput = true;
    }

    void Awake() {
        // Clicks are blocked until the loading event arrives.
        _allonInput = false;
    }

    public void OnClick() {
        if (!Midelio.Singleton<MidelioTutorial>.Instance.IsAnyTutorialRunning && _allonInput) {
            BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ProfileUI);
        }
    }
}
