/*
 * Button that turns a camera-shake preference on or off, stored in PlayerPrefs under ShakeCam as 1
 * or 0, with on as the default.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ShakeToogle : MonoBehaviour
{
    public GameObject EnabledSprite;
    public string ClickSound = "boton";
    private bool _isOn;

    void Awake()
    {
       _isOn = PlayerPrefs.GetInt("ShakeCam", 1) == 1 ? true : false;
    }

    void Start()
    {
        HandleChange();
    }

    public void ButtonClicked()
    {
        MasterAudio.PlaySound(ClickSound);
        _isOn = !_isOn;
        // HandleChange both updates the sprite and writes the preference, so the click is saved
        // there; Start also writes back the value it loaded.
        HandleChange();
    }

    void HandleChange()
    {
        if (_isOn)
        {
            EnabledSprite.SetActive(true);
            PlayerPrefs.SetInt("ShakeCam",1);
        }
        else
        {
            EnabledSprite.SetActive(false);
            PlayerPrefs.SetInt("ShakeCam",0);
        }
    }
}
