/*
 * Wraps an IEnumerator so it can be run by Unity's coroutine system and a typed result read later.
 * InternalRoutine steps the inner enumerator itself. It stores the first yielded value whose exact
 * type is T and stops, and it passes every other yield through to the scheduler. Any exception or
 * a cancellation is recorded in e, which Value rethrows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Midelio
{
    public class Coroutine<T>
    {
        private T returnVal;
        public Coroutine coroutine;
        public System.Exception e;

        public bool isCancelled;

        public T Value
        {
            get
            {
                if (e != null)
                {
                    throw e;
                }
                else
                {
                    return returnVal;
                }
            }
        }

        public void Cancel()
        {
            this.isCancelled = true;
        }

        public System.Collections.IEnumerator InternalRoutine(System.Collections.IEnumerator coroutine)
        {
            while (true)
            {
                // Cancellation is checked only before each step, so it takes effect when the
                // routine next resumes.
                if (isCancelled)
                {
                    this.e = new CoroutineCancelledException();
                    yield break;
                }
                try
                {
                    if (!coroutine.MoveNext())
                    {
                        break;
                    }
                }
                catch (System.Exception e)
                {
                    this.e = e;
                    break;
                }
                var yielded = coroutine.Current;
                // The type must match exactly, so yields of a subclass of T, or null, are passed
                // through and not captured.
                if ((yielded != null) && (yielded.GetType() == typeof(T)))
                {
                    returnVal = (T)yielded;
                    yield break;
                }
                yield return coroutine.Current;
            }
        }
    }
}
