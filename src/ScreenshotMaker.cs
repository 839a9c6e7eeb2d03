/*
 * Captures the screen to a file, scaled by Multiplier, from the context menu or the S key. With
 * autogenerateNames, each shot gets a random numeric file name inside Path; otherwise Path is the
 * full file name.
 */
using UnityEngine;

public class ScreenshotMaker : MonoBehaviour
{
    public string Path;
    public int    Multiplier = 1;
    public bool   autogenerateNames = true;

    // Use this for initialization
    void Start() {
        if (string.IsNullOrEmpty(Path)) {
            // An empty Path falls back to the persistent data folder.
            Path = Application.persistentDataPath + "/";
        }
    }

    [ContextMenu("GetScreenshot")]
    public void GetScreenshot() {
        if (!this.autogenerateNames) {
            ScreenCapture.CaptureScreenshot(Path, Multiplier);
        } else {
            // The name is a random float in the 0–100 range, such as "42.1337.png", so two shots
            // can collide.
            ScreenCapture.CaptureScreenshot(Path + Random.Range(0f, 100f).ToString() + ".png", Multiplier);
        }
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.S)) {
            GetScreenshot();
        }
    }
}
