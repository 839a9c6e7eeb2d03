/*
 * Shows and hides a full-screen loading panel when BFHelpers asks for it, hiding each swap behind
 * a white flash. The overlay fades to opaque, the panel is toggled while it is covered, and then
 * the overlay fades back. Tweens and waits both use unscaled time, so the transition still runs
 * when Time.timeScale is zero. Start also applies the saved music and sound settings to Master
 * Audio.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace Midelio
{
    public class CLoadingScreen : MonoBehaviour
    {
        /// <summary>
        /// The loading panel.
        /// </summary>
        public GameObject Loading;
        /// <summary>
        /// Full-screen image whose alpha is tweened to cover the panel swap.
        /// </summary>
        public Image WhiteTween;

        /// <summary>
        /// Handlers are attached while the component is enabled and detached on disable, so a
        /// disabled screen ignores requests.
        /// </summary>
        private void OnEnable()
        {
            BFHelpers.OnShowLoadingScreen += ShowLoading;
            BFHelpers.OnHideLoadingScreen += HideLoading;
        }

        private void OnDisable()
        {
            BFHelpers.OnShowLoadingScreen -= ShowLoading;
            BFHelpers.OnHideLoadingScreen -= HideLoading;
        }

        // Start is called before the first frame update
        void Start()
        {
            // An unset setting defaults to 1, so audio stays on until the player turns it off.
            bool music = PlayerPrefs.GetInt("MusicSetting", 1) == 1;
            if (!music)
            {
                DarkTonic.MasterAudio.MasterAudio.MuteAllPlaylists();
            }

            bool sound = PlayerPrefs.GetInt("SoundSetting", 1) == 1;
            if (!sound)
            {
                DarkTonic.MasterAudio.MasterAudio.MuteBus("SFX");
            }
        }

        /// <summary>
        /// Shows the loading and callback when it is done.
        /// </summary>
        /// <param name="callback">Callback.</param>
        void ShowLoading(Action callback)
        {
            StartCoroutine(ShowLoadingCoroutine(callback));
        }

        IEnumerator ShowLoadingCoroutine(Action callback)
        {
            // When the panel is already up, the flash is skipped and the callback runs at once.
            if (!Loading.activeInHierarchy)
            {
                WhiteTween.DOFade(1f, 0.3f).SetUpdate(true);
                yield return new WaitForSecondsRealtime(0.3f);
                Loading.SetActive(true);
                WhiteTween.DOFade(0f, 0.3f).SetUpdate(true);
                yield return new WaitForSecondsRealtime(0.3f);
            }

            if (callback != null)
            {
                callback();
            }

            yield return null;
        }

        /// <summary>
        /// Hide LoadingPanel and callback when it is done.
        /// </summary>
        /// <param name="callback">Callback.</param>
        void HideLoading(Action callback)
        {
            StartCoroutine(HideLoadingCoroutine(callback));
        }

        IEnumerator HideLoadingCoroutine(Action callback)
        {
            float whiteTime = 0.3f;
            // While the FTUE tutorial is incomplete and the story animation hasn't been shown,
            // each fade lasts 0.5 s, so a hide takes 1.0 s instead of 0.6 s.
            if (!Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE") && !CStoryAnimation.Shown)
            {
                whiteTime = 0.5f;
            }
            if (Loading.activeInHierarchy)
            {
                WhiteTween.DOFade(1f, whiteTime).SetUpdate(true);
                yield return new WaitForSecondsRealtime(whiteTime);
                Loading.SetActive(false);
                WhiteTween.DOFade(0f, whiteTime).SetUpdate(true);
                yield return new WaitForSecondsRealtime(whiteTime);
            }

            if (callback != null)
            {
                callback();
            }

            yield return null;
        }
    }
}
