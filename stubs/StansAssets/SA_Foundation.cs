// Stand-in for Stan's Assets foundation (SA.Foundation.Templates / SA.Foundation.Events): the result
// and error objects the plugin's callbacks carry, and its listener event.
using System;
using System.Collections.Generic;

namespace SA.Foundation.Templates
{
    public class SA_Error
    {
        public int Code { get; }
        public string Message { get; }
        public string FullMessage => Code + "::" + Message;

        public SA_Error(int code, string message)
        {
            Code = code;
            Message = message;
        }
    }

    public class SA_Result
    {
        public SA_Error Error { get; }
        public bool IsSucceeded => Error == null;
    }
}

namespace SA.Foundation.Events
{
    public class SA_Event<T>
    {
        private readonly List<Action<T>> m_Listeners = new List<Action<T>>();

        public void AddListener(Action<T> listener)
        {
            m_Listeners.Add(listener);
        }
    }
}
