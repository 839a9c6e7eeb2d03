// Stand-in for UnityEngine.SceneManagement: scene files are not written; the host registers one
// builder per scene name, and loading a scene destroys what isn't DontDestroyOnLoad, runs the
// builder, then raises sceneLoaded. A load asked for during a frame happens at the end of it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        private static readonly List<string> s_Order = new List<string>();
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<(string Name, AsyncOperation Op)> s_Pending = new List<(string, AsyncOperation)>();
        private static Scene s_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers what a scene holds: the builder creates the scene's objects with their fields set.</summary>
        public static void RegisterBuilder(string sceneName, Action build)
        {
            if (!s_Order.Contains(sceneName)) s_Order.Add(sceneName);
            s_Builders[sceneName] = build;
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, op));
            return op;
        }

        internal static void LoadPending()
        {
            while (s_Pending.Count > 0)
            {
                var (name, op) = s_Pending[0];
                s_Pending.RemoveAt(0);
                if (!s_Builders.TryGetValue(name, out var build))
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                    continue;
                }
                foreach (var go in EngineLoop.AllObjects.Where(g => g.transform.parent == null && !g.KeepOnLoad).ToList())
                {
                    go.DestroyNow();
                }
                s_Active = new Scene(name, s_Order.IndexOf(name));
                EngineLoop.Build(build);
                sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
                op.Complete();
            }
        }

        internal static bool HasPending => s_Pending.Count > 0;

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Active = default(Scene);
            sceneLoaded = null;
        }
    }
}
