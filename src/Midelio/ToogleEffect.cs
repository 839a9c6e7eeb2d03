/*
 * Base of the toggles that switch a saved on/off setting. PreferenceKey names the PlayerPrefs key
 * (1 on, the default, 0 off). Turning the Toggle on this object saves its state under the key and
 * calls ValueChanged; subclasses add what the setting does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Midelio
{
    public class ToogleEffect : MonoBehaviour
    {
        public string PreferenceKey;

        private Toggle _toggle;

        /// <summary>
        /// The Toggle is set from the saved value before listening, so this doesn't write it back.
        /// </summary>
        protected virtual void OnEnable()
        {
            _toggle = GetComponent<Toggle>();
            if (_toggle != null)
            {
                _toggle.isOn = PlayerPrefs.GetInt(PreferenceKey, 1) == 1;
                _toggle.onValueChanged.AddListener(Toggled);
            }
        }

        protected virtual void OnDisable()
        {
            if (_toggle != null)
            {
                _toggle.onValueChanged.RemoveListener(Toggled);
            }
        }

        public virtual void ValueChanged()
        {
        }

        private void Toggled(bool isOn)
        {
            PlayerPrefs.SetInt(PreferenceKey, isOn ? 1 : 0);
            PlayerPrefs.Save();
            ValueChanged();
        }
    }
}
