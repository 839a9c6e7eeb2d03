/*
 * A toggle that stores the vibration setting in PlayerPrefs under "Vibration", 1 for on and 0 for
 * off. Awake reads the setting, and Start and each click show the sprite and write the value back.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class VibrationToogle : MonoBehaviour
{
    public string ClickSound = "boton";
    public GameObject EnabledSprite;

    private bool _isOn;

    private void Awake()
    {
        // The default of 1 means vibration starts on when nothing is stored; any stored value
        // other than 1 counts as off.
        _isOn = PlayerPrefs.GetInt("Vibration", 1) == 1 ? true : false;
    }

    private void Start()
    {
        HandleChange();
    }

    public void ButtonClicked()
    {
        MasterAudio.PlaySound(ClickSound);
        _isOn = !_isOn;
        // Each click flips the setting and saves it at once through HandleChange.
        HandleChange();
    }

    private void HandleChange()
    {
        if (_isOn)
        {
            EnabledSprite.SetActive(true);
            PlayerPrefs.SetInt("Vibration", 1);
        }
        else
        {
            EnabledSprite.SetActive(false);
            PlayerPrefs.SetInt("Vibration", 0);
        }
    }
}
