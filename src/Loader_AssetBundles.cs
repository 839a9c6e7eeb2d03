/*
 * Loading step that downloads the bundles in BundlesToLoad under this step's Id and reports
 * progress each frame until all have arrived. It then requests each sprite atlas in
 * SpriteAtlasToLoad and reports itself finished.
 */
using AssetBundles;
using Midelio;
using System.Collections;
using UnityEngine;

public class Loader_AssetBundles : ILoadable
{
    public bool IsFromStreamingAssets = false;

    public string[] BundlesToLoad;
    public string[] SpriteAtlasToLoad;

    public override void StartLoading()
    {
        StartCoroutine(LoadBundles());
    }

    private IEnumerator LoadBundles()
    {
        AssetBundleManager.BundleStartedDownloading(Id);

        foreach (var item in BundlesToLoad)
            AssetBundleManager.LoadAssetBundle(item, false, Id, IsFromStreamingAssets);

        while (!AssetBundleManager.IsEverythingDownloaded(Id))
        {
            AssetBundleManager.BundleProgress(Id, AssetBundleManager.ProgressOfBundles(BundlesToLoad));
            yield return new WaitForEndOfFrame();
        }

        AssetBundleManager.BundleFinishedDownloading(Id);

        // Atlas loads get a null callback and are not waited for, so FinishedLoading can run
        // before they complete.
        for (int i = 0; i<SpriteAtlasToLoad.Length; i++)
            Singleton<SpriteAtlasHelper>.Instance.LoadSpriteAtlas(SpriteAtlasToLoad[i], null);

        FinishedLoading();
    }
}
