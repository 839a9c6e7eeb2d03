/*
 * Animates a panel in and out and tells listeners when it is fully shown or hidden. The panel
 * grows from nothing to full size when shown and shrinks back when hidden, in unscaled time so
 * panels still animate while the game is paused. PlayForward and PlayBackwards return how long
 * the animation lasts; the caller waits that long and then calls PanelFullyShown or
 * PanelFullyHidden. PanelController also reads the overlay settings here.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Midelio
{
    public class PanelAnimator : MonoBehaviour
    {
        [Tooltip("Dims what lies under this panel while it is shown")]
        public bool UseOverlay;

        [Tooltip("If false, the currency bar stays above the dimming overlay")]
        public bool CoverCurrency = true;

        [Tooltip("Seconds the show and the hide animations last")]
        public float AnimationTime = 0.25f;

        public event Action OnPanelFullyShown;
        public event Action OnPanelFullyHidden;

        private Tween _tween;

        public bool ShowOverlay()
        {
            return UseOverlay;
        }

        /// <summary>
        /// Stops a hide still running, so the two animations don't fight.
        /// </summary>
        public virtual void PanelStartedShowing()
        {
            StopTween();
        }

        public virtual float PlayForward()
        {
            transform.localScale = Vector3.zero;
            _tween = transform.DOScale(Vector3.one, AnimationTime).SetUpdate(true);
            return AnimationTime;
        }

        public virtual void PanelFullyShown()
        {
            if (OnPanelFullyShown != null)
            {
                OnPanelFullyShown();
            }
        }

        public virtual void PanelStartedHiding()
        {
            StopTween();
        }

        public virtual float PlayBackwards()
        {
            _tween = transform.DOScale(Vector3.zero, AnimationTime).SetUpdate(true);
            return AnimationTime;
        }

        public virtual void PanelFullyHidden()
        {
            if (OnPanelFullyHidden != null)
            {
                OnPanelFullyHidden();
            }
        }

        private void StopTween()
        {
            if (_tween != null)
            {
                _tween.Kill();
                _tween = null;
            }
        }
    }
}
