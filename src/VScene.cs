/*
 * Hides the listed UI elements while a tutorial runs and shows them again when one completes; the
 * tutorial id is ignored.
 */
using Midelio;
using UnityEngine;

public class VScene : MonoBehaviour {

    public GameObject[] UIElements;

	void OnEnable() {
        BFEventsTutorial.OnTutorialStarted += TutorialStarted;
        BFEventsTutorial.OnTutorialCompleted += TutorialCompleted;
    }

    void OnDisable() {
        BFEventsTutorial.OnTutorialStarted -= TutorialStarted;
        BFEventsTutorial.OnTutorialCompleted -= TutorialCompleted;
    }

    void Start() {
        // Handles a tutorial that started before this object subscribed, whose start event it
        // therefore never received.
        if(Singleton<MidelioTutorial>.Instance.IsAnyTutorialRunning) {
            TutorialStarted(Singleton<MidelioTutorial>.Instance.TutorialRunning);
        }
    }

    void TutorialStarted(string id) {
        for(int i = 0; i < UIElements.Length; i++) {
            UIElements[i].SetActive(false);
        }
    }

    void TutorialCompleted(string id) {
        for(int i = 0; i < UIElements.Length; i++) {
            UIElements[i].SetActive(true);
        }
    }
}
