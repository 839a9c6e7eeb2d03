// Stand-in for Unity's AssetBundleManager sample as this game extended it (namespace AssetBundles):
// bundles are not downloaded. A bundle asked for is loaded on a following frame; an asset asked for
// by bundle and name is the one registered under that name with RegisterAsset, else a blank
// placeholder of the asked type named as asked (a GameObject prefab for prefabs: missing art).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
    public static class Utility
    {
        /// <summary>The platform folder name the bundles are built under, e.g. "Android", "iOS".</summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                case RuntimePlatform.WindowsPlayer: case RuntimePlatform.WindowsEditor: return "Windows";
                case RuntimePlatform.OSXEditor: return "OSX";
                case RuntimePlatform.LinuxPlayer: return "Linux";
                default: return null;
            }
        }
    }

    /// <summary>A load that a coroutine can wait on (yield return, or StartCoroutine of it).</summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public abstract bool IsDone();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        internal bool Done;

        public override bool IsDone()
        {
            return Done;
        }
    }

    /// <summary>Stands in for UnityEngine.AssetBundle: the assets of one bundle.</summary>
    public class AssetBundle : Object
    {
        private readonly List<Object> m_Assets;

        internal AssetBundle(string name, List<Object> assets)
        {
            this.name = name;
            m_Assets = assets;
        }

        /// <summary>Finds the asset by name (with or without extension, any case); missing art gives a placeholder.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            var shortName = Path.GetFileNameWithoutExtension(name);
            var found = m_Assets.OfType<T>().FirstOrDefault(a => string.Equals(a.name, shortName, StringComparison.OrdinalIgnoreCase));
            if (found != null || typeof(T).IsAbstract || typeof(T) == typeof(Object)) return found;
            if (AssetBundleManager.logMode == AssetBundleManager.LogMode.All)
                Debug.Log($"[AssetBundles] no {typeof(T).Name} registered as {this.name}/{shortName}: blank placeholder");
            found = typeof(T) == typeof(GameObject) ? (T)(Object)EngineLoop.Prefab(shortName) : (T)Object.NewInstance(typeof(T));
            found.name = shortName;
            m_Assets.Add(found);
            return found;
        }

        public Object[] LoadAllAssets()
        {
            return m_Assets.ToArray();
        }
    }

    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;

        internal LoadedAssetBundle(AssetBundle bundle)
        {
            m_AssetBundle = bundle;
        }
    }

    public static class AssetBundleManager
    {
        public enum LogMode
        {
            All,
            JustErrors
        }

        public static LogMode logMode = LogMode.All;

        private static readonly Dictionary<string, List<Object>> s_Registered = new Dictionary<string, List<Object>>();
        private static readonly Dictionary<string, LoadedAssetBundle> s_Loaded = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, HashSet<string>> s_BundlesById = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// For the host and tests: the asset served for bundle (e.g. "ui/gameplay") and name (e.g.
        /// "WhiteOverlay"; an extension such as ".prefab" is ignored). Prefabs should come from
        /// EngineLoop.Prefab so they are not in the scene.
        /// </summary>
        public static void RegisterAsset(string bundle, string name, Object asset)
        {
            bundle = bundle.ToLowerInvariant();
            if (!s_Registered.TryGetValue(bundle, out var assets)) s_Registered[bundle] = assets = new List<Object>();
            asset.name = Path.GetFileNameWithoutExtension(name);
            assets.Insert(0, asset);
        }

        /// <summary>For the host and tests: forgets which bundles are loaded (registered assets stay).</summary>
        public static void Reset()
        {
            s_Loaded.Clear();
            s_BundlesById.Clear();
        }

        /// <summary>Where bundles would be downloaded from: never contacted.</summary>
        public static void SetSourceAssetBundleURL(string url)
        {
        }

        /// <summary>Reads the bundle manifest: done on the next frame.</summary>
        public static AssetBundleLoadManifestOperation Initialize(string manifestAssetBundleName, string manifestName, string urlParams)
        {
            var operation = new AssetBundleLoadManifestOperation();
            EngineLoop.Post(() => operation.Done = true);
            return operation;
        }

        public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest, string id, bool isFromStreamingAssets = false)
        {
            var name = assetBundleName.ToLowerInvariant();
            if (!s_BundlesById.TryGetValue(id, out var names)) s_BundlesById[id] = names = new HashSet<string>();
            names.Add(name);
            if (s_Loaded.ContainsKey(name)) return;
            EngineLoop.Post(() =>
            {
                if (s_Loaded.ContainsKey(name)) return;
                s_Registered.TryGetValue(name, out var assets);
                s_Loaded[name] = new LoadedAssetBundle(new AssetBundle(name, assets ?? (s_Registered[name] = new List<Object>())));
            });
        }

        public static bool IsEverythingDownloaded(string id)
        {
            return !s_BundlesById.TryGetValue(id, out var names) || names.All(s_Loaded.ContainsKey);
        }

        /// <summary>The share of the named bundles that are loaded, 0 to 1.</summary>
        public static float ProgressOfBundles(string[] bundles)
        {
            if (bundles.Length == 0) return 1f;
            return bundles.Count(b => s_Loaded.ContainsKey(b.ToLowerInvariant())) / (float)bundles.Length;
        }

        public static void BundleStartedDownloading(string id)
        {
        }

        public static void BundleProgress(string id, float progress)
        {
        }

        public static void BundleFinishedDownloading(string id)
        {
        }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            if (s_Loaded.TryGetValue(assetBundleName.ToLowerInvariant(), out var bundle)) return bundle;
            error = "Asset bundle " + assetBundleName + " is not loaded";
            return null;
        }
    }
}
