// The player's settings: music and sound (Master Audio and the framework's mixer toggles), vibration,
// local notifications, and the language, each kept on the device for the next start.
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using DarkTonic.MasterAudio;
using Midelio;
using SA.CrossPlatform.Notifications;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SettingsTests : GameTest
    {
        /// <summary>A settings toggle as the settings panel holds it; set gives it its fields and its "on" mark.</summary>
        private static T Toggle<T>(System.Action<T, GameObject> set) where T : MonoBehaviour
        {
            T toggle = null;
            EngineLoop.Build(() =>
            {
                toggle = new GameObject(typeof(T).Name).AddComponent<T>();
                var mark = new GameObject("On");
                mark.transform.SetParent(toggle.transform);
                set(toggle, mark);
            });
            EngineLoop.Step();
            return toggle;
        }

        private static MasterAudioToggle Music() => Toggle<MasterAudioToggle>((t, on) => { t.Type = AudioType.MUSIC; t.EnabledSprite = on; });

        private static MasterAudioToggle Sound() => Toggle<MasterAudioToggle>((t, on) => { t.Type = AudioType.SFX; t.EnabledSprite = on; });

        private static bool Shown(MonoBehaviour toggle) => toggle.transform.GetChild(0).gameObject.activeSelf;

        [Fact]
        public void MusicSoundAndVibrationSwitchedOffStayOffOnTheNextStart()
        {
            StartAsReturningPlayer();
            var music = Music();
            var sound = Sound();
            var vibration = Toggle<VibrationToogle>((t, on) => t.EnabledSprite = on);
            Assert.True(Shown(music) && Shown(sound) && Shown(vibration));

            music.ButtonClicked();
            sound.ButtonClicked();
            vibration.ButtonClicked();
            Assert.True(MasterAudio.PlaylistsMuted);
            Assert.True(MasterAudio.IsBusMuted("SFX"));
            Assert.False(Shown(music) || Shown(sound) || Shown(vibration));
            Assert.Equal(new[] { 0, 0, 0 }, new[] { "MusicSetting", "SoundSetting", "Vibration" }.Select(k => PlayerPrefs.GetInt(k, 1)));
            Assert.Equal(3, MasterAudio.PlayedSounds.Count(s => s == "boton"));

            // Unity writes the PlayerPrefs when the app quits.
            PlayerPrefs.Save();
            Restart();
            StartGame();
            // The loading screen applies them at start; the settings panel shows them off.
            Assert.True(MasterAudio.PlaylistsMuted);
            Assert.True(MasterAudio.IsBusMuted("SFX"));
            music = Music();
            sound = Sound();
            vibration = Toggle<VibrationToogle>((t, on) => t.EnabledSprite = on);
            Assert.True(MasterAudio.PlaylistsMuted);
            Assert.True(MasterAudio.IsBusMuted("SFX"));
            Assert.False(Shown(music) || Shown(sound) || Shown(vibration));

            music.ButtonClicked();
            Assert.False(MasterAudio.PlaylistsMuted);
            Assert.Equal(1, PlayerPrefs.GetInt("MusicSetting"));
        }

        [Fact]
        public void TheMixerMusicToggleSavesItsSettingAndTurnsTheMusicVolumeDown()
        {
            StartAsReturningPlayer();
            var volumes = new List<float>();
            System.Action<float> record = volumes.Add;
            BFEventsAudioManager.OnMusicVolumeChanged += record;
            try
            {
                var toggle = Toggle<AMToogleMusic>((t, on) => t.gameObject.AddComponent<Toggle>());
                Assert.True(toggle.GetComponent<Toggle>().isOn);
                Assert.Equal(new[] { 0f }, volumes);

                toggle.GetComponent<Toggle>().isOn = false;
                Assert.Equal(new[] { 0f, -80f }, volumes);
            }
            finally
            {
                BFEventsAudioManager.OnMusicVolumeChanged -= record;
            }

            // Saved at once: the next start's Master Audio toggle finds the music off.
            Restart();
            StartGame();
            Assert.False(Shown(Music()));
            Assert.True(MasterAudio.PlaylistsMuted);
        }

        [Fact]
        public void NotificationsOffDropsTheScheduledOnesAndOnAgainSchedulesThoseStillDue()
        {
            var device = UM_NotificationCenter.Client;
            device.Pending.Clear();
            StartGame();
            Settle();
            // At login the game reminds the player to come back in a day.
            var comeBack = Assert.Single(device.Pending);
            Assert.Equal(3, comeBack.Identifier);
            Assert.Equal("The invaders are back!", comeBack.Content.Title);
            Assert.Equal(24 * 60 * 60, comeBack.Trigger.Interval);

            var toggle = Toggle<NotificationsToogle>((t, on) => t.EnabledSprite = on);
            Assert.True(Shown(toggle));
            toggle.ButtonClicked();
            Assert.Empty(device.Pending);
            Assert.False(Shown(toggle));
            Assert.Equal(0, PlayerPrefs.GetInt("NotificationsSetting"));

            // A chest starts opening while notifications are off: nothing is scheduled, the time is kept.
            var notifications = Singleton<LocalNotificationsController>.Instance;
            notifications.SchedulePersistantNotification("chest_ready", 3600, true);
            var scheduledAt = Time.time;
            EngineLoop.Run(600);
            Assert.Empty(device.Pending);
            Assert.True(notifications.HasPendingNotification("chest_ready"));

            toggle.ButtonClicked();
            Assert.True(notifications.Enabled);
            Assert.Contains(device.Pending, r => r.Identifier == 1);
            var left = 3600 - (Time.time - scheduledAt);
            Assert.InRange(device.Pending.Single(r => r.Identifier == 1).Trigger.Interval, left - 2, left);
            Assert.Equal("Your chest is open!", device.Pending.Single(r => r.Identifier == 1).Content.Title);
        }

        [Fact]
        public void TheChosenLanguageSwitchesTheTextsAndIsKept()
        {
            StartAsReturningPlayer();
            AssetBundleManager.RegisterAsset("ui/menu", "LanguageOption", EngineLoop.Prefab("LanguageOption", go =>
                go.AddComponent<VLanguageOption>().Text = go.AddComponent<TextMeshProUGUI>()));
            LanguageDropdown dropdown = null;
            EngineLoop.Build(() =>
            {
                dropdown = new GameObject("Language").AddComponent<LanguageDropdown>();
                dropdown.Dropdown = new GameObject("Options").AddComponent<Image>();
                dropdown.Dropdown.gameObject.SetActive(false);
                dropdown.LanguageBundle = "ui/menu";
                dropdown.LanguagePrefab = "LanguageOption";
            });
            try
            {
                dropdown.SiwtchView();
                var options = dropdown.Dropdown.GetComponentsInChildren<VLanguageOption>();
                Assert.Equal(new[] { "English", "Spanish" }, options.Select(o => o.Text.text));
                Assert.True(dropdown.Dropdown.gameObject.activeSelf);

                options[1].SelectOption();
                Assert.False(dropdown.Dropdown.gameObject.activeSelf);
                Assert.Equal("La Granja", Localization.Get("world_1_name"));

                // Shown again, the same options now read in Spanish.
                dropdown.SiwtchView();
                Assert.Equal(new[] { "Inglés", "Español" },
                    dropdown.Dropdown.GetComponentsInChildren<VLanguageOption>().Select(o => o.Text.text));

                PlayerPrefs.Reload();
                Assert.Equal("Spanish", PlayerPrefs.GetString("Language"));
            }
            finally
            {
                Localization.SelectLanguage("English");
            }
            Assert.Equal("The Farm", Localization.Get("world_1_name"));
        }
    }
}
