// Stand-in for Unity's input module: Input (touches, mouse, keys, axes, gyro), Touch, TouchPhase,
// KeyCode. Nothing reads a device: the host and the tests feed the state with Input.SetTouches,
// SetMouse and SetKey (no axis is ever moved). A key or button pressed or released between frames reads as
// "Down"/"Up" during the next frame only. Touches set stay until changed: a Began touch reads as
// Stationary after its first frame, an Ended/Canceled one is gone after its frame. Like a phone,
// touch 0 also drives the mouse (position, button 0). A press and release also send OnMouseDown /
// OnMouseUp / OnMouseUpAsButton to the scripts on the collider under the pointer (see Physics).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 userAcceleration { get; set; }
    }

    public static class Input
    {
        private static Touch[] s_Touches = new Touch[0];
        private static int s_TouchFrame;
        private static Vector3 s_MousePosition;
        // The mouse buttons (0-2) and the keys (their KeyCode, above those) that are down, and the frame each changed.
        private static readonly Dictionary<int, (bool held, int frame)> s_Buttons = new Dictionary<int, (bool, int)>();

        public static Gyroscope gyro { get; } = new Gyroscope();

        /// <summary>Feeds the touches the next frames see (host/tests).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            var had = s_Touches.Length > 0;
            s_Touches = touches ?? new Touch[0];
            s_TouchFrame = EngineLoop.FrameCount;
            if (s_Touches.Length > 0)
            {
                s_MousePosition = s_Touches[0].position;
                var p = s_Touches[0].phase;
                if (p == TouchPhase.Began) Press(0, true);
                else if (p == TouchPhase.Ended || p == TouchPhase.Canceled) Press(0, false);
            }
            else if (had && GetMouseButton(0)) Press(0, false);
        }

        /// <summary>Feeds the mouse position and, if given, the state of a button (host/tests).</summary>
        public static void SetMouse(Vector3 position, int button = 0, bool? down = null)
        {
            s_MousePosition = position;
            if (down.HasValue) Press(button, down.Value);
        }

        /// <summary>Feeds the state of a key (host/tests).</summary>
        public static void SetKey(KeyCode key, bool down) => Press((int)key, down);

        private static void Press(int button, bool down)
        {
            if (s_Buttons.TryGetValue(button, out var b) && b.held == down) return;
            s_Buttons[button] = (down, EngineLoop.FrameCount);
            if (button == 0) EngineLoop.Post(() => Physics.SendMouseEvents(down));
        }

        public static Touch[] touches
        {
            get
            {
                if (EngineLoop.FrameCount == s_TouchFrame) return (Touch[])s_Touches.Clone();
                return s_Touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    .Select(t =>
                    {
                        if (t.phase == TouchPhase.Began) t.phase = TouchPhase.Stationary;
                        return t;
                    }).ToArray();
            }
        }

        public static int touchCount => touches.Length;

        public static Vector3 mousePosition => s_MousePosition;

        public static bool GetMouseButton(int button) => s_Buttons.TryGetValue(button, out var b) && b.held;

        public static bool GetMouseButtonDown(int button) => s_Buttons.TryGetValue(button, out var b) && b.held && b.frame == EngineLoop.FrameCount;

        public static bool GetMouseButtonUp(int button) => s_Buttons.TryGetValue(button, out var b) && !b.held && b.frame == EngineLoop.FrameCount;

        public static bool GetKey(KeyCode key) => GetMouseButton((int)key);

        public static bool GetKeyDown(KeyCode key) => GetMouseButtonDown((int)key);

        public static bool GetKeyUp(KeyCode key) => GetMouseButtonUp((int)key);

        public static float GetAxis(string axisName) => 0f;
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        A = 97,
        H = 104,
        L = 108,
        P = 112,
        R = 114,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274
    }
}
