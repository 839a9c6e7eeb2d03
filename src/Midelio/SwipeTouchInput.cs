/*
 * Touch event payload for a swipe; it takes Key from the touch, the position given and the swipe
 * delta, then logs the position.
 */
using UnityEngine;

namespace Midelio
{
    public class SwipeTouchInput : TouchInput
    {

        public Vector2 SwipeDelta;

        public SwipeTouchInput(TouchInput touch,Vector2 swipeDelta, Vector2 position)
        {
            this.SwipeDelta = swipeDelta;

            this.Key = touch.Key;
            this.Position = position;
            Debug.Log(Position);
        }
    }

}
