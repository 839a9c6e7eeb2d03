/*
 * Serializable base payload for touch events, holding a screen position and the input key.
 */
using UnityEngine;

namespace Midelio
{
    [System.Serializable]
    public class TouchInput
    {
        public Vector2 Position;
        public IXTERELInputKey Key;
    }
}
