// Stand-in for Unity's 3D and 2D physics modules: colliders (box, sphere, box 2D), Rigidbody2D,
// Ray, RaycastHit(2D), Collision, and Physics/Physics2D queries (raycasts, overlaps, box casts) over
// the live, enabled colliders' world bounds. No bodies are simulated; each frame, colliders whose
// bounds begin to overlap get OnTriggerEnter (if either is a trigger) or OnCollisionEnter.
// Mouse presses fed through Input send OnMouseDown/OnMouseUp/OnMouseUpAsButton to the scripts on
// the collider under the pointer, seen from Camera.main; and, as the game's UI input does, OnPress(true)
// on the press, OnPress(false) and (released over it) OnClick on the release, to the scripts of the
// topmost UI graphic under the pointer, else of the 3D collider under it (or their nearest parent
// whose scripts handle these); the map's 2D cells are clicked through its camera script instead.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The per-frame work of colliders and cameras, run as an engine ticker while any is alive.</summary>
    internal static class FrameHooks
    {
        private static readonly List<Component> s_Live = new List<Component>();
        private static int s_Generation;

        internal static void Register(Component c)
        {
            s_Live.RemoveAll(x => x.Destroyed);
            if (s_Live.Count == 0)
            {
                var generation = ++s_Generation;
                EngineLoop.AddTicker(() => Tick(generation), true);
            }
            s_Live.Add(c);
        }

        private static bool Tick(int generation)
        {
            s_Live.RemoveAll(x => x.Destroyed);
            if (generation != s_Generation || s_Live.Count == 0) return false;
            Physics.DispatchContacts();
            Camera.SendPostRender();
            return true;
        }

        internal static void Send(GameObject go, string message, object arg = null)
        {
            if (!go) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>()) if (!mb.Destroyed) mb.SendMessageToSelf(message, arg);
        }
    }

    public struct Ray
    {
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction => m_Direction;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public abstract class Collider : Component
    {
        protected Collider()
        {
            FrameHooks.Register(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider.</summary>
        public abstract Bounds bounds { get; }

        internal virtual bool Intersect(Ray ray, out float distance)
        {
            var b = bounds;
            return Physics.Slab(ray.origin, ray.direction, b.min, b.max, out distance);
        }

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            var h = size / 2f;
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (var i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                var p = t.TransformPoint(center + corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) / 2f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => WorldBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(transform.position, Vector3.one * (2f * WorldRadius));

        internal override bool Intersect(Ray ray, out float distance)
        {
            var c = transform.position;
            var r = WorldRadius;
            var oc = ray.origin - c;
            var b = Vector3.Dot(oc, ray.direction);
            var disc = b * b - (oc.sqrMagnitude - r * r);
            distance = 0f;
            if (disc < 0f) return false;
            var sq = Mathf.Sqrt(disc);
            distance = -b - sq >= 0f ? -b - sq : -b + sq;
            return distance >= 0f;
        }
    }

    public abstract class Collider2D : Component
    {
        protected Collider2D()
        {
            FrameHooks.Register(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds => Collider.WorldBox(transform, Vector3.zero, new Vector3(size.x, size.y, 0f));
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
    }

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        private static GameObject s_MouseTarget, s_PressTarget;

        private static IEnumerable<Collider> LiveColliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled);

        /// <summary>Ray against an axis-aligned box (slab test); the distance is where the ray enters it, 0 if it starts inside.</summary>
        internal static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float distance)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            distance = 0f;
            for (var i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in LiveColliders())
            {
                if (c.Intersect(ray, out var d) && d <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = d });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            var hits = RaycastAll(ray, maxDistance);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return LiveColliders().Where(c =>
            {
                var b = c.bounds;
                var closest = Vector3.Min(Vector3.Max(position, b.min), b.max);
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        private static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;

        /// <summary>Sends the enter messages for colliders that began to overlap this frame.</summary>
        internal static void DispatchContacts()
        {
            var all = LiveColliders().ToArray();
            var boxes = all.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < all.Length; i++)
            {
                for (var j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || !Overlap(boxes[i], boxes[j])) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(pair);
                    if (s_Touching.Contains(pair)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        FrameHooks.Send(a.gameObject, "OnTriggerEnter", b);
                        FrameHooks.Send(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        FrameHooks.Send(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
                        FrameHooks.Send(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            }
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        private static GameObject UnderPointer()
        {
            var cam = Camera.main;
            if (cam == null) return null;
            var ray = cam.ScreenPointToRay(Input.mousePosition);
            if (Raycast(ray, out var hit)) return hit.collider.gameObject;
            var hit2D = Physics2D.Raycast(ray.origin, Vector2.zero);
            return hit2D.collider != null ? hit2D.collider.gameObject : null;
        }

        private static GameObject PressTarget()
        {
            var hit = EventSystems.EventSystem.GraphicsUnder(Input.mousePosition).FirstOrDefault()?.gameObject;
            if (hit == null && Camera.main != null && Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var h)) hit = h.collider.gameObject;
            for (var t = hit != null ? hit.transform : null; t != null; t = t.parent)
            {
                if (t.GetComponents<MonoBehaviour>().Any(mb => mb.Handles("OnPress") || mb.Handles("OnClick"))) return t.gameObject;
            }
            return null;
        }

        /// <summary>Unity's OnMouse* messages, and the UI input's OnPress/OnClick, for a press (down) or release of the first button or touch.</summary>
        internal static void SendMouseEvents(bool down)
        {
            var target = UnderPointer();
            var pressTarget = PressTarget();
            if (down)
            {
                s_MouseTarget = target;
                s_PressTarget = pressTarget;
                FrameHooks.Send(target, "OnMouseDown");
                FrameHooks.Send(pressTarget, "OnPress", true);
                return;
            }
            var pressed = s_MouseTarget;
            s_MouseTarget = null;
            FrameHooks.Send(pressed, "OnMouseUp");
            if (pressed && pressed == target) FrameHooks.Send(pressed, "OnMouseUpAsButton");
            var uiPressed = s_PressTarget;
            s_PressTarget = null;
            FrameHooks.Send(uiPressed, "OnPress", false);
            if (uiPressed && uiPressed == pressTarget) FrameHooks.Send(uiPressed, "OnClick");
        }
    }

    public static class Physics2D
    {
        /// <summary>Sweeps a box (half size) or circle (radius) from origin along direction over the 2D colliders' bounds.</summary>
        private static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 half, float radius, Vector2 direction, float distance)
        {
            var dir = direction.normalized;
            var grow = new Vector3(half.x + radius, half.y + radius, 0f);
            var hits = new List<RaycastHit2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled))
            {
                var b = c.bounds;
                float d;
                if (radius > 0f && dir == Vector2.zero)
                {
                    var closest = new Vector2(Mathf.Clamp(origin.x, b.min.x, b.max.x), Mathf.Clamp(origin.y, b.min.y, b.max.y));
                    if ((closest - origin).sqrMagnitude > radius * radius) continue;
                    d = 0f;
                }
                else if (!Physics.Slab(new Vector3(origin.x, origin.y, 0f), new Vector3(dir.x, dir.y, 0f),
                             new Vector3(b.min.x, b.min.y, -1f) - grow, new Vector3(b.max.x, b.max.y, 1f) + grow, out d) || d > distance)
                {
                    continue;
                }
                hits.Add(new RaycastHit2D { collider = c, distance = d });
            }
            return hits.OrderBy(h => h.distance);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            return Cast(origin, Vector2.zero, 0f, direction, distance).FirstOrDefault();
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity)
        {
            return Cast(origin, size / 2f, 0f, direction, distance).ToArray();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity)
        {
            return Cast(origin, Vector2.zero, radius, direction, distance).ToArray();
        }
    }
}
