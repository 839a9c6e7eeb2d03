// Stand-in for the Unity engine's player loop: the one public class that the host and the tests
// call to run frames. Each frame: queued posts, pending Awake/OnEnable/Start, FixedUpdate (one fixed
// step a frame), Update, due
// coroutines, Invoke timers, tickers (tweens, animations), LateUpdate, the UI layouts, then the destroy queue.
// Time advances a fixed 1/60 s a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> AllObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> DestroyQueue = new List<Object>();
        internal static readonly List<MonoBehaviour> PendingAwake = new List<MonoBehaviour>();
        internal static int DeferAwake;
        internal static bool CreatingAsset;
        private static readonly List<Action> s_Posts = new List<Action>();
        private static readonly List<Func<bool>> s_Tickers = new List<Func<bool>>();
        private static readonly HashSet<Func<bool>> s_Background = new HashSet<Func<bool>>();

        /// <summary>
        /// True when no server answer, tween, timer, coroutine or Invoke is pending: only Update runs.
        /// </summary>
        public static bool IsIdle
        {
            get
            {
                lock (s_Posts)
                {
                    if (s_Posts.Count > 0) return false;
                }
                return s_Tickers.Count == s_Background.Count && !SceneManagement.SceneManager.HasPending
                    && LiveBehaviours().All(mb => !mb.HasPendingWork);
            }
        }

        /// <summary>Frames run so far.</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Runs an action at the start of the next frame (how server answers arrive).</summary>
        public static void Post(Action action)
        {
            lock (s_Posts) s_Posts.Add(action);
        }

        /// <summary>
        /// Makes a prefab: an object that is not in any scene, whose scripts never wake, and that
        /// Instantiate copies into the scene. The build action adds its components and children.
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            var was = CreatingAsset;
            CreatingAsset = true;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally
            {
                CreatingAsset = was;
            }
        }

        /// <summary>Runs a build of scene objects; their Awake and OnEnable run once it is done, as on a scene load.</summary>
        public static void Build(Action build)
        {
            DeferAwake++;
            try
            {
                build();
            }
            finally
            {
                DeferAwake--;
            }
            AwakePending();
        }

        internal static void Created(MonoBehaviour mb)
        {
            if (!mb.gameObject.IsAsset) PendingAwake.Add(mb);
        }

        /// <summary>Wakes the scripts created since the last call whose objects are active.</summary>
        internal static void AwakePending()
        {
            if (DeferAwake > 0) return;
            foreach (var mb in PendingAwake.ToArray())
            {
                if (!PendingAwake.Contains(mb) || mb.Destroyed || !mb.gameObject.activeInHierarchy) continue;
                PendingAwake.Remove(mb);
                Wake(mb);
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.Awoken)
            {
                mb.Awoken = true;
                mb.SendMessageToSelf("Awake");
            }
            if (mb.enabled && !mb.Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.SendMessageToSelf("OnEnable");
                if (!mb.Started && !PendingStart.Contains(mb)) PendingStart.Add(mb);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (DeferAwake > 0) return;
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>())
            {
                PendingAwake.Remove(mb);
                Wake(mb);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!mb.Awoken || mb.Destroyed) continue;
                mb.StopEverything(false);
                if (mb.enabled) mb.SendMessageToSelf("OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.Awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else mb.SendMessageToSelf("OnDisable");
        }

        internal static void Destroying(MonoBehaviour mb)
        {
            PendingAwake.Remove(mb);
            PendingStart.Remove(mb);
            if (mb.Awoken)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy) mb.SendMessageToSelf("OnDisable");
                mb.SendMessageToSelf("OnDestroy");
            }
            mb.StopEverything(true);
        }

        /// <summary>
        /// Adds a function run once a frame after Update until it returns false; a background one
        /// (the engine's own upkeep) doesn't keep the game from counting as idle.
        /// </summary>
        internal static void AddTicker(Func<bool> tick, bool background = false)
        {
            s_Tickers.Add(tick);
            if (background) s_Background.Add(tick);
        }

        public static void Step()
        {
            Time.Advance();
            List<Action> posts;
            lock (s_Posts)
            {
                posts = new List<Action>(s_Posts);
                s_Posts.Clear();
            }
            foreach (var post in posts) Guarded(post);

            RunPendingStarts();
            foreach (var mb in LiveBehaviours()) if (mb.isActiveAndEnabled) mb.SendMessageToSelf("FixedUpdate");
            foreach (var mb in LiveBehaviours()) if (mb.isActiveAndEnabled) mb.SendMessageToSelf("Update");
            foreach (var mb in LiveBehaviours()) mb.RunCoroutinesAndInvokes();
            foreach (var tick in s_Tickers.ToArray())
            {
                var keep = false;
                Guarded(() => keep = tick());
                if (keep) continue;
                s_Tickers.Remove(tick);
                s_Background.Remove(tick);
            }
            foreach (var mb in LiveBehaviours()) if (mb.isActiveAndEnabled) mb.SendMessageToSelf("LateUpdate");
            foreach (var go in AllObjects.ToArray()) foreach (var g in go.ComponentList.OfType<UI.HorizontalOrVerticalLayoutGroup>()) if (g.isActiveAndEnabled) g.Layout();
            foreach (var mb in LiveBehaviours()) mb.RunCoroutines(true);
            FlushDestroyQueue();
            SceneManagement.SceneManager.LoadPending();
            FrameCount++;
        }

        /// <summary>As Unity does, an exception in a callback is logged and the frame goes on.</summary>
        private static void Guarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void Run(int frames)
        {
            for (var i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs frames until the condition holds or the cap passes; says whether it held.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        /// <summary>Destroys every object and forgets all pending work: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (var go in AllObjects.Where(g => g.transform.parent == null).ToArray()) go.DestroyNow();
            AllObjects.Clear();
            PendingAwake.Clear();
            PendingStart.Clear();
            DeferAwake = 0;
            DestroyQueue.Clear();
            lock (s_Posts) s_Posts.Clear();
            s_Tickers.Clear();
            s_Background.Clear();
            FrameHooks.Reset();
            FrameCount = 0;
            Time.ResetClock();
            Random.InitState(0);
            SceneManagement.SceneManager.Reset();
        }

        internal static void RunPendingStarts()
        {
            while (true)
            {
                var ready = PendingStart.Where(mb => mb.isActiveAndEnabled && !mb.Destroyed).ToList();
                if (ready.Count == 0) return;
                foreach (var mb in ready)
                {
                    PendingStart.Remove(mb);
                    mb.RunStart();
                }
            }
        }

        internal static void FlushDestroyQueue()
        {
            while (DestroyQueue.Count > 0)
            {
                var batch = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (var obj in batch) obj.DestroyNow();
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in AllObjects.ToArray())
            {
                if (go.Destroyed) continue;
                foreach (var c in go.ComponentList)
                {
                    if (c is MonoBehaviour mb && !mb.Destroyed && !PendingStart.Contains(mb)) list.Add(mb);
                }
            }
            return list;
        }
    }
}
