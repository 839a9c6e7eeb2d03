/*
 * Sets the canvas scaler to match height on wide aspect ratios and to match width otherwise, once
 * in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScalerIphoneX : MonoBehaviour
{
    public CanvasScaler Canvas;

    private void Awake()
    {
        if(Config.WideAspectRatio)
        {
            Canvas.matchWidthOrHeight = 1f;
        }
        else
        {
            Canvas.matchWidthOrHeight = 0f;
        }
    }
}
