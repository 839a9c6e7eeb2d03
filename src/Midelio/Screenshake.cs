/*
 * Moves this object's local position randomly around its rest position for a set time whenever any
 * script calls ShakeScreen or ShakeScreenMaster. Those calls reach every enabled instance through
 * static events subscribed in OnEnable. Each accepted request stops the running shake and restarts
 * it with the new values. A master shake sets a flag that makes ordinary requests be ignored until
 * a shake coroutine finishes or the shake is stopped (StopShake, or the object disabled).
 */
using System;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Midelio
{
    public class ScreenShake : MonoBehaviour
    {
        public static Action<Shake> OnShakeScreen;
        public static Action<Shake> OnShakeScreenMaster;

        private float shake;
        private float shakeAmount;
        private Animator _anim;
        
        private Camera _cam;
        public float FixedCamSize = .95f;
        
        private Vector3 _originalPosition;
        
        public bool ShouldDisableAnimators = true;

        private bool _masterShakeActive;

        public static void ShakeScreen(Shake s)
        {
            OnShakeScreen?.Invoke(s);
        }

        public static void ShakeScreenMaster(Shake s)
        {
            OnShakeScreenMaster?.Invoke(s);
        }
        private void OnEnable()
        {
            // The rest position is captured here and restored when a shake ends. An attached
            // camera's orthographic size is also scaled, on the first enable only: for example, 5
            // times the default .95 gives 4.75.
            _originalPosition = transform.localPosition;
            
            if (_cam == null)
            {
                _cam = GetComponent<Camera>();
                if (_cam != null)
                {
                    _cam.orthographicSize *= FixedCamSize;            
                }
            }
            
            OnShakeScreen += ShakeCamera;
            OnShakeScreenMaster += ShakeCameraMaster;
            
            _anim = GetComponent<Animator>();
        }

        private void OnDisable()
        {
            OnShakeScreen -= ShakeCamera;
            OnShakeScreenMaster -= ShakeCameraMaster;            
            StopShake();
        }

        public void ShakeCamera(Shake shake)
        {
            // Ordinary requests are dropped while the master flag is set.
            if (_masterShakeActive) return;
            StopAllCoroutines();
            StartCoroutine(ShakeCameraForSeconds(shake));
        }
        
        public void ShakeCameraMaster(Shake shake)
        {
            _masterShakeActive = true;
            StopAllCoroutines();
            StartCoroutine(ShakeCameraForSeconds(shake));
        }

        /// <summary>
        /// Stops a running shake as its end would: back at the rest position, animator on again and
        /// the master flag cleared.
        /// </summary>
        public void StopShake()
        {
            StopAllCoroutines();
            if (shake > 0)
            {
                shake = 0;
                transform.localPosition = _originalPosition;
                if (ShouldDisableAnimators && _anim != null)
                {
                    _anim.enabled = true;
                }
            }
            _masterShakeActive = false;
        }

        IEnumerator ShakeCameraForSeconds(Shake shakeAnim)
        {
            if (ShouldDisableAnimators && _anim != null)
            {
                _anim.enabled = false;
            }
            shake = shakeAnim.shakeDuration;
            shakeAmount = shakeAnim.shakeAmount;
            // Time counts down only while timeScale is nonzero, so a pause holds the shake in
            // place; a 0.2 second shake at 60 frames per second runs for about 12 frames.
            while (shake > 0)
            {
                if (Time.timeScale != 0)
                {
                    // Only x and y of the random point inside a sphere of radius shakeAmount are
                    // used, as an offset from the rest position.
                    var randomVector = Random.insideUnitSphere * shakeAmount;
                    transform.localPosition = _originalPosition + new Vector3(randomVector.x, randomVector.y, 0);
                    shake -= Time.deltaTime;
                }

                yield return new WaitForEndOfFrame();
            }
            transform.localPosition = _originalPosition;
            if (ShouldDisableAnimators && _anim != null)
            {
                _anim.enabled = true;

            }
            _masterShakeActive = false;
        }
    }
}
