/*
 * Multiplies this object's local scale by every factor raised through GameEvents.OnScaleFactor
 * while enabled, so factors compound.
 */
using UnityEngine;
using Midelio;

public class GameplayApplyScaleFactor : MonoBehaviour
{
	void OnEnable()
	{
        GameEvents.OnScaleFactor += ScaleFactor;
	}

    void OnDisable()
    {
        GameEvents.OnScaleFactor -= ScaleFactor;
    }

    void ScaleFactor(float factor)
    {
        transform.localScale *= factor;
    }
}
