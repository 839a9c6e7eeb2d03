// "02 Map", the player's settings and the game's system panels: the settings button (top right) opens
// the Settings panel with the music, sound, vibration, screen shake and notifications toggles, the
// language dropdown, and a "rate us" button that opens the rating panel (stars; below five, the
// feedback message panel). The world bonus badges (left) show their help popup while pressed.
using AssetBundles;
using Midelio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class MapScene
    {
        /// <summary>Where the player's feedback is posted (the feedback service; the stand-in's web requests go nowhere).</summary>
        public const string FeedbackUrl = "https://feedback.midelio.com/send";

        private static void Settings(PanelController panels)
        {
            panels.Panels.Add(Panel(IXTERELPanelNames.Settings, Animated(SettingsPanel)));
            panels.Panels.Add(Panel(IXTERELPanelNames.RateUsUI, Animated(RateUs)));
            panels.Panels.Add(Panel(IXTERELPanelNames.RateUsMessageUI, Animated(go =>
            {
                var message = go.AddComponent<RateUsMessage>();
                message.RateInput = Scenes.Image("RateInput", go.transform).gameObject.AddComponent<TMP_InputField>();
                var feedback = go.AddComponent<FeedbackPanel>();
                feedback.Url = FeedbackUrl;
                feedback.OkButton = At(Scenes.Image("Send", go.transform), 0f, -200f).gameObject.AddComponent<BoxCollider>();
                feedback.OkButton.gameObject.AddComponent<Button>().onClick.AddListener(message.ButtonSend);
                At(Scenes.Image("Cancel", go.transform), 0f, -350f).gameObject.AddComponent<Button>().onClick.AddListener(message.ButtonCancel);
            })));
            panels.Panels.Add(Panel(IXTERELPanelNames.HelpPopup, Animated(Ui<HelpPopup>())));

            var button = At(Scenes.Image("SettingsButton", panels.transform), 470f, 880f);
            button.gameObject.AddComponent<OpenAndClosePanel>().PanelToShoww = IXTERELPanelNames.Settings;
            HelpBadge(panels.transform, "farm", 400f);
            HelpBadge(panels.transform, "beach", 280f);

            if (s_LanguageOptionRegistered) return;
            s_LanguageOptionRegistered = true;
            AssetBundleManager.RegisterAsset("ui/menu", "LanguageOption", EngineLoop.Prefab("LanguageOption", go =>
            {
                go.AddComponent<RectTransform>().sizeDelta = new Vector2(430f, 90f);
                var option = go.AddComponent<VLanguageOption>();
                option.Text = go.AddComponent<TextMeshProUGUI>();
                go.AddComponent<Button>().onClick.AddListener(option.SelectOption);
            }));
        }

        private static bool s_LanguageOptionRegistered;

        /// <summary>A panel that animates in and out as it is shown and hidden.</summary>
        private static System.Action<GameObject> Animated(System.Action<GameObject> build)
        {
            return go =>
            {
                go.AddComponent<PanelAnimator>();
                build(go);
            };
        }

        /// <summary>A UI object placed at a point of its parent.</summary>
        private static Image At(Image image, float x, float y)
        {
            image.rectTransform.anchoredPosition = new Vector2(x, y);
            return image;
        }

        /// <summary>The Settings panel: one row per setting, each a button with its "on" mark.</summary>
        private static void SettingsPanel(GameObject go)
        {
            var y = 450f;
            T Row<T>(string name, System.Func<T, UnityEngine.Events.UnityAction> click) where T : MonoBehaviour
            {
                var row = At(Scenes.Image(name, go.transform), 0f, y -= 150f);
                var script = row.gameObject.AddComponent<T>();
                row.gameObject.AddComponent<Button>().onClick.AddListener(click(script));
                return script;
            }
            GameObject On(Component row)
            {
                var mark = Scenes.New("On", row.transform);
                mark.AddComponent<RectTransform>();
                return mark;
            }

            var music = Row<MasterAudioToggle>("Music", t => t.ButtonClicked);
            music.Type = AudioType.MUSIC;
            music.EnabledSprite = On(music);
            var sound = Row<MasterAudioToggle>("Sound", t => t.ButtonClicked);
            sound.Type = AudioType.SFX;
            sound.EnabledSprite = On(sound);
            var vibration = Row<VibrationToogle>("Vibration", t => t.ButtonClicked);
            vibration.EnabledSprite = On(vibration);
            var shake = Row<ShakeToogle>("ScreenShake", t => t.ButtonClicked);
            shake.EnabledSprite = On(shake);
            var notifications = Row<NotificationsToogle>("Notifications", t => t.ButtonClicked);
            notifications.EnabledSprite = On(notifications);

            var language = Row<LanguageDropdown>("Language", t => t.SiwtchView);
            language.LanguageBundle = "ui/menu";
            language.LanguagePrefab = "LanguageOption";
            // The options open to the right of the language button.
            language.Dropdown = At(Scenes.Image("Options", language.transform, false), 300f, 0f);
            language.Dropdown.gameObject.AddComponent<VerticalLayoutGroup>();

            var rate = At(Scenes.Image("RateUs", go.transform), 0f, y -= 150f);
            rate.gameObject.AddComponent<OpenAndClosePanel>().PanelToShoww = IXTERELPanelNames.RateUsUI;
        }

        /// <summary>The rating panel: "rate" shows the five stars; a star rates the game.</summary>
        private static void RateUs(GameObject go)
        {
            var panel = go.AddComponent<RateUsPanel>();
            panel.StarOff = new Color(0.3f, 0.3f, 0.3f, 1f);
            panel.PanelRate = Scenes.New("PanelRate", go.transform);
            panel.PanelRate.AddComponent<RectTransform>();
            At(Scenes.Image("Rate", panel.PanelRate.transform), 0f, 0f).gameObject.AddComponent<Button>().onClick.AddListener(panel.ButtonRateGame);
            At(Scenes.Image("Cancel", panel.PanelRate.transform), 0f, -200f).gameObject.AddComponent<Button>().onClick.AddListener(panel.ButtonCancel);
            panel.PanelStars = Scenes.New("PanelStars", go.transform, false);
            panel.PanelStars.AddComponent<RectTransform>();
            panel.Stars = new RateUsStar[5];
            for (var i = 0; i < 5; i++)
            {
                var star = At(Scenes.Image("Star" + (i + 1), panel.PanelStars.transform), (i - 2) * 150f, 0f).gameObject.AddComponent<RateUsStar>();
                star.StarIndex = i + 1;
                star.gameObject.AddComponent<Button>().onClick.AddListener(star.ClickStar);
                panel.Stars[i] = star;
            }
        }

        /// <summary>A world's bonus badge: pressed, it shows what the bonus does.</summary>
        private static void HelpBadge(Transform ui, string world, float y)
        {
            var help = At(Scenes.Image(world + "_bonus", ui), -470f, y).gameObject.AddComponent<HelpTrigger>();
            help.TitleKey = world + "_bonus";
            help.DescriptionKey = world + "_bonusDescription";
        }
    }
}
