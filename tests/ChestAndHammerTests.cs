// Chests and hammers, through the map's bottom bar and the game over: chests kept in the four slots,
// started, sped up or opened on their timer (SPlayfab's chest calls and their cloud script
// functions); a chest won after a level (and the spinner its storing shows); the player's hammers
// (selected, shown with their skills, chosen again, granted, upgraded).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Midelio;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ChestAndHammerTests : GameTest
    {
        /// <summary>A tap on a button of the map's bottom bar.</summary>
        private static void Bar(string button) => Tap(GameObject.Find("BottomButtons").transform.Find(button));

        /// <summary>The chests screen's rows, top down, as the bar opens it.</summary>
        private static ChestSlotUI[] Rows()
        {
            if (Shown<VChestsUI>() == null) Bar("Chests");
            return Shown<VChestsUI>().VerticalParent.GetComponentsInChildren<ChestSlotUI>();
        }

        private static void Yes() => Tap(Shown<SmartDialog>().Grid.transform.GetChild(0));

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

        /// <summary>The player comes back to the game later: the server's clock has moved on.</summary>
        private static void ComeBackLater(TimeSpan later)
        {
            Restart();
            PlayFabServer.ClockOffset = later;
            StartGame();
        }

        /// <summary>Runs until an opened chest shows, then taps through its rewards; what each showed, in order.</summary>
        private static List<string> TapThroughRewards()
        {
            EngineLoop.RunUntil(() => Shown<ChestOpen>() != null, 300);
            var shown = new List<string>();
            for (var i = 0; i < 10 && Shown<ChestOpen>() != null; i++)
            {
                Tap(Shown<ChestOpen>().TitleLabel);
                if (Shown<ChestOpen>() != null && Shown<ChestOpen>().TitleLabel.text != "") shown.Add(Shown<ChestOpen>().TitleLabel.text);
            }
            Settle();
            return shown.Distinct().ToList();
        }

        // ---- the server's copy of the player --------------------------------------------------

        private static PlayerState Server => JsonConvert.DeserializeObject<ServerState>(
            File.ReadAllText(Path.Combine(PlayFabServer.DataFolder, "playfab_state.json"))).Players[PFPlayerData.GetPlayerId()];

        private static List<ItemInstance> ServerChests => Server.Inventory.Where(i => i.ItemClass == "shop_chest").ToList();

        /// <summary>The chests as one side holds them: instance, type, slot and opening time.</summary>
        private static string[] Describe(IEnumerable<ItemInstance> chests)
        {
            return chests.Select(c => c.ItemInstanceId + " " + c.ItemId + " " + c.CustomData["Order"] + " " + c.CustomData.GetValueOrDefault("TimeOpened"))
                .OrderBy(c => c).ToArray();
        }

        private static void SameChestsOnBothSides() => Assert.Equal(Describe(ServerChests), Describe(PFPlayerData.GetAllItemsOfClass("shop_chest")));

        private static ItemInstance InSlot(int order) => ServerChests.Single(c => c.CustomData["Order"] == order.ToString());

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

        // ---- chests ------------------------------------------------------------------------

        [Fact]
        public void AChestStartedFromItsRowStaysInItsRowAndOpensWithItsRewardsOnceItsTimeHasRun()
        {
            StartAsReturningPlayer();
            GrantChests(false, Enum_ChestTypes.NORMAL, Enum_ChestTypes.NORMAL);

            Tap(Rows()[0].ButtonStart.transform);
            Yes();
            Assert.False(string.IsNullOrEmpty(InSlot(0).CustomData["TimeOpened"]));
            Assert.False(InSlot(1).CustomData.ContainsKey("TimeOpened"));
            SameChestsOnBothSides();
            // Each row shows the chest of its slot.
            Assert.True(Rows()[0].ButtonTimer.activeSelf);
            Assert.True(Rows()[1].ButtonStart.activeSelf);

            // Five minutes later the chest is ready: its row offers to open it.
            ComeBackLater(TimeSpan.FromMinutes(5));
            var so = Server.Currencies["SO"];
            Assert.Equal("1", GameObject.Find("BottomButtons").GetComponent<VBottomButtons>().ChestConfig.NotifLabel.text);
            Tap(Rows()[0].ButtonOpen.transform);
            var rewards = TapThroughRewards();
            Assert.Equal(new[] { "1" }, ServerChests.Select(c => c.CustomData["Order"]));
            SameChestsOnBothSides();
            Assert.Equal(Server.Currencies["SO"], PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal((Server.Currencies["SO"] - so).ToString(), rewards.First());
            Assert.True(Rows()[0].ButtonNone.activeSelf);
            Assert.True(Rows()[1].ButtonStart.activeSelf);
        }

        [Fact]
        public void TheOpeningChestIsSpedUpForItsTimeLeftAndAnotherForcedOpenOnlyWithEnoughHardCurrency()
        {
            StartAsReturningPlayer();
            GrantChests(true, Enum_ChestTypes.RARE, Enum_ChestTypes.MYTHIC);
            using var events = new ChestEvents();

            // Starting the mythic chest while the rare one opens offers to open it now, for its whole 12 hours.
            Tap(Rows()[1].ButtonStart.transform);
            var speedUp = Shown<VSpeedUpChest>();
            Assert.Equal(Localization.Get("force_open"), speedUp.Title.text);
            Assert.Equal("134", speedUp.CostLbl.text);
            Tap(speedUp.transform.Find("OpenNow"));
            Assert.Equal(Localization.Get("not_enough_ha"), Shown<SmartDialog>().Title.text);
            Yes();
            Assert.Equal(30, Server.Currencies["HA"]);
            Assert.False(InSlot(1).CustomData.ContainsKey("TimeOpened"));

            // The rare chest has about an hour left: 20 HA.
            Tap(Rows()[0].ButtonTimer.transform);
            speedUp = Shown<VSpeedUpChest>();
            Assert.Equal(Localization.Get("speed_up_title"), speedUp.Title.text);
            Assert.InRange(int.Parse(speedUp.CostLbl.text), 19, 20);
            Tap(speedUp.transform.Find("OpenNow"));
            TapThroughRewards();

            Assert.Equal(speedUp.CostLbl.text, events.Paid.HA.ToString());
            Assert.Equal(30 - events.Paid.HA + events.Reward.HA, Server.Currencies["HA"]);
            Assert.Equal(new[] { "1" }, ServerChests.Select(c => c.CustomData["Order"]));
            SameChestsOnBothSides();
        }

        /// <summary>
        /// A level of the beach won by smashing each soldier standing out of its hole (two taps), then the chest
        /// offered (the level up's first, if any) and the game over's first chest tapped and their rewards seen.
        /// </summary>
        private static ChestFoundPopup ChestWonAfterALevel()
        {
            foreach (var tutorial in new[] { "MapFTUE", "Parts" }) Singleton<MidelioTutorial>.Instance.SkipTutorial(tutorial);
            PlayerPrefs.SetInt("ForceChestFound", 1);
            SPlayfab.PlayLevel(Singleton<CLevels>.Instance.GetLevelForWorld(2, LevelDifficulty.FTUE, GameMode.TIME));
            EngineLoop.RunUntil(() => Object.FindObjectOfType<GameController>() != null, 600);
            for (var frame = 0; frame < 60 * 60 && Shown<GameOver_UI>() == null && Shown<LevelUpPanel>() == null; frame++)
            {
                var soldier = Object.FindObjectOfType<GameController>()._enemiesOnScreen.FirstOrDefault(e => e.Config.Type == EnemyType.BAD && e.State == Enemy.EnemyState.STAYING);
                if (soldier == null) EngineLoop.Step();
                else for (var i = 0; i < 2; i++) Touch(soldier);
            }
            Settle();
            if (Shown<LevelUpPanel>() != null)
            {
                Tap(Shown<LevelUpPanel>().ChestsImages[0]);
                TapThroughRewards();
            }
            Tap(Shown<GameOver_UI>().ChestsImages[0]);
            TapThroughRewards();
            return Shown<ChestFoundPopup>();
        }

        [Fact]
        public void AChestWonAfterALevelIsStoredInTheFirstFreeSlotWhileAnotherOpens()
        {
            StartAsReturningPlayer();
            GrantChests(true, Enum_ChestTypes.RARE);

            var found = ChestWonAfterALevel();
            Assert.Equal(Localization.Get("store"), found.GreenLabel.text);
            Tap(found.GreenButton.transform);
            EngineLoop.RunUntil(() => SceneName == MapScene.Name, 600);
            Settle();
            var won = InSlot(1);
            Assert.False(won.CustomData.ContainsKey("TimeOpened"));
            SameChestsOnBothSides();
            Assert.Equal("1", GameObject.Find("BottomButtons").GetComponent<VBottomButtons>().ChestConfig.NotifLabel.text);
            Assert.True(Rows()[1].ButtonStart.activeSelf);
        }

        [Fact]
        public void TheSpinnerShownAgainPulsesItsTextOnceForEachEventOfItsAnimation()
        {
            StartAsReturningPlayer();
            GrantChests(true, Enum_ChestTypes.RARE);
            // Storing the chest shows the spinner twice, the second time while shown: it finds its animation.
            Tap(ChestWonAfterALevel().GreenButton.transform);
            EngineLoop.RunUntil(() => SceneName == MapScene.Name, 600);
            Settle();
            // The random hammer's call to the server shows it once more.
            Bar("Hammers");
            Tap(Shown<GetHammerFromCloudscript>());

            var state = Object.FindObjectOfType<CSpinner>().Spinner.GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true).state;
            var pulses = (Delegate)typeof(Spine.AnimationState).GetField("Event", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(state);
            Assert.Single(pulses.GetInvocationList());
        }

        [Fact]
        public void AChestWonWithAllSlotsTakenOpensTheOpeningOneForItsTimeLeftOrIsRefusedWithoutEnoughHardCurrency()
        {
            StartAsReturningPlayer();
            GrantChests(true, Enum_ChestTypes.LEGENDARY, Enum_ChestTypes.NORMAL, Enum_ChestTypes.NORMAL, Enum_ChestTypes.NORMAL);
            var chests = Describe(ServerChests);

            // Eight hours left on the legendary chest, less the level's time: 92 or 93 HA, more than the player's 30.
            var found = ChestWonAfterALevel();
            var ha = Server.Currencies["HA"];
            Assert.InRange(int.Parse(new string(found.GreenLabel.text.Where(char.IsDigit).ToArray())), 92, 93);
            Tap(found.GreenButton.transform);
            Assert.Equal(Localization.Get("not_enough_ha"), Shown<SmartDialog>().Title.text);
            Assert.Equal(ha, Server.Currencies["HA"]);
            Assert.Equal(chests, Describe(ServerChests));

            // Seven hours and a half later, it has few minutes left: opened for them, the won chest takes its slot.
            Restart();
            PlayFabServer.ClockOffset = TimeSpan.FromMinutes(475);
            StartGame();
            using var events = new ChestEvents();
            found = ChestWonAfterALevel();
            ha = Server.Currencies["HA"];
            Tap(found.GreenButton.transform);
            Assert.Equal(Localization.Get("are_you_sure"), Shown<SmartDialog>().Title.text);
            Yes();
            TapThroughRewards();
            Assert.InRange(events.Paid.HA, 1, 2);
            Assert.Equal(ha - events.Paid.HA + events.Reward.HA, Server.Currencies["HA"]);
            Assert.False(InSlot(0).CustomData.ContainsKey("TimeOpened"));
            Assert.Equal(4, ServerChests.Count);
            SameChestsOnBothSides();
        }

        [Fact]
        public void AChestBoughtInTheShopIsReportedWithItsCostAndRewards()
        {
            StartAsReturningPlayer();
            var normal = JsonUtility.FromJson<Chest_Model>(PFGameData.GetItemFromCatalog("Chests", "1").CustomData);
            MCost paid = null;
            MRewardResult bought = null, opened = null;
            Action<Chest_Model, MCost, MRewardResult> heard = (chest, cost, reward) => (paid, bought) = (cost, reward);
            GameEvents.OnChestBought += heard;
            SPlayfab.BuyChest(normal, normal.Price, "shop", reward => opened = reward, null);
            Settle();
            GameEvents.OnChestBought -= heard;
            Assert.Equal(10, paid.HA);
            Assert.Same(opened, bought);
            Assert.Equal(30 - 10 + bought.HA, Server.Currencies["HA"]);
        }

        // ---- hammers ------------------------------------------------------------------------

        private static VHammer HammerCell(string id) => Shown<VCHammerWorlds>().GetComponentsInChildren<VHammer>().Single(h => h.Name.text == Localization.Get("hammer_" + id));

        private static string ShownModel => Shown<InstanciateMyHammer>().GetComponentsInChildren<MeshRenderer>().Single().name;

        [Fact]
        public void AHammerWonFromAChestIsSelectedOnTheHammersScreenShownWithItsSkillsAndTheStarterOneChosenAgain()
        {
            StartAsReturningPlayer();
            GrantChests(true, Enum_ChestTypes.MYTHIC);
            ComeBackLater(TimeSpan.FromHours(12));
            Tap(Rows()[0].ButtonOpen.transform);
            TapThroughRewards();
            Assert.Contains(Server.Inventory, i => i.ItemId == "3" && i.ItemClass == "hammer");

            Bar("Hammers");
            Assert.StartsWith("1", ShownModel);
            var leaf = HammerCell("3");
            Assert.False(leaf.Glow.activeSelf);
            Tap(leaf);
            Assert.Equal("3", Server.Inventory.Single(i => i.ItemInstanceId == Server.Data["selected_hammer"].Value).ItemId);
            Assert.True(leaf.Glow.activeSelf);
            Assert.StartsWith("3", ShownModel);
            // Two stars: the active skill and the first passive one.
            var icons = Shown<MyHammerSkills>().SkillIconsGrid.GetComponentsInChildren<Image>();
            Assert.Equal(new[] { "heal_1", "heal_2", null, null, null, null }, icons.Select(i => i.sprite?.name));

            // The starter hammer is in no world's set: a tap on the shown hammer lists all the player's hammers.
            Tap(Shown<InstanciateMyHammer>());
            var cards = Shown<ChooseHammer>().HammersGrid.GetComponentsInChildren<HammerCardUI>();
            Tap(cards.Single(c => c.Model.ItemId == "1"));
            Settle();
            Assert.Null(Shown<ChooseHammer>());
            Assert.Equal("1", Server.Inventory.Single(i => i.ItemInstanceId == Server.Data["selected_hammer"].Value).ItemId);
            Assert.False(HammerCell("3").Glow.activeSelf);

            Restart();
            StartGame();
            Assert.Equal("1", SPlayfab.GetCurrentHammer().ItemId);
        }

        [Fact]
        public void TheRandomHammerButtonGrantsOneMoreHammer()
        {
            StartAsReturningPlayer();
            var uses = Server.Inventory.Where(i => i.ItemClass == "hammer").Sum(i => i.RemainingUses ?? 0);
            Bar("Hammers");
            Tap(Shown<GetHammerFromCloudscript>());
            Assert.Equal(uses + 1, Server.Inventory.Where(i => i.ItemClass == "hammer").Sum(i => i.RemainingUses ?? 0));
        }

        [Fact]
        public void AHammerPutInTheUpgradeGridShowsOnItsCardUntilTappedOut()
        {
            StartAsReturningPlayer();
            Bar("Hammers");
            var grid = Shown<HammerFoodGrid>();
            var wooden = Hammer_Instance.GetInstance(PFPlayerData.GetAllItemsOfClass("hammer").Single());
            // Nothing in the game lists hammers to feed or puts one in the grid yet (see the closing note):
            // a card of the menu's bundle stands for the list's, and the grid's own rules are tried.
            var inList = Object.Instantiate(SAssetBundles.LoadPrefab(MapScene.MenuBundle, "HammerCardUI")).GetComponent<HammerCardUI>();
            Assert.True(grid.AddHammer(inList, wooden));
            Assert.False(grid.AddHammer(inList, wooden));
            inList.SelectForUpgrade();
            var cards = grid.GetComponentsInChildren<HammerCardUI>();
            Assert.Same(wooden, cards[0].Model);
            Assert.Equal(1, cards[0].HammerStars.Count(star => star.activeSelf));
            Assert.Same(cards[0].HammerBackgrounds[1], cards[0].HammerBackground.sprite);
            Assert.True(cards[1].HammerEmptySlot.enabled);

            Tap(cards[0]);
            Assert.Empty(grid.GetFood());
            Assert.True(cards[0].HammerEmptySlot.enabled);
            Assert.True(inList.InfoWidget.activeSelf);
        }

        [Fact]
        public void TheHammersScreensStatUpgradeAsksItsPriceThenRaisesTheMinesDamageAndTakesTheGoldWhileThereIsEnough()
        {
            StartAsReturningPlayer();
            var inventory = Singleton<UserController>.Instance.Inventory;
            // The player buys the mine in the item store for 50 of their 100 gold.
            Tap(Object.FindObjectsOfType<Button>().Single(b => b.name == "ItemStoreButton" && b.gameObject.activeInHierarchy));
            var store = Shown<BFStoreItemBinder>().transform.parent;
            Tap(store.Find("MINES/BuySoft"));
            Yes();
            Tap(store.Find("CloseButton"));
            Assert.Equal(50, inventory.GetItemAmount(IXTERELItemKeys.GOLD));

            Bar("Hammers");
            var button = Shown<VCHammerWorlds>().GetComponentInChildren<UpgradeStatButton>();
            var damage = inventory.GetItem(IXTERELItemKeys.MINES).GetStat(IXTERELStatKeys.Damage);
            Tap(button);
            Assert.Equal("Damage x 30 GOLD", Shown<SmartDialog>().Description.text);
            Assert.Equal((1f, 50), (damage.CurrentValue, inventory.GetItemAmount(IXTERELItemKeys.GOLD)));
            Yes();
            Assert.Equal((1.5f, 20), (damage.CurrentValue, inventory.GetItemAmount(IXTERELItemKeys.GOLD)));

            // 60 for the second: too much, nothing is asked and nothing changes.
            Tap(button);
            Assert.Null(Shown<SmartDialog>());
            Assert.Equal((1.5f, 20), (damage.CurrentValue, inventory.GetItemAmount(IXTERELItemKeys.GOLD)));

            Restart();
            StartGame();
            inventory = Singleton<UserController>.Instance.Inventory;
            var stat = inventory.GetItem(IXTERELItemKeys.MINES).GetStat(IXTERELStatKeys.Damage);
            Assert.Equal((1.5f, 1, 20), (stat.CurrentValue, stat.UpgradeLevel, inventory.GetItemAmount(IXTERELItemKeys.GOLD)));
        }
    }
}
