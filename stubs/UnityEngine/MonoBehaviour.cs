// Stand-in for UnityEngine.MonoBehaviour: messages (Awake, OnEnable, Start, Update, …) called by the
// frame loop through reflection, coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        private readonly List<InvokeTimer> m_Invokes = new List<InvokeTimer>();

        internal bool Awoken;
        internal bool Started;

        private static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (s_Methods.TryGetValue(key, out var method)) return method;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethod);
            }
            s_Methods[key] = method;
            return method;
        }

        /// <summary>Whether the script has a method of that name, with no argument or one.</summary>
        internal bool Handles(string name)
        {
            return FindMethod(GetType(), name, 0) != null || FindMethod(GetType(), name, 1) != null;
        }

        /// <summary>Calls a message on this script; a message that returns IEnumerator runs as a coroutine.</summary>
        internal bool SendMessageToSelf(string name, object arg = null)
        {
            var method = FindMethod(GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? null : FindMethod(GetType(), name, 0));
            if (method == null) return false;
            try
            {
                var result = method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && !Destroyed) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal void RunStart()
        {
            Started = true;
            SendMessageToSelf("Start");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Done = true;
            m_Coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var co in m_Coroutines.ToList()) StopCoroutine(co);
        }

        public void Invoke(string methodName, float time)
        {
            m_Invokes.Add(new InvokeTimer { Method = methodName, Due = Time.time + time });
        }

        public void CancelInvoke()
        {
            m_Invokes.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            m_Invokes.RemoveAll(i => i.Method == methodName);
        }

        internal bool HasPendingWork => m_Coroutines.Count > 0 || m_Invokes.Count > 0;

        internal void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in m_Coroutines.ToList())
            {
                if (Destroyed) return;
                if (!co.Done && co.IsDue(endOfFrame)) co.Advance();
                if (co.Done) m_Coroutines.Remove(co);
            }
        }

        internal void RunCoroutinesAndInvokes()
        {
            RunCoroutines(false);
            foreach (var timer in m_Invokes.ToList())
            {
                if (Destroyed || !m_Invokes.Contains(timer) || Time.time + 1e-5f < timer.Due) continue;
                m_Invokes.Remove(timer);
                SendMessageToSelf(timer.Method);
            }
        }

        internal void StopEverything(bool invokesToo)
        {
            StopAllCoroutines();
            if (invokesToo) CancelInvoke();
        }

        private class InvokeTimer
        {
            public string Method;
            public float Due;
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of nested routines and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private float m_WaitStart;
        private int m_LastFrame = -1;

        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            if (routine != null) m_Stack.Push(routine);
            else Done = true;
        }

        internal bool IsDue(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || m_LastFrame == EngineLoop.FrameCount) return false;
            switch (m_Wait)
            {
                case null:
                    return true;
                case WaitForSeconds w:
                    return Time.time - m_WaitStart + 1e-5f >= w.Seconds;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        internal void Advance()
        {
            m_LastFrame = EngineLoop.FrameCount;
            while (!Done && m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = current;
                m_WaitStart = Time.time;
                return;
            }
            Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntil = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup + 1e-5f < m_WaitUntil) return true;
                m_WaitUntil = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone is kept, set by Complete; Unity's AsyncOperation also reports progress and
        /// has a completed event.
        /// </summary>
        public bool isDone { get; internal set; }

        internal void Complete()
        {
            isDone = true;
        }
    }
}
