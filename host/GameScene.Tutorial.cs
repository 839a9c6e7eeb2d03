// "03 Game": the map tutorial's part in a level. The level holds the tutorials' panel layer
// (PanelController ID 1), the tutorial characters (FTUECharacters: where the characters and their
// dialog show, and the button that goes on) and a trigger that starts FirstLinkFTUE when the level
// starts. The stage (bundle "ui/ftue") brings on a link enemy (bundle "enemies/link": two linked
// ends whose electric link a swipe breaks), then the mad scientist tells about it; the stage ends
// when the links are broken.
using System.Collections.Generic;
using AssetBundles;
using Midelio;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScene
    {
        private static void MapTutorial(Transform ui)
        {
            var panels = Scenes.Add<PanelController>("TutorialPanels", ui);
            panels.ID = 1;
            panels.Panels = new List<Panel>();

            var characters = Scenes.Add<FTUECharacters>("FTUECharacters", ui);
            characters._chars = Scenes.New("Characters", characters.transform, false).AddComponent<RectTransform>();
            var next = Scenes.Image("NextButton", characters.transform, false);
            next.rectTransform.anchoredPosition = new Vector2(0f, -700f);
            next.gameObject.AddComponent<BFTutorialTrigger>();
            characters._nextButton = next.transform;

            Scenes.Add<GameStartedTrigger>("MapTutorial").TriggerConfigs = new List<BFTutorialTriggerConfig>
            {
                new BFTutorialTriggerConfig { TutorialId = "MapFTUE", StepName = "FirstLinkFTUE", Trigger = TutorialTriggers.OnClick, Action = TutorialAction.StartStage, ListenForRetriggers = false }
            };
            // The pool keeps the link the stage brings on (the level's own enemies are set by its controller).
            GameObject.Find("Pool").GetComponent<ObjectPool>().ObjectPrefabs = new List<GameObject> { s_Link, s_LinkChild };
        }

        /// <summary>The stage, the mad scientist and his dialog in bundle "ui/ftue".</summary>
        public static void RegisterMapTutorial()
        {
            AssetBundleManager.RegisterAsset(Managers.TutorialBundle, "FirstLinkFTUE", EngineLoop.Prefab("FirstLinkFTUE", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Canvas>();
                var stage = go.AddComponent<FirstLinkFTUE>();
                stage.TutorialId = "MapFTUE";
                stage.LayerImage = Scenes.Image("Layer", go.transform);
                stage.LayerImage.enabled = false;
                stage.SecondsToWait = 1f;
                stage.EnableNextAfterSeconds = 1f;
                stage.Character = "MadScientistUI";
                stage.DialogPrefabs = new[] { "FTUEDialog" };
                stage.DialogConfigs = new[] { new FTUECharactersConfig { TransitionAnimation = "appear", StayAnimation = "idle" } };
                stage.DialogTexts = new[] { "ftue_link" };
            }));
            AssetBundleManager.RegisterAsset(Managers.TutorialBundle, "MadScientistUI", EngineLoop.Prefab("MadScientistUI", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<SkeletonGraphic>().skeletonDataAsset = Skeleton(new[] { "appear", "idle", "Disappear" });
            }));
            AssetBundleManager.RegisterAsset(Managers.TutorialBundle, "FTUEDialog", EngineLoop.Prefab("FTUEDialog", go =>
            {
                go.AddComponent<RectTransform>();
                Scenes.Ui(go.AddComponent<FTUECharactersDialog>());
            }));
        }
    }
}
