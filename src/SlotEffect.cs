/*
 * Runs a slow-down countdown. Starting two seconds after Start, each frame it lowers SlowDown_Time
 * and scales _currentDelta from Scroll_Delta by the remaining share of time. It stops once that
 * share falls below 10 percent and schedules Recenter.
 */
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotEffect : MonoBehaviour
{
    public float SlowDown_Time;
    public float Scroll_Delta;

    private bool _shouldSlowDown = false;
    private float _currentDelta;

    private float totalTime;

    public float percentage = 1f;


    void Start()
    {
        _currentDelta = Scroll_Delta;
        totalTime = SlowDown_Time;

        StartCoroutine(StartScrollingEffect());

        Invoke("StartSlowing", 2f);

    }

    IEnumerator StartScrollingEffect()
    {
        while (true)
        {
            if (_shouldSlowDown)
                SlowDown();

            yield return new WaitForEndOfFrame();
        }
    }
    private void SlowDown()
    {

        SlowDown_Time -= Time.deltaTime;

        // This is the remaining share of the original time: with a total of 2 and 0.5 left it is
        // 0.25, so the delta becomes a quarter of Scroll_Delta.
        percentage = (SlowDown_Time * 100f / totalTime) / 100;

        _currentDelta = Scroll_Delta * percentage;

        if (percentage < 0.1f)
        {
            StopAllCoroutines();

            Invoke("Recenter", 0.1f);
        }

    }

    void Recenter()
    {
    }

    void StartSlowing()
    {
        _shouldSlowDown = true;
    }
}
