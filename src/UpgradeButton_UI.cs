/*
 * Button that toggles between an Upgrade look and a Cancel look by setting its colour and label
 * text. It starts as Upgrade in Awake and returns to Upgrade whenever it is disabled, so
 * re-enabling shows Upgrade.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeButton_UI : MonoBehaviour {

    public Color UpgradeColor;
    public Color CancelColor;

    public Image Button;
    public TextMeshProUGUI ButtonText;

    private bool isUpgrade = true;

    private void Awake() {
        Upgrade();
    }

    private void OnDisable() {
        Upgrade();
    }

    void Upgrade() {

        Button.color = UpgradeColor;
        ButtonText.text = "Upgrade";
        isUpgrade = true;

    }

    void Cancel() {

        Button.color = CancelColor;
        ButtonText.text = "Cancel";
        isUpgrade = false;

    }

    private void OnClick() {

        isUpgrade = !isUpgrade;

        if(isUpgrade) {
            Upgrade();
        } else {
            Cancel();
        }
    }
}
