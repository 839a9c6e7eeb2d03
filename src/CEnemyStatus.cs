/*
 * Shows a status panel when an enemy is hit, but only for events whose HitByPlayer flag matches
 * IsPlayerStatus. An accepted event fades the panel in and sets the enemy icon and progress bar.
 * BAD and SPECIAL enemies also get a material and flash and bounce tweens. The panel then fades
 * out after a delay run by the HidePanel coroutine. EnemyHit and HidePanel share _lastPriority:
 * while the panel is visible, lower-priority events are ignored, and hiding resets the value.
 * Every tween calls SetUpdate(true), so it runs on unscaled time and is unaffected by
 * Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CEnemyStatus : MonoBehaviour
{

    [SerializeField] public CanvasGroup Parent;
    [SerializeField] public GameObject X;
    [SerializeField] public Image White;
    [SerializeField] public GameObject Check;

    [SerializeField] public float TimeToHide;
    [SerializeField] public float TimeToHideWhenKilled;
    [SerializeField] public Material EnemyMaterial;
    [SerializeField] public TextMeshProUGUI Progress_label;
    [SerializeField] public Slider Progress;
    [SerializeField] public Image EnemySprite;

    [SerializeField] public bool IsPlayerStatus;

    /// <summary>
    /// Holds the pending HidePanel run, so a newer event can cancel it and restart the countdown.
    /// </summary>
    private Coroutine _hideCoroutine;
    [SerializeField] public Image BarForeground;
    /// <summary>
    /// Priority of the event on screen, or -1 when nothing is shown. For example, after a priority
    /// 2 event, a priority 1 event is ignored until the panel hides.
    /// </summary>
    private int _lastPriority = -1;
    
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means a disabled panel never reacts to
    /// status events.
    /// </summary>
    private void OnEnable()
    {
        EnemyEvents.OnEnemyStatusChanged += EnemyHit;
    }

    private void OnDisable()
    {
        EnemyEvents.OnEnemyStatusChanged -= EnemyHit;
    }
    private void EnemyHit(EnemyStatusDTO statusDto) {
        if (statusDto.HitByPlayer == IsPlayerStatus && (_lastPriority <= statusDto.Priority)) {
            
            EnemySprite.sprite = SAssetBundles.LoadEnemyIcon(statusDto.Name);
            
            Parent.DOFade(1,0.08f)
                .SetUpdate(true);
            
            // Both markers are cleared first, so at most one of them is active after the
            // end-of-bar check below.
            X.gameObject.SetActive(false);
            Check.gameObject.SetActive(false);
            
            if (statusDto.Type == EnemyType.BAD || statusDto.Type == EnemyType.SPECIAL) {
                BarForeground.material = EnemyMaterial;
                // The white flash of 0.8 alpha and back, 0.1 s each way, plays only on the first
                // hit.
                if (statusDto.IsFirstHit) {
                    Sequence mySequence1 = DOTween.Sequence();
                    mySequence1.Append(White.DOFade(0.8f, 0.1f)
                        .SetUpdate(true));
                    mySequence1.Append(White.DOFade(0.0f, 0.1f)
                        .SetUpdate(true));
                    mySequence1.PlayForward();
                }

                Sequence mySequence2 = DOTween.Sequence();
                // Local Y targets are absolute, so the icon goes to 10, then -12, and always
                // settles at 2, about 0.27 s in total.
                mySequence2.Append(EnemySprite.transform.DOLocalMoveY(10f, 0.09f)
                    .SetUpdate(true));
                mySequence2.Append(EnemySprite.transform.DOLocalMoveY(-12f, 0.09f)
                    .SetUpdate(true));
                mySequence2.Append(EnemySprite.transform.DOLocalMoveY(2f, 0.09f)
                    .SetUpdate(true));
                mySequence2.PlayForward();
            }
            else {
                // Other enemy types show the bar with no material.
                BarForeground.material = null;
            }

            _lastPriority = statusDto.Priority;
            
            // Stopping the earlier countdown keeps an older, shorter delay from fading the panel
            // while this event is displayed.
            if (_hideCoroutine != null) {
                StopCoroutine(_hideCoroutine);
            }

            Progress.value = statusDto.CurrentValue / statusDto.TotalValue;

            // A bar that is exactly empty or full counts as finished. A GOOD enemy that is not on
            // its first hit pops the Check, and every other case pops X. Either way the longer
            // TimeToHideWhenKilled delay is used.
            if (Progress.value == 0 || Progress.value == 1) {
                if (statusDto.Type == EnemyType.GOOD && !statusDto.IsFirstHit) {
                    Check.SetActive(true);
                    Sequence mySequence = DOTween.Sequence();
                    // The scale pulse grows to 1.4 and returns to 1, taking 0.15 s each way.
                    mySequence.Append(Check.transform.DOScale(Vector3.one * 1.4f, 0.15f)
                        .SetUpdate(true));
                    mySequence.Append(Check.transform.DOScale(Vector3.one, 0.15f)
                        .SetUpdate(true));
                    mySequence.PlayForward();
                }
                else {
                    X.SetActive(true);
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.Append(X.transform.DOScale(Vector3.one * 1.4f, 0.15f)
                        .SetUpdate(true));
                    mySequence.Append(X.transform.DOScale(Vector3.one, 0.15f)
                        .SetUpdate(true));
                    mySequence.PlayForward();
                }
                _hideCoroutine = StartCoroutine(HidePanel(TimeToHideWhenKilled));
            }
            else {
                _hideCoroutine = StartCoroutine(HidePanel(TimeToHide));
            }
        }
    }

    /// <summary>
    /// Waits the given seconds, fades the panel out, and resets _lastPriority so the next event of
    /// any priority is accepted.
    /// </summary>
    IEnumerator HidePanel(float timeToHide) {
        yield return new WaitForSeconds(timeToHide);
        Parent.DOFade(0,0.08f)
            .SetUpdate(true);
        _lastPriority = -1;
    }
}
