// What every test starts from: a fresh engine, fresh data folders for the saved PlayerPrefs and the
// PlayFab stand-in's players, and the host's scene builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetBundles;
using Midelio;
using Newtonsoft.Json.Linq;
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
            ForgetGameStatics();
            PlayerPrefs.Reload();
            PlayFabServer.Reset();
            AssetBundleManager.Reset();
            DarkTonic.MasterAudio.MasterAudio.Reset();
            Input.SetTouches();
        }

        private static Dictionary<FieldInfo, object> s_InitialStatics;

        /// <summary>
        /// A new process starts without the game's static caches and event subscribers: every static
        /// field of the game's own classes goes back to the value it had before the first test ran.
        /// </summary>
        private static void ForgetGameStatics()
        {
            if (s_InitialStatics == null)
            {
                s_InitialStatics = typeof(SPlayfab).Assembly.GetTypes()
                    .Where(t => !t.ContainsGenericParameters)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .ToDictionary(f => f, f => Fresh(f.GetValue(null)));
            }
            foreach (var pair in s_InitialStatics) pair.Key.SetValue(null, Fresh(pair.Value));
        }

        private static object Fresh(object value)
        {
            if (value is Array array) return array.Clone();
            return value is ICollection ? Activator.CreateInstance(value.GetType(), value) : value;
        }

        private readonly Dictionary<string, string> m_TitleDataBefore = new Dictionary<string, string>();

        /// <summary>The title's data on the server, as the stand-in serves it to every test.</summary>
        protected static Dictionary<string, string> TitleData => (Dictionary<string, string>)typeof(PlayFabServer)
            .GetProperty("TitleData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>Sets a key of the title's data, or removes it with null, for this test only.</summary>
        protected void SetTitleData(string key, string value)
        {
            if (!m_TitleDataBefore.ContainsKey(key)) m_TitleDataBefore[key] = TitleData.TryGetValue(key, out var before) ? before : null;
            if (value == null) TitleData.Remove(key);
            else TitleData[key] = value;
        }

        /// <summary>The PlayFab stand-in's saved state of the players.</summary>
        protected static string StateFile => Path.Combine(PlayFabServer.DataFolder, "playfab_state.json");

        /// <summary>The player's record on the server.</summary>
        protected static JObject Player => (JObject)((JProperty)JObject.Parse(File.ReadAllText(StateFile))["Players"].First).Value;

        /// <summary>A key of the player's data on the server, parsed.</summary>
        protected static JToken Data(string key) => JToken.Parse((string)Player["Data"][key]["Value"]);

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

        /// <summary>A finger taps the object where it shows on the screen: down one frame, up the next.</summary>
        protected static void Touch(Component target)
        {
            var at = Host.PlayerTaps.ScreenPoint(target.gameObject);
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
            EngineLoop.Step();
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
            EngineLoop.Step();
            Input.SetTouches();
        }

        /// <summary>The first object with that script that is on screen, or null.</summary>
        protected static T Shown<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        /// <summary>A returning player (with the change made to their record on the server) on the map, its offer popup closed.</summary>
        protected static void OnMap(Action<JObject> change = null)
        {
            StartAsReturningPlayer();
            ReturnWith(change ?? (p => { }));
            CloseOfferPopup();
        }

        /// <summary>The game starts again on this device after the server's record of the player was changed.</summary>
        protected static void ReturnWith(Action<JObject> change, TimeSpan later = default)
        {
            Restart();
            var state = JObject.Parse(File.ReadAllText(StateFile));
            change((JObject)((JProperty)state["Players"].First).Value);
            File.WriteAllText(StateFile, state.ToString());
            PlayFabServer.ClockOffset = later;
            Assert.Equal("02 Map", StartGame());
            Settle();
        }

        protected static void SetData(JObject player, string key, JToken value)
        {
            player["Data"][key] = new JObject { ["Value"] = value.ToString(Newtonsoft.Json.Formatting.None) };
        }

        /// <summary>Once the map has settled, the player closes the offer popup that it shows a returning player, if it shows.</summary>
        protected static void CloseOfferPopup()
        {
            Settle();
            var popup = Shown<VOfferPopup>();
            if (popup != null) Tap(popup.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == "CloseButton"));
        }

        /// <summary>A finger drawn over the points on the screen.</summary>
        protected static void Swipe(IEnumerable<Vector2> points)
        {
            var phase = TouchPhase.Began;
            foreach (var point in points)
            {
                Input.SetTouches(new Touch { position = point, phase = phase });
                EngineLoop.Step();
                phase = TouchPhase.Moved;
            }
            Input.SetTouches();
            EngineLoop.Step();
        }

        /// <summary>A finger taps the object, then the game settles.</summary>
        protected static void Tap(Component target)
        {
            Touch(target);
            Settle();
        }

        /// <summary>Runs part of a test on a phone whose locale writes decimals with a comma (French), then back.</summary>
        protected static void InCommaDecimalLocale(Action run)
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                run();
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A player who has been through the tutorials: a new player starts, the game records the first,
        /// the map's and the parts tutorials as done in the player's data, and the game starts again, opening the map.
        /// </summary>
        protected static string StartAsReturningPlayer()
        {
            StartGame();
            foreach (var tutorial in new[] { "FTUE", "MapFTUE", "Parts" }) Singleton<MidelioTutorial>.Instance.SkipTutorial(tutorial);
            Settle();
            Restart();
            return StartGame();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            foreach (var pair in m_TitleDataBefore) SetTitleData(pair.Key, pair.Value);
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
