/*
 * Touch event payload for a stick move; it copies only Key from the touch and adds the stick direction.
 */
using UnityEngine;

namespace Midelio
{
    public class StickTouchInput : TouchInput
    {
        public Vector3 Direction;

        public StickTouchInput(TouchInput touch, Vector3 direction)
        {
            this.Key = touch.Key;
            this.Direction = direction;

        }
    }
}
