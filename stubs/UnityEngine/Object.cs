// Stand-in for UnityEngine.Object: names, `== null` and `if (obj)` false once destroyed, Destroy at the
// end of the frame, Instantiate as a deep copy of a GameObject with its children and components (with
// their UnityEvents' listeners, those aimed inside the original aimed at the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextId;
        private readonly int m_Id = ++s_NextId;
        private string m_Name;

        internal bool Destroyed;

        public virtual string name
        {
            get { return m_Name ?? GetType().Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_Id;
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.Destroyed;
            var bNull = ReferenceEquals(b, null) || b.Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.Destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && Destroyed;
        }

        public override int GetHashCode()
        {
            return m_Id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys at the end of the frame, or once t seconds have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t <= 0f)
            {
                if (!EngineLoop.DestroyQueue.Contains(obj)) EngineLoop.DestroyQueue.Add(obj);
                return;
            }
            var due = Time.time + t;
            EngineLoop.AddTicker(() =>
            {
                if (Time.time < due) return true;
                Destroy(obj);
                return false;
            });
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any GameObject is kept by marking its root, so a call from a child keeps its whole
            // hierarchy here; Unity applies DontDestroyOnLoad only to root GameObjects, or to
            // components on them, and otherwise warns.
            if (go != null) go.transform.root.gameObject.KeepOnLoad = true;
        }

        internal virtual void DestroyNow()
        {
            Destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineLoop.AllObjects)
            {
                if (go.Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.ComponentList.Where(c => !c.Destroyed && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        private static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                var map0 = new Dictionary<object, object> { { original, copy } };
                CopyFields(original, copy, map0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>();
            EngineLoop.DeferAwake++;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(sourceGo, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
                }
                var t = clone.transform;
                var st = sourceGo.transform;
                t.localScale = st.localScale;
                if (parent != null)
                {
                    if (worldSpace && position == null)
                    {
                        t.localPosition = st.position;
                        t.localRotation = st.rotation;
                    }
                    t.SetParent(parent, worldSpace);
                }
                if (position != null)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                clone.name = sourceGo.name + "(Clone)";
            }
            finally
            {
                EngineLoop.DeferAwake--;
            }
            EngineLoop.AwakePending();
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActiveSilently(source.activeSelf);
            if (source.transform is RectTransform) go.AddComponentRaw(typeof(RectTransform));
            map[source] = go;
            map[source.transform] = go.transform;
            var st = source.transform;
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            if (st is RectTransform srt && go.transform is RectTransform drt) CopyFields(srt, drt, map);
            foreach (var c in source.ComponentList)
            {
                if (c is Transform) continue;
                var copy = go.AddComponentRaw(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in st)
            {
                var childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        internal static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        private static readonly Type[] s_EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (s_EngineBases.Contains(type)) continue;
                var engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && (f.FieldType.IsValueType || !engineType)) continue;
                    // Of the game's scripts, as Unity does, only what it serializes: public or [SerializeField] fields.
                    if (!engineType && (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
                    var value = f.GetValue(source);
                    // Every delegate held in a UnityEvent is carried over to the copy, including
                    // listeners added with AddListener, whereas Unity's Instantiate copies only
                    // the persistent listeners set in the Inspector.
                    f.SetValue(target, value is Delegate calls ? source is Events.UnityEventBase ? Reaim(calls, map) : null : CopyValue(value, map));
                }
            }
        }

        /// <summary>A UnityEvent's listeners on the copy: each aimed at an object inside the original is aimed at its counterpart.</summary>
        private static Delegate Reaim(Delegate calls, Dictionary<object, object> map)
        {
            return Delegate.Combine(calls.GetInvocationList().Select(c => c.Target != null && map.TryGetValue(c.Target, out var copy)
                ? Delegate.CreateDelegate(c.GetType(), copy, c.Method) : c).ToArray());
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null field of a [Serializable] class stays null on the copy here; Unity does not
            // serialize null for such fields, so its copy holds a new instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object) return value;
            var type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsValueType || type.IsSerializable && !(value is IEnumerable))
            {
                var copy = type.IsValueType ? value : NewInstance(type);
                if (!type.IsValueType) map[value] = copy;
                if (type.IsValueType && type.Namespace == "UnityEngine") return value;
                CopyFields(value, copy, map);
                return copy;
            }
            // A value of a type Unity does not serialize, such as a Dictionary or a class without
            // [Serializable], is shared by the copy here; Unity instead leaves that field of the
            // copy as the script initialises it.
            return value;
        }
    }
}
