/*
 * Fetches the content manifest URL from PlayFab and points AssetBundleManager at it, then signals
 * that loading has finished. Static coroutines then request groups of bundles under a shared
 * loading id, poll each frame until all have arrived, and run a callback. Static accessors map a
 * bundle path and an asset name plus file extension to an asset in a loaded bundle. They return
 * null, or an empty array, when that bundle is not loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using Spine.Unity;

public class SAssetBundles : ILoadable
{
	public AssetBundleManager.LogMode LogMode;

	public override void StartLoading ()
	{
		Initialize();
	}

	void Initialize () {
		AssetBundleManager.logMode = LogMode;
		string assetBundlesVersion = PFGameData.GetServerVersion();

		// With server version 3 and platform name P, platformKey is "3/P/" and keyString is
		// "3/P/P", which is the manifest's path on the content store.
		string platformKey = string.Format($"{assetBundlesVersion}/{Utility.GetPlatformName()}/");
		string manifestFileName = Utility.GetPlatformName();
		string keyString = string.Format($"{platformKey}{manifestFileName}");

		PlayFabClientAPI.GetContentDownloadUrl(new GetContentDownloadUrlRequest
		{
			Key = keyString,
			HttpMethod = "GET",
			ThruCDN = true
		}, contentDownloadResult =>
		{
			// The manager is usable only after this coroutine finishes. If the request fails, the
			// no-connection screen is shown instead and FinishedLoading is never reached.
			StartCoroutine(LoadBundles(contentDownloadResult.URL, platformKey, manifestFileName));
		}, obj =>
		{
			Midelio.Singleton<CNoConnection>.Instance.Show();
			Debug.Log(obj.ErrorMessage);
		});
	}

	IEnumerator LoadBundles (string contentUrl, string platformKey, string manifestFileName) {
		// Get the Url and get the base url and get the params
		string[] urlParams = contentUrl.Split('?');
		string manifestPath = string.Format($"{platformKey}{manifestFileName}");
		string baseUrl = urlParams[0].Replace(manifestPath, string.Empty);

		AssetBundleManager.SetSourceAssetBundleURL(baseUrl);
		var request = AssetBundleManager.Initialize(manifestFileName, "main_manifest", urlParams[1]);
		if(request != null)
			yield return StartCoroutine(request);

		// Reached whether or not a manifest request was returned and awaited.
		FinishedLoading();
	}

    public static IEnumerator LoadLevelEnemies(EnemyConfig[] enemies, bool isFromStreamingAssets, Action callback)
    {
        // All enemy bundles share one id, and their names are lowercased before the request.
        var loading_id = "level_enemies";
        foreach(EnemyConfig c in enemies)
        {
            AssetBundleManager.LoadAssetBundle(c.AssetBundle.ToLower(), false, loading_id, isFromStreamingAssets);
        }

        // Polls at the end of each frame with no timeout, so a bundle that never completes keeps
        // this coroutine waiting.
        while(!AssetBundleManager.IsEverythingDownloaded(loading_id))
        {
            yield return new WaitForEndOfFrame();
        }

        callback();
    }

    public static IEnumerator LoadAB(string [] ab, bool isFromStreamingAssets, Action callback)
    {
        // Unlike LoadLevelEnemies, the bundle names are used exactly as given, without
        // lowercasing.
        var loading_id = "generic_ab";
        foreach(string c in ab)
        {
            AssetBundleManager.LoadAssetBundle(c, false, loading_id, isFromStreamingAssets);
        }

        while(!AssetBundleManager.IsEverythingDownloaded(loading_id))
        {
            yield return new WaitForEndOfFrame();
        }

        callback();
    }

    /// PUBLIC FUNCTIONS ///
    public static GameObject LoadEnemy(string assetBundle, string enemyName)
    {
        // For bundle "Slime", the lookup is bundle "enemy/slime" with asset "<enemyName>.prefab".
        return LoadAssetFromBundle<GameObject>(string.Format("enemy/{0}", assetBundle.ToLower()), enemyName, ".prefab");
    }

    public static GameObject Load(string assetBundle, string name)
    {
        return LoadAssetFromBundle<GameObject>(string.Format("{0}", assetBundle.ToLower()), name, ".prefab");
    }

    public static Sprite LoadEnemyIcon(string enemyName)
    {
        // Enemy icons come from the "bubble_atlas" sprite atlas rather than from an asset bundle.
        var atlas = Midelio.Singleton<SpriteAtlasHelper>.Instance.GetSpriteAtlas("bubble_atlas");
        return atlas.GetSprite(enemyName);
    }

    // UI
    public static GameObject LoadUIElement(string assetBundle, string elementName)
    {
        return LoadAssetFromBundle<GameObject>(string.Format("{0}", assetBundle.ToLower()), elementName, ".prefab");
    }

    /// HAMMER ///
    public static GameObject LoadHammer(string hammerId)
    {
        // The hammer id is not lowercased and names both the bundle and the prefab: "h1" gives
        // bundle "hammers/h1" and asset "h1.prefab".
        return LoadAssetFromBundle<GameObject>(string.Format("hammers/{0}", hammerId), hammerId, ".prefab");
    }

    public static SkeletonDataAsset LoadHammerSkeleton(string hammerId)
    {
        // The skeleton data for every hammer lives in the shared "hammers" bundle, as
        // "<hammerId>.asset".
        return LoadAssetFromBundle<SkeletonDataAsset>("hammers", hammerId, ".asset");
    }

    public static Sprite LoadUIIcon(string elementName)
    {
        return LoadAssetFromBundle<Sprite>("ui/icons", elementName, ".png");
    }

    public static Sprite LoadCurrencyIcon(string elementName)
    {
        return LoadAssetFromBundle<Sprite>("ui/currency_icons", elementName, ".png");
    }

    public static Sprite LoadWoolIcon(string elementName)
    {
        return LoadAssetFromBundle<Sprite>("ui/wool_icons", elementName, ".png");
    }

    public static Sprite LoadPartIcon(string elementName, bool isPrize = false)
    {
        if (isPrize)
        {
            // Prize variants use a "_prize" suffix, so "gear" loads "gear_prize.png".
            return LoadAssetFromBundle<Sprite>("ui/world_upgrade_materials", $"{elementName}_prize", ".png");
        }
        else
        {
            return LoadAssetFromBundle<Sprite>("ui/world_upgrade_materials", elementName, ".png");
        }
    }

    public static Sprite LoadBonusIcon(string name)
    {
        return LoadAssetFromBundle<Sprite>("ui/bonus", name, ".png");
    }
    public static Sprite LoadHammerIcon(string hammerId)
    {
        return LoadAssetFromBundle<Sprite>("ui/hammer_icons", hammerId, ".png");
    }

    public static Sprite LoadChestIcon(string name)
    {
        return LoadAssetFromBundle<Sprite>("ui/chests", name, ".png");
    }

    public static Sprite LoadBaseIcon(string name)
    {
        return LoadAssetFromBundle<Sprite>("ui/bases", name, ".png");
    }

    public static GameObject LoadEventPrefab(string assetBundle, string elementName)
    {
        return LoadAssetFromBundle<GameObject>(string.Format("{0}", assetBundle.ToLower()), elementName, ".prefab");
    }

    public static GameObject LoadPrefab(string assetBundle, string elementName)
    {
        return LoadAssetFromBundle<GameObject>(string.Format("{0}", assetBundle.ToLower()), elementName, ".prefab");
    }

    public static Sprite LoadIcon(string assetBundle, string fileName, string iconName)
    {
        // Loads every sprite in the bundle, then picks the first whose name equals iconName. The
        // result is null when there is no match or the bundle is not loaded.
        var icons = LoadAllAssetFromBundle<Sprite>(assetBundle, fileName, ".png");
        return icons.Where(e => e.name == iconName).FirstOrDefault();
    }

    public static IEnumerator LoadListOfBundles (List<string> bundles, string id, Action callback, bool isFromStreaming) {
        // Brackets the download with start, progress and finish notifications to the manager, all
        // keyed by id.
        AssetBundleManager.BundleStartedDownloading(id);
        for (int i = 0; i < bundles.Count; i++) {
            AssetBundleManager.LoadAssetBundle (bundles [i], false, id, isFromStreaming);
        }
        // The array is built once, so the per-frame progress query does no list copying.
        string[] arrayOfBundles = bundles.ToArray();
        while(!AssetBundleManager.IsEverythingDownloaded(id)) {
            // Progress is reported once per frame until every bundle under this id has downloaded.
            AssetBundleManager.BundleProgress(id, AssetBundleManager.ProgressOfBundles(arrayOfBundles));
            yield return new WaitForEndOfFrame();
        }
        AssetBundleManager.BundleFinishedDownloading(id); 
        callback();
    }

    public static T LoadFromAssetBundle<T>(string assetBundle, string element, string extension) where T : UnityEngine.Object
    {
        return LoadAssetFromBundle<T>(assetBundle, element, extension);
    }

    #region LOADING FUNCTIONS
    protected static T LoadAssetFromBundle<T>(string bundleName, string prefabName, string extension) where T : UnityEngine.Object
    {
        var assetBundleName = string.Empty;
        var bundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out assetBundleName);
        // A missing bundle is logged and yields null rather than throwing, so every public loader
        // above can return null.
        if (bundle == null)
        {
            Debug.Log(string.Format("Bundle {0} was not loaded or found, but it was used.", bundleName));
            return null;
        }
        // The asset is addressed by its file name inside the bundle, for example "h1" + ".prefab".
        return bundle.m_AssetBundle.LoadAsset<T>(prefabName + extension);
    }

    protected static T[] LoadAllAssetFromBundle<T>(string bundleName, string prefabName, string extension) where T : UnityEngine.Object
    {
        var assetBundleName = string.Empty;
        var bundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out assetBundleName);
        if (bundle == null)
        {
            Debug.Log(string.Format("Bundle {0} was not loaded or found, but it was used.", bundleName));
            // Returning an empty array lets callers such as LoadIcon run LINQ on the result
            // without a null check.
            return new T[0];
        }
        // Returns every asset of type T in the bundle, whatever prefabName and extension are.
        return bundle.m_AssetBundle.LoadAllAssets().OfType<T>().ToArray();
    }
    #endregion
}
