// Stand-in for UnityEngine.GameObject: active flag, components, tags, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal bool KeepOnLoad;
        internal bool IsAsset;
        private bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            IsAsset = EngineLoop.CreatingAsset;
            if (!IsAsset) EngineLoop.AllObjects.Add(this);
            AddComponentRaw(typeof(Transform));
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is accepted, unlike Unity, whose setter throws for a tag not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; }
        /// <summary>
        /// Any int is stored, whereas Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (Destroyed || IsAsset) return false;
                for (var t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            var isActive = activeInHierarchy;
            if (!wasActive && isActive) EngineLoop.Activate(this);
            else if (wasActive && !isActive) EngineLoop.Deactivate(this);
        }

        internal void SetActiveSilently(bool value)
        {
            m_ActiveSelf = value;
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var c = AddComponentRaw(componentType);
            EngineLoop.AwakePending();
            return c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            if (componentType == typeof(RectTransform) && transform != null && !(transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.TakeOver(transform);
                ComponentList[ComponentList.IndexOf(transform)] = rt;
                transform = rt;
                return rt;
            }
            if (typeof(Transform).IsAssignableFrom(componentType) && transform != null) return transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (needed != null && GetComponent(needed) == null) AddComponentRaw(needed);
                }
            }
            var c = (Component)NewInstance(componentType);
            EmptySerializedFields(c);
            c.AttachTo(this);
            ComponentList.Add(c);
            if (c is Transform t) transform = t;
            if (c is MonoBehaviour mb) EngineLoop.Created(mb);
            return c;
        }

        /// <summary>As Unity's serializer does, null list, array and string fields that it serializes start empty.</summary>
        private static void EmptySerializedFields(Component c)
        {
            for (var type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component) && type != null; type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
        }

        internal void RemoveComponent(Component c)
        {
            ComponentList.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return ComponentList.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return ComponentList.Where(c => !c.Destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>());
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.IsAsset) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t) Collect(child, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too, unlike Unity's GetComponentInParent, which by
            // default skips components on inactive objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // options is never read here, while in Unity RequireReceiver makes it an error when no
            // component has the method.
            foreach (var mb in GetComponents<MonoBehaviour>()) mb.SendMessageToSelf(methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in EngineLoop.AllObjects.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineLoop.AllObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (Destroyed) return;
            transform.SetParentRaw(null);
            DestroyHierarchy(this);
        }

        private static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.transform.Children.ToArray()) DestroyHierarchy(child.gameObject);
            foreach (var c in go.ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb) EngineLoop.Destroying(mb);
                c.Destroyed = true;
            }
            go.Destroyed = true;
            EngineLoop.AllObjects.Remove(go);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
