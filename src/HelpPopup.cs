/*
 * Shows a localized help title and text, placed 300 units horizontally from the press point toward
 * the center.
 */
using TMPro;
using UnityEngine;

public class HelpPopup : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;

    private Camera _uiCamera;

    public void Setup(string titleKey, string descriptionKey, Vector3 worldPos)
    {
        Title.text = Localization.Get(titleKey);
        Description.text = Localization.Get(descriptionKey);

        var x = 0f;
        var y = worldPos.y;
        // An x of -200 becomes 100 and an x of 400 becomes 100; y is kept.
        if (worldPos.x < 0)
        {
            x = worldPos.x + 300;
        }
        else
        {
            x = worldPos.x - 300;
        }

        transform.localPosition = new Vector3(x, y, 0);
    }
}
