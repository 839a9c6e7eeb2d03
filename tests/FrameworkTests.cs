// The game's framework jobs: the inventory saved on the device and read back, the tutorial advancing
// on its trigger with its progress kept in the player's data, the forced update, the no-connection
// screen on a PlayFab error with its reconnect, and what analytics and crash logs receive.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AssetBundles;
using Fabric.Crashlytics;
using GameAnalyticsSDK;
using Midelio;
using PlayFab;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class FrameworkTests : GameTest
    {
        public FrameworkTests()
        {
            GameAnalytics.Events.Clear();
            Crashlytics.Logs.Clear();
        }

        [Fact]
        public void BoughtItemsAreSavedOnTheDeviceAndReadBackOnTheNextStart()
        {
            StartGame();
            Singleton<StoreController>.Instance.StoreItems = new[] { new BF_StoreItem("Wood", IXTERELItemKeys.WOOD, true) { ItemStats = new List<BF_Stat>() } };
            // A confirmed buy: the offered item comes in, the price goes out.
            BFEventsUser.ItemAmountChanged(IXTERELItemKeys.WOOD, 5);
            BFEventsUser.ItemAmountChanged(IXTERELItemKeys.WOOD, -2);
            Restart();

            StartGame();
            var inventory = Singleton<UserController>.Instance.Inventory;
            Assert.Equal(3, inventory.GetItemAmount(IXTERELItemKeys.WOOD));
            Assert.Equal("Wood", inventory.GetItem(IXTERELItemKeys.WOOD).Name);
        }

        /// <summary>The tutorials' panel layer and a trigger that starts the map tutorial's first stage.</summary>
        private static PanelController MapTutorialScene()
        {
            AssetBundleManager.RegisterAsset(Host.Managers.TutorialBundle, "InitMapStage",
                EngineLoop.Prefab("InitMapStage", go => go.AddComponent<InitMapStage>().TutorialId = "MapFTUE"));
            PanelController panels = null;
            EngineLoop.Build(() =>
            {
                panels = new GameObject("TutorialPanels").AddComponent<PanelController>();
                panels.ID = 1;
                new GameObject("MapTutorialTrigger").AddComponent<BFTutorialTrigger>().TriggerConfigs = new List<BFTutorialTriggerConfig>
                {
                    new BFTutorialTriggerConfig { TutorialId = "MapFTUE", StepName = "InitMapStage", Trigger = TutorialTriggers.OnStart, Action = TutorialAction.StartStage }
                };
            });
            Settle();
            return panels;
        }

        [Fact]
        public void ATutorialStageStartsOnItsTriggerAndThePlayerResumesAtTheNextStage()
        {
            // A player back after the first tutorial only.
            StartGame();
            Singleton<MidelioTutorial>.Instance.SkipTutorial("FTUE");
            Settle();
            Restart();
            StartGame();
            Settle();

            // With no level just played, the map's first stage ends at once and the tutorial moves on.
            Assert.Contains("design tutorial:InitMapStage:start 1", GameAnalytics.Events);
            Assert.Contains("design tutorial:InitMapStage:end 1", GameAnalytics.Events);
            Restart();

            Assert.Equal("02 Map", StartGame());
            var mapTutorial = Singleton<MidelioTutorial>.Instance.Tutorials.Single(t => t.TutorialID == "MapFTUE");
            Assert.Equal(1, mapTutorial.CurrentStageNumber);
            Assert.Equal("BuyCellState", mapTutorial.CurrentStage);
            Assert.True(Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"));
        }

        [Fact]
        public void ATutorialWaitsForTheTutorialItDependsOn()
        {
            Assert.Equal("03 Game", StartGame());
            var panels = MapTutorialScene();

            Assert.Empty(panels.GetComponentsInChildren<InitMapStage>(true));
            Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("design tutorial:"));
            Assert.False(Singleton<MidelioTutorial>.Instance.IsAnyTutorialRunning);
            Assert.Equal(0, Singleton<MidelioTutorial>.Instance.Tutorials.Single(t => t.TutorialID == "MapFTUE").CurrentStageNumber);
        }

        [Fact]
        public void ANewerVersionInTitleDataStopsTheLoadingAndSendsThePlayerToTheStore()
        {
            CForceUpdate forceUpdate = null;
            SceneManager.RegisterBuilder(Host.LoaderScene.Name, () =>
            {
                Host.LoaderScene.Build();
                forceUpdate = new GameObject("ForceUpdate").AddComponent<CForceUpdate>();
                forceUpdate.AndroidURL = "market://details?id=com.midelio.game";
                forceUpdate.Panel = new GameObject("ForceUpdatePanel");
                forceUpdate.Panel.SetActive(false);
                forceUpdate.Panel.AddComponent<PanelAnimator>();
            });
            var titleData = (Dictionary<string, string>)typeof(PlayFabServer)
                .GetProperty("TitleData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var version = titleData["version"];
            titleData["version"] = "1.0.1";
            try
            {
                StartGame();
            }
            finally
            {
                titleData["version"] = version;
            }

            Assert.Equal(Host.LoaderScene.Name, SceneName);
            Assert.True(forceUpdate.Panel.activeSelf);
            Assert.False(Singleton<CNoConnection>.Instance.Panel.activeSelf);
            forceUpdate.GoToStore();
            Assert.Equal(forceUpdate.AndroidURL, Application.OpenedUrls.Last());
        }

        [Fact]
        public void ALostConnectionAfterLoginShowsTheNoConnectionScreenAndReconnectLoadsAgain()
        {
            SceneManager.LoadScene(Host.Scenes.First);
            EngineLoop.RunUntil(PlayFabClientAPI.IsClientLoggedIn, 100);
            // The server forgets the session before the login's answer reaches the game.
            PlayFabServer.Reset();
            var noConnection = Singleton<CNoConnection>.Instance;
            EngineLoop.RunUntil(() => noConnection.Panel.activeSelf, 100);
            Settle();

            Assert.True(noConnection.Panel.activeSelf);
            Assert.Equal(Host.Scenes.First, SceneName);
            Assert.Contains(Crashlytics.Logs, l => l.StartsWith("CloudScript: getUtcTime. Must be logged in"));

            noConnection.Reconnect();
            EngineLoop.RunUntil(() => SceneName == "03 Game", 3000);
            Assert.Equal("03 Game", SceneName);
            Assert.False(noConnection.Panel.activeSelf);
            // The account was made before the drop; its set-up as a new player runs now.
            Assert.Equal(2, Singleton<CPlayerProgress>.Instance.Progress.WorldProgresses.Length);
        }

        [Fact]
        public void ANewPlayerWhoLosesTheConnectionInTheFirstLevelGoesThroughTheStoryAgainOnReconnect()
        {
            Assert.Equal("03 Game", StartGame());
            PlayFabServer.Reset();
            // The player skips the tutorial: saving that fails, so the server still has it to do.
            BFEventsTutorial.SkipTutorial("FTUE");
            var noConnection = Singleton<CNoConnection>.Instance;
            EngineLoop.RunUntil(() => noConnection.Panel.activeSelf, 100);
            Assert.True(noConnection.Panel.activeSelf);

            noConnection.Reconnect();
            EngineLoop.RunUntil(() => SceneName == Host.Scenes.First, 600);
            EngineLoop.RunUntil(() => SceneName != Host.Scenes.First, 3000);
            Assert.Equal("03 Game", SceneName);
            Assert.False(Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"));
            Assert.Equal(2, GameAnalytics.Events.Count(e => e.StartsWith("design health:first_load_time ")));
        }

        [Fact]
        public void ANewPlayersStartIsRecordedForAnalyticsAndCrashReports()
        {
            StartGame();

            var firstLoad = GameAnalytics.Events.Single(e => e.StartsWith("design health:first_load_time "));
            Assert.True(float.Parse(firstLoad.Split(' ').Last(), System.Globalization.CultureInfo.InvariantCulture) > 0f);
            Assert.Contains(Crashlytics.Logs, l => l.StartsWith("cconfig player progress: ") && l.Contains("\"WorldId\":2"));
        }
    }
}
