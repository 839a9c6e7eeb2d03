// "02 Map": the player's profile. Along the top of the screen: the player's name, level and level
// bar (a tap opens the profile) and the coins and hammer coins the player holds. The profile panel
// (ProfileUI, also opened by a tap on the home base) shows the player's id, name and the game's
// version, a field that renames the player as it is typed into, and the name form (UsernamePanel):
// its name, typed into its label, is sent with Confirm; a refused name shows UserNameTaken.
using Midelio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class MapScene
    {
        private static void Profile(PanelController panels)
        {
            // Under the panels' canvas, so that an open panel covers it.
            var hud = Scenes.New("Hud", panels.transform);
            hud.AddComponent<RectTransform>();
            var level = Scenes.Image("UserLevel", hud.transform);
            level.rectTransform.anchoredPosition = new Vector2(-350f, 880f);
            var binder = Scenes.Ui(level.gameObject.AddComponent<UserLevelBinder>());
            level.gameObject.AddComponent<Button>().onClick.AddListener(binder.ButtonProfileShow);
            var x = 100f;
            foreach (var currency in new[] { "SO", "HA" })
            {
                var shown = Scenes.Image("Currency_" + currency, hud.transform);
                shown.rectTransform.anchoredPosition = new Vector2(x += 150f, 880f);
                Scenes.Ui(shown.gameObject.AddComponent<Currency_Binder>()).Currency_Key = currency;
            }
            panels.Panels.Add(Panel(IXTERELPanelNames.ProfileUI, ProfileUI));
        }

        private static void ProfileUI(GameObject go)
        {
            go.AddComponent<PanelAnimator>();
            var profile = Scenes.Ui(go.AddComponent<VProfile>());
            profile.NewNameInput.onValueChanged.AddListener(profile.TMPValueChanged);
            Scenes.Ui(Scenes.Add<DisplayName_Binder>("DisplayName", go.transform));
            Scenes.Ui(Scenes.Add<VersionNumberBinder>("Version", go.transform));

            var form = Scenes.Ui(Scenes.Add<UsernamePanel>("UsernamePanel", go.transform));
            var confirm = Scenes.Image("Confirm", form.transform);
            confirm.rectTransform.anchoredPosition = new Vector2(-150f, -300f);
            confirm.gameObject.AddComponent<Button>().onClick.AddListener(form.Confirm);
            var cancel = Scenes.Image("Cancel", form.transform);
            cancel.rectTransform.anchoredPosition = new Vector2(150f, -300f);
            cancel.gameObject.AddComponent<Button>().onClick.AddListener(form.Cancel);
        }
    }
}
