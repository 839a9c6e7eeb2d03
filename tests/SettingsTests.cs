// The player's settings on the map's Settings panel: music and sound (Master Audio), vibration,
// screen shake, local notifications and the language, each kept on the device for the next start;
// the rating and feedback panels, and the help popup of the map's badges.
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Midelio;
using SA.CrossPlatform.Notifications;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the map's Settings panel through simulated taps, key presses, touches and the mouse,
    /// then checks the effects on Master Audio, the device's pending notifications, PlayerPrefs,
    /// the localized texts, the sent feedback forms and the opened URLs. Most tests start as a
    /// returning player on the map and open the panel through OpenSettings, then find each control
    /// as a named child of the returned panel. Persistence is checked by saving PlayerPrefs,
    /// calling Restart and starting again. SmashShakes waits for enemies in a level, touches the
    /// ground once and reports whether the camera moved for that single step.
    /// </summary>
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Row names under the settings panel; the key list in the first test pairs with these by
        /// position, so the two must keep the same order.
        /// </summary>
        private static readonly string[] Rows = { "Music", "Sound", "Vibration", "ScreenShake", "Notifications" };

        /// <summary>Taps the map's settings button: the Settings panel opens.</summary>
        private static Transform OpenSettings()
        {
            // Closes the offer popup before tapping, so it doesn't take the tap meant for the
            // settings button.
            CloseOfferPopup();
            Tap(GameObject.Find("SettingsButton").transform);
            // The panel root is taken as the parent of the language dropdown, and every row is
            // then found by name under it.
            return Object.FindObjectOfType<LanguageDropdown>().transform.parent;
        }

        /// <summary>
        /// A row counts as switched on when its "On" child is active itself, whatever its parents'
        /// state.
        /// </summary>
        private static bool Shown(Transform settings, string row) => settings.Find(row).Find("On").gameObject.activeSelf;

        [Fact]
        public void EachSettingSwitchedOnTheSettingsPanelIsKeptOnTheNextStart()
        {
            Assert.Equal("02 Map", StartAsReturningPlayer());
            var device = UM_NotificationCenter.Client;
            // The map's panels animate in without an overlay to fade.
            var exceptions = new List<string>();
            // Records only exceptions logged while the panel opens; it is unhooked right after, so
            // later logs are not checked.
            Application.LogCallback record = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += record;
            var settings = OpenSettings();
            Application.logMessageReceived -= record;
            Assert.Empty(exceptions);
            Assert.All(Rows, row => Assert.True(Shown(settings, row)));

            foreach (var row in Rows) Tap(settings.Find(row));
            Assert.True(MasterAudio.PlaylistsMuted);
            Assert.True(MasterAudio.IsBusMuted("SFX"));
            Assert.Empty(device.Pending);
            Assert.All(Rows, row => Assert.False(Shown(settings, row)));
            // The default of 1 makes a key that was never written read as on, so five zeros prove
            // each tap wrote its own key.
            Assert.Equal(new[] { 0, 0, 0, 0, 0 },
                new[] { "MusicSetting", "SoundSetting", "Vibration", "ShakeCam", "NotificationsSetting" }.Select(k => PlayerPrefs.GetInt(k, 1)));
            // One click sound per tap, five taps in all.
            Assert.Equal(5, MasterAudio.PlayedSounds.Count(s => s == "boton"));

            // Unity writes the PlayerPrefs when the app quits; the loading screen applies them at start.
            PlayerPrefs.Save();
            // StartGame after Restart reaches the map again, and the mutes hold before the panel
            // is opened, so the start applies the kept values.
            Restart();
            Assert.Equal("02 Map", StartGame());
            Assert.True(MasterAudio.PlaylistsMuted);
            Assert.True(MasterAudio.IsBusMuted("SFX"));
            settings = OpenSettings();
            Assert.All(Rows, row => Assert.False(Shown(settings, row)));

            // Switching one row back on writes 1 and unmutes the music at once.
            Tap(settings.Find("Music"));
            Assert.False(MasterAudio.PlaylistsMuted);
            Assert.Equal(1, PlayerPrefs.GetInt("MusicSetting"));
        }

        /// <summary>The device's back key, down one frame and up the next.</summary>
        private static void PressBack()
        {
            // Held for exactly one step, so the key is seen going down and then up once; Settle
            // lets the panels finish reacting.
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step();
            Input.SetKey(KeyCode.Escape, false);
            Settle();
        }

        [Fact]
        public void TheBackKeyClosesTheTopPanelAndWithNoneOpenAsksToQuit()
        {
            StartAsReturningPlayer();
            var settings = OpenSettings();
            Assert.True(settings.gameObject.activeInHierarchy);
            PressBack();
            Assert.False(settings.gameObject.activeInHierarchy);
            // The first press only closes the open panel and does not also ask to quit.
            Assert.Null(Shown<SmartDialog>());

            PressBack();
            var dialog = Shown<SmartDialog>();
            Assert.Equal(Localization.Get("quit_game"), dialog.Title.text);
            // Answering No dismisses the dialog and the game goes on.
            Tap(dialog.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == "No"));
            Assert.Null(Shown<SmartDialog>());
        }

        [Fact]
        public void NotificationsOffDropsTheScheduledOnesAndOnAgainSchedulesThoseStillDue()
        {
            var device = UM_NotificationCenter.Client;
            // Cleared so the single assertion below sees only what the login schedules.
            device.Pending.Clear();
            StartAsReturningPlayer();
            // At login the game reminds the player to come back in a day.
            var comeBack = Assert.Single(device.Pending);
            Assert.Equal(3, comeBack.Identifier);
            Assert.Equal("The invaders are back!", comeBack.Content.Title);
            // One day in seconds: 24 × 60 × 60 = 86400.
            Assert.Equal(24 * 60 * 60, comeBack.Trigger.Interval);

            var toggle = OpenSettings().Find("Notifications");
            Tap(toggle);
            Assert.Empty(device.Pending);
            Assert.Equal(0, PlayerPrefs.GetInt("NotificationsSetting"));

            // A chest starts opening while notifications are off: nothing is scheduled, the time is kept.
            var notifications = Singleton<LocalNotificationsController>.Instance;
            notifications.SchedulePersistantNotification("chest_ready", 3600, true);
            var scheduledAt = Time.time;
            // Time passes while notifications are off, so the delay left must shrink before the
            // request is scheduled again.
            EngineLoop.Run(600);
            Assert.Empty(device.Pending);
            // The controller still holds the request even though the device has none.
            Assert.True(notifications.HasPendingNotification("chest_ready"));

            Tap(toggle);
            Assert.True(notifications.Enabled);
            var chest = device.Pending.Single(r => r.Identifier == 1);
            // Only the remaining time is scheduled; for example, with 10 seconds gone since the
            // request, left is 3590 and the interval must lie in 3588 to 3590, allowing up to two
            // seconds of drift.
            var left = 3600 - (Time.time - scheduledAt);
            Assert.InRange(chest.Trigger.Interval, left - 2, left);
            Assert.Equal("Your chest is open!", chest.Content.Title);
        }

        [Fact]
        public void TheLanguageChosenFromTheDropdownSwitchesTheTextsAndIsKept()
        {
            StartAsReturningPlayer();
            var language = OpenSettings().Find("Language");
            // The finally block restores English even when an assertion fails, so later tests read
            // English texts.
            try
            {
                Tap(language);
                var options = language.GetComponentsInChildren<VLanguageOption>();
                Assert.Equal(new[] { "English", "Spanish" }, options.Select(o => o.Text.text));

                // Picking an option closes the list and switches the localized texts at once.
                Tap(options[1]);
                Assert.False(language.Find("Options").gameObject.activeSelf);
                Assert.Equal("La Granja", Localization.Get("world_1_name"));

                // Shown again, the same options now read in Spanish.
                Tap(language);
                Assert.Equal(new[] { "Inglés", "Español" }, language.GetComponentsInChildren<VLanguageOption>().Select(o => o.Text.text));
                // Reloads PlayerPrefs before the check, so the language is read back from what was
                // kept.
                PlayerPrefs.Reload();
                Assert.Equal("Spanish", PlayerPrefs.GetString("Language"));
            }
            finally
            {
                Localization.SelectLanguage("English");
            }
        }

        [Fact]
        public void ARatingBelowFiveAsksForFeedbackThatIsSentWithItAndFiveStarsOpenTheStore()
        {
            StartAsReturningPlayer();
            var settings = OpenSettings();
            Tap(settings.Find("RateUs"));
            var rate = Object.FindObjectOfType<RateUsPanel>();
            Tap(rate.PanelRate.transform.Find("Rate"));
            // Index 2 is the third star: the first three turn white, the rest take the off colour,
            // and the form below carries Stars 3.
            Tap(rate.Stars[2]);
            Assert.Equal(new[] { Color.white, Color.white, Color.white, rate.StarOff, rate.StarOff },
                rate.Stars.Select(s => s.GetComponent<UnityEngine.UI.Image>().color));
            var message = Object.FindObjectOfType<RateUsMessage>();

            // Cleared so exactly one form can be matched to the Send tap.
            WWW.SentForms.Clear();
            message.RateInput.text = "More hammers please";
            Tap(message.transform.Find("Send"));
            var sent = Assert.Single(WWW.SentForms);
            Assert.StartsWith(Host.MapScene.FeedbackUrl + " data=", sent);
            Assert.Contains("\"Feedback\":\"More hammers please\"", sent);
            Assert.Contains("\"Stars\":3", sent);
            Assert.Contains("\"PlayfabID\":\"" + PFPlayerData.GetPlayerId() + "\"", sent);
            // Sending the feedback closes the message panel.
            Assert.False(message.isActiveAndEnabled);

            // Back on the settings, the rating panel opens at its stars.
            Tap(settings.Find("RateUs"));
            // Index 4 is the fifth star, which opens the store page for the app's own identifier
            // instead of asking for feedback.
            Tap(rate.Stars[4]);
            Assert.Equal("http://play.google.com/store/apps/details?id=" + Application.identifier, Application.OpenedUrls.Last());
            Assert.False(rate.isActiveAndEnabled);
        }

        [Fact]
        public void PressingAWorldBadgeShowsItsHelpUntilTheFingerLifts()
        {
            StartAsReturningPlayer();
            Settle();
            var badge = GameObject.Find("farm_bonus").transform;
            // A touch that begins on the badge, with no Ended phase yet, stands for a finger held
            // down.
            Input.SetTouches(new Touch { position = Host.PlayerTaps.ScreenPoint(badge.gameObject), phase = TouchPhase.Began });
            Settle();
            var popup = Object.FindObjectOfType<HelpPopup>();
            Assert.Equal(Localization.Get("farm_bonus"), popup.Title.text);
            Assert.Equal(Localization.Get("farm_bonusDescription"), popup.Description.text);
            // The equality above would also hold if both texts were empty, so this requires a real
            // description.
            Assert.NotEqual("", popup.Description.text);

            // The same point with the Ended phase lifts the finger and must hide the popup.
            Input.SetTouches(new Touch { position = Host.PlayerTaps.ScreenPoint(badge.gameObject), phase = TouchPhase.Ended });
            Settle();
            Assert.False(popup.isActiveAndEnabled);
        }

        [Fact]
        public void PressingAWorldBadgeWithTheMouseShowsItsHelpUntilTheButtonIsReleased()
        {
            StartAsReturningPlayer();
            Settle();
            var at = Host.PlayerTaps.ScreenPoint(GameObject.Find("farm_bonus"));
            // Mouse button 0 held over the badge shows the same popup as a touch.
            Input.SetMouse(at, 0, true);
            Settle();
            var popup = Object.FindObjectOfType<HelpPopup>();
            Assert.Equal(Localization.Get("farm_bonus"), popup.Title.text);

            Input.SetMouse(at, 0, false);
            Settle();
            Assert.False(popup.isActiveAndEnabled);
        }

        [Fact]
        public void ASmashShakesTheScreenUntilTheSettingSwitchesItOff()
        {
            // A first start goes straight into a level, where the shake is on by default.
            Assert.Equal("03 Game", StartGame());
            Assert.True(SmashShakes());

            // Both tutorials are skipped, so the next start lands on the map, where the settings
            // button can be reached.
            Singleton<MidelioTutorial>.Instance.SkipTutorial("FTUE");
            Singleton<MidelioTutorial>.Instance.SkipTutorial("MapFTUE");
            Settle();
            Restart();
            StartGame();
            Tap(OpenSettings().Find("ScreenShake"));
            // Starts a world 2 level directly, then waits up to 600 steps for the level scene.
            SPlayfab.PlayLevel(Singleton<CLevels>.Instance.GetLevelForWorld(2, LevelDifficulty.FTUE, GameMode.TIME));
            EngineLoop.RunUntil(() => SceneName == "03 Game", 600);
            Assert.False(SmashShakes());
        }

        /// <summary>Once the level runs, the hammer smashes the ground; says whether the camera moved.</summary>
        private static bool SmashShakes()
        {
            // The null check covers the steps before the level's controller exists; waiting stops
            // after 60 × 20 steps.
            EngineLoop.RunUntil(() => Object.FindObjectOfType<GameController>()?._enemiesOnScreen.Count > 0, 60 * 20);
            var camera = Camera.main.transform;
            var rest = camera.localPosition;
            var ground = new Vector2(900f, 1500f);
            Input.SetTouches(new Touch { position = ground, phase = TouchPhase.Began });
            EngineLoop.Step();
            // Passing no touches lifts the finger after one step, so only the first frame of the
            // smash is compared.
            Input.SetTouches();
            var moved = camera.localPosition != rest;
            // After 30 settling steps the camera must be back at rest, so a shake never leaves it
            // offset.
            Settle(30);
            Assert.Equal(rest, camera.localPosition);
            return moved;
        }
    }
}
