// "03 Game": the level. The scene holds the game mode detector (it adds the level's game controller
// once the level's config arrives), the enemy pool, the in-game help, the player's hammer, the
// event system and the game UI with its pause button and panels (the start counter, pause, level up, the game over); the level's
// scenario (with the spawn positions) and its enemies come from their asset bundles.
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using Midelio;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScene
    {
        public const string Name = "03 Game";
        public const int SpawnPositions = 9;

        public static void Build()
        {
            Scenes.Camera();
            Scenes.Add<EventSystem>("EventSystem");

            var ui = Scenes.New("GameCanvas");
            ui.AddComponent<RectTransform>();
            ui.AddComponent<Canvas>();
            Scenes.Ui(ui.AddComponent<GameUI>());
            var enemyStatus = Scenes.Ui(Scenes.Add<EnemyStatus_Controller>("EnemyStatus", ui.transform));

            var panels = Scenes.Add<PanelController>("Panels", ui.transform);
            panels.UseOverlay = true;
            panels.Panels = new List<Panel>
            {
                Panel(IXTERELPanelNames.StartCounterUI, EngineLoop.Prefab("StartCounterUI", StartCounter)),
                Panel(IXTERELPanelNames.GameOverUI, EngineLoop.Prefab("GameOverUI", GameOver)),
                Panel(IXTERELPanelNames.LevelUpUI, EngineLoop.Prefab("LevelUpUI", LevelUp)),
                Panel(IXTERELPanelNames.PauseUI, EngineLoop.Prefab("PauseUI", Pause))
            };
            ChestPanels(panels);
            var pauseButton = Scenes.Image("PauseButton", ui.transform);
            pauseButton.rectTransform.anchoredPosition = new Vector2(440f, 860f);
            pauseButton.gameObject.AddComponent<PauseButton>();
            Menu(ui.transform);
            MenuSelection(ui.transform);

            var detect = Scenes.Add<DetectGameMode>("GameMode");
            detect.EnemyController = enemyStatus;
            Modes(enemyStatus);

            Scenes.Add<ObjectPool>("Pool");
            Scenes.Ui(Scenes.Add<InGameHelp>("InGameHelp"));
            Hammer();
            HoldEffect();
            SkillButton(ui.transform);
            ShakeAndHelp();
            MapTutorial(ui.transform);

            // The first tutorial: when the level is won, its stages open one after the other over the
            // game over, each a second after the last (a "click" trigger: nothing here is clicked).
            Scenes.Add<GameWonTrigger>("FTUE").TriggerConfigs = new[] { "FTUEWelcomeStage", "FTUELevel1", "FTUEGameOver" }.Select(step =>
            {
                var config = Trigger(step, TutorialTriggers.OnClick, TutorialAction.StartStage);
                config.TriggerAfterSeconds = 1f;
                config.ListenForRetriggers = true;
                return config;
            }).ToList();
        }

        /// <summary>The menu's buttons along the bottom of the screen (the first tutorial turns them off).</summary>
        private static void Menu(Transform ui)
        {
            var menu = Scenes.New("Menu", ui);
            menu.AddComponent<RectTransform>().anchoredPosition = new Vector2(0f, -880f);
            var names = new[] { "Menu_Normal", "Menu_Hard", "Menu_Events", "Menu_Hammers" };
            for (var i = 0; i < names.Length; i++)
            {
                var image = Scenes.Image(names[i], menu.transform);
                image.rectTransform.anchoredPosition = new Vector2((i - 1.5f) * 200f, 0f);
                image.gameObject.AddComponent<BoxCollider>();
                var button = image.gameObject.AddComponent<Menu_Button>();
                button.GridPosition = i;
                button.ImagesToDisable = new[] { image };
            }
        }

        private static BFTutorialTriggerConfig Trigger(string step, TutorialTriggers trigger, TutorialAction action)
        {
            return new BFTutorialTriggerConfig { TutorialId = "FTUE", StepName = step, Trigger = trigger, Action = action, ListenForRetriggers = false };
        }

        /// <summary>The first tutorial's stages in bundle "ui/ftue", each waiting for a tap on its button.</summary>
        public static void RegisterTutorial()
        {
            Stage<FTUEWelcomeStage>();
            Stage<FTUELevel1>();
            // Its button and the rest show a moment after it opens, while the mad scientist is glad.
            Stage<FTUEGameOver>((stage, button) =>
            {
                stage.ToShow = new[] { button };
                stage.MadScientist = Scenes.Add<SkeletonAnimation>("MadScientist", stage.transform);
                stage.MadScientist.gameObject.AddComponent<MeshRenderer>();
                stage.MadScientist.skeletonDataAsset = Skeleton(new[] { "joy", "joy loop" });
            });
        }

        private static void Stage<T>(System.Action<T, GameObject> set = null) where T : BFTutorialStage
        {
            var step = typeof(T).Name;
            AssetBundleManager.RegisterAsset(Managers.TutorialBundle, step, EngineLoop.Prefab(step, go =>
            {
                go.AddComponent<RectTransform>();
                var stage = go.AddComponent<T>();
                stage.TutorialId = "FTUE";
                var button = TapToGoOn(go.transform, step);
                set?.Invoke(stage, button);
            }));
        }

        /// <summary>The stage's button at the bottom of the screen: a tap on it goes on to the next stage.</summary>
        private static GameObject TapToGoOn(Transform stage, string step)
        {
            var image = Scenes.Image("TapToContinue", stage);
            image.rectTransform.anchoredPosition = new Vector2(0f, -700f);
            image.gameObject.AddComponent<BFTutorialTrigger>().TriggerConfigs = new List<BFTutorialTriggerConfig>
            {
                Trigger(step, TutorialTriggers.OnClick, TutorialAction.Next)
            };
            return image.gameObject;
        }

        /// <summary>
        /// The level's art in its bundles: the title's scenarios (bundle "scenarios": the field with its
        /// holes the enemies come out of), the enemies (bundle "enemies/&lt;name&gt;"), the boss (bundle
        /// "enemy/gorilla"), the points that float up from a hit enemy and the boss's flash (bundle "ui/gameplay").
        /// </summary>
        public static void RegisterScenarios()
        {
            foreach (var name in new[] { "Farm", "Beach" })
            {
                AssetBundleManager.RegisterAsset("scenarios", name, EngineLoop.Prefab(name, Scenario));
            }
            AssetBundleManager.RegisterAsset("enemies/sheep", "Sheep", Sheep());
            AssetBundleManager.RegisterAsset("enemies/soldier", "Soldier", Enemy<SoldierEnemy>("Soldier", null, "Hit 2", "Idle 2"));
            RegisterBoss();
            RegisterEnemies();
            RegisterSkills();
            RegisterModes();
            AssetBundleManager.RegisterAsset("ui/gameplay", "WhiteOverlay", EngineLoop.Prefab("WhiteOverlay", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<WhiteOverlay>().Flash = go.AddComponent<Image>();
            }));
            foreach (var name in new[] { "FloatingText", "FloatingTextLose" })
            {
                AssetBundleManager.RegisterAsset("ui/gameplay", name, EngineLoop.Prefab(name, go =>
                {
                    var text = go.AddComponent<VFloatingText>();
                    text.Label = go.AddComponent<TextMeshPro>();
                    text.Anim = go.AddComponent<Animator>();
                }));
            }
        }

        private static void Scenario(GameObject go)
        {
            var spawns = Scenes.New("SpawnPositions", go.transform).AddComponent<MappingPositionController>();
            spawns.AvailablePositions = new List<MappingPosition>();
            for (var i = 0; i < SpawnPositions; i++)
            {
                var position = Scenes.Add<SpawnPosition>("SpawnPosition" + i, spawns.transform);
                spawns.AvailablePositions.Add(new MappingPosition { Name = position.name, WorldPosition = position, LogicPosition = new Vector2(i % 3, i / 3) });
                position.transform.localPosition = new Vector3(i % 3 - 1f, i / 3 - 1f, 0f) * 1.5f;
                position.Masks = new[] { Sprite("mask") };
                position.Holes = new[] { Sprite("hole") };
                position.Mask = Scenes.Add<SpriteRenderer>("Mask", position.transform).transform;
                position.MaskSprite = position.Mask.gameObject.AddComponent<SpriteMask>();
                position.HoleSprite = Scenes.Add<SpriteRenderer>("Hole", position.transform);
            }
        }

        /// <summary>An enemy: its script, the collider a tap hits, and its animated skeleton.</summary>
        private static GameObject Enemy<T>(string name, System.Action<T> set = null, params string[] moreAnimations) where T : Enemy
        {
            return EngineLoop.Prefab(name, go =>
            {
                var enemy = EnemyOn<T>(go, name, moreAnimations);
                set?.Invoke(enemy);
            });
        }

        /// <summary>
        /// The boss of the boss levels (bundle "enemy/gorilla"): its controller, the gorilla with its
        /// charge effects, and the link enemies whose electric link the player swipes through.
        /// </summary>
        private static void RegisterBoss()
        {
            const string bundle = "enemy/gorilla";
            AssetBundleManager.RegisterAsset(bundle, "GorillaBoss", EngineLoop.Prefab("GorillaBoss", go => go.AddComponent<GorillaController>()));
            AssetBundleManager.RegisterAsset(bundle, "Gorilla", Enemy<Gorilla>("Gorilla", gorilla =>
            {
                var t = gorilla.transform;
                gorilla.Mesh = gorilla.GetComponentInChildren<MeshRenderer>();
                gorilla.EnergyBallMesh = Scenes.Add<MeshRenderer>("EnergyBall", t);
                gorilla.EnergyBallMesh.gameObject.AddComponent<SkeletonAnimation>().skeletonDataAsset = Skeleton(new[] { "Grow", "Loop" });
                gorilla.Shield = Particles("Shield", t);
                gorilla.ShockParticles = Particles("Shock", t);
                gorilla.BackPS = Particles("Back", t);
                gorilla.EnergyBallPS = Particles("EnergyBallPS", t);
                gorilla.EnergyAroundBallPS = Particles("EnergyAroundBallPS", t);
                gorilla.Lightnings = new[] { Particles("Lightning", t) };
            }, "ChargeTransition", "Charge", "Shock", "Attack"));
            AssetBundleManager.RegisterAsset(bundle, "LinkBoss", Enemy<LinkEnemyBoss>("LinkBoss", link =>
            {
                Link(link);
                link.IsMaster = true;
                link.SiblingBundle = bundle;
                link.SiblingPrefab = "LinkBossChild";
                link.LinkPrefab = EngineLoop.Prefab("Link", LinkController);
            }));
            AssetBundleManager.RegisterAsset(bundle, "LinkBossChild", Enemy<LinkEnemyBoss>("LinkBoss", Link));
        }

        private static void Link(LinkEnemy link)
        {
            link.LinkStart = Scenes.New("LinkStart", link.transform).transform;
            link.LinkStart.localPosition = new Vector3(0f, 0.5f, 0f);
        }

        /// <summary>The electric link: colliders along it that a swipe breaks, in order.</summary>
        private static void LinkController(GameObject go)
        {
            var controller = go.AddComponent<LinkController>();
            controller.AmountOfMiddleLinks = 3;
            controller.FingerElectricity = Particles("FingerElectricity", go.transform);
            controller.StartFx = Scenes.New("StartFx", go.transform);
            controller.EndFx = Scenes.New("EndFx", go.transform);
            controller.LinkColliderPrefab = EngineLoop.Prefab("LinkCollider", c =>
            {
                var collider = c.AddComponent<LinkCollider>();
                collider.Col = c.AddComponent<SphereCollider>();
                collider.Sphere = Scenes.New("Sphere", c.transform).transform;
            });
            controller.LinkFxPrefab = EngineLoop.Prefab("LinkFx", fx =>
            {
                var linkFx = fx.AddComponent<LinkFx>();
                linkFx.Child = Scenes.Add<F3DLightning>("Lightning", fx.transform);
                linkFx.ChildLine = linkFx.Child.gameObject.AddComponent<LineRenderer>();
            });
        }

        private static ParticleSystem Particles(string name, Transform parent)
        {
            var particles = Scenes.Add<ParticleSystem>(name, parent);
            particles.gameObject.AddComponent<ParticleSystemRenderer>();
            return particles;
        }

        private static SkeletonDataAsset Skeleton(IEnumerable<string> animations)
        {
            var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            foreach (var animation in animations)
            {
                asset.GetSkeletonData(true).Animations.Add(new Spine.Animation(animation, 0.3f));
            }
            return asset;
        }

        /// <summary>The player's hammer: its damage, skeleton and the smash effects of each kind of ground.</summary>
        private static void Hammer()
        {
            var go = Scenes.New("Hammer");
            go.AddComponent<AutoScale>();
            var hammer = go.AddComponent<Hammer>();
            hammer.HammerDmg = go.AddComponent<Hammer_Damage>();
            hammer.SoundName = "hammer_hit";
            hammer.HammerSkeleton = Scenes.Add<SkeletonAnimation>("HammerSkeleton", go.transform);
            hammer.HammerSkeleton.gameObject.AddComponent<MeshRenderer>();
            hammer.ImpactPFX = Scenes.Add<ParticleSystem>("ImpactPFX", go.transform);
            hammer.HammerSmashWorldPfxs = new[] { "Ground", "Water", "Grass" }.Select(ground =>
            {
                var smash = Scenes.Add<ParticleSystem>("Smash" + ground, go.transform, false);
                Scenes.Add<ParticleSystem>("Dust", smash.transform);
                return smash;
            }).ToArray();
        }

        private static Panel Panel(string name, GameObject prefab)
        {
            return new Panel { PanelName = name, Prefab = prefab, LoadingType = PanelLoadingType.Instantiate };
        }

        /// <summary>The count shown before the level starts.</summary>
        private static void StartCounter(GameObject go)
        {
            go.AddComponent<RectTransform>();
            var counter = Scenes.Ui(go.AddComponent<StartCounter>());
            counter.Texts = new[] { "3", "2", "1", "GO!" };
        }

        /// <summary>The game over panel: won or lost, the level bar, the chests, replay and back to the map.</summary>
        private static void GameOver(GameObject go)
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<PanelAnimator>();
            var gameOver = Scenes.Ui(go.AddComponent<GameOver_UI>());
            GameOverChests(gameOver);
            Tappable(gameOver.ReplayButton, new Vector2(-200f, -500f), gameOver.ButtonReplay);
            Tappable(gameOver.MainMenuButton, new Vector2(200f, -500f), gameOver.ButtonMainMenu);
        }

        /// <summary>The player's new level with its chest, shown before the game over.</summary>
        private static void LevelUp(GameObject go)
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<PanelAnimator>();
            LevelUpChests(Scenes.Ui(go.AddComponent<LevelUpPanel>()));
        }

        /// <summary>The pause panel: resume, or leave to the map.</summary>
        private static void Pause(GameObject go)
        {
            go.AddComponent<RectTransform>();
            var panel = Scenes.Ui(go.AddComponent<PausePanel>());
            panel.PanelAnim = go.AddComponent<PanelAnimator>();
            Tappable(panel.MainMenuButton, new Vector2(0f, -300f), panel.GoToMain);
            MapScene.ButtonAt(go.transform, "ResumeButton", Vector2.zero, panel.Resume);
        }

        /// <summary>A panel's button: its image where it shows, and the handler a tap on it calls.</summary>
        private static void Tappable(GameObject button, Vector2 at, UnityEngine.Events.UnityAction onClick)
        {
            button.GetComponent<RectTransform>().anchoredPosition = at;
            button.AddComponent<Image>();
            button.AddComponent<Button>().onClick.AddListener(onClick);
        }

        private static Sprite Sprite(string name)
        {
            var sprite = UnityEngine.Sprite.Create(new Texture2D(128, 128), new Rect(0f, 0f, 128f, 128f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
