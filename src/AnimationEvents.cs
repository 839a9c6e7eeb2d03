/*
 * Toggles a set of effect objects: they are hidden on Awake, shown at the end of the frame after
 * ActivateFX, and hidden at once by DeactivateFX.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
    public GameObject[] ActiveFX;

    void Awake()
    {
        EnableItems(false);
    }

    public void ActivateFX()
    {
        if (ActiveFX != null)
        {
            // Stopping earlier coroutines leaves only one pending enable when ActivateFX is called
            // several times in a row.
            StopAllCoroutines();
            StartCoroutine(EnableFX());
        }
    }

    public void DeactivateFX()
    {
        if (ActiveFX != null)
        {
            EnableItems(false);
        }
    }

    private IEnumerator EnableFX()
    {
        yield return new WaitForEndOfFrame();
        EnableItems(true);
    }

    private void EnableItems(bool b)
    {
        for (int i = 0; i < ActiveFX.Length; i++)
        {
            ActiveFX[i].SetActive(b);
        }
    }
}
