/*
 * Stored by Coroutine<T> as its error when the coroutine was cancelled before it produced a
 * value; reading Value then throws it.
 */
using System;

namespace Midelio
{
    public class CoroutineCancelledException : Exception
    {
        public CoroutineCancelledException() : base("The coroutine was cancelled before it returned a value.")
        {
        }
    }
}
