/*
 * Reads the first finger each frame and raises the BFEventsTouchInput events under Key: press when
 * it goes down, a stick move (the direction from where it went down) each frame it moves, and when
 * it lifts, release and then a click, or a swipe with its delta if it travelled SwipeDistance or more.
 */
using UnityEngine;

namespace Midelio
{
    public class BFTouchInputController : MonoBehaviour
    {
        public IXTERELInputKey Key;
        // Screen pixels a finger travels before its lift is a swipe rather than a click.
        public float SwipeDistance = 50f;

        private TouchInput _touch;
        private Vector2 _start;

        void Update()
        {
            if (Input.touchCount == 0)
            {
                return;
            }

            var t = Input.touches[0];
            switch (t.phase)
            {
                case TouchPhase.Began:
                    _start = t.position;
                    _touch = new TouchInput { Position = t.position, Key = Key };
                    BFEventsTouchInput.OnPress?.Invoke(_touch);
                    break;

                case TouchPhase.Moved:
                    if (_touch == null) break;
                    _touch.Position = t.position;
                    BFEventsTouchInput.OnStickMoved?.Invoke(new StickTouchInput(_touch, ((Vector3)(t.position - _start)).normalized));
                    break;

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (_touch == null) break;
                    _touch.Position = t.position;
                    BFEventsTouchInput.OnRelease?.Invoke(_touch);

                    var delta = t.position - _start;
                    if (delta.magnitude < SwipeDistance)
                    {
                        BFEventsTouchInput.OnClick?.Invoke(_touch);
                    }
                    else
                    {
                        BFEventsTouchInput.OnSwipe?.Invoke(new SwipeTouchInput(_touch, delta, t.position));
                    }
                    _touch = null;
                    break;
            }
        }
    }
}
