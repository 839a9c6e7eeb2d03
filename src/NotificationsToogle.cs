/*
 * Button that flips the enabled flag on LocalNotificationsController and shows EnabledSprite while
 * the flag is on. The flag is read once in Awake, so a change made elsewhere is picked up only by
 * a toggle created later.
 */
using Midelio;
using DarkTonic.MasterAudio;
using UnityEngine;

public class NotificationsToogle : MonoBehaviour
{
    public GameObject EnabledSprite;
    public string ClickSound = "boton";

    private bool _isOn;

    void Awake()
    {
        _isOn = LocalNotificationsController.Instance.Enabled;
    }

    void Start()
    {
        HandleChange();
    }

    public void ButtonClicked()
    {
        MasterAudio.PlaySound(ClickSound);
        _isOn = !_isOn;
        LocalNotificationsController.Instance.Enabled = _isOn;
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
