// What every test starts from: a fresh engine, fresh data folders for the saved PlayerPrefs and the
// PlayFab stand-in's players, and the host's scene builders.
using System;
using System.IO;
using AssetBundles;
using PlayFab.Internal;
using UnityEngine;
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
