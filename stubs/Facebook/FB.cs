// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): sign-in is not rebuilt. Init is
// recorded and completes on the next frame; nobody is ever logged in.
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>How many times Init was called.</summary>
        public static int InitCalls { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => false;

        public static void Init()
        {
            InitCalls++;
            EngineLoop.Post(() => IsInitialized = true);
        }
    }
}
