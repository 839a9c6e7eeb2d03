/*
 * A countdown shown in a label. Template says how the remaining time is written: {h}, {m} and {s}
 * become the hours, minutes and seconds, each with two digits. The countdown runs on unscaled
 * time, so it keeps going while the game is paused. When it reaches zero it stops and calls the
 * finish callback.
 */
using System;
using TMPro;
using UnityEngine;

namespace Midelio
{
    public class Timer : MonoBehaviour
    {
        [Tooltip("The label the time is written to; this object's own if left empty")]
        public TextMeshProUGUI Label;

        public string Template = "{h}:{m}:{s}";

        private bool _running;
        private float _endTime;
        private float _nextTick;
        private int _tickSeconds;
        private Action _onFinished;
        private Action _onTick;

        /// <summary>
        /// Counts down from time. onTick, if given, runs every tickSeconds seconds, or every second
        /// when tickSeconds is 0, for labels that depend on the time left.
        /// </summary>
        public void StartTimer(TimeSpan time, Action onFinished, int tickSeconds = 0, Action onTick = null)
        {
            _endTime = Time.unscaledTime + (float)time.TotalSeconds;
            _onFinished = onFinished;
            _onTick = onTick;
            _tickSeconds = tickSeconds > 0 ? tickSeconds : 1;
            _nextTick = Time.unscaledTime;
            _running = true;
            // The first tick and the finish wait for Update, so they never run inside this call.
            SetLabel(TimeSpan.FromSeconds(Math.Ceiling(Math.Max(0.0, time.TotalSeconds))));
        }

        /// <summary>
        /// Stops without calling the finish callback.
        /// </summary>
        public void StopTimer()
        {
            _running = false;
            _onFinished = null;
            _onTick = null;
        }

        private void Update()
        {
            if (_running)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            float remaining = Mathf.Max(0f, _endTime - Time.unscaledTime);
            SetLabel(TimeSpan.FromSeconds(Math.Ceiling(remaining)));

            if (_onTick != null && Time.unscaledTime >= _nextTick)
            {
                _nextTick = Time.unscaledTime + _tickSeconds;
                _onTick();
            }

            if (remaining <= 0f)
            {
                var onFinished = _onFinished;
                StopTimer();
                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }

        private void SetLabel(TimeSpan time)
        {
            if (Label == null)
            {
                Label = GetComponent<TextMeshProUGUI>();
            }
            if (Label != null)
            {
                Label.text = Template
                    .Replace("{h}", ((int)time.TotalHours).ToString("00"))
                    .Replace("{m}", time.Minutes.ToString("00"))
                    .Replace("{s}", time.Seconds.ToString("00"));
            }
        }
    }
}
