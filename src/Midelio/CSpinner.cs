/*
 * Shows and hides a spinner object when BFHelpers asks for it, and always hides it once any scene
 * finishes loading. On show, it finds the Spine animation under the spinner and hooks that
 * animation's events, so each event pulses the text's scale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine;
using Spine.Unity;
using DG.Tweening;

namespace Midelio
{
    public class CSpinner : MonoBehaviour
    {
        public GameObject Spinner;
        public Transform TextTween;
        private SkeletonAnimation _anim;

        /// <summary>
        /// Subscriptions mirror those removed in OnDisable, so a disabled spinner ignores both
        /// requests and scene loads.
        /// </summary>
        private void OnEnable()
        {
            BFHelpers.OnHideSpinner += HideSpinner;
            BFHelpers.OnShowSpinner += ShowSpinner;
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        private void OnDisable()
        {
            BFHelpers.OnHideSpinner -= HideSpinner;
            BFHelpers.OnShowSpinner -= ShowSpinner;
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            HideSpinner();
        }

        [ContextMenu("Hide")]
        void HideSpinner()
        {
            Spinner.SetActive(false);
        }

        [ContextMenu("Show")]
        void ShowSpinner()
        {
            // The SkeletonAnimation is looked up once and then cached.
            if (_anim == null)
            {
                _anim = Spinner.GetComponentInChildren<SkeletonAnimation>();
            }

            if (_anim != null && _anim.state != null)
            {
                var skeleton = _anim.skeleton;
                // Unhooked first, so a spinner shown again still pulses once an event.
                _anim.state.Event -= OnEventReceived;
                _anim.state.Event += OnEventReceived;
            }

            Spinner.SetActive(true);
        }

        void OnEventReceived(TrackEntry trackEntry, Spine.Event e)
        {
            Sequence tween = DOTween.Sequence();
            // Each event scales the text to 110% and back, 0.1 s each way, in unscaled time so the
            // pulse still runs while the game is paused.
            tween.Append(TextTween.DOScale(Vector3.one * 1.1f, 0.1f).SetUpdate(true));
            tween.Append(TextTween.DOScale(Vector3.one, 0.1f).SetUpdate(true));
            tween.PlayForward();
        }
    }
}
