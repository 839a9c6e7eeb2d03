// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): sign-in is not rebuilt; the calls
// made are recorded in order, and nobody is ever logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>The SDK calls made so far, by name.</summary>
        public static readonly List<string> Calls = new List<string>();

        public static void Init()
        {
            Calls.Add("Init");
        }
    }
}
