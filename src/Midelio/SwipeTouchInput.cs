/*
 * Touch event payload for a swipe; it takes Key from t, the position from p and the swipe delta,
 * then logs the position.
 */
using UnityEngine;

namespace Midelio
{
    public class SwipeTouchInput : TouchInput
    {

        public Vector2 SwipeDelta;

        public SwipeTouchInput(TouchInput t,Vector2 swipeDelta, Vector2 p)
        {
            this.SwipeDelta = swipeDelta;

            this.Key = t.Key;
            this.Position = p;
            Debug.Log(Position);
        }
    }

}
