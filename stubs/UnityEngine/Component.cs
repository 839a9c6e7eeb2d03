// Stand-in for UnityEngine.Component and Behaviour: a part of a GameObject.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        private GameObject m_GameObject;

        internal void AttachTo(GameObject go)
        {
            m_GameObject = go;
        }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string value)
        {
            return m_GameObject.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(System.Collections.Generic.List<T> results)
        {
            m_GameObject.GetComponentsInChildren(results);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }

        internal override void DestroyNow()
        {
            if (Destroyed) return;
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses to destroy a Transform and logs an error.
            if (this is Transform)
            {
                m_GameObject.DestroyNow();
                return;
            }
            if (this is MonoBehaviour mb) EngineLoop.Destroying(mb);
            Destroyed = true;
            m_GameObject.RemoveComponent(this);
        }
    }

    public partial class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) EngineLoop.EnabledChanged(mb);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !Destroyed && gameObject != null && gameObject.activeInHierarchy;
    }
}
