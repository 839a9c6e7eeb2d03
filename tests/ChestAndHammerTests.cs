// Chests and hammers: chests found, kept in the four slots, opened on their timer or at once for
// hard currency (SPlayfab's chest calls and their cloud script functions), the map's treasure
// cells, and the player's hammers (granted, selected, shown with their skills, upgraded).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using Host;
using Midelio;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.Internal;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ChestAndHammerTests : GameTest
    {
        // ---- the chest panels, added to the map's panel controller as the map's canvas holds them ----

        private static void StartOnTheMap()
        {
            StartAsReturningPlayer();
            AddChestPanels();
        }

        private static void AddChestPanels()
        {
            // Put first, so they are the ones shown under their names.
            Object.FindObjectOfType<PanelController>().Panels.InsertRange(0, new[]
            {
                Entry(IXTERELPanelNames.SpeedUpChestUI, go =>
                {
                    var v = go.AddComponent<VSpeedUpChest>();
                    v.TimeLeft = Scenes.Add<Timer>("TimeLeft", go.transform);
                    Scenes.Ui(v);
                }),
                Entry(IXTERELPanelNames.ChestFound, go =>
                {
                    var p = go.AddComponent<ChestFoundPopup>();
                    p.TimerObject = Scenes.Add<Timer>("Timer", go.transform);
                    // Each chest sits in its own group, which the popup shows or hides.
                    p.OpeningChest = Scenes.Add<SkeletonGraphic>("OpeningChest", Scenes.New("OpeningGroup", go.transform).transform);
                    p.NewChest = Scenes.Add<SkeletonGraphic>("NewChest", Scenes.New("NewGroup", go.transform).transform);
                    Scenes.Ui(p);
                }),
                Entry(IXTERELPanelNames.MapRewardFound, go =>
                {
                    // Shown and hidden by its canvas, so it hears its own hide animation end.
                    go.AddComponent<Canvas>();
                    go.AddComponent<PanelAnimatorUnity>();
                    Scenes.Ui(go.AddComponent<VMapRewardFound>());
                })
            });
        }

        private static Midelio.Panel Entry(string name, Action<GameObject> build)
        {
            return new Midelio.Panel { PanelName = name, LoadingType = PanelLoadingType.Instantiate, Prefab = EngineLoop.Prefab(name, build) };
        }

        /// <summary>The chests panel; its four slots come from the pool as the game's slot prefab.</summary>
        private static VChestsUI ChestsPanel()
        {
            AssetBundleManager.RegisterAsset("ui/menu", "ChestSlot", EngineLoop.Prefab("ChestSlot", go =>
            {
                var slot = go.AddComponent<ChestSlotUI>();
                slot.TimerObject = Scenes.Add<Timer>("Timer", go.transform);
                foreach (var b in new[] { "ButtonOpen", "ButtonTimer", "ButtonStart", "ButtonNone" })
                    typeof(ChestSlotUI).GetField(b).SetValue(slot, Scenes.Image(b, go.transform).gameObject);
                Scenes.Ui(slot);
            }));
            VChestsUI chests = null;
            EngineLoop.Build(() =>
            {
                chests = Scenes.Add<VChestsUI>("ChestsUI");
                chests.ChestItemBundleName = "ui/menu";
                chests.ChestItemPrefabName = "ChestSlot";
                Scenes.Ui(chests);
            });
            Settle();
            return chests;
        }

        private static ChestSlotUI[] Slots(VChestsUI chests) => chests.VerticalParent.GetComponentsInChildren<ChestSlotUI>();

        /// <summary>Chests in the first slots, as the chest found popup stores them; the first one opening if asked.</summary>
        private static void GrantChests(bool firstOpening, params Enum_ChestTypes[] types)
        {
            for (var i = 0; i < types.Length; i++)
            {
                if (i == 0 && firstOpening) SPlayfab.GrantAndStartOpeningChest(types[i], i, item => PFPlayerData.AddItemToPlayerInventory(item), null);
                else SPlayfab.GrantChest(types[i], i, item => PFPlayerData.AddItemToPlayerInventory(item), null);
                Settle();
            }
        }

        /// <summary>A chest found after a level, shown as GameOver_UI shows it.</summary>
        private static ChestFoundPopup ChestFound(Enum_ChestTypes type, Action closed)
        {
            BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ChestFound, go => go.GetComponent<ChestFoundPopup>().ConfigChestPopup(type, closed, false));
            Settle();
            return Shown<ChestFoundPopup>();
        }

        private static T Shown<T>() where T : Component
        {
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        /// <summary>A tap away from the map, then time for what it starts (ChestOpen waits for taps).</summary>
        private static void Tap()
        {
            Input.SetMouse(new Vector3(-5000f, -5000f, 0f), 0, true);
            EngineLoop.Step();
            Input.SetMouse(new Vector3(-5000f, -5000f, 0f), 0, false);
            EngineLoop.Run(60);
        }

        private static void Yes()
        {
            Shown<SmartDialog>().Yes();
            EngineLoop.Run(30);
        }

        /// <summary>Runs until the opened chest's rewards show (the panel then waits for taps).</summary>
        private static ChestOpen Opened()
        {
            EngineLoop.RunUntil(() => Shown<ChestOpen>() != null, 300);
            EngineLoop.Run(30);
            return Shown<ChestOpen>();
        }

        // ---- the server's copy of the player --------------------------------------------------

        private static PlayerState Server => JsonConvert.DeserializeObject<ServerState>(
            File.ReadAllText(Path.Combine(PlayFabServer.DataFolder, "playfab_state.json"))).Players[PFPlayerData.GetPlayerId()];

        private static List<ItemInstance> ServerChests => Server.Inventory.Where(i => i.ItemClass == "shop_chest").ToList();

        private static List<ItemInstance> LocalChests => PFPlayerData.GetAllItemsOfClass("shop_chest");

        /// <summary>The chests as one side holds them: instance, type, slot and opening time.</summary>
        private static string[] Describe(IEnumerable<ItemInstance> chests)
        {
            return chests.Select(c => c.ItemInstanceId + " " + c.ItemId + " " + c.CustomData["Order"] + " " + c.CustomData.GetValueOrDefault("TimeOpened"))
                .OrderBy(c => c).ToArray();
        }

        /// <summary>What the game reports of a chest sped up and opened: the cost paid, the reward.</summary>
        private sealed class ChestEvents : IDisposable
        {
            public MCost Paid;
            public MRewardResult Reward;
            public ChestEvents() { GameEvents.OnChestSpeededUp += SpedUp; GameEvents.OnChestOpenReward += Rewarded; }
            private void SpedUp(Chest_Model chest, MCost cost, string origin, bool instant) => Paid = cost;
            private void Rewarded(Chest_Model chest, MRewardResult reward, string origin, bool instant) => Reward = reward;
            public void Dispose() { GameEvents.OnChestSpeededUp -= SpedUp; GameEvents.OnChestOpenReward -= Rewarded; }
        }

        private static ItemInstance InSlot(int order) => ServerChests.Single(c => c.CustomData["Order"] == order.ToString());

        // ---- chests ------------------------------------------------------------------------

        [Fact]
        public void AChestInASlotStartsOpeningOnConfirmAndOpensOnceItsTimeHasRun()
        {
            StartOnTheMap();
            GrantChests(false, Enum_ChestTypes.NORMAL, Enum_ChestTypes.NORMAL);
            var chests = ChestsPanel();
            Assert.True(Slots(chests)[1].ButtonStart.activeSelf);

            Slots(chests)[1].StartOpeningChest();
            Settle();
            Yes();
            Settle();
            Assert.False(InSlot(0).CustomData.ContainsKey("TimeOpened"));
            Assert.False(string.IsNullOrEmpty(InSlot(1).CustomData["TimeOpened"]));
            Assert.Equal(Describe(ServerChests), Describe(LocalChests));
            Assert.True(Slots(chests)[1].ButtonTimer.activeSelf);

            // Its five minutes have not run yet: the server keeps it.
            Slots(chests)[1].OpenChest();
            Settle();
            Assert.Equal(2, ServerChests.Count);
            var so = Server.Currencies["SO"];

            PlayFabServer.ClockOffset = TimeSpan.FromMinutes(5);
            Slots(chests)[1].OpenChest();
            var opened = Opened();
            Assert.Equal(new[] { "0" }, ServerChests.Select(c => c.CustomData["Order"]));
            Assert.Equal(Describe(ServerChests), Describe(LocalChests));
            Assert.Equal(Server.Currencies["SO"], PFPlayerData.GetCurrencyBalance("SO"));
            Tap();
            Assert.Equal((Server.Currencies["SO"] - so).ToString(), opened.TitleLabel.text);
        }

        /// <summary>After a level the game over panel's prize is opened: a chest may be won (here always, as ForceChestFound asks).</summary>
        private static ChestFoundPopup PrizeOpenedAfterALevel()
        {
            AddChestPanels();
            GameOver_UI gameOver = null;
            EngineLoop.Build(() =>
            {
                var go = Scenes.New("GameOverUI");
                go.AddComponent<PanelAnimator>();
                gameOver = Scenes.Ui(go.AddComponent<GameOver_UI>());
            });
            Settle();
            gameOver.PrizeOpened();
            Settle();
            return Shown<ChestFoundPopup>();
        }

        [Fact]
        public void AChestWonAfterALevelOpensInTheFirstFreeSlotOrIsStoredWhileAnotherOpens()
        {
            StartAsReturningPlayer();
            foreach (var tutorial in new[] { "MapFTUE", "Parts" }) Singleton<MidelioTutorial>.Instance.SkipTutorial(tutorial);
            PlayerPrefs.SetInt("ForceChestFound", 1);
            GrantChests(false, Enum_ChestTypes.RARE);

            var found = PrizeOpenedAfterALevel();
            Assert.Equal(Localization.Get("open"), found.GreenLabel.text);
            found.GreenAction();
            Settle();
            var won = InSlot(1);
            Assert.Equal(found.NewChest.Skeleton.Skin.Name, JsonUtility.FromJson<Chest_Model>(PFGameData.GetItemFromCatalog("Chests", won.ItemId).CustomData).Name);
            Assert.False(string.IsNullOrEmpty(won.CustomData["TimeOpened"]));
            Assert.True(JsonConvert.DeserializeObject<ChestPlayerInfo>(Server.Data["chest_info"].Value).TCR > 0);
            // The popup's callback goes on to the map, loaded anew.
            Assert.Null(Object.FindObjectOfType<GameOver_UI>());

            found = PrizeOpenedAfterALevel();
            Assert.Equal(Localization.Get("store"), found.GreenLabel.text);
            found.GreenAction();
            Settle();
            Assert.False(InSlot(2).CustomData.ContainsKey("TimeOpened"));
            Assert.Equal(Describe(ServerChests), Describe(LocalChests));
            Assert.Equal(2, PlayerPrefs.GetInt("NEW_CHEST"));
        }

        [Fact]
        public void TheOpeningChestCanBeSpedUpForItsTimeLeftAndAnotherForcedOpenOnlyWithEnoughHardCurrency()
        {
            StartOnTheMap();
            GrantChests(true, Enum_ChestTypes.RARE, Enum_ChestTypes.MYTHIC);
            var chests = ChestsPanel();
            using var events = new ChestEvents();

            // Starting the mythic chest while the rare one opens offers to open it now, for its whole 12 hours.
            Slots(chests)[1].StartOpeningChest();
            Settle();
            var speedUp = Shown<VSpeedUpChest>();
            Assert.Equal(Localization.Get("force_open"), speedUp.Title.text);
            Assert.Equal("134", speedUp.CostLbl.text);
            speedUp.ButtonOpenNow();
            Settle();
            Assert.Equal(Localization.Get("not_enough_ha"), Shown<SmartDialog>().Title.text);
            Assert.Equal(30, Server.Currencies["HA"]);
            Assert.Equal(2, ServerChests.Count);
            Assert.False(InSlot(1).CustomData.ContainsKey("TimeOpened"));
            Yes();

            // The rare chest has about an hour left: 20 HA.
            Slots(chests)[0].SpeedUpChest();
            EngineLoop.Run(90);
            speedUp = Shown<VSpeedUpChest>();
            Assert.Equal(Localization.Get("speed_up_title"), speedUp.Title.text);
            Assert.InRange(int.Parse(speedUp.CostLbl.text), 19, 20);
            speedUp.ButtonOpenNow();
            Assert.NotNull(Opened());

            Assert.Equal(speedUp.CostLbl.text, events.Paid.HA.ToString());
            Assert.Equal(30 - events.Paid.HA + events.Reward.HA, Server.Currencies["HA"]);
            Assert.Equal(new[] { "1" }, ServerChests.Select(c => c.CustomData["Order"]));
            Assert.Equal(Describe(ServerChests), Describe(LocalChests));
        }

        /// <summary>Taps through the opened chest's rewards until the panel closes.</summary>
        private static void TapThroughRewards()
        {
            for (var i = 0; i < 10 && Shown<ChestOpen>() != null; i++) Tap();
            Settle();
        }

        [Fact]
        public void AChestFoundWithAllSlotsTakenIsOpenedAtOnceForHardCurrency()
        {
            StartOnTheMap();
            GrantChests(true, Enum_ChestTypes.NORMAL, Enum_ChestTypes.RARE, Enum_ChestTypes.RARE, Enum_ChestTypes.RARE);
            using var events = new ChestEvents();
            var closed = 0;

            // One chest opening: it is opened at once for its time left, and the new chest takes its slot.
            ChestFound(Enum_ChestTypes.RARE, () => closed++).GreenAction();
            Settle();
            Assert.Equal(Localization.Get("are_you_sure"), Shown<SmartDialog>().Title.text);
            Yes();
            Assert.NotNull(Opened());
            Assert.InRange(events.Paid.HA, 1, 2);
            Assert.Equal("2", InSlot(0).ItemId);
            Assert.False(InSlot(0).CustomData.ContainsKey("TimeOpened"));
            Assert.Equal(Describe(ServerChests), Describe(LocalChests));
            Assert.Equal(30 - events.Paid.HA + events.Reward.HA, Server.Currencies["HA"]);
            TapThroughRewards();
            Assert.Equal(1, closed);

            // None opening: the found chest itself is opened at once, for its whole time (an hour: 19 HA).
            // As after each level, the game goes back to the map.
            Singleton<BFHelpers>.Instance.LoadLevel(MapScene.Name);
            Settle();
            AddChestPanels();
            var ha = Server.Currencies["HA"];
            var kept = Describe(ServerChests);
            ChestFound(Enum_ChestTypes.RARE, () => closed++).GreenAction();
            Settle();
            Yes();
            Assert.NotNull(Opened());
            Assert.Equal(19, events.Paid.HA);
            Assert.Equal(ha - 19 + events.Reward.HA, Server.Currencies["HA"]);
            Assert.Equal(Server.Currencies["HA"], PFPlayerData.GetCurrencyBalance("HA"));
            Assert.Equal(kept, Describe(ServerChests));
        }

        [Fact]
        public void SpeedingUpTheOpeningChestForANewOneIsRefusedWithoutEnoughHardCurrencyAndChangesNothing()
        {
            StartOnTheMap();
            GrantChests(true, Enum_ChestTypes.LEGENDARY, Enum_ChestTypes.NORMAL, Enum_ChestTypes.NORMAL, Enum_ChestTypes.NORMAL);
            var chests = Describe(ServerChests);

            // Eight hours left on the legendary chest: 93 HA, more than the player's 30.
            var found = ChestFound(Enum_ChestTypes.NORMAL, null);
            Assert.Equal(string.Format(Localization.Get("open_with_cost"), 93), found.GreenLabel.text);
            found.GreenAction();
            Settle();
            Yes();
            Settle();
            // The server refuses; the popup stays for the player to choose again.
            Assert.NotNull(Shown<ChestFoundPopup>());
            Assert.Equal(30, Server.Currencies["HA"]);
            Assert.Equal(30, PFPlayerData.GetCurrencyBalance("HA"));
            Assert.Equal(chests, Describe(ServerChests));
            Assert.Equal(chests, Describe(LocalChests));
        }

        [Fact]
        public void ATreasureCellBoughtOnTheMapOpensItsWorldsChest()
        {
            // The map's second cell of the farm holds a treasure, whose opening clip tells the cell when it ends.
            UnityEngine.SceneManagement.SceneManager.RegisterBuilder(MapScene.Name, () =>
            {
                MapScene.Build();
                var cell = GameObject.Find("World1").GetComponent<CWorldMap>().Levels[1];
                cell.HasChest = true;
                var treasure = Scenes.New("Treasure", cell.transform);
                treasure.AddComponent<Animator>();
                treasure.AddComponent<TreasureAnim>();
            });
            StartOnTheMap();
            MRewardResult reward = null;
            Action<int, string, MRewardResult> onFound = (world, chest, r) => reward = r;
            VMapRewardFound.OnMapRewardFound += onFound;
            var treasureCell = GameObject.Find("World1").GetComponent<CWorldMap>().Levels[1];

            treasureCell.OnClick();
            Settle();
            Yes();
            treasureCell.GetComponentInChildren<TreasureAnim>().TreasureAnimEnded();
            Settle();
            VMapRewardFound.OnMapRewardFound -= onFound;
            var found = Shown<VMapRewardFound>();
            Assert.Equal("Rare", found.NewChest.Skeleton.Skin.Name);
            Assert.Equal(LevelState.UNLOCKED, treasureCell.State);
            Assert.Equal(500 - 50 + reward.SO, Server.Currencies["SO"]);
            Assert.Equal(Server.Currencies["SO"], PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal(reward.P.Single().A, SPlayfab.GetPartAmount("wood"));
            Assert.Equal(Server.Data["parts"].Value, JsonConvert.SerializeObject(PFPlayerData.GetFromPlayerData<List<MPart>>("parts")));

            // Tapped, the popup gives way to the chest's rewards; once seen, the cell shows its level.
            found.OnClick();
            var opened = Opened();
            Tap();
            Assert.Equal(reward.SO.ToString(), opened.TitleLabel.text);
            TapThroughRewards();
            Assert.NotNull(treasureCell.GetComponentInChildren<VMapBubbleV2>());
        }

        // ---- hammers ------------------------------------------------------------------------

        /// <summary>A tap on a UI script that reacts to the click message (OnClick).</summary>
        private static void Click(Component target)
        {
            target.SendMessage("OnClick");
            Settle();
        }

        private static int ServerHammerUses => Server.Inventory.Where(i => i.ItemClass == "hammer").Sum(i => i.RemainingUses ?? 0);

        [Fact]
        public void AGrantedHammerCanBeSelectedAndIsShownWithItsSkillsAndLoadedOnTheNextStart()
        {
            foreach (var id in new[] { "1", "2" })
                AssetBundleManager.RegisterAsset("hammers/" + id, id, EngineLoop.Prefab(id, go => go.AddComponent<MeshRenderer>()));
            foreach (var skill in new[] { "freeze_1", "freeze_2", "heal_2" })
                AssetBundleManager.RegisterAsset("ui/skill_icons", skill, NewSprite());
            StartAsReturningPlayer();
            SPlayfab.GrantHammer("2", null, null);
            Settle();
            Assert.Contains(Server.Inventory, i => i.ItemId == "2" && i.ItemClass == "hammer");
            Restart();
            StartGame();

            InstanciateMyHammer shown = null;
            VHammer iceHammer = null;
            MyHammerSkills skills = null;
            EngineLoop.Build(() =>
            {
                shown = Scenes.Add<InstanciateMyHammer>("MyHammer");
                iceHammer = Scenes.Ui(Scenes.Image("IceHammer", null).gameObject.AddComponent<VHammer>());
                skills = Scenes.Add<MyHammerSkills>("MyHammerSkills");
                skills.SkillIconsGrid = Scenes.New("Grid", skills.transform).transform;
                for (var i = 0; i < 6; i++) Scenes.Image("Skill" + i, skills.SkillIconsGrid);
            });
            Settle();
            Assert.StartsWith("1", shown.GetComponentInChildren<MeshRenderer>().name);
            iceHammer.ConfigVHammer(SPlayfab.GetHammerModel("2"), 2);
            Assert.False(iceHammer.Glow.activeSelf);

            iceHammer.ButtonSelectThisHammer();
            Settle();
            Assert.Equal("2", Server.Inventory.Single(i => i.ItemInstanceId == Server.Data["selected_hammer"].Value).ItemId);
            Assert.True(iceHammer.Glow.activeSelf);
            Assert.StartsWith("2", shown.GetComponentsInChildren<MeshRenderer>().Single().name);

            // Two stars: the active skill and the first passive one.
            skills.ConfigMyHammerSkills(SPlayfab.GetCurrentHammer());
            var icons = skills.SkillIconsGrid.GetComponentsInChildren<Image>();
            Assert.Equal(new[] { "freeze_1", "freeze_2", null, null, null, null }, icons.Select(i => i.sprite?.name));
            Assert.Equal(2, skills.GetComponentsInChildren<HelpTrigger>().Length);

            Restart();
            StartGame();
            Assert.Equal("2", SPlayfab.GetCurrentHammer().ItemId);
        }

        [Fact]
        public void TheRandomHammerButtonGrantsOneMoreHammer()
        {
            StartAsReturningPlayer();
            var uses = ServerHammerUses;
            GetHammerFromCloudscript button = null;
            EngineLoop.Build(() => button = Scenes.Add<GetHammerFromCloudscript>("GetHammer"));
            Click(button);
            Assert.Equal(uses + 1, ServerHammerUses);
        }

        private static Sprite NewSprite() => Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero);

        private static HammerCardUI HammerCard(string name, Transform parent)
        {
            var card = Scenes.Ui(Scenes.Add<HammerCardUI>(name, parent));
            card.HammerStars = Enumerable.Range(0, 6).Select(i => Scenes.New("Star" + i, card.StarsGrid)).ToArray();
            card.HammerBackgrounds = Enumerable.Range(0, 4).Select(i => NewSprite()).ToArray();
            card.BorderHueShift = Enumerable.Range(0, 3).Select(i => new Material((Shader)null)).ToArray();
            card.Border.AddComponent<Image>();
            card.StarsBackground.AddComponent<Image>();
            return card;
        }

        [Fact]
        public void AHammerPutInTheUpgradeGridShowsOnItsCardUntilTappedOut()
        {
            StartAsReturningPlayer();
            HammerFoodGrid grid = null;
            HammerCardUI inList = null;
            EngineLoop.Build(() =>
            {
                inList = HammerCard("InList", null);
                grid = Scenes.Add<HammerFoodGrid>("UpgradeGrid");
                HammerCard("Slot0", grid.transform);
                HammerCard("Slot1", grid.transform);
            });
            Settle();
            var wooden = Hammer_Instance.GetInstance(PFPlayerData.GetAllItemsOfClass("hammer").Single());

            Assert.True(grid.AddHammer(inList, wooden));
            Assert.False(grid.AddHammer(inList, wooden));
            inList.SelectForUpgrade();
            var cards = grid.GetComponentsInChildren<HammerCardUI>();
            Assert.Same(wooden, cards[0].Model);
            Assert.Equal(1, cards[0].HammerStars.Count(star => star.activeSelf));
            Assert.Same(cards[0].HammerBackgrounds[1], cards[0].HammerBackground.sprite);
            Assert.True(cards[0].InfoWidget.activeSelf);
            Assert.True(cards[1].HammerEmptySlot.enabled);

            Click(cards[0]);
            Assert.Empty(grid.GetFood());
            Assert.True(cards[0].HammerEmptySlot.enabled);
            Assert.True(inList.InfoWidget.activeSelf);
        }

        [Fact]
        public void AStatUpgradeIsBoughtAfterConfirmingWhileItsPriceCanBePaid()
        {
            StartAsReturningPlayer();
            var inventory = Singleton<UserController>.Instance.Inventory;
            var damage = new BF_Stat { StatKey = IXTERELStatKeys.Damage, CurrentValue = 1f };
            inventory.UnlockItem(new BF_UserItem("Hammer", IXTERELItemKeys.SHIPYARD, "", IXTERELGroupItemKeys.Other, new List<BF_Stat> { damage }, 1));
            inventory.UnlockItem(new BF_UserItem("Gold", IXTERELItemKeys.GOLD, "", IXTERELGroupItemKeys.Other, new List<BF_Stat>(), 100));
            UpgradeStatButton button = null;
            EngineLoop.Build(() =>
            {
                button = Scenes.Add<UpgradeStatButton>("UpgradeDamage");
                button.ItemKey = IXTERELItemKeys.SHIPYARD;
                button.Name = "Damage";
                button.Upgrades = new[] { 30, 60, 100 }.Select(price => new UpgradeData
                {
                    Upgrade = new List<UpgradeStat> { new UpgradeStat { StatKey = IXTERELStatKeys.Damage, UpgradeValue = 0.5f } },
                    PriceItemKey = IXTERELItemKeys.GOLD,
                    PriceAmount = price
                }).ToList();
            });

            Click(button);
            Assert.Equal("Damage x 30 GOLD", Shown<SmartDialog>().Description.text);
            Yes();
            Click(button);
            Yes();
            Assert.Equal(10, inventory.GetItemAmount(IXTERELItemKeys.GOLD));

            // 100 for the third: too much, nothing is asked.
            Click(button);
            Assert.Null(Shown<SmartDialog>());

            Restart();
            StartGame();
            inventory = Singleton<UserController>.Instance.Inventory;
            var stat = inventory.GetItem(IXTERELItemKeys.SHIPYARD).GetStat(IXTERELStatKeys.Damage);
            Assert.Equal((2f, 2, 10), (stat.CurrentValue, stat.UpgradeLevel, inventory.GetItemAmount(IXTERELItemKeys.GOLD)));
        }
    }
}
