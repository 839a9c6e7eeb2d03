/*
 * Scene-wide helpers: static requests to show or hide the spinner and the loading screen (CSpinner
 * and CLoadingScreen listen), sprites looked up by name in a sprite sheet, and scene loading. A
 * load first raises OnLevelStartLoadingEvent, optionally waits behind the loading screen, and once
 * the new scene has loaded hands the level's config to OnLevelFinishedLoadingWithConfigEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Midelio
{
    public class BFHelpers : Singleton<BFHelpers>
    {
        public static Action OnShowSpinner;
        public static Action OnHideSpinner;

        /// <summary>
        /// The listener shows the loading screen and then runs the callback.
        /// </summary>
        public static Action<Action> OnShowLoadingScreen;
        /// <summary>
        /// The listener hides the loading screen and then runs the callback.
        /// </summary>
        public static Action<Action> OnHideLoadingScreen;

        /// <summary>
        /// Raised with the scene name when a load is asked for, before anything is unloaded.
        /// </summary>
        public static Action<string> OnLevelStartLoadingEvent;
        /// <summary>
        /// Raised once the scene has loaded, with the config it was loaded with.
        /// </summary>
        public static Action<ISceneDTO> OnLevelFinishedLoadingWithConfigEvent;

        private static readonly Dictionary<string, Sprite[]> s_SpriteSheets = new Dictionary<string, Sprite[]>();
        private static ISceneDTO s_PendingConfig;

        public static void ShowSpinner()
        {
            if (OnShowSpinner != null)
            {
                OnShowSpinner();
            }
        }

        public static void HideSpinner()
        {
            if (OnHideSpinner != null)
            {
                OnHideSpinner();
            }
        }

        /// <summary>
        /// Without a loading screen listening, the callback runs at once.
        /// </summary>
        public static void HideLoading(Action callback)
        {
            if (OnHideLoadingScreen != null)
            {
                OnHideLoadingScreen(callback);
            }
            else if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Finds a sprite by name among those of a sprite sheet in Resources; each sheet is loaded
        /// once and kept. Null when the sheet has no sprite of that name.
        /// </summary>
        public static Sprite GetSpriteFromSpriteSheet(string spriteSheet, string spriteName)
        {
            Sprite[] sprites;
            if (!s_SpriteSheets.TryGetValue(spriteSheet, out sprites) || sprites.Length == 0)
            {
                sprites = Resources.LoadAll<Sprite>(spriteSheet);
                s_SpriteSheets[spriteSheet] = sprites;
            }
            return sprites.FirstOrDefault(s => s != null && s.name == spriteName);
        }

        public void LoadLevel(string sceneName, bool showLoading = false)
        {
            LoadLevelWithConfig(sceneName, null, showLoading);
        }

        /// <summary>
        /// With showLoading the scene is loaded once the loading screen covers the view; the new
        /// scene hides it again (FinishedLoading, GameUI).
        /// </summary>
        public void LoadLevelWithConfig(string sceneName, ISceneDTO config, bool showLoading = false)
        {
            if (OnLevelStartLoadingEvent != null)
            {
                OnLevelStartLoadingEvent(sceneName);
            }

            if (showLoading && OnShowLoadingScreen != null)
            {
                OnShowLoadingScreen(() => Load(sceneName, config));
            }
            else
            {
                Load(sceneName, config);
            }
        }

        private static void Load(string sceneName, ISceneDTO config)
        {
            s_PendingConfig = config;
            SceneManager.sceneLoaded -= SceneLoaded;
            SceneManager.sceneLoaded += SceneLoaded;
            SceneManager.LoadScene(sceneName);
        }

        /// <summary>
        /// Static, so it still runs when this object was part of the scene just unloaded. A load
        /// without a config raises nothing, since the listeners read the level from it.
        /// </summary>
        private static void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= SceneLoaded;
            var config = s_PendingConfig;
            s_PendingConfig = null;

            if (config != null && OnLevelFinishedLoadingWithConfigEvent != null)
            {
                OnLevelFinishedLoadingWithConfigEvent(config);
            }
        }
    }
}
