/*
 * Touch event payload for a stick move; it copies only Key from t and adds the stick direction.
 */
using UnityEngine;

namespace Midelio
{
    public class StickTouchInput : TouchInput
    {
        public Vector3 Direction;

        public StickTouchInput(TouchInput t, Vector3 dir)
        {
            this.Key = t.Key;
            this.Direction = dir;

        }
    }
}
