// The game's framework jobs: the inventory saved on the device and read back, the tutorial advancing
// on its trigger with its progress kept in the player's data, the forced update, the no-connection
// screen on a PlayFab error with its reconnect, what analytics, crash logs and Facebook receive; and
// the debug and network tools, each run on an object of its own as in its test scene.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AssetBundles;
using BeardedManStudios.Network;
using Facebook.Unity;
using Fabric.Crashlytics;
using GameAnalyticsSDK;
using Midelio;
using PlayFab;
using PlayFab.Internal;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Most tests start the game through the shared host and check the records kept by the
    /// analytics, crash-log and Facebook calls. The tool tests instead build a single object each.
    /// </summary>
    public class FrameworkTests : GameTest
    {
        /// <summary>
        /// These records are static and shared between tests, so they are cleared for every test to
        /// see only what it causes.
        /// </summary>
        public FrameworkTests()
        {
            GameAnalytics.Events.Clear();
            Crashlytics.Logs.Clear();
            FB.Calls.Clear();
        }

        [Fact]
        public void BoughtItemsAreSavedOnTheDeviceAndReadBackOnTheNextStart()
        {
            StartGame();
            // The store knows a single item, Wood, with an empty stat list.
            Singleton<StoreController>.Instance.StoreItems = new[] { new BF_StoreItem("Wood", IXTERELItemKeys.WOOD, true) { ItemStats = new List<BF_Stat>() } };
            // A confirmed buy: the offered item comes in, the price goes out.
            BFEventsUser.ItemAmountChanged(IXTERELItemKeys.WOOD, 5);
            // +5 then -2 leaves 3. Restart then forces that amount to be read back from the
            // device.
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
            // The stage's prefab is registered under the tutorial bundle by name, tagged with the
            // MapFTUE tutorial.
            AssetBundleManager.RegisterAsset(Host.Managers.TutorialBundle, "InitMapStage",
                EngineLoop.Prefab("InitMapStage", go => go.AddComponent<InitMapStage>().TutorialId = "MapFTUE"));
            PanelController panels = null;
            EngineLoop.Build(() =>
            {
                panels = new GameObject("TutorialPanels").AddComponent<PanelController>();
                panels.ID = 1;
                // The trigger config starts MapFTUE's InitMapStage as soon as the trigger object
                // starts.
                new GameObject("MapTutorialTrigger").AddComponent<BFTutorialTrigger>().TriggerConfigs = new List<BFTutorialTriggerConfig>
                {
                    new BFTutorialTriggerConfig { TutorialId = "MapFTUE", StepName = "InitMapStage", Trigger = TutorialTriggers.OnStart, Action = TutorialAction.StartStage }
                };
            });
            // Settle lets the trigger fire before the panel layer is returned.
            Settle();
            return panels;
        }

        [Fact]
        public void ATutorialStageStartsOnItsTriggerAndThePlayerResumesAtTheNextStage()
        {
            // A player back after the first tutorial only.
            StartGame();
            // Only FTUE is skipped; Settle lets that be saved before the restart.
            Singleton<MidelioTutorial>.Instance.SkipTutorial("FTUE");
            Settle();
            Restart();
            StartGame();
            Settle();

            // With no level just played, the map's first stage ends at once and the tutorial moves on.
            Assert.Contains("design tutorial:InitMapStage:start 1", GameAnalytics.Events);
            // The stage logs both start and end in this same start of the game.
            Assert.Contains("design tutorial:InitMapStage:end 1", GameAnalytics.Events);
            Restart();

            Assert.Equal("02 Map", StartGame());
            var mapTutorial = Singleton<MidelioTutorial>.Instance.Tutorials.Single(t => t.TutorialID == "MapFTUE");
            // The player resumes at stage 1, BuyCellState, not back at the first stage.
            Assert.Equal(1, mapTutorial.CurrentStageNumber);
            Assert.Equal("BuyCellState", mapTutorial.CurrentStage);
            Assert.True(Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"));
        }

        [Fact]
        public void ATutorialWaitsForTheTutorialItDependsOn()
        {
            // A new player lands in the game scene with FTUE not done, so MapFTUE's trigger fires
            // without FTUE complete.
            Assert.Equal("03 Game", StartGame());
            var panels = MapTutorialScene();

            // No stage object is created, no tutorial event is logged, nothing runs and the stage
            // number stays 0.
            Assert.Empty(panels.GetComponentsInChildren<InitMapStage>(true));
            Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("design tutorial:"));
            Assert.False(Singleton<MidelioTutorial>.Instance.IsAnyTutorialRunning);
            Assert.Equal(0, Singleton<MidelioTutorial>.Instance.Tutorials.Single(t => t.TutorialID == "MapFTUE").CurrentStageNumber);
        }

        [Fact]
        public void ANewerVersionInTitleDataStopsTheLoadingAndItsButtonSendsThePlayerToTheStore()
        {
            // Title data now names 1.0.1 as the version.
            SetTitleData("version", "1.0.1");
            StartGame();

            // Loading stops on the loader scene rather than moving on.
            Assert.Equal(Host.LoaderScene.Name, SceneName);
            var forceUpdate = Object.FindObjectOfType<CForceUpdate>();
            Assert.True(forceUpdate.Panel.activeSelf);
            // The forced update shows its own panel, not the no-connection one.
            Assert.False(Singleton<CNoConnection>.Instance.Panel.activeSelf);
            Tap(forceUpdate.Panel.transform.Find("GoToStore"));
            // The store link is built from the app's identifier.
            Assert.Equal("market://details?id=" + Application.identifier, Application.OpenedUrls.Last());
        }

        [Fact]
        public void ALostConnectionAfterLoginShowsTheNoConnectionScreenAndReconnectLoadsAgain()
        {
            // The first scene is loaded directly, instead of through StartGame, so the test can
            // act between the login and the steps after it.
            SceneManager.LoadScene(Host.Scenes.First);
            // Waits up to 100 frames for the login to succeed.
            EngineLoop.RunUntil(PlayFabClientAPI.IsClientLoggedIn, 100);
            // The server forgets the session before the login's answer reaches the game.
            PlayFabServer.Reset();
            var noConnection = Singleton<CNoConnection>.Instance;
            EngineLoop.RunUntil(() => noConnection.Panel.activeSelf, 100);
            Settle();

            Assert.True(noConnection.Panel.activeSelf);
            // The game stays on the first scene while the panel is up.
            Assert.Equal(Host.Scenes.First, SceneName);
            // The failed CloudScript call is recorded in the crash logs.
            Assert.Contains(Crashlytics.Logs, l => l.StartsWith("CloudScript: getUtcTime. Must be logged in"));

            Tap(noConnection.Panel.transform.Find("Reconnect"));
            // After Reconnect, loading is given up to 3000 frames to reach the game scene.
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
            // The server loses the session right after the first level opens.
            PlayFabServer.Reset();
            // The player skips the tutorial: saving that fails, so the server still has it to do.
            BFEventsTutorial.SkipTutorial("FTUE");
            var noConnection = Singleton<CNoConnection>.Instance;
            EngineLoop.RunUntil(() => noConnection.Panel.activeSelf, 100);
            Assert.True(noConnection.Panel.activeSelf);

            // The player taps once the panel has come up.
            EngineLoop.Run(60);
            Touch(noConnection.Panel.transform.Find("Reconnect"));
            // Reconnect first goes back to the first scene, then loads onward from it; each step
            // has its own wait.
            EngineLoop.RunUntil(() => SceneName == Host.Scenes.First, 600);
            EngineLoop.RunUntil(() => SceneName != Host.Scenes.First, 3000);
            Assert.Equal("03 Game", SceneName);
            // FTUE is still not complete, so the story is played again.
            Assert.False(Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"));
            // Each of the two loads logs its own first-load time.
            Assert.Equal(2, GameAnalytics.Events.Count(e => e.StartsWith("design health:first_load_time ")));
        }

        [Fact]
        public void ANewPlayersStartIsRecordedForAnalyticsAndCrashReports()
        {
            StartGame();

            // Single requires exactly one first-load event for one start.
            var firstLoad = GameAnalytics.Events.Single(e => e.StartsWith("design health:first_load_time "));
            // The last space-separated token is parsed with the invariant culture, so its decimal
            // point reads the same in any locale.
            Assert.True(float.Parse(firstLoad.Split(' ').Last(), System.Globalization.CultureInfo.InvariantCulture) > 0f);
            // The crash log holds the player's progress as JSON containing world 2.
            Assert.Contains(Crashlytics.Logs, l => l.StartsWith("cconfig player progress: ") && l.Contains("\"WorldId\":2"));
            // The managers start the Facebook SDK once, kept across the scenes that follow.
            Assert.Equal(new[] { "Init" }, FB.Calls);
        }

        // The debug and network tools, each on an object of its own as in its test scene.

        private static T Tool<T>(System.Action<T> set = null) where T : MonoBehaviour
        {
            // The object is named after the component type. The optional set step fills the
            // component's fields inside the same Build call as AddComponent.
            T tool = null;
            EngineLoop.Build(() =>
            {
                tool = new GameObject(typeof(T).Name).AddComponent<T>();
                set?.Invoke(tool);
            });
            return tool;
        }

        private static TextMeshProUGUI Label(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();

        private static SkeletonAnimation Skeleton(Transform parent, params string[] animations)
        {
            var skeleton = new GameObject("Skeleton").AddComponent<SkeletonAnimation>();
            skeleton.transform.SetParent(parent);
            // A fresh data asset is given to each skeleton, so the two skeletons share no
            // animations.
            skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // Each named animation is added with a 0.5 duration, so the tool can look it up by
            // name.
            foreach (var name in animations) skeleton.skeletonDataAsset.GetSkeletonData(true).Animations.Add(new Spine.Animation(name, 0.5f));
            return skeleton;
        }

        [Fact]
        public void TheDebugScreenReadsSixtyFramesASecondAtASteadySixty()
        {
            // ForceDebug turns on the debug screen.
            var debug = Tool<MobileDebug>(d => d.ForceDebug = true);
            // 120 frames run before its private _fps field is read by reflection.
            EngineLoop.Run(120);
            Assert.InRange((float)typeof(MobileDebug).GetField("_fps", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(debug), 59.9f, 60.1f);
        }

        [Fact]
        public void AmountsReadInThousandsAndMillions()
        {
            // Worked values: 999 stays as it is, 1500 becomes 1.5k, 999999 becomes 999.999k rather
            // than 1m, 1000000 becomes 1m and -2500000 becomes -2.5m.
            Assert.Equal(new[] { "999", "1.5k", "999.999k", "1m", "-2.5m" }, new[] { 999, 1500, 999999, 1000000, -2500000 }.Select(WWHelpers.GetFormattedValue));
        }

        [Fact]
        public void AScreenshotIsSavedInsideThePersistentDataFolder()
        {
            var saved = new List<string>();
            // Every log message is recorded while the screenshot is taken; the finally block
            // always removes the recorder.
            Application.LogCallback record = (text, stack, type) => saved.Add(text);
            Application.logMessageReceived += record;
            try
            {
                var maker = Tool<ScreenshotMaker>();
                EngineLoop.Step();
                maker.GetScreenshot();
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
            // Exactly one ScreenCapture log line must appear; the file path is the text after its
            // last " as ".
            var file = saved.Single(t => t.StartsWith("ScreenCapture:")).Split(" as ").Last();
            // The file sits directly in the persistent data folder, not in a subfolder of it.
            Assert.Equal(Application.persistentDataPath, System.IO.Path.GetDirectoryName(file));
            Assert.EndsWith(".png", file);
        }

        [Fact]
        public void TheGorillaTestStartsChargingAgainEveryTenSeconds()
        {
            var gorilla = Tool<GorillaTest>(g =>
            {
                // The gorilla's own skeleton carries Appears, ChargeTransition and Charge.
                Skeleton(g.transform, "Appears", "ChargeTransition", "Charge");
                // The energy ball gets a skeleton of its own with Grow and Loop, plus a
                // MeshRenderer.
                g.EnergyBallMesh = Skeleton(g.transform, "Grow", "Loop").gameObject.AddComponent<MeshRenderer>();
                g.BackPS = new GameObject("Back").AddComponent<ParticleSystem>();
                g.EnergyBallPS = new GameObject("EnergyBall").AddComponent<ParticleSystem>();
                // An empty array of lightnings is given.
                g.Lightnings = new SpriteRenderer[0];
            });
            var appeared = new List<float>();
            EngineLoop.Step();
            gorilla.GetComponentInChildren<SkeletonAnimation>().state.Start += entry =>
            {
                if (entry.Animation.Name == "Appears") appeared.Add(Time.time);
            };
            // 1500 frames is 25 seconds at 60 frames a second.
            EngineLoop.Run(60 * 25);
            // Rounded, Appears starts at 10 and at 20 seconds, and not at the start.
            Assert.Equal(new[] { 10, 20 }, appeared.Select(t => (int)System.Math.Round(t)));
        }

        [Fact]
        public void TheTouchExampleHearsAFingerPressMoveAndLiftAsStickSwipeAndClick()
        {
            var example = Tool<TouchInputExample>(e =>
            {
                e.Stick = Label("Stick");
                e.Swipe = Label("Swipe");
                e.Other = Label("Other");
                // The touch input controller sits on the same object as the example.
                e.gameObject.AddComponent<BFTouchInputController>();
            });
            // Each call sets one touch at height 500 and advances a single frame.
            void Finger(float x, TouchPhase phase)
            {
                Input.SetTouches(new Touch { position = new Vector2(x, 500f), phase = phase });
                EngineLoop.Step();
            }

            Finger(100f, TouchPhase.Began);
            Assert.Equal("Press received. KEY: DEFAULT", example.Other.text);
            Finger(400f, TouchPhase.Moved);
            // Moving from 100 to 400 gives the direction (1, 0, 0).
            Assert.Equal($"Moved received. KEY: DEFAULT | DIRECTION: {new Vector3(1f, 0f, 0f)}", example.Stick.text);
            Finger(400f, TouchPhase.Ended);
            Assert.Equal("Release received. KEY: DEFAULT", example.Other.text);
            // Releasing at 400 reports a swipe delta of 400 - 100 = 300 along x.
            Assert.Equal($"Swipe received. KEY: DEFAULT | DELTA: {new Vector2(300f, 0f)}", example.Swipe.text);

            Finger(200f, TouchPhase.Began);
            Finger(200f, TouchPhase.Ended);
            // A press and a release at the same x, 200, count as a click instead of a swipe.
            Assert.Equal("Clicked received. KEY: DEFAULT", example.Other.text);
        }

        [Fact]
        public void ASearchForAMatchLeftBeforeItIsFoundReportsNoMatch()
        {
            var states = new List<int>();
            System.Action<int> record = states.Add;
            // Every state change is recorded; the finally block always unsubscribes.
            Matchmaking_Events.OnStateChanged += record;
            try
            {
                var search = Tool<LookingForMatch_Controller>();
                EngineLoop.Run(60);
                search.gameObject.SetActive(false);
                // With the search left after 60 frames, four more seconds bring no state beyond
                // the first 0.
                EngineLoop.Run(60 * 4);
                Assert.Equal(new[] { 0 }, states);

                search.gameObject.SetActive(true);
                EngineLoop.Run(60 * 4);
                // Reactivated, the search reports 0 again and then 1.
                Assert.Equal(new[] { 0, 0, 1 }, states);
            }
            finally
            {
                Matchmaking_Events.OnStateChanged -= record;
            }
        }

        [Fact]
        public void TheDropdownListsItsItemsAndATappedItemBecomesTheSelection()
        {
            Dropdown dropdown = null;
            EngineLoop.Build(() =>
            {
                // The EventSystem is needed for the taps on items to reach them.
                new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
                var canvas = new GameObject("Canvas");
                canvas.AddComponent<RectTransform>();
                canvas.AddComponent<Canvas>();
                var arrow = new GameObject("Dropdown");
                arrow.AddComponent<RectTransform>().SetParent(canvas.transform);
                dropdown = arrow.AddComponent<Dropdown>();
                dropdown.ArrowSpriteRenderer = arrow.AddComponent<Image>();
                dropdown.ArrowUp = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero);
                dropdown.ArrowDown = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero);
                dropdown._scrollViewPanel = new GameObject("ScrollView").AddComponent<RectTransform>();
                dropdown._scrollViewPanel.SetParent(dropdown.transform);
                var content = new GameObject("Content").AddComponent<RectTransform>();
                content.SetParent(dropdown._scrollViewPanel);
                content.gameObject.AddComponent<VerticalLayoutGroup>();
                // Each item is 200 by 60, with an Image, a DropdownItem and a TextMeshPro label
                // child.
                dropdown.ItemPrefab = EngineLoop.Prefab("Item", item =>
                {
                    item.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 60f);
                    item.AddComponent<Image>();
                    item.AddComponent<DropdownItem>();
                    new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(item.transform);
                });
                var test = new GameObject("DropdownTest").AddComponent<DropdownTest>();
                test.Dropdown = dropdown;
                // Keys and values are paired by position: a with One, b with Two, c with Three.
                test.Keys = new[] { "a", "b", "c" };
                test.Values = new[] { "One", "Two", "Three" };
            });
            // One step lets the test component fill the dropdown with its items.
            EngineLoop.Step();

            var items = dropdown.GetComponentsInChildren<DropdownItem>(true);
            Assert.Equal(new[] { "One", "Two", "Three" }, items.Select(i => i.GetComponentInChildren<TextMeshProUGUI>(true).text));
            Assert.Equal("One", dropdown.SelectedValueString);
            // The list is 3 items of 60 each, 180 high, and it starts closed.
            Assert.Equal(180f, ((RectTransform)dropdown._scrollViewPanel).sizeDelta.y);
            Assert.False(dropdown._scrollViewPanel.gameObject.activeSelf);

            dropdown.ToggleDropDown();
            Assert.True(dropdown._scrollViewPanel.gameObject.activeSelf);
            // While open the arrow shows ArrowUp; after a selection it shows ArrowDown.
            Assert.Same(dropdown.ArrowUp, dropdown.ArrowSpriteRenderer.sprite);
            EngineLoop.Step();
            // Tapping the third item selects Three and closes the list.
            Tap(items[2]);
            Assert.Equal("Three", dropdown.SelectedValueString);
            Assert.False(dropdown._scrollViewPanel.gameObject.activeSelf);
            Assert.Same(dropdown.ArrowDown, dropdown.ArrowSpriteRenderer.sprite);
        }

        /// <summary>Player_Networking connecting to a server on this machine; runs until its status has a second line.</summary>
        private static string Connect(string address, ushort port)
        {
            var player = Tool<Player_Networking>(p =>
            {
                p.Status = Label("Status");
                p.Server_Ip = address;
                p.Port = port;
            });
            try
            {
                // Waits up to 3600 frames for a second status line.
                EngineLoop.RunUntil(() => player.Status.text.Contains("\n"), 60 * 60);
                return player.Status.text;
            }
            finally
            {
                // Disconnect always runs, so each call leaves no connection open for the next one.
                Networking.Disconnect();
            }
        }

        [Fact]
        public void TheNetworkExampleConnectsWhenTheServerAnswers()
        {
            // Binding to port 0 makes the system choose a free loopback port.
            using var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // The first datagram received is answered with one byte sent back to its sender.
            var answered = server.ReceiveAsync().ContinueWith(request => server.Send(new byte[] { 1 }, 1, request.Result.RemoteEndPoint));
            Assert.Equal("Starting to connect\nConnection Established", Connect("127.0.0.1", (ushort)((IPEndPoint)server.Client.LocalEndPoint).Port));
            // Checks that the reply was sent within 1000 milliseconds.
            Assert.True(answered.Wait(1000));
        }

        [Fact]
        public void TheNetworkExampleTimesOutWithoutAnAnswerAndReportsAnAddressThatIsNotThisMachine()
        {
            // This socket never replies.
            using var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var port = (ushort)((IPEndPoint)silent.Client.LocalEndPoint).Port;
            Assert.Equal("Starting to connect\nTimed out", Connect("127.0.0.1", port));
            // A datagram did arrive, so the timeout comes from the missing answer and not from an
            // unreachable port.
            Assert.True(silent.Available > 0);

            Assert.Contains("not an IP address", Connect("300.1.2.3", port));
            Assert.Contains("not this machine", Connect("192.0.2.1", port));
        }
    }
}
