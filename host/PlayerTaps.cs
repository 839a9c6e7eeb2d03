// The player's part of a run: taps each of the given buttons once, after it has been on screen
// for a moment (as a player taps "continue" when the story shows it).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class PlayerTaps : MonoBehaviour
    {
        public Button[] Buttons;
        public float SecondsBeforeTap = 0.5f;

        private float?[] _shownSince;

        private void Update()
        {
            if (_shownSince == null) _shownSince = new float?[Buttons.Length];
            for (var i = 0; i < Buttons.Length; i++)
            {
                var button = Buttons[i];
                if (button == null || !button.isActiveAndEnabled || !button.interactable)
                {
                    _shownSince[i] = null;
                    continue;
                }
                if (_shownSince[i] == null) _shownSince[i] = Time.time;
                if (Time.time - _shownSince[i].Value < SecondsBeforeTap) continue;
                Debug.Log("[player] taps " + button.name);
                Buttons[i] = null;
                button.OnPointerClick(null);
            }
        }
    }
}
