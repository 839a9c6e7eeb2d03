/*
 * Plays a pre-game countdown. After 0.3 seconds it shows each entry of Texts in turn, using the
 * localized text when a key exists and the raw entry otherwise. It waits SecondsBetweenTexts after
 * each entry, then invokes the stored callback and navigates back.
 */
using System.Collections;
using System.Collections.Generic;
using Midelio;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using TMPro;

public class StartCounter : MonoBehaviour
{
    public string[] Texts;
    public TextMeshProUGUI Counter;
    public float SecondsBetweenTexts = .5f;

    private System.Action _callback;

    private void Start()
    {
        StartCoroutine(StartAnimation());
    }

    /// <summary>
    /// Must be called before the sequence ends. A null callback throws at the end of
    /// StartAnimation, and BFEventsGameFlow.Back is then skipped.
    /// </summary>
    public void ConfigStartCounter(System.Action callback)
    {
        _callback = callback;
    }

    private IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(.3f);

        for(int i = 0; i < Texts.Length; i++)
        {
            if(Localization.Exists(Texts[i]))
            {
                Counter.text = Localization.Get(Texts[i]);
            }
            else
            {
                Counter.text = Texts[i];
            }

            // Four texts at 0.5 seconds each, plus the initial 0.3 seconds, make the whole
            // countdown 2.3 seconds.
            yield return new WaitForSeconds(SecondsBetweenTexts);
        }
        
        _callback();
        BFEventsGameFlow.Back();
    }
}
