// The shop, offers, in-app purchases and energy: the map's bottom bar opens the shop, chests are
// bought with HA, store purchases go through the app store and receipt validation, offers and
// energy recharges go through the title's cloud script.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Midelio;
using Newtonsoft.Json.Linq;
using SA.CrossPlatform.InApp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ShopTests : GameTest
    {
        // ---- the map's UI as its scene holds it: a panel layer and the bottom bar ----------------

        private VBottomButtons _bar;

        private void MapUi()
        {
            var pool = ObjectPool.Instance;
            pool.ObjectPrefabs.Add(EngineLoop.Prefab("ShopItem", go => Scenes.Ui(go.AddComponent<VShopItem>())));
            pool.ObjectPrefabs.Add(EngineLoop.Prefab("ShopItemChest", go => Scenes.Ui(go.AddComponent<VChestShopItem>())));
            // The map's panel layer (the host's, else one as the scene holds it) with the shop's panels.
            var panels = Object.FindObjectOfType<PanelController>();
            EngineLoop.Build(() =>
            {
                if (panels == null)
                {
                    panels = Scenes.New("MapCanvas").AddComponent<PanelController>();
                    panels.gameObject.AddComponent<RectTransform>();
                }
                Panel<SmartDialog>(panels, IXTERELPanelNames.AreYouSure, dialog =>
                {
                    Scenes.New("YesButton", dialog.Grid.transform);
                    Scenes.New("NoButton", dialog.Grid.transform);
                });
                Panel<ChestOpen>(panels, IXTERELPanelNames.ChestOpenUI);
                Panel<VShop>(panels, IXTERELPanelNames.ShopUI, shop =>
                {
                    shop.ShopBundle = "ui/menu";
                    shop.ShopItemPrefab = "ShopItem";
                    shop.ShopItemChestPrefab = "ShopItemChest";
                    shop.OfferBanner = Scenes.Ui(Scenes.Add<VOfferShopBanner>("OfferBanner", shop.transform));
                    shop.OfferBanner.OfferTimer = Scenes.Ui(Scenes.Add<Timer>("OfferTimer", shop.OfferBanner.transform));
                });
                Panel<EnergyPopUp>(panels, IXTERELPanelNames.RechargeEnergy);
                Panel<Image>(panels, IXTERELPanelNames.FullEnergy);
                _bar = Object.FindObjectOfType<VBottomButtons>();
                if (_bar != null) return;
                _bar = Scenes.Add<VBottomButtons>("BottomButtons", panels.transform);
                _bar.HammerConfig = Button("Hammers", _bar.transform);
                _bar.ChestConfig = Button("Chests", _bar.transform);
                _bar.ShopConfig = Button("Shop", _bar.transform);
                _bar.TimerObject = Scenes.Ui(Scenes.Add<Timer>("ChestTimer", _bar.transform));
            });
            Settle();
        }

        /// <summary>Adds the panel, a prefab with its script, unless the controller has one with that script.</summary>
        private static void Panel<T>(PanelController panels, string name, Action<T> setup = null) where T : Component
        {
            var had = panels.Panels.FirstOrDefault(p => p.PanelName == name);
            if (had?.Prefab != null && had.Prefab.GetComponent<T>() != null) return;
            panels.Panels.Remove(had);
            var prefab = EngineLoop.Prefab(name, go =>
            {
                go.AddComponent<RectTransform>();
                var script = Scenes.Ui(go.AddComponent<T>());
                setup?.Invoke(script);
            });
            panels.Panels.Add(new Panel { PanelName = name, LoadingType = PanelLoadingType.Instantiate, Prefab = prefab });
        }

        private static BottomButtonsConfig Button(string name, Transform parent)
        {
            var icon = Scenes.Image(name, parent);
            return new BottomButtonsConfig
            {
                Icon = icon,
                NotifBubble = Scenes.New("Bubble", icon.transform),
                NotifLabel = Scenes.Add<TextMeshProUGUI>("Label", icon.transform),
                MinIconSize = 1f,
                MaxIconSize = 1.2f
            };
        }

        private static T Shown<T>() where T : Component
        {
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        /// <summary>A tap anywhere, then time for what it starts (ChestOpen waits for taps).</summary>
        private static void Tap()
        {
            Input.SetMouse(Vector3.zero, 0, true);
            EngineLoop.Step();
            Input.SetMouse(Vector3.zero, 0, false);
            EngineLoop.Run(60);
        }

        private static bool SpinnerShown => Object.FindObjectOfType<CSpinner>().Spinner.activeSelf;

        // ---- the server's copy of the player -----------------------------------------------------

        private JObject ServerPlayer()
        {
            var state = JObject.Parse(File.ReadAllText(Path.Combine(Root, "playfab", "playfab_state.json")));
            return (JObject)((JObject)state["Players"]).Properties().Single().Value;
        }

        private int ServerCurrency(string code) => (int)ServerPlayer()["Currencies"][code];

        private JToken ServerData(string key) => JToken.Parse((string)ServerPlayer()["Data"][key]["Value"]);

        // ---- tests -------------------------------------------------------------------------------

        [Fact]
        public void ShopOpensFromTheBottomBarWithTheCatalogItemsAndTheOfferBanner()
        {
            StartAsReturningPlayer();
            MapUi();

            // The bar's shop notification makes the first valid offer the player's current one.
            Assert.True(_bar.ShopConfig.NotifBubble.activeSelf);
            Assert.Equal("starter:1", COfferManager.GetCurrentOffer().Id);
            Assert.Equal("starter:1", (string)ServerData("current_offer")["Id"]);

            _bar.ShowShop();
            Settle();

            var items = Shown<VShop>().ContentParent.GetComponentsInChildren<VShopItem>();
            Assert.Equal(new[] { "$ 1.99", "$ 9.99", "10", "30", "60", "120", "200" }, items.Select(i => i.ButtonCost.text));
            Assert.Equal("100", items[0].Reward1.text);
            Assert.IsType<VChestShopItem>(items[2]);
            Assert.Equal("20-50", items[2].Reward1.text);

            // The banner shows the offer's price and starts its 48 h timer, kept in a counter.
            var banner = Shown<VOfferShopBanner>();
            Assert.Equal("$ 4.99", banner.Price.text);
            Assert.Matches("^(48:00|47:59):", banner.OfferTimer.Label.text);
            Assert.False(string.IsNullOrEmpty(PFPlayerData.GetCounter("starter_timer")));
            Assert.Equal(PFPlayerData.GetCounter("starter_timer"), (string)ServerData("counters")["starter_timer"]);
        }

        [Fact]
        public void ChestIsBoughtWithHaAfterConfirmingAndOpensAtOnce()
        {
            StartAsReturningPlayer();
            MapUi();
            _bar.ShowShop();
            Settle();
            var chests = Shown<VShop>().ContentParent.GetComponentsInChildren<VChestShopItem>();

            // 30 HA can't pay the Epic chest (60 HA): no dialog opens.
            chests[2].ButtonBuy();
            Settle();
            Assert.Null(Shown<SmartDialog>());

            chests[0].ButtonBuy();
            Settle();
            Shown<SmartDialog>().Yes();
            EngineLoop.RunUntil(() => Shown<ChestOpen>() != null, 300);

            // The Normal chest (10 HA) is paid and opened on the server: 0-1 HA and 20-50 SO.
            var ha = ServerCurrency("HA");
            var so = ServerCurrency("SO");
            Assert.InRange(ha, 20, 21);
            Assert.InRange(so, 520, 550);
            Assert.Equal(ha, PFPlayerData.GetCurrencyBalance("HA"));
            Assert.Equal(so, PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal(5, ServerData("parts").Sum(p => (int)p["A"]));
            Tap();
            Assert.Equal((so - 500).ToString(), Shown<ChestOpen>().TitleLabel.text);
        }

        [Fact]
        public void StorePurchaseGrantsNothingUnpaidAndGrantsThePackAndTheOfferOncePaid()
        {
            StartAsReturningPlayer();
            MapUi();
            _bar.ShowShop();
            Settle();
            var store = UM_InAppService.Client;
            var pack = Shown<VShop>().ContentParent.GetComponentInChildren<VShopItem>();

            // The store answers unpaid: the game hides its spinner and finishes the failed transaction.
            pack.ButtonBuy();
            Assert.True(SpinnerShown);
            Settle();
            var failed = store.Transactions.Last();
            Assert.Equal(("ha_pack_small", UM_TransactionState.Failed, true), (failed.ProductId, failed.State, failed.Finished));
            Assert.False(SpinnerShown);
            Assert.Equal(30, ServerCurrency("HA"));

            // Paid (tests only): PlayFab validates the store's receipt and gives the pack; the current
            // offer is completed through completeOfferPurchase, both recording the spend.
            UM_InAppService.RegisterProduct("ha_pack_small", "$1.99");
            UM_InAppService.RegisterProduct("offer_starter", "$4.99");
            UM_InAppService.TestPaidForTests = true;
            try
            {
                pack.ButtonBuy();
                Settle();
                Assert.Equal((130, 130), (ServerCurrency("HA"), PFPlayerData.GetCurrencyBalance("HA")));
                Tap();

                Shown<VOfferShopBanner>().Buy();
                Settle();
            }
            finally
            {
                UM_InAppService.TestPaidForTests = false;
            }
            var bought = store.Transactions.Last();
            Assert.Equal(("offer_starter", UM_TransactionState.Purchased, true), (bought.ProductId, bought.State, bought.Finished));
            Assert.False(SpinnerShown);
            Assert.NotNull(Shown<ChestOpen>());
            Assert.Equal((180, 1000), (ServerCurrency("HA"), ServerCurrency("SO")));
            Assert.Equal((180, 1000), (PFPlayerData.GetCurrencyBalance("HA"), PFPlayerData.GetCurrencyBalance("SO")));
            Assert.Equal(10, ServerData("parts").Sum(p => (int)p["A"]));
            Assert.NotEmpty(PFPlayerData.GetFromInventoryByItemId("2"));
            Assert.Equal("true", (string)ServerData("counters")["spender"]);
            Assert.Equal("1.99,4.99", PFPlayerData.GetCounter("last_three_iaps_array"));
        }

        /// <summary>A returning player who started an event level (its start spends its energy on the server), back at the map.</summary>
        private void SpendEnergyOnALevel(Action beforeComingBack = null)
        {
            StartAsReturningPlayer();
            var level = Singleton<EventsController>.Instance.GetEvents().First(e => e.EnergyCost == 1);
            Singleton<CPlayerProgress>.Instance.LevelStarted(level);
            Settle();
            Restart();
            beforeComingBack?.Invoke();
            StartGame();
        }

        [Fact]
        public void EnergySpentOnALevelIsRefilledForHa()
        {
            SpendEnergyOnALevel();
            Assert.Equal(9, ServerCurrency("EN"));
            Assert.Equal(9, PFPlayerData.GetCurrencyBalance("EN"));
            MapUi();
            ShowRechargeEnergyPanel button = null;
            EngineLoop.Build(() => button = Scenes.Add<ShowRechargeEnergyPanel>("EnergyButton"));

            button.ShowPanel();
            Settle();
            var popup = Shown<EnergyPopUp>();
            Assert.Equal("10", popup.LabelCost.text);
            popup.TryRechargeEnergy();
            Settle();
            Shown<SmartDialog>().Yes();
            Settle();

            Assert.Equal((20, 10), (ServerCurrency("HA"), ServerCurrency("EN")));
            Assert.Equal((20, 10), (PFPlayerData.GetCurrencyBalance("HA"), PFPlayerData.GetCurrencyBalance("EN")));
            Assert.False(SpinnerShown);

            // Full again, the energy button opens the full-energy panel instead.
            button.ShowPanel();
            Settle();
            Assert.Null(Shown<EnergyPopUp>());
            Assert.Contains(Object.FindObjectsOfType<Image>(), i => i.name.StartsWith(IXTERELPanelNames.FullEnergy) && i.gameObject.activeInHierarchy);
        }

        [Fact]
        public void SpentEnergyRechargesOnItsOwnOnceItsTimeHasPassed()
        {
            // The recharge watcher is kept across scenes with the game's managers.
            SpendEnergyOnALevel(() => EngineLoop.Build(() =>
            {
                var recharge = Scenes.Add<PFEnergyRecharge>("EnergyRecharge");
                recharge.CurrencyKey = "EN";
                recharge.MaxEnergyLocalNotificationId = "energy_full";
                Object.DontDestroyOnLoad(recharge.gameObject);
            }));
            Assert.Equal(9, PFPlayerData.GetCurrencyBalance("EN"));

            // The next unit comes in 300 s: the player is told when energy is full, and the game
            // reloads the balance then.
            var due = DateTime.Parse(PlayerPrefs.GetString("energy_full_time"));
            Assert.InRange((due - SPlayfab.GetServerUtcTime()).TotalSeconds, 295, 301);
            PlayFab.Internal.PlayFabServer.ClockOffset = TimeSpan.FromSeconds(301);
            Time.timeScale = 60f;
            EngineLoop.RunUntil(() => PFPlayerData.GetCurrencyBalance("EN") == 10, 302);
            Assert.Equal(10, PFPlayerData.GetCurrencyBalance("EN"));
        }

        [Fact]
        public void StarterOfferIsShownOnceAnIntervalAndEndsFortyEightHoursAfterItsFirstShow()
        {
            StartAsReturningPlayer();
            MapUi();
            // The map's offer popup records when it showed the map's offer.
            EngineLoop.Build(() => Scenes.Add<COfferPopup>("OfferPopup").AreaId = "map");
            _bar.ShowShop();
            Settle();
            var shown = DateTime.Parse((string)ServerData("counters")["popup_starter:1"]);
            Assert.InRange((DateTime.UtcNow - shown).TotalMinutes, 0, 1);
            Assert.False(COfferManager.ShowOfferPopup(COfferManager.GetCurrentOffer(), "test", true));

            Restart();
            PlayFab.Internal.PlayFabServer.ClockOffset = TimeSpan.FromHours(49);
            StartGame();
            MapUi();
            // The veteran offer needs level 3: no offer is left.
            Assert.Null(COfferManager.GetFirstOffer());
            Assert.False(_bar.ShopConfig.NotifBubble.activeSelf);
            _bar.ShowShop();
            Settle();
            Assert.False(Shown<VShop>().OfferBanner.gameObject.activeSelf);
        }

        /// <summary>The server's choice of offer for the player's segment and its reward grant (no caller in the game uses them yet).</summary>
        [Fact]
        public void OfferForThePlayerAndRewardsGivenComeFromTheServer()
        {
            StartAsReturningPlayer();
            var offer = -1;
            PFBaseResponse given = null;
            string error = null;
            SPlayfab.GetOfferId(i => offer = i);
            SPlayfab.GiveReward(new MRewardRequest { HA = 5, SO = 50, P = "woodx3" }, r => given = r, e => error = e);
            Settle();
            Assert.Equal("starter:1", COfferManager.GetOffers()[offer].Id);
            var reward = Newtonsoft.Json.JsonConvert.DeserializeObject<MRewardResult>(given.Data);
            Assert.Equal((5, 50, "wood", 3), (reward.HA, reward.SO, reward.P[0].K, reward.P[0].A));
            Assert.Equal((35, 550), (ServerCurrency("HA"), ServerCurrency("SO")));

            given = null;
            SPlayfab.GiveReward(null, r => given = r, e => error = e);
            Settle();
            Assert.Null(given);
            Assert.Equal("No reward given", error);
            Assert.Equal((35, 550), (ServerCurrency("HA"), ServerCurrency("SO")));
        }

        /// <summary>The framework's item store (StoreController, BFStoreItemBinder), kept on the device.</summary>
        [Fact]
        public void StoreItemIsBoughtWithSoftCurrencyAndAShortHardPriceOpensTheShop()
        {
            StartAsReturningPlayer();
            MapUi();
            Singleton<StoreController>.Instance.StoreItems = new[]
            {
                new BF_StoreItem("Wood", IXTERELItemKeys.WOOD, false), new BF_StoreItem("Gold", IXTERELItemKeys.GOLD, true),
                new BF_StoreItem("Ticket", IXTERELItemKeys.TICKET, true)
            };
            var inventory = Singleton<UserController>.Instance.Inventory;
            BFEventsUser.ItemAmountChanged(IXTERELItemKeys.GOLD, 50);
            BFStoreItemBinder item = null;
            EngineLoop.Build(() =>
            {
                item = Scenes.Add<BFStoreItemBinder>("WoodItem");
                item.ItemKey = IXTERELItemKeys.WOOD;
                item.Offer = new OfferData { OfferItemKey = IXTERELItemKeys.WOOD, OfferAmount = 1, PriceItemKey = IXTERELItemKeys.GOLD, PriceAmount = 50 };
                item.HardOffer = new OfferData { OfferItemKey = IXTERELItemKeys.WOOD, OfferAmount = 1, PriceItemKey = IXTERELItemKeys.TICKET, PriceAmount = 5 };
                item.Locked = new[] { Scenes.New("Locked", item.transform) };
                item.Unlocked = new[] { Scenes.New("Unlocked", item.transform) };
                item.Owned = new[] { Scenes.New("Owned", item.transform) };
            });
            Settle();
            Assert.True(item.Locked[0].activeSelf);

            item.BuyWithSoft();
            Settle();
            var dialog = Shown<SmartDialog>();
            Assert.Equal("1 WOOD x 50 GOLD", dialog.Description.text);
            dialog.Yes();
            Settle();
            Assert.Equal((1, 0), (inventory.GetItemAmount(IXTERELItemKeys.WOOD), inventory.GetItemAmount(IXTERELItemKeys.GOLD)));
            Assert.Equal((false, false, true), (item.Locked[0].activeSelf, item.Unlocked[0].activeSelf, item.Owned[0].activeSelf));
            var saved = Serializer.LoadSerializableObjectFromFile<Inventory>(Application.persistentDataPath + "/localUser");
            Assert.Equal(1, saved.Items.Single(i => i.ItemKey == IXTERELItemKeys.WOOD).ItemAmount);

            // No tickets: the hard price sends the player to the shop.
            item.BuyWithHard();
            Settle();
            Assert.NotNull(Shown<VShop>());
            Assert.Null(Shown<SmartDialog>());
        }
    }
}
