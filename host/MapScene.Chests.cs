// "02 Map", chests and hammers: the bottom bar (VBottomButtons) whose buttons open the hammers, the
// chests and the shop; the chest screens (the four slots, speeding a chest up, a chest found) and
// the hammer screens (the worlds' hammers, the selected hammer with its skills, choosing a hammer,
// the upgrade grid, the awaken view); their rows and cells in bundle "ui/menu", and each hammer's
// model in its bundle "hammers/<id>" and its skills' icons in bundle "ui/skill_icons".
using System.Linq;
using AssetBundles;
using Midelio;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class MapScene
    {
        public const string MenuBundle = "ui/menu";

        /// <summary>The bottom bar under the map's canvas, the chest and hammer panels, and their prefabs.</summary>
        private static void ChestsAndHammers(PanelController panels)
        {
            RegisterMenu();
            BottomButtons(panels.transform);
            panels.Panels.AddRange(new[]
            {
                Panel(IXTERELPanelNames.ChestsUI, Ui<VChestsUI>(c =>
                {
                    c.ChestItemBundleName = MenuBundle;
                    c.ChestItemPrefabName = "ChestSlot";
                    c.VerticalParent.transform.localPosition = new Vector3(0f, 400f, 0f);
                    ButtonAt(c.transform, "Close", new Vector2(400f, 800f), c.ButtonClose);
                })),
                Panel(IXTERELPanelNames.SpeedUpChestUI, Ui<VSpeedUpChest>(v =>
                {
                    v.TimeLeft = TimerAt(v.transform, "TimeLeft");
                    ButtonAt(v.transform, "OpenNow", new Vector2(200f, -400f), v.ButtonOpenNow);
                    ButtonAt(v.transform, "JustWait", new Vector2(-200f, -400f), v.ButtonJustWait);
                })),
                Panel(IXTERELPanelNames.ChestFound, ChestFound),
                Panel(IXTERELPanelNames.HammersUI, HammersUI),
                Panel(IXTERELPanelNames.ChooseHammer, go =>
                {
                    var choose = go.AddComponent<ChooseHammer>();
                    choose.HammerCard = s_HammerCard;
                    Scenes.Ui(choose).HammersGrid.gameObject.AddComponent<VerticalLayoutGroup>();
                    choose.HammersGrid.localPosition = new Vector3(0f, 600f, 0f);
                })
            });
        }

        private static GameObject s_HammerCard;

        /// <summary>The rows and cells of the chest and hammer screens in bundle "ui/menu", and each hammer's model.</summary>
        private static void RegisterMenu()
        {
            if (s_HammerCard != null) return;
            s_HammerCard = EngineLoop.Prefab("HammerCardUI", HammerCard);
            AssetBundleManager.RegisterAsset(MenuBundle, "HammerCardUI", s_HammerCard);
            AssetBundleManager.RegisterAsset(MenuBundle, "ChestSlot", EngineLoop.Prefab("ChestSlot", ChestSlot));
            AssetBundleManager.RegisterAsset(MenuBundle, "HammerWorld", EngineLoop.Prefab("HammerWorld", HammerWorld));
            AssetBundleManager.RegisterAsset(MenuBundle, "Hammer", EngineLoop.Prefab("Hammer", Hammer));
            foreach (var hammer in PFGameData.GetCatalog("Hammers").CatalogItems)
            {
                AssetBundleManager.RegisterAsset("hammers/" + hammer.ItemId, hammer.ItemId,
                    EngineLoop.Prefab(hammer.ItemId, go => go.AddComponent<MeshRenderer>()));
                var model = JsonUtility.FromJson<Hammer_Model>(hammer.CustomData);
                foreach (var skill in new[] { model.Active, model.P1, model.P2, model.P3, model.P4, model.P5 }.Where(s => !string.IsNullOrEmpty(s)))
                {
                    AssetBundleManager.RegisterAsset("ui/skill_icons", skill, Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), Vector2.zero));
                }
            }
        }

        /// <summary>The bar along the bottom of the map: hammers, chests and shop, each with its icon and badge.</summary>
        private static void BottomButtons(Transform canvas)
        {
            var bar = Scenes.Add<RectTransform>("BottomButtons", canvas);
            bar.anchoredPosition = new Vector2(0f, -860f);
            var buttons = bar.gameObject.AddComponent<VBottomButtons>();
            buttons.TimerObject = TimerAt(bar, "Timer");
            buttons.HammerConfig = BarButton(bar, "Hammers", -300f, buttons.ShowHammers);
            buttons.ChestConfig = BarButton(bar, "Chests", 0f, buttons.ShowChests);
            buttons.ShopConfig = BarButton(bar, "Shop", 300f, buttons.ShowShop);
        }

        private static BottomButtonsConfig BarButton(Transform bar, string name, float x, UnityAction onClick)
        {
            var button = ButtonAt(bar, name, new Vector2(x, 0f), onClick).transform;
            var icon = Scenes.Image("Icon", button);
            icon.raycastTarget = false;
            var bubble = Scenes.New("NotifBubble", button);
            bubble.AddComponent<RectTransform>().anchoredPosition = new Vector2(40f, 40f);
            return new BottomButtonsConfig
            {
                Icon = icon,
                NotifBubble = bubble,
                NotifLabel = Scenes.Add<TextMeshProUGUI>("NotifLabel", bubble.transform),
                MinIconSize = 1f,
                MaxIconSize = 1.3f,
                MinYPos = 0f,
                MaxYPos = 30f
            };
        }

        /// <summary>
        /// The hammers screen: the worlds' hammers, the selected hammer's model with its skills (a tap on it
        /// chooses another hammer), the random hammer button, the upgrade grid with its buttons and the awaken view.
        /// </summary>
        private static void HammersUI(GameObject go)
        {
            var worlds = Scenes.Ui(go.AddComponent<VCHammerWorlds>());
            worlds.WorldHammerBundle = MenuBundle;
            worlds.WorldHammerPrefab = "HammerWorld";
            worlds.WorldOrder = WorldIds;
            worlds.Parent.gameObject.AddComponent<VerticalLayoutGroup>();
            worlds.Parent.localPosition = new Vector3(0f, 300f, 0f);
            ButtonAt(go.transform, "Close", new Vector2(400f, 800f), worlds.ButtonClose);

            var mine = Scenes.Image("MyHammer", go.transform);
            mine.rectTransform.anchoredPosition = new Vector2(-300f, 650f);
            mine.gameObject.AddComponent<InstanciateMyHammer>();
            mine.gameObject.AddComponent<OpenAndClosePanel>().PanelToShoww = IXTERELPanelNames.ChooseHammer;
            var skills = Scenes.Add<MyHammerSkills>("MyHammerSkills", go.transform);
            skills.SkillIconsGrid = Scenes.Add<RectTransform>("SkillIcons", skills.transform);
            skills.SkillIconsGrid.localPosition = new Vector3(100f, 650f, 0f);
            skills.SkillIconsGrid.gameObject.AddComponent<HorizontalLayoutGroup>();
            for (var i = 0; i < 6; i++) Scenes.Image("Skill" + i, skills.SkillIconsGrid).rectTransform.sizeDelta = new Vector2(60f, 60f);

            var random = Scenes.Image("GetHammer", go.transform);
            random.rectTransform.anchoredPosition = new Vector2(-400f, 800f);
            random.gameObject.AddComponent<GetHammerFromCloudscript>().MethodName = "grantRandomHammer";

            var upgrade = Scenes.Add<RectTransform>("Upgrade", go.transform);
            upgrade.anchoredPosition = new Vector2(0f, -500f);
            var grid = Scenes.Add<RectTransform>("UpgradeGrid", upgrade);
            grid.gameObject.AddComponent<HorizontalLayoutGroup>();
            grid.localPosition = new Vector3(-100f, 0f, 0f);
            for (var i = 0; i < 2; i++) HammerCard(Scenes.New("Slot" + i, grid));
            grid.gameObject.AddComponent<HammerFoodGrid>();
            var upgradeImage = Scenes.Image("UpgradeButton", upgrade);
            upgradeImage.rectTransform.anchoredPosition = new Vector2(300f, 0f);
            var upgradeButton = upgradeImage.gameObject.AddComponent<UpgradeButton_UI>();
            upgradeButton.Button = upgradeImage;
            Scenes.Ui(upgradeButton).ButtonText.raycastTarget = false;
            upgradeButton.UpgradeColor = Color.green;
            upgradeButton.CancelColor = Color.red;
            var stat = Scenes.Image("UpgradeDamage", upgrade).gameObject.AddComponent<UpgradeStatButton>();
            stat.transform.localPosition = new Vector3(300f, -150f, 0f);
            stat.ItemKey = IXTERELItemKeys.MINES;
            stat.Name = "Damage";
            stat.Upgrades = new[] { 30, 60, 100 }.Select(price => new UpgradeData
            {
                Upgrade = new System.Collections.Generic.List<UpgradeStat> { new UpgradeStat { StatKey = IXTERELStatKeys.Damage, UpgradeValue = 0.5f } },
                PriceItemKey = IXTERELItemKeys.GOLD,
                PriceAmount = price
            }).ToList();

            var awaken = Scenes.Ui(Scenes.Add<AwakenViewController>("Awaken", go.transform));
            awaken.transform.localPosition = new Vector3(0f, -750f, 0f);
            awaken.Grid.gameObject.AddComponent<HorizontalLayoutGroup>();
            awaken.AwakenViewPrefab = EngineLoop.Prefab("AwakenMat", mat =>
            {
                mat.AddComponent<RectTransform>();
                mat.AddComponent<Image>();
                mat.AddComponent<AwakenMatView>().Trigger = mat.AddComponent<HelpTrigger>();
            });
        }

        /// <summary>A chest won after a level or found: store it, open it, or (slots full) open it for hard currency or discard it.</summary>
        internal static void ChestFound(GameObject go)
        {
            go.AddComponent<RectTransform>();
            var p = go.AddComponent<ChestFoundPopup>();
            p.TimerObject = TimerAt(go.transform, "Timer");
            // Each chest sits in its own group, which the popup shows or hides.
            p.OpeningChest = Scenes.Add<SkeletonGraphic>("OpeningChest", Scenes.New("OpeningGroup", go.transform).transform);
            p.NewChest = Scenes.Add<SkeletonGraphic>("NewChest", Scenes.New("NewGroup", go.transform).transform);
            p.GreenButton = ButtonAt(go.transform, "GreenButton", new Vector2(200f, -400f), p.GreenAction);
            p.RedButton = ButtonAt(go.transform, "RedButton", new Vector2(-200f, -400f), p.RedAction);
            p.GreenLabel = Scenes.Add<TextMeshProUGUI>("GreenLabel", p.GreenButton.transform);
            p.RedLabel = Scenes.Add<TextMeshProUGUI>("RedLabel", p.RedButton.transform);
            Scenes.Ui(p);
        }

        /// <summary>A row of the chests screen: one slot, its chest and the button its state shows.</summary>
        private static void ChestSlot(GameObject go)
        {
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 150f);
            var slot = go.AddComponent<ChestSlotUI>();
            slot.TimerObject = TimerAt(go.transform, "Timer");
            slot.ButtonOpen = ButtonAt(go.transform, "ButtonOpen", new Vector2(300f, 0f), slot.OpenChest);
            slot.ButtonTimer = ButtonAt(go.transform, "ButtonTimer", new Vector2(300f, 0f), slot.SpeedUpChest);
            slot.ButtonStart = ButtonAt(go.transform, "ButtonStart", new Vector2(300f, 0f), slot.StartOpeningChest);
            slot.ButtonNone = ButtonAt(go.transform, "ButtonNone", new Vector2(300f, 0f), null);
            slot.Price = Scenes.Add<TextMeshProUGUI>("Price", slot.ButtonTimer.transform);
            Scenes.Ui(slot).ChestIcon.rectTransform.anchoredPosition = new Vector2(-300f, 0f);
        }

        /// <summary>A world's row of the hammers screen: its hammers side by side, and the world set's bonus.</summary>
        private static void HammerWorld(GameObject go)
        {
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 250f);
            var world = Scenes.Ui(go.AddComponent<VHammerWorld>());
            world.HammerBundle = MenuBundle;
            world.HammerPrefab = "Hammer";
            world.Parent.gameObject.AddComponent<HorizontalLayoutGroup>();
            world.Parent.localPosition = new Vector3(-300f, 0f, 0f);
            foreach (var label in new TMP_Text[] { world.WorldTitle, world.BonusTitle, world.BonusDescription }) label.raycastTarget = false;
        }

        /// <summary>A hammer of a world's row: a tap selects it when the player owns it.</summary>
        private static void Hammer(GameObject go)
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            var hammer = Scenes.Ui(go.AddComponent<VHammer>());
            hammer.GrayscaleMaterial = new Material((Shader)null) { name = "Grayscale" };
            hammer.DesaturedMaterial = new Material((Shader)null) { name = "Desatured" };
            hammer.OutlineMaterial = new Material((Shader)null) { name = "Outline" };
            go.AddComponent<Button>().onClick.AddListener(hammer.ButtonSelectThisHammer);
        }

        /// <summary>A hammer's card: its stars, level, affinity background and rarity border; a tap calls back.</summary>
        private static void HammerCard(GameObject go)
        {
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(150f, 150f);
            go.AddComponent<Image>();
            var card = Scenes.Ui(go.AddComponent<HammerCardUI>());
            card.HammerStars = Enumerable.Range(0, 6).Select(i => Scenes.New("Star" + i, card.StarsGrid)).ToArray();
            card.HammerBackgrounds = Enumerable.Range(0, 4).Select(i => Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero)).ToArray();
            card.BorderHueShift = Enumerable.Range(0, 3).Select(i => new Material((Shader)null) { name = "Rarity" + i }).ToArray();
            card.Border.AddComponent<Image>();
            card.StarsBackground.AddComponent<Image>();
            foreach (var graphic in go.GetComponentsInChildren<Graphic>().Where(g => g.gameObject != go)) graphic.raycastTarget = false;
        }

        /// <summary>A countdown with its label.</summary>
        internal static Timer TimerAt(Transform parent, string name)
        {
            var timer = Scenes.Add<Timer>(name, parent);
            timer.Label = timer.gameObject.AddComponent<TextMeshProUGUI>();
            timer.Label.raycastTarget = false;
            return timer;
        }

        /// <summary>A button (an Image with a Button) at a place on its parent, calling the handler.</summary>
        internal static GameObject ButtonAt(Transform parent, string name, Vector2 at, UnityAction onClick)
        {
            var image = Scenes.Image(name, parent);
            image.rectTransform.anchoredPosition = at;
            var button = image.gameObject.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            return image.gameObject;
        }
    }
}
