/*
 * Fills one achievement row by clearing the icon and reading the title and description from
 * localization keys built from the id. For example, id 3 reads achievement_3_title.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VAchievementItem : MonoBehaviour
{
    public Image Icon;

    public TextMeshProUGUI Title,
        Description,
        Amount;

    public void ConfigVAchievementItem(int id)
    {
        Icon.sprite = null;
        Title.text = Localization.Get($"achievement_{id}_title");
        Description.text = Localization.Get($"achievement_{id}_description");
        int progress = 10;
        int required = 12;
        Amount.text = string.Format("{0}/{1}", progress, required);
    }
}
