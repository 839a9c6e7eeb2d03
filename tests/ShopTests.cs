// The shop, offers, in-app purchases, energy and the framework's item store, through the map as the
// host builds it: chests are bought with HA, store purchases go through the app store and receipt
// validation, offers and energy recharges go through the title's cloud script.
using System;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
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
        // ---- what the player sees and taps ------------------------------------------------------

        private static Button ShownButton(string name)
        {
            return Object.FindObjectsOfType<Button>().Single(b => b.name == name && b.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// A click on the button of a row of a list: the stand-in lays no rows out, so they lie on top
        /// of each other and a finger can't pick one; its button's listeners are called instead.
        /// </summary>
        private static void Click(Component row)
        {
            row.GetComponent<Button>().onClick.Invoke();
            Settle();
        }

        /// <summary>The map's confirmation panel, when shown.</summary>
        private static SmartDialog Dialog()
        {
            return Object.FindObjectsOfType<SmartDialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy && d.name.StartsWith(IXTERELPanelNames.AreYouSure));
        }

        private static void Yes() => Tap(Dialog().Grid.GetComponentsInChildren<Button>().First(b => b.name == "Yes"));

        /// <summary>
        /// Opens the shop as the map's bottom bar does: its "Shop" button once the bar is in the scene,
        /// until then what that button calls (VBottomButtons.ShowShop).
        /// </summary>
        private static VShop OpenShop()
        {
            var bar = Object.FindObjectOfType<VBottomButtons>();
            if (bar != null) Tap(bar.GetComponentsInChildren<Button>().Single(b => b.name == "Shop"));
            else BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ShopUI, go => go.GetComponent<VShop>().ConfigVShop());
            Settle();
            return Shown<VShop>();
        }

        /// <summary>A tap anywhere, then time for what it starts (ChestOpen waits for taps).</summary>
        private static void TapAnywhere()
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
        public void ShopOpensWithTheCatalogItemsAndTheOfferBanner()
        {
            StartAsReturningPlayer();
            var shop = OpenShop();

            var items = shop.ContentParent.GetComponentsInChildren<VShopItem>();
            Assert.Equal(new[] { "$ 1.99", "$ 9.99", "10", "30", "60", "120", "200" }, items.Select(i => i.ButtonCost.text));
            Assert.Equal("100", items[0].Reward1.text);
            Assert.IsType<VChestShopItem>(items[2]);
            Assert.Equal("20-50", items[2].Reward1.text);

            // The banner shows the offer's price and its 48 h timer, kept in a counter.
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
            var chests = OpenShop().ContentParent.GetComponentsInChildren<VChestShopItem>();

            // 30 HA can't pay the Epic chest (60 HA): no dialog opens.
            Click(chests[2].ButtonCost);
            Assert.Null(Dialog());

            Click(chests[0].ButtonCost);
            Yes();
            EngineLoop.RunUntil(() => Shown<ChestOpen>() != null, 300);

            // The Normal chest (10 HA) is paid and opened on the server: 0-1 HA and 20-50 SO.
            var ha = ServerCurrency("HA");
            var so = ServerCurrency("SO");
            Assert.InRange(ha, 20, 21);
            Assert.InRange(so, 520, 550);
            Assert.Equal(ha, PFPlayerData.GetCurrencyBalance("HA"));
            Assert.Equal(so, PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal(5, ServerData("parts").Sum(p => (int)p["A"]));
            TapAnywhere();
            Assert.Equal((so - 500).ToString(), Shown<ChestOpen>().TitleLabel.text);
        }

        [Fact]
        public void ABoughtChestIsReportedAsHaSpentAndItsPartsAsGained()
        {
            StartAsReturningPlayer();
            Click(OpenShop().ContentParent.GetComponentsInChildren<VChestShopItem>()[0].ButtonCost);
            GameAnalytics.Events.Clear();
            Yes();
            EngineLoop.RunUntil(() => Shown<ChestOpen>() != null, 300);

            Assert.Contains("resource Sink:HA 10 shop:normal", GameAnalytics.Events);
            Assert.Contains("design source:shop:normal:wood 5", GameAnalytics.Events);
            Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("design sink:"));
        }

        [Fact]
        public void StorePackGrantsNothingUnpaidAndThePackOncePaid()
        {
            StartAsReturningPlayer();
            var store = UM_InAppService.Client;
            var pack = OpenShop().ContentParent.GetComponentInChildren<VShopItem>();

            // The store answers unpaid: the game hides its spinner and finishes the failed transaction.
            pack.ButtonCost.GetComponent<Button>().onClick.Invoke();
            Assert.True(SpinnerShown);
            Settle();
            var failed = store.Transactions.Last();
            Assert.Equal(("ha_pack_small", UM_TransactionState.Failed, true), (failed.ProductId, failed.State, failed.Finished));
            Assert.False(SpinnerShown);
            Assert.Equal(30, ServerCurrency("HA"));

            // Paid (tests only): PlayFab validates the store's receipt and gives the pack, recording the spend.
            UM_InAppService.RegisterProduct("ha_pack_small", "$1.99");
            UM_InAppService.TestPaidForTests = true;
            try
            {
                Click(pack.ButtonCost);
            }
            finally
            {
                UM_InAppService.TestPaidForTests = false;
            }
            Assert.Equal((130, 130), (ServerCurrency("HA"), PFPlayerData.GetCurrencyBalance("HA")));
            Assert.NotNull(Shown<ChestOpen>());
            Assert.False(SpinnerShown);
            Assert.Equal("true", (string)ServerData("counters")["spender"]);
            Assert.Equal("1.99", PFPlayerData.GetCounter("last_three_iaps_array"));
        }

        [Fact]
        public void OfferPopupShowsOnceAnIntervalOnTheMapAndTheBannerEndsWithItsTimer()
        {
            StartAsReturningPlayer();
            Settle();

            // The map shows its offer in the popup and records when.
            var popup = Shown<VOfferPopup>();
            Assert.Equal(("Starter offer", "$ 4.99"), (popup.Title.text, popup.Price.text));
            var shown = DateTime.Parse((string)ServerData("counters")["popup_starter:1"]);
            Assert.InRange((DateTime.UtcNow - shown).TotalMinutes, 0, 1);

            // Unpaid, the offer grants nothing and the popup stays; closing it goes back to the map.
            Tap(popup.Price);
            Assert.Equal(UM_TransactionState.Failed, UM_InAppService.Client.Transactions.Last().State);
            Assert.Equal((30, 500), (ServerCurrency("HA"), ServerCurrency("SO")));
            Tap(popup.GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton"));
            Assert.Null(Shown<VOfferPopup>());

            // The map's badge (the veteran offer's) opens the popup with its offer at any time.
            Tap(Shown<VOfferBadge>().BadgeIcon);
            Assert.Equal(("Veteran offer", "$ 9.99"), (Shown<VOfferPopup>().Title.text, Shown<VOfferPopup>().Price.text));
            Tap(Shown<VOfferPopup>().GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton"));

            // Within the interval the next start shows no popup; ten seconds before its 48 h end the
            // offer is still in the shop, and its banner goes once its timer has run out.
            Restart();
            PlayFab.Internal.PlayFabServer.ClockOffset = TimeSpan.FromHours(48) - TimeSpan.FromSeconds(10);
            StartGame();
            Assert.Null(Shown<VOfferPopup>());
            var banner = OpenShop().OfferBanner;
            Assert.True(banner.gameObject.activeSelf);
            EngineLoop.Run(11 * 60);
            Assert.False(banner.gameObject.activeSelf);
        }

        /// <summary>The title's starter offer as always on: no prereqs.</summary>
        [Fact]
        public void AnOfferWithNoPrereqsMarksTheShopButtonOnlyWhileItIsNew()
        {
            var offers = JArray.Parse(TitleData["offers"]);
            ((JObject)offers[0]).Remove("Prereqs");
            SetTitleData("offers", offers.ToString(Newtonsoft.Json.Formatting.None));

            // The first time on the map the shop's button marks the new offer; the next start, the same offer, no mark.
            StartAsReturningPlayer();
            Settle();
            Assert.True(Object.FindObjectOfType<VBottomButtons>().ShopConfig.NotifBubble.activeSelf);
            Assert.Equal("starter:1", (string)ServerData("current_offer")["Id"]);
            Restart();
            StartGame();
            CloseOfferPopup();
            Assert.False(Object.FindObjectOfType<VBottomButtons>().ShopConfig.NotifBubble.activeSelf);
        }

        [Fact]
        public void WithNoOffersInTitleDataTheGameLoadsAndTheMapAndShopShowNone()
        {
            SetTitleData("offers", null);

            Assert.Equal("02 Map", StartAsReturningPlayer());
            Settle();
            Assert.Null(Shown<VOfferPopup>());
            Assert.Null(Shown<VOfferBadge>());
            Assert.True(Object.FindObjectOfType<COfferFeatured>().NoOffer.activeSelf);
            Assert.False(Object.FindObjectOfType<VBottomButtons>().ShopConfig.NotifBubble.activeSelf);
            var shop = OpenShop();
            Assert.False(shop.OfferBanner.gameObject.activeSelf);
            Assert.Equal(7, shop.ContentParent.GetComponentsInChildren<VShopItem>().Length);

            // A store pack, paid (tests only), is no offer: the game gives it as the server did.
            UM_InAppService.RegisterProduct("ha_pack_small", "$1.99");
            UM_InAppService.TestPaidForTests = true;
            try
            {
                Click(shop.ContentParent.GetComponentInChildren<VShopItem>().ButtonCost);
            }
            finally
            {
                UM_InAppService.TestPaidForTests = false;
            }
            Assert.Equal((130, 130), (ServerCurrency("HA"), PFPlayerData.GetCurrencyBalance("HA")));
            Assert.False(SpinnerShown);
        }

        [Fact]
        public void EnergySpentOnALevelIsRefilledForHaAndTheFullPanelShowsWhenFull()
        {
            StartAsReturningPlayer();
            var level = Singleton<EventsController>.Instance.GetEvents().First(e => e.EnergyCost == 1);
            Singleton<CPlayerProgress>.Instance.LevelStarted(level);
            Settle();
            Assert.Equal((9, 9), (ServerCurrency("EN"), PFPlayerData.GetCurrencyBalance("EN")));
            var energy = Object.FindObjectOfType<ShowRechargeEnergyPanel>();
            Assert.Equal("9", energy.GetComponent<Currency_Binder>().Currency_Label.text);

            // Refused for want of HA (the player has spent 25 of 30).
            PFPlayerData.UpdateCurrency("HA", -25);
            Settle();
            Tap(energy);
            var popup = Shown<EnergyPopUp>();
            Assert.Equal("10", popup.LabelCost.text);
            Tap(popup.LabelCost);
            Assert.Equal(Localization.Get("not_enough_ha"), Dialog().Title.text);
            Yes();
            Assert.Equal((5, 9), (ServerCurrency("HA"), ServerCurrency("EN")));

            PFPlayerData.UpdateCurrency("HA", 25);
            Settle();
            Tap(Shown<EnergyPopUp>().LabelCost);
            Yes();
            Assert.Equal((20, 10), (ServerCurrency("HA"), ServerCurrency("EN")));
            Assert.Equal((20, 10), (PFPlayerData.GetCurrencyBalance("HA"), PFPlayerData.GetCurrencyBalance("EN")));
            Assert.False(SpinnerShown);

            // Full again, the energy button opens the full-energy panel instead.
            Tap(energy);
            Assert.Null(Shown<EnergyPopUp>());
            Assert.NotNull(ShownButton("OkButton"));
        }

        [Fact]
        public void ARefillLostWithTheConnectionTakesTheSpinnerDownForTheNoConnectionScreen()
        {
            StartAsReturningPlayer();
            Singleton<CPlayerProgress>.Instance.LevelStarted(Singleton<EventsController>.Instance.GetEvents().First(e => e.EnergyCost == 1));
            Settle();
            Tap(Object.FindObjectOfType<ShowRechargeEnergyPanel>());
            Tap(Shown<EnergyPopUp>().LabelCost);

            // The server forgets the session before the player says yes: the refill fails.
            PlayFab.Internal.PlayFabServer.Reset();
            Yes();
            Assert.True(Singleton<CNoConnection>.Instance.Panel.activeSelf);
            Assert.False(SpinnerShown);
            Assert.Equal(9, PFPlayerData.GetCurrencyBalance("EN"));
        }

        [Fact]
        public void SpentEnergyRechargesOnItsOwnOnceItsTimeHasPassed()
        {
            StartAsReturningPlayer();
            var level = Singleton<EventsController>.Instance.GetEvents().First(e => e.EnergyCost == 1);
            Singleton<CPlayerProgress>.Instance.LevelStarted(level);
            Settle();
            Restart();
            StartGame();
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

        /// <summary>The framework's item store, kept on the device: bought with gold, equipped, upgraded, read back.</summary>
        [Fact]
        public void StoreItemIsBoughtEquippedUpgradedAndReadBackAfterARestart()
        {
            StartAsReturningPlayer();
            Tap(ShownButton("ItemStoreButton"));
            var store = Shown<BFStoreItemBinder>().transform.parent;
            Transform Part(string path) => store.Find(path);
            var inventory = Singleton<UserController>.Instance.Inventory;
            Assert.True(Part("MINES/Unlock").gameObject.activeSelf);

            Tap(Part("MINES/BuySoft"));
            Assert.Equal("1 MINES x 50 GOLD", Dialog().Description.text);
            Yes();
            Assert.Equal((1, 50), (inventory.GetItemAmount(IXTERELItemKeys.MINES), inventory.GetItemAmount(IXTERELItemKeys.GOLD)));
            Assert.Equal((false, true), (Part("MINES/Unlock").gameObject.activeSelf, Part("MINES/Equip").gameObject.activeSelf));

            // The mine's tile in the owned items is picked, then the first slot: it fits there.
            Click(Part("Inventory/Grid").GetComponentsInChildren<BF_UserItemBinder>().Single(i => i.ItemKey == IXTERELItemKeys.MINES));
            Tap(Part("Equipment/Slot0"));
            Assert.Equal(IXTERELItemKeys.MINES, inventory.Data.Equipment[0].ItemKey);

            // Upgrading the player's mine for 20 gold leaves the store's catalogue as it is.
            Tap(Part("UpgradeDamage"));
            Yes();
            Assert.Equal((2f, 30), (inventory.GetItem(IXTERELItemKeys.MINES).GetStat(IXTERELStatKeys.Damage).CurrentValue, inventory.GetItemAmount(IXTERELItemKeys.GOLD)));
            Assert.Equal(1f, Singleton<StoreController>.Instance.GetStoreItem(IXTERELItemKeys.MINES).GetStat(IXTERELStatKeys.Damage).CurrentValue);

            // The direct buy asks with its offer on its own object's dialog, which the confirmation
            // panel hides (BuyButton as written): the player says no.
            Tap(Part("BuyTicket"));
            Assert.Equal("1 TICKET x 10 GOLD", Part("BuyTicket").GetComponent<SmartDialog>().Description.text);
            Tap(Dialog().Grid.GetComponentsInChildren<Button>().First(b => b.name == "No"));

            // No tickets: the shipyard's hard price sends the player to the shop.
            Tap(Part("SHIPYARD/BuyHard"));
            Assert.NotNull(Shown<VShop>());

            Restart();
            StartGame();
            inventory = Singleton<UserController>.Instance.Inventory;
            Assert.Equal((IXTERELItemKeys.MINES, 2f), (inventory.Data.Equipment[0].ItemKey, inventory.Data.Equipment[0].GetStat(IXTERELStatKeys.Damage).CurrentValue));
            Assert.Same(inventory.GetItem(IXTERELItemKeys.MINES), inventory.Data.Equipment[0]);
            Assert.Equal(30, inventory.GetItemAmount(IXTERELItemKeys.GOLD));
        }
    }
}
