// Stand-ins for bought visual effects that src drives: FORGE3D's lightning beam (F3DLightning),
// 2DxFX's disintegration shader driver (_2dxFX_DesintegrationFX) and Sprite Blend Mode FX
// (BlendModeShader2D.SpriteBlendModeFX). They hold the values the code sets; nothing is drawn.
using UnityEngine;

public class F3DLightning : MonoBehaviour
{
    /// <summary>The beam's length, as the last SetDistance gave it.</summary>
    public float Distance;

    public void SetDistance(float distance)
    {
        Distance = distance;
    }
}

public class _2dxFX_DesintegrationFX : MonoBehaviour
{
    /// <summary>How far the sprite has crumbled away: 0 whole, 1 gone.</summary>
    [Range(0f, 1f)]
    public float Desintegration;
}

namespace BlendModeShader2D
{
    public class SpriteBlendModeFX : MonoBehaviour
    {
        public enum BlendMode
        {
            Normal, Darken, Multiply, ColorBurn, LinearBurn, DarkerColor, Lighten, Screen, ColorDodge,
            LinearDodge, LighterColor, Overlay, SoftLight, HardLight, VividLight, LinearLight, PinLight,
            HardMix, Difference, Exclusion, Subtract, Divide, Hue, Saturation, Color, Luminosity
        }

        public BlendMode blendMode;
    }
}
