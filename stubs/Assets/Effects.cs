// Stand-ins for bought visual effects that src drives: FORGE3D's lightning beam (F3DLightning),
// 2DxFX's disintegration shader driver (_2dxFX_DesintegrationFX) and Sprite Blend Mode FX
// (BlendModeShader2D.SpriteBlendModeFX). They hold the values the code reads; nothing is drawn.
using UnityEngine;

public class F3DLightning : MonoBehaviour
{
    public void SetDistance(float distance)
    {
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
            Normal
        }

        public BlendMode blendMode;
    }
}
