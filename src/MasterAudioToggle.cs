/*
 * Button that mutes or unmutes either all music playlists or the SFX bus, chosen by Type, and
 * keeps the choice in PlayerPrefs as 1 for on or 0 for off. Awake reads the stored value,
 * defaulting to on, and applies the mute. Start and every click then set EnabledSprite to match.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

public class MasterAudioToggle : MonoBehaviour
{
    public AudioType Type;
    public GameObject EnabledSprite;
    public string ClickSound = "boton";

    private bool _isOn;

    void Awake()
    {
        if (Type == AudioType.MUSIC)
        {
            _isOn = PlayerPrefs.GetInt("MusicSetting", 1) == 1? true : false;
            if (!_isOn)
            {
                MasterAudio.MuteAllPlaylists();
            }
        }
        if (Type == AudioType.SFX)
        {
            _isOn = PlayerPrefs.GetInt("SoundSetting", 1) == 1 ? true : false;
            if (!_isOn)
            {
                MasterAudio.MuteBus("SFX");
            }
        }
    }

    void Start()
    {
        HandleChange();
    }

    public void ButtonClicked()
    {
        MasterAudio.PlaySound(ClickSound);
        _isOn = !_isOn;
        if (Type == AudioType.MUSIC)
        {
            // The mixer state is toggled rather than set, so it stays in step with _isOn only
            // while Awake's initial mute matched the stored setting.
            MasterAudio.ToggleMuteAllPlaylists();
            PlayerPrefs.SetInt("MusicSetting", Convert.ToInt32(_isOn));
        }
        if (Type == AudioType.SFX)
        {
            MasterAudio.ToggleMuteBus("SFX");
            PlayerPrefs.SetInt("SoundSetting", Convert.ToInt32(_isOn));
        }
        HandleChange();
    }

    void HandleChange()
    {
        if (_isOn)
        {
            EnabledSprite.SetActive(true);
        }
        else
        {
            EnabledSprite.SetActive(false);
        }
    }
}
