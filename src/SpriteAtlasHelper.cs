/*
 * Answers Unity's late-binding sprite atlas requests while enabled. It finds the configured
 * SpriteAtlasInfo with the requested name and loads its atlas from the asset bundle the first
 * time. The atlas is cached on that info, and later requests get the cached atlas. GetSpriteAtlas
 * reads the same cache without loading anything.
 */
using UnityEngine;
using UnityEngine.U2D;
using System.Linq;
using System;
using Midelio;

/// <summary>
/// One inspector entry: the atlas name Unity requests, its bundle, and the cached load state.
/// </summary>
[System.Serializable]
public class SpriteAtlasInfo {
    public string      Name;
    public string      AssetBundle;
    public bool        Loaded;
    public SpriteAtlas Atlas;
}

public class SpriteAtlasHelper : Singleton<SpriteAtlasHelper>
{
    public SpriteAtlasInfo[] SpriteAtlasInfos;


    /// <summary>
    /// Subscribing in OnEnable pairs with OnDisable, so requests are only served while this object
    /// is active.
    /// </summary>
    private void OnEnable() {
        SpriteAtlasManager.atlasRequested += LoadSpriteAtlas;
    }

    private void OnDisable() {
        SpriteAtlasManager.atlasRequested -= LoadSpriteAtlas;
    }

    /// <summary>
    /// The lookup is by exact Name. On both branches the callback receives the atlas, so Unity can
    /// bind sprites that wait on it.
    /// </summary>
    public void LoadSpriteAtlas(string spriteAtlas, Action<SpriteAtlas> action) {
        SpriteAtlasInfo info = SpriteAtlasInfos.Where(x => x.Name == spriteAtlas).FirstOrDefault();

        if (!info.Loaded) {
            LoadFromAssetBundle(info, action);
            // Loaded is set after the load call, so a second request for the same name reuses
            // info.Atlas.
            info.Loaded = true;

        } else {
            if (action != null) {
                action.Invoke(info.Atlas);
            }
        }
    }

    void LoadFromAssetBundle(SpriteAtlasInfo info, Action<SpriteAtlas> action) {
        if (action != null) {
            // The log line also names the callback's method, to show which request triggered the
            // load.
            CrashlyticsLogger.Log("name: " + info.Name + " asset bundle: " + info.AssetBundle + " action: " + action.Method.Name);
        } else {
            CrashlyticsLogger.Log("name: " + info.Name + " asset bundle: " + info.AssetBundle);
        }
        
        // The bundle asset is found by the atlas name with the ".spriteatlas" extension.
        SpriteAtlas sa = SAssetBundles.LoadFromAssetBundle<SpriteAtlas>(info.AssetBundle, info.Name, ".spriteatlas");

        info.Atlas = sa;

        if (action != null) {
            action.Invoke(sa);
        }

    }

    /// <summary>
    /// Returns the cached atlas, which stays unset until a request has loaded it.
    /// </summary>
    public SpriteAtlas GetSpriteAtlas(string name) {
        return SpriteAtlasInfos.Where(x => x.Name == name).FirstOrDefault().Atlas;
    }
}
