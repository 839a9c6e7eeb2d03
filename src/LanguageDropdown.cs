/*
 * Shows a pooled list of language options under a panel and hides the panel once a language is
 * picked. SelectLanguage broadcasts a name through the static OnSelectLanguage event, and each
 * enabled dropdown is subscribed to it. On that call a dropdown plays the click sound, applies the
 * language through Localization and hides its panel. SiwtchView switches between showing and
 * hiding by reading _showing.
 */
using System;
using System.Collections.Generic;
using Midelio;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class LanguageDropdown : MonoBehaviour
{
    public Image Dropdown;
    public string LanguageBundle;
    public string LanguagePrefab;
    public String ClickSound = "boton";

    private List<GameObject> _options;
    private Boolean _showing;

    /// <summary>
    /// Static, so a call from any option reaches every enabled dropdown; the null check in
    /// SelectLanguage covers the case where no dropdown is enabled.
    /// </summary>
    public static System.Action<string> OnSelectLanguage;

    public static void SelectLanguage(string name)
    {
        if (OnSelectLanguage != null)
        {
            OnSelectLanguage(name);
        }
    }

    private void OnEnable()
    {
        OnSelectLanguage += HideDropdown;
    }

    private void OnDisable()
    {
        OnSelectLanguage -= HideDropdown;
    }

    public void ShowDropdown()
    {
        MasterAudio.PlaySound(ClickSound);
        // Options from an earlier opening go back to the pool before new ones are taken, so
        // repeated openings don't stack duplicate entries.
        if (_options == null)
        {
            _options = new List<GameObject>();
        }
        else
        {
            for (int i = 0; i < _options.Count; i++)
            {
                ObjectPool.Instance.PoolObject(_options[i], true);
            }
            _options.Clear();
        }

        // Height grows by 90 per known language, so four languages give a 430 by 360 panel.
        Dropdown.rectTransform.sizeDelta = new Vector2(430, 90 * Localization.knownLanguages.Length);

        for (int i = 0; i < Localization.knownLanguages.Length; i++)
        {
            var obj = ObjectPool.Instance.GetObjectForType(LanguageBundle, LanguagePrefab);

            var opt = obj.GetComponent<VLanguageOption>();

            opt.ConfigLanguageOption(Localization.knownLanguages[i]);
            obj.transform.SetParent(Dropdown.transform);
            obj.transform.localScale = Vector3.one;
            _options.Add(obj);
        }
        Dropdown.gameObject.SetActive(true);
        _showing = true;
    }

    public void HideDropdown(String name)
    {
        MasterAudio.PlaySound(ClickSound);
        Localization.SelectLanguage(name);
        HideDropdown();
    }

    private void HideDropdown()
    {

        Dropdown.gameObject.SetActive(false);
        _showing = false;
    }

    public void SiwtchView()
    {
        if (_showing)
        {
            HideDropdown();
        }
        else
        {
            ShowDropdown();
        }

    }
}
