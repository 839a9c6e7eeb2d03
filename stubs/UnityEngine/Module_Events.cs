// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent, whose Invoke calls
// the listeners added with AddListener. Those set on a prefab stand for the ones its inspector wires:
// Instantiate copies them (see Object).
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private UnityAction m_Calls;

        public void AddListener(UnityAction call) => m_Calls += call;

        public void Invoke() => m_Calls?.Invoke();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> m_Calls;

        public void AddListener(UnityAction<T0> call) => m_Calls += call;

        public void RemoveListener(UnityAction<T0> call) => m_Calls -= call;

        public void Invoke(T0 arg0) => m_Calls?.Invoke(arg0);
    }
}
