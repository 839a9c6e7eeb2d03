/*
 * Static event hub for touch input: click, press and release carry the touch, a stick move its
 * direction and a swipe its delta.
 */
using System;

namespace Midelio
{
    public static class BFEventsTouchInput
    {
        public static Action<TouchInput> OnClick;
        public static Action<TouchInput> OnPress;
        public static Action<TouchInput> OnRelease;
        public static Action<StickTouchInput> OnStickMoved;
        public static Action<SwipeTouchInput> OnSwipe;
    }
}
