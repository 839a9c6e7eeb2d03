/*
 * A world-map speech bubble scaled with DOTween. At Start, if AnimOnStart and ButtonEnabled are
 * both set, it starts at scale zero and bounces to full size after a random delay. Show and Hide
 * tween the scale to 1 or 0 over BubbleSpeed seconds.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class VWorldDialog : MonoBehaviour
{
    public Image Icon;
    public Image OverIcon;

    [Space]
    public TMPro.TextMeshProUGUI Title;

    [Space]
    public Image ButtonColor;
    public TMPro.TextMeshProUGUI ButtonLabel;
    public bool ButtonEnabled;

    [Space]
    public bool AnimOnStart = true;
    public float MinDelay = 1.5f;
    public float MaxDelay = 2.5f;
    public float BubbleSpeed = 0.4f;

    private void Start()
    {
        // If either flag is off, the bubble keeps its authored scale and does not animate in.
        if(AnimOnStart && ButtonEnabled)
        {
            transform.localScale = Vector3.zero;
            // With the defaults, the bubble waits 1.5 to 2.5 seconds, then bounces to full size
            // over 0.4 seconds.
            transform.DOScale(1f, BubbleSpeed).SetDelay(UnityEngine.Random.Range(MinDelay, MaxDelay)).SetEase(Ease.OutBounce);
        }
    }

    public void ConfigVWorldDialog()
    {

    }

    [ContextMenu("Test Show")]
    public void Show()
    {
        transform.DOScale(1f, BubbleSpeed);
    }

    [ContextMenu("Test Hide")]
    public void Hide()
    {
        transform.DOScale(0f, BubbleSpeed);
    }
}
