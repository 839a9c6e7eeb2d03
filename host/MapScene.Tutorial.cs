// "02 Map": the map and parts tutorials. The map holds the tutorials' panel layer (PanelController
// ID 1, over the map's panels) and a trigger that starts the map's stages when the map opens or when
// the stage before has ended. The stages (bundle "ui/ftue"): InitMapStage waits for the bubble of
// the level just played to hide; BuyCellState points its hand at the first world's second cell and
// ends as that cell is bought; then the map tutorial goes on in the next level played
// (FirstLinkFTUE, "03 Game"). Once it is done, PartsStage points at the first world's base and ends
// when the base's parts have been counted (its area info panel). The hands show where the cell and
// base lie on screen while the camera rests at its start (no panning while a tutorial runs), and
// let the finger through to the map.
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using Midelio;
using UnityEngine;

namespace Host
{
    public static partial class MapScene
    {
        /// <summary>The cell the map tutorial has the player buy: next to the first world's open cell.</summary>
        public const int TutorialCell = 1;

        /// <summary>The tutorials' panel layer and the trigger that starts the map's stages.</summary>
        private static void Tutorials()
        {
            var canvas = Scenes.New("TutorialCanvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            var panels = canvas.AddComponent<PanelController>();
            panels.ID = 1;
            panels.Panels = new List<Panel>();
            Scenes.Add<BFTutorialTrigger>("MapTutorial").TriggerConfigs = new List<BFTutorialTriggerConfig>
            {
                Trigger("MapFTUE", "InitMapStage", TutorialTriggers.OnStart, TutorialAction.StartStage, false),
                Trigger("MapFTUE", "BuyCellState", TutorialTriggers.OnStart, TutorialAction.StartStage, true),
                Trigger("Parts", "PartsStage", TutorialTriggers.OnStart, TutorialAction.StartStage, true)
            };
        }

        private static BFTutorialTriggerConfig Trigger(string tutorial, string step, TutorialTriggers trigger, TutorialAction action, bool retriggers)
        {
            return new BFTutorialTriggerConfig { TutorialId = tutorial, StepName = step, Trigger = trigger, Action = action, ListenForRetriggers = retriggers };
        }

        /// <summary>The map's tutorial stages in bundle "ui/ftue".</summary>
        public static void RegisterTutorial()
        {
            GameScene.RegisterMapTutorial();
            Stage<InitMapStage>("MapFTUE", (stage, go) =>
                go.AddComponent<MapBubbleHiddenTrigger>().TriggerConfigs = new List<BFTutorialTriggerConfig>
                {
                    Trigger("MapFTUE", "InitMapStage", TutorialTriggers.OnClick, TutorialAction.Next, false)
                });
            var cell = Ring((0, 0), 2).ElementAt(TutorialCell);
            Stage<BuyCellState>("MapFTUE", (stage, go) =>
            {
                stage.Hand = Hand(go.transform, HexPosition(cell.q, cell.r));
                // The stage ends as the cell is bought: the dialog's Yes closes the top panels, this stage's too.
                var buying = go.AddComponent<BuyingCellTrigger>();
                buying.WorldId = WorldIds[0];
                buying.LevelIndex = TutorialCell;
                buying.TriggerConfigs = new List<BFTutorialTriggerConfig> { Trigger("MapFTUE", "BuyCellState", TutorialTriggers.OnClick, TutorialAction.Next, false) };
            });
            Stage<BFTutorialStage>("Parts", (stage, go) =>
            {
                Hand(go.transform, Vector3.zero);
                go.AddComponent<PartsAnimationEndedTrigger>().TriggerConfigs = new List<BFTutorialTriggerConfig>
                {
                    Trigger("Parts", "PartsStage", TutorialTriggers.OnClick, TutorialAction.Next, false)
                };
            }, "PartsStage");
        }

        private static void Stage<T>(string tutorial, System.Action<T, GameObject> set, string step = null) where T : BFTutorialStage
        {
            step = step ?? typeof(T).Name;
            AssetBundleManager.RegisterAsset(Managers.TutorialBundle, step, EngineLoop.Prefab(step, go =>
            {
                go.AddComponent<RectTransform>();
                // Its own canvas: a panel hidden by the dialog's Yes (which closes the top panels) is only
                // switched off from view, so the stage still hears the cell being bought.
                go.AddComponent<Canvas>();
                var stage = go.AddComponent<T>();
                stage.TutorialId = tutorial;
                set(stage, go);
            }));
        }

        /// <summary>A hand over the place of the map (from the first world's base) as it shows with the camera at its start.</summary>
        private static GameObject Hand(Transform stage, Vector3 fromFirstBase)
        {
            var hand = Scenes.Image("Hand", stage);
            // An orthographic size of 10 over 1920 pixels: 96 pixels a unit, from the screen's centre.
            hand.rectTransform.anchoredPosition = new Vector2(fromFirstBase.x, fromFirstBase.y) * (Screen.height / 20f);
            hand.raycastTarget = false;
            return hand.gameObject;
        }
    }
}
