/*
 * One language entry: it shows the localized name but passes the raw key to LanguageDropdown when
 * picked.
 */
using TMPro;
using UnityEngine;

public class VLanguageOption : MonoBehaviour
{
    public TextMeshProUGUI Text;

    private string _name;

    public void ConfigLanguageOption(string name)
    {
        Text.text = Localization.Get(name);
        _name = name;
    }

    public void SelectOption()
    {
        LanguageDropdown.SelectLanguage(_name);
    }
}
