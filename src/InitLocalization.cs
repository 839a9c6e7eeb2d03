/*
 * Loads the game's texts when its scene starts and then announces them through
 * OnLocalizationInited. The announcement waits one frame, so components that subscribe in their
 * own Start still hear it.
 */
using System;
using System.Collections;
using UnityEngine;

public class InitLocalization : MonoBehaviour
{
    public static Action OnLocalizationInited;

    private void Awake()
    {
        Localization.Load();
    }

    private IEnumerator Start()
    {
        yield return null;

        if (OnLocalizationInited != null)
        {
            OnLocalizationInited();
        }
    }
}
