/*
 * Shows the Unity Cloud Build manifest's info text in a TextMeshPro label at start, or on demand
 * from the context menu.
 */
using TMPro;
using UnityEngine;

public class VersionNumberBinder : MonoBehaviour {
	public TextMeshProUGUI Text;

	// Use this for initialization
	void Start () {
        UpdateVersion();
    }

    [ContextMenu("UpdateVersion")]
    void UpdateVersion() {
        Text.text = UnityCloudBuildManifest.GetInfoText();
    }
}
