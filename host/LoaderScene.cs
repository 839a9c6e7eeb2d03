// "00b Loaders": the loading scene. It holds the DependencyLoader with one object per loading step,
// the story shown to a new player, and (once, kept across scenes) the game's managers and
// singletons that the steps fill and the next scenes read.
using System.Collections.Generic;
using System.Linq;
using Midelio;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class LoaderScene
    {
        /// <summary>
        /// The scene's name as other scenes refer to it.
        /// </summary>
        public const string Name = "00b Loaders";

        /// <summary>Bundles and sprite atlases of the art the scenes load (Loader_AssetBundles).</summary>
        public static readonly string[] Bundles =
        {
            "scenarios", "ai", "bosses", "hammers", "ui/gameplay", "ui/events", "ui/menu", "ui/icons",
            "ui/hammer_icons", "ui/currency_icons", "ui/chests", "ui/bonus", "ui/bases", "ui/world_upgrade_materials",
            "ui/wool_icons", "ui/event_icons", "ui/skill_icons", "ui/atlas", "skills"
        };

        /// <summary>
        /// Builds the loading scene in code. The managers first, then the camera, input and
        /// localization objects, then the loader with its steps. The dependency graph between steps
        /// is wired last, once every step object exists.
        /// </summary>
        public static void Build()
        {
            // The managers' root is kept across scene loads. So when this scene is built again,
            // finding a root named RootName skips a second build and keeps one set of managers.
            if (GameObject.Find(Managers.RootName) == null) Managers.Build();

            Scenes.Camera();
            // Without an EventSystem, the UI buttons built here and under the managers' canvas
            // would get no clicks.
            Scenes.Add<EventSystem>("EventSystem");
            Scenes.Add<InitLocalization>("InitLocalization");
            ForceUpdate();

            var loaderGo = Scenes.New("DependencyLoader");
            var loader = loaderGo.AddComponent<DependencyLoader>();
            // When the steps are done, the loader is pointed at the map scene.
            loader.SceneToLoad = MapScene.Name;
            loader.ThingsDoneLoading = new List<ILoadable>();

            // Each step is a child of the loader, named by its id. A step may list only steps
            // created above it, since it takes them as objects.
            var t = loaderGo.transform;
            var login = Step<Loader_PFLogin>(t, "PFLogin");
            var titleData = Step<Loader_PFTitleData>(t, "PFTitleData", login);
            var catalogs = Step<Loader_PFCatalogs>(t, "PFCatalogs", login);
            var accountInfo = Step<Loader_PlayerAccountInfo>(t, "PlayerAccountInfo", login);
            var playerData = Step<Loader_PlayerData>(t, "PlayerData", login);
            var inventory = Step<Loader_PFInventory>(t, "PFInventory", login);
            // The asset bundle manager needs only the login. The art, hammer model, shop, offer
            // and FTUE steps all wait for it.
            var bundleManager = Step<SAssetBundles>(t, "SAssetBundles", login);
            bundleManager.LogMode = AssetBundles.AssetBundleManager.LogMode.JustErrors;
            // The new player's data is set up from title data (user level), player data and account info.
            var newPlayer = Step<Loader_NewPlayer>(t, "NewPlayer", playerData, accountInfo, titleData);
            var persistant = Step<Loader_PersistantData>(t, "PersistantData", titleData);
            Step<Loader_Levels>(t, "Levels", catalogs);
            var progress = Step<Loader_PlayerProgress>(t, "PlayerProgress", newPlayer, persistant);
            var hammers = Step<Loader_PlayerHammers>(t, "PlayerHammers", inventory, progress);
            Step<Loader_MyHammersAB>(t, "MyHammersAB", hammers, bundleManager);
            var art = Step<Loader_AssetBundles>(t, "AssetBundles", bundleManager);
            // The same bundle list is read back by the map scene's art; a bundle missing here is
            // not loaded at start.
            art.BundlesToLoad = Bundles;
            art.SpriteAtlasToLoad = new[] { "bubble_atlas" };
            Step<Loader_Shop>(t, "Shop", catalogs, titleData, newPlayer, bundleManager);
            Step<Loader_Offers>(t, "Offers", catalogs, titleData, newPlayer, bundleManager);
            Step<Loader_DailyMissions>(t, "DailyMissions", newPlayer);
            var ftue = Step<Loader_FTUE>(t, "FTUE", newPlayer, art);
            // The FTUE step loads the same tutorial bundle that every tutorial controller built in
            // Managers.Tutorial names.
            ftue.BundlesToLoad = new[] { Managers.TutorialBundle };
            // The story is itself a step and waits for the FTUE.
            var story = Step<CStoryAnimation>(t, "Story", ftue);
            BuildStory(story);

            // The first step starts the chain: each finished step queues the steps that depend on it.
            var steps = loaderGo.GetComponentsInChildren<ILoadable>(true);
            // A step's triggers are every step that lists its id among its dependencies. Login
            // ends up with six triggers: title data, catalogs, account info, player data,
            // inventory and the bundle manager. NewPlayer ends up with five: progress, shop,
            // offers, daily missions and FTUE. Ids must be unique, or a step would trigger the
            // wrong ones.
            foreach (var step in steps)
            {
                step.Triggers = steps.Where(s => s.Dependencies.Contains(step.Id)).ToList();
            }
            // Only login is queued at first; every other step is reached through triggers.
            loader.ThingsToLoad = new List<ILoadable> { login };
        }

        /// <summary>
        /// Adds component T on a new child of the loader. The step gets its id and its dependencies
        /// as a list of ids (empty for login). Its triggers start empty and are filled at the end
        /// of Build.
        /// </summary>
        private static T Step<T>(Transform loader, string id, params ILoadable[] dependencies) where T : ILoadable
        {
            var step = Scenes.Add<T>(id, loader);
            step.Id = id;
            step.Dependencies = dependencies.Select(d => d.Id).ToList();
            step.Triggers = new List<ILoadable>();
            return step;
        }

        /// <summary>The story a new player watches: a camera path, then a button to go on.</summary>
        private static void BuildStory(CStoryAnimation story)
        {
            // The story gets its own camera under the story object. With the tag cleared,
            // Camera.main does not return it.
            story._cam = Scenes.Camera(story.transform);
            story._cam.name = "StoryCamera";
            story._cam.tag = "Untagged";
            story.CameraAnimator = story._cam.gameObject.AddComponent<Animator>();
            // The camera's Animator starts disabled, so the path stays still until it is enabled.
            story.CameraAnimator.enabled = false;
            var canvas = Scenes.New("StoryCanvas", story.transform);
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            story.FullImage = Scenes.Image("FullImage", canvas.transform, false).gameObject;
            var button = Scenes.Image("ContinueButton", canvas.transform, false).gameObject.AddComponent<Button>();
            button.onClick.AddListener(story.Continue);
            story.ContinueButton = button.gameObject.AddComponent<TextMeshProUGUI>();
            // PlayerTaps is given the story's single continue button.
            story.gameObject.AddComponent<PlayerTaps>().Buttons = new[] { button };
        }
    }

    /// <summary>The game's managers: one root kept across scene loads, as the game keeps them.</summary>
    public static partial class Managers
    {
        public const string RootName = "Managers";
        public const string TutorialBundle = "ui/ftue";

        /// <summary>
        /// Every manager is a child of one root that survives scene loads. Later parts look up
        /// siblings on that root with GetComponentInChildren, so the order of adds matters.
        /// </summary>
        public static void Build()
        {
            var root = Scenes.New(RootName);
            Object.DontDestroyOnLoad(root);
            var r = root.transform;

            // The PlayFab wrapper logs everything.
            Scenes.Add<SPlayfab>("SPlayfab", r).LogLevel = ELogMode.ALL;
            Scenes.Add<BFHelpers>("BFHelpers", r);
            Scenes.Add<StaticCoroutine>("StaticCoroutine", r);
            Scenes.Add<DailyMissionPersistent>("DailyMissionPersistent", r);
            Scenes.Add<CLevels>("CLevels", r);
            Scenes.Add<CWorlds>("CWorlds", r);
            Scenes.Add<EnemyController>("EnemyController", r);
            Scenes.Add<SkillsController>("SkillsController", r);
            Scenes.Add<EventsController>("EventsController", r);
            Scenes.Add<CPlayerProgress>("CPlayerProgress", r);
            Scenes.Add<CShop>("CShop", r);
            Scenes.Add<StoreController>("StoreController", r);
            // Listens to CShop from its OnEnable, so it comes after it.
            Scenes.Add<CAnalytics>("CAnalytics", r);
            // Its data comes from title data, player data and the new player's set-up: parsed on the third.
            Scenes.Add<PFUserLevelController>("PFUserLevelController", r).PlayfabDepencies = 3;
            Scenes.Add<AudioManagerController>("AudioManager", r).MasterMixer = new AudioMixer { name = "MasterMixer" };

            var atlases = Scenes.Add<SpriteAtlasHelper>("SpriteAtlasHelper", r);
            // Matches the "bubble_atlas" the loader's art step loads, and "ui/atlas" in the bundle
            // list.
            atlases.SpriteAtlasInfos = new[] { new SpriteAtlasInfo { Name = "bubble_atlas", AssetBundle = "ui/atlas" } };

            var user = Scenes.Add<UserController>("UserController", r);
            user.UserInfo = new LocalUser();
            user.Inventory = user.gameObject.AddComponent<UserInventoryController>();
            // The inventory starts with empty lists. Store needs Data set here and StoreController
            // added above, since it finds both under the root. It then adds the starting gold and
            // one empty equipment slot each for mines and shipyards.
            user.Inventory.Data = new Inventory { Items = new List<BF_UserItem>(), Equipment = new List<BF_UserItem>() };
            Store(r);

            var notifications = Scenes.Add<LocalNotificationsController>("LocalNotificationsController", r);
            // The "energy_full" id is the one the energy recharge watcher in Store names for a
            // full bar.
            notifications.LocalNotifications = new[]
            {
                new LocalNotification { RequestId = 1, id = "chest_ready", TitleKey = "notification_chest_title", MessageKey = "notification_chest_message" },
                new LocalNotification { RequestId = 2, id = "energy_full", TitleKey = "notification_energy_title", MessageKey = "notification_energy_message" },
                new LocalNotification { RequestId = 3, id = "come_back", TitleKey = "notification_come_back_title", MessageKey = "notification_come_back_message" }
            };
            // "come_back" is scheduled at login for 24 * 60 * 60 = 86400 seconds, one day later.
            notifications.LocalNotificationToScheduleOnLogin = new[] { new LocalNotificationSchedule { Id = "come_back", Seconds = 24 * 60 * 60 } };

            var tutorial = Scenes.Add<MidelioTutorial>("MidelioTutorial", r);
            tutorial.Tutorials = new[]
            {
                Tutorial("FTUE", 0, "FTUEWelcomeStage", "FTUELevel1", "FTUEGameOver"),
                Tutorial("MapFTUE", 1, "InitMapStage", "BuyCellState", "FirstLinkFTUE"),
                Tutorial("Parts", 1, "PartsStage")
            };
            // The indexes follow the array above: MapFTUE waits for FTUE, and Parts waits for
            // MapFTUE. Reordering the array breaks this chain.
            tutorial.Tutorials[1].Dependencies = new[] { "FTUE" };
            tutorial.Tutorials[2].Dependencies = new[] { "MapFTUE" };

            // This canvas sits under the root, so the loading screen, spinner and no-connection
            // panel stay across scenes.
            var canvas = Scenes.New("Canvas", r);
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            var c = canvas.transform;

            var loading = canvas.AddComponent<CLoadingScreen>();
            loading.Loading = Scenes.Image("Loading", c).gameObject;
            loading.WhiteTween = Scenes.Image("WhiteTween", c);
            // The white fade starts fully transparent.
            loading.WhiteTween.color = new Color(1f, 1f, 1f, 0f);
            // The fade over the whole screen lets taps through to the map under it.
            loading.WhiteTween.raycastTarget = false;

            var spinner = canvas.AddComponent<CSpinner>();
            spinner.Spinner = Scenes.Image("Spinner", c, false).gameObject;
            spinner.TextTween = Scenes.Image("SpinnerText", spinner.Spinner.transform).transform;
            // The spinner's Spine animation, whose events pulse the text.
            Scenes.Add<SkeletonAnimation>("SpinnerAnimation", spinner.Spinner.transform).gameObject.AddComponent<MeshRenderer>();

            var noConnection = canvas.AddComponent<CNoConnection>();
            noConnection.Panel = Scenes.Image("NoConnectionPanel", c, false).gameObject;
            noConnection.Panel.AddComponent<PanelAnimator>();
            // SystemParts hangs the reconnect button on the no-connection panel, so the panel must
            // be set first.
            SystemParts(r, noConnection);
        }

        /// <summary>
        /// Each tutorial starts with no dependencies and uses the tutorial bundle. Each step name
        /// also serves as its analytics description, and every step is marked a milestone.
        /// </summary>
        private static BFTutorialController Tutorial(string id, int panelId, params string[] steps)
        {
            return new BFTutorialController
            {
                TutorialID = id,
                TutorialPanelID = panelId,
                Dependencies = new string[0],
                TutorialBundle = TutorialBundle,
                Steps = steps.Select(s => new TutorialConfig { Name = s, Analytics_Description = s, IsMilestone = true }).ToArray()
            };
        }
    }
}
