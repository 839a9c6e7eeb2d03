/*
 * Animates a strip of images in groups of three. A three-step alpha pattern moves across each
 * group for CycleDuration seconds, then all lights flash, then the cycle restarts. Lights beyond
 * the last full group are never touched by the cycle; for example, 7 lights make 2 groups and
 * light 6 is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class LightsAnimations : MonoBehaviour
{
    [Space]
    public Image[] Lights;
    public float CycleDuration = 7f;
    public float CycleSpeed = 10f;
    
    private float _light1 = 1, _light2 = 0.5f, _light3 = 0;
    private float _cycleStartTime;
    private Coroutine _cycleLightsCo;
    private int _lightGroups;

    [Space]
    public int FlashesAmount = 1;
    public float TimeBetweenFlash = 1f;

    void Start()
    {
        CycleLights();
    }

    [ContextMenu("TurnOff")]
    public void TurnAllLightsOff()
    {
        for (int i = 0; i < Lights.Length; i++)
        {
            Lights[i].color = new Color(1f, 1f, 1f, 1f);
        }
    }

    [ContextMenu("TurnOn")]
    public void TurnAllLightsOn()
    {
        // Sets every light to opaque white.
        for (int i = 0; i < Lights.Length; i++)
        {
            Lights[i].color = new Color(1f, 1f, 1f, 1f);
        }
    }

    [ContextMenu("Cycle")]
    public void CycleLights()
    {
        _lightGroups = Lights.Length / 3;
        // The handle is overwritten on each restart, so StopLightsCycle stops the most recent
        // coroutine.
        _cycleLightsCo = StartCoroutine(CycleLightsCo());
    }

    Color GetColorValue(float value)
    {
        // A value of 0 maps to full opacity; any other value becomes the alpha.
        if(value == 0)
            return new Color(1f, 1f, 1f, 1f);

        return new Color(1f, 1f, 1f, value);
    }

    System.Collections.IEnumerator CycleLightsCo()
    {
        _cycleStartTime = Time.time;

        while (Time.time - _cycleStartTime < CycleDuration)
        {
            for (int j = 0; j < _lightGroups; j++)
            {
                // In group j, _light1 drives index 3j+2, _light2 drives 3j+1 and _light3 drives
                // 3j.
                Lights[3 * (j + 1) - 1].color = GetColorValue(_light1);
                Lights[3 * (j + 1) - 2].color = GetColorValue(_light2);
                Lights[3 * (j + 1) - 3].color = GetColorValue(_light3);
            }
            SetLightsNewValue();

			// With CycleSpeed 10 this waits 0.1 s per step, so a 7 s cycle runs about 70 steps.
			yield return new WaitForSeconds(1f / CycleSpeed);
        }

        for (int i = 0; i < FlashesAmount; i++)
        {
            TurnAllLightsOn();
            yield return new WaitForSeconds(TimeBetweenFlash);

            TurnAllLightsOff();
            yield return new WaitForSeconds(TimeBetweenFlash);
        }

        TurnAllLightsOn();
        yield return new WaitForSeconds(TimeBetweenFlash);

        // Starts a fresh coroutine that recounts the groups and resets the start time; the
        // defaults add 3 s of flashing between cycles.
        CycleLights();
    }

    [ContextMenu("Stop")]
    public void StopLightsCycle()
    {
        if (_cycleLightsCo != null)
            StopCoroutine(_cycleLightsCo);
    }

    /// <summary>
    /// Each value steps 1, 0.5, 0 and then wraps back to 1. Starting from 1, 0.5 and 0, the three
    /// values stay distinct at every step.
    /// </summary>
    void SetLightsNewValue()
    {
        _light1 -= 0.5f;
        if (_light1 < 0)
            _light1 = 1;

        _light2 -= 0.5f;
        if (_light2 < 0)
            _light2 = 1;

        _light3 -= 0.5f;
        if (_light3 < 0)
            _light3 = 1;
    }
}
