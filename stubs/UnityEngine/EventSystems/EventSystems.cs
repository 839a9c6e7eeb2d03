// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem (current, RaycastAll over
// the shown UI graphics, IsPointerOverGameObject, and each frame the input module's work: pointer
// down/up/click/enter/exit sent to the handlers under the touches or mouse fed through Input),
// EventTrigger with its entries, the pointer handler interfaces, PointerEventData, RaycastResult.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, whereas Unity's BaseEventData keeps it and
        /// reaches the current input module and selected object through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray()) if (entry.eventID == id) entry.callback?.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);

        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);

        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }

    public class EventSystem : UIBehaviour
    {
        private class Press
        {
            public GameObject Entered, Pressed, Clickable;
        }

        private readonly Dictionary<int, Press> m_Presses = new Dictionary<int, Press>();

        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            if (current == null) current = this;
        }

        private void OnDisable()
        {
            // Disabling the current system leaves current null even when another is enabled,
            // whereas Unity falls back to the next enabled EventSystem.
            if (current == this) current = null;
        }

        /// <summary>The shown UI graphics under the pointer, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(GraphicsUnder(eventData.position).Select(g => new RaycastResult { gameObject = g.gameObject }));
        }

        internal static IEnumerable<Graphic> GraphicsUnder(Vector2 position)
        {
            var order = new List<Graphic>();
            // Every Graphic on an active object counts, walked in hierarchy order and then
            // reversed so that later ones come first, while Unity asks each raycaster and sorts by
            // canvas, sorting order and depth.
            foreach (var root in EngineLoop.AllObjects.Where(g => g.transform.parent == null).ToArray()) Collect(root.transform, order);
            for (var i = order.Count - 1; i >= 0; i--)
            {
                if (order[i].Hit(position)) yield return order[i];
            }
        }

        private static void Collect(Transform t, List<Graphic> order)
        {
            if (!t.gameObject.activeInHierarchy) return;
            order.AddRange(t.GetComponents<Graphic>());
            foreach (Transform child in t) Collect(child, order);
        }

        /// <summary>Whether the mouse (no id or a negative one) or the touch with that finger id is over UI.</summary>
        public bool IsPointerOverGameObject(int pointerId = -1)
        {
            Vector2 position;
            if (pointerId >= 0)
            {
                var touch = Input.touches.Where(t => t.fingerId == pointerId).ToArray();
                if (touch.Length == 0) return false;
                position = touch[0].position;
            }
            else position = Input.mousePosition;
            var results = new List<RaycastResult>();
            // This raycasts the current position afresh, while Unity asks the input module whether
            // its last pointer data for that id had an entered object.
            RaycastAll(new PointerEventData(this) { position = position }, results);
            return results.Count > 0;
        }

        private static GameObject HandlerFor<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            }
            return null;
        }

        private static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (!go) return;
            foreach (var h in go.GetComponents<T>())
            {
                if (!(h is Behaviour b) || b.isActiveAndEnabled) call(h);
            }
        }

        /// <summary>The input module's work for this frame: presses and releases of each pointer.</summary>
        protected virtual void Update()
        {
            if (current != this) return;
            var touches = Input.touches;
            // Only touch begin and end and the left mouse button are read, with no move, hover,
            // drag or scroll handling as in Unity's modules, so enter and exit below come only
            // with a press and its release.
            if (touches.Length > 0)
            {
                foreach (var t in touches)
                {
                    if (t.phase == TouchPhase.Began) PointerDown(t.fingerId, t.position);
                    else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) PointerUp(t.fingerId, t.position);
                }
            }
            else if (Input.GetMouseButtonDown(0)) PointerDown(-1, Input.mousePosition);
            else if (Input.GetMouseButtonUp(0)) PointerUp(-1, Input.mousePosition);
        }

        private GameObject Top(PointerEventData data)
        {
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        private void PointerDown(int id, Vector2 position)
        {
            var data = new PointerEventData(this) { position = position };
            var hit = Top(data);
            var press = new Press { Entered = hit, Clickable = HandlerFor<IPointerClickHandler>(hit) };
            m_Presses[id] = press;
            for (var t = hit != null ? hit.transform : null; t != null; t = t.parent) Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
            press.Pressed = HandlerFor<IPointerDownHandler>(hit);
            Execute<IPointerDownHandler>(press.Pressed, h => h.OnPointerDown(data));
        }

        private void PointerUp(int id, Vector2 position)
        {
            if (!m_Presses.TryGetValue(id, out var press)) return;
            m_Presses.Remove(id);
            var data = new PointerEventData(this) { position = position };
            Execute<IPointerUpHandler>(press.Pressed ?? HandlerFor<IPointerUpHandler>(press.Entered), h => h.OnPointerUp(data));
            if (press.Clickable && HandlerFor<IPointerClickHandler>(Top(data)) == press.Clickable)
            {
                Execute<IPointerClickHandler>(press.Clickable, h => h.OnPointerClick(data));
            }
            for (var t = press.Entered ? press.Entered.transform : null; t != null; t = t.parent) Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
        }
    }
}
