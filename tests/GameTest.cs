// What every test starts from: a fresh engine, fresh data folders for the saved PlayerPrefs and the
// PlayFab stand-in's players, and the host's scene builders.
using System;
using System.IO;
using AssetBundles;
using Midelio;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Root, "persistent"));
            Environment.SetEnvironmentVariable("PLAYFAB_DATA_PATH", Path.Combine(Root, "playfab"));
            Restart();
            Host.Scenes.RegisterAll();
        }

        /// <summary>A new start of the game on the same device: the engine and memory are fresh, the saved data stays.</summary>
        protected static void Restart()
        {
            EngineLoop.Reset();
            PlayerPrefs.Reload();
            PlayFabServer.Reset();
            AssetBundleManager.Reset();
            DarkTonic.MasterAudio.MasterAudio.Reset();
            Input.SetTouches();
        }

        protected static string SceneName => SceneManager.GetActiveScene().name;

        /// <summary>Starts the game at its loading scene and runs frames until it has left it.</summary>
        protected static string StartGame()
        {
            SceneManager.LoadScene(Host.Scenes.First);
            EngineLoop.Step();
            EngineLoop.RunUntil(() => SceneName != Host.Scenes.First, 3000);
            return SceneName;
        }

        /// <summary>Waits until every server answer, timer and coroutine has run.</summary>
        protected static void Settle(int maxFrames = 600)
        {
            EngineLoop.RunUntil(() => EngineLoop.IsIdle, maxFrames);
        }

        /// <summary>
        /// A player who has been through the first tutorial: a new player starts, the game records the
        /// FTUE tutorial as done in the player's data, and the game starts again, opening the map.
        /// </summary>
        protected static string StartAsReturningPlayer()
        {
            StartGame();
            Singleton<MidelioTutorial>.Instance.SkipTutorial("FTUE");
            Settle();
            Restart();
            return StartGame();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
