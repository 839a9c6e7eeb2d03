// "03 Game", its events part: the menu's selection, and the sheep of the sheep hunt (bundle "enemies/sheep"), which a
// held finger captures.
using AssetBundles;
using Midelio;
using Spine.Unity;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        /// <summary>
        /// The menu's selection behind its buttons: it takes the hue and saturation of the button
        /// tapped last (Menu_Button_Selected); the game's content sits in MainContent_Movement.
        /// </summary>
        private static void MenuSelection(Transform ui)
        {
            var menu = ui.Find("Menu");
            var background = Scenes.Image("Selected", menu);
            background.transform.SetSiblingIndex(0);
            background.material = new Material(Shader.Find("UI/HueSaturation")) { name = "MenuSelected" };
            var selected = menu.gameObject.AddComponent<Menu_Button_Selected>();
            selected.ButtonGrid = menu;
            selected.BackgroundSprite = background;
            selected.SpringStrength = 10;
            selected.ChangeColor = true;
            selected.Colors = new[] { 0, 0, 90, 180, 270 };
            selected.Saturations = new[] { 1f, 0.8f, 0.8f, 0.8f, 0.8f };
            ui.gameObject.AddComponent<MainContent_Movement>().SpringStrength = 10;
        }

        /// <summary>
        /// The sheep that a held finger captures: its "Rescue" animation keys "Desintegrate", where the
        /// sheep's material turns to the desintegration shader and it crumbles away, then back to Spine's.
        /// </summary>
        private static GameObject Sheep()
        {
            return Enemy<Sheep>("Sheep", sheep =>
            {
                sheep.Desintegrate = sheep.gameObject.AddComponent<_2dxFX_DesintegrationFX>();
                sheep.DesintegrationShader = Shader.Find("2DxFX/Standard/Desintegration");
                sheep.SpineShader = Shader.Find("Spine/Skeleton");
                sheep.SheepMat = new Material(sheep.SpineShader) { name = "Sheep" };
                var rescue = sheep.GetComponentInChildren<SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(true).FindAnimation("Rescue");
                rescue.Events.Add(new Spine.Event(0.2f, new Spine.EventData("Desintegrate")));
            }, "Hold", "Rescue");
        }
    }
}
