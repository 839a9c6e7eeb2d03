// "02 Map", the shop's part: the shop panel (its rows are prefabs in bundle "ui/menu", where VShop
// asks for them, with the offer banner), the energy panels and the offer popup in the map's
// PanelController; on the map, the currency counters (the energy one opens the energy panels), the
// offer popup's, badges' and featured offer's controllers, and the item store of the game's
// framework (StoreController's items and the player's equipment) in a panel of its own.
using System.Collections.Generic;
using AssetBundles;
using Midelio;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class MapScene
    {
        /// <summary>Adds the shop's, energy's, offers' and item store's panels, and the map objects that open them.</summary>
        private static void Shop(PanelController panels)
        {
            panels.Panels.Add(Panel(IXTERELPanelNames.ShopUI, Ui<VShop>(shop =>
            {
                shop.ShopBundle = MenuBundle;
                shop.ShopItemPrefab = "ShopItem";
                shop.ShopItemChestPrefab = "ShopItemChest";
                shop.OfferBanner = ShopOfferBanner("OfferBanner", shop.transform, new Vector2(0f, 700f));
                ShopButton("CloseButton", shop.transform, new Vector2(450f, 850f), shop.ButtonClose);
            })));
            panels.Panels.Add(Panel(IXTERELPanelNames.RechargeEnergy, Ui<EnergyPopUp>(popup =>
            {
                ShopTappable(ShopAt(popup.LabelCost, new Vector2(0f, -300f)), popup.TryRechargeEnergy);
                ShopButton("CloseButton", popup.transform, new Vector2(450f, 850f), popup.HidePanel);
            })));
            panels.Panels.Add(Panel(IXTERELPanelNames.FullEnergy, go =>
            {
                Scenes.Add<TextMeshProUGUI>("Label", go.transform).text = "energy_full";
                ShopButton("OkButton", go.transform, new Vector2(0f, -300f), () => BFEventsGameFlow.Back());
            }));
            panels.Panels.Add(Panel(IXTERELPanelNames.PopUp, Ui<VOfferPopup>(popup =>
            {
                popup.OfferTimer = ShopTimer(popup.transform);
                ShopTappable(ShopAt(popup.Price, new Vector2(0f, -300f)), popup.Buy);
                ShopButton("CloseButton", popup.transform, new Vector2(450f, 850f), popup.ClosePopup);
            })));
            panels.Panels.Add(Panel(IXTERELPanelNames.Custom, ItemStore));

            var bar = Scenes.New("TopBar", panels.transform);
            bar.AddComponent<RectTransform>();
            ShopCurrency("HA", bar.transform, new Vector2(-400f, 700f));
            ShopCurrency("SO", bar.transform, new Vector2(-200f, 700f));
            var energy = ShopCurrency("EN", bar.transform, new Vector2(0f, 700f)).gameObject.AddComponent<ShowRechargeEnergyPanel>();
            ShopTappable(energy, energy.ShowPanel);
            ShopButton("ItemStoreButton", bar.transform, new Vector2(400f, 700f), () => BFEventsGameFlow.ShowPanel(IXTERELPanelNames.Custom));

            Scenes.Add<COfferPopup>("OfferPopup", panels.transform).AreaId = "map";
            var badges = Scenes.New("OfferBadges", panels.transform).AddComponent<COfferBadge>();
            ShopAt(badges.gameObject.AddComponent<RectTransform>(), new Vector2(400f, 500f));
            badges.AreaId = "map";
            badges.BadgeLayout = badges.transform;
            var featured = Scenes.Add<COfferFeatured>("FeaturedOffer", panels.transform);
            featured.AreaId = "map";
            featured.FeaturedOffer = ShopOfferBanner("FeaturedOfferBanner", featured.transform, new Vector2(-400f, -600f));
            featured.NoOffer = Scenes.New("NoOffer", featured.transform, false);

            if (s_ShopRowsRegistered) return;
            s_ShopRowsRegistered = true;
            AssetBundleManager.RegisterAsset(MenuBundle, "ShopItem", EngineLoop.Prefab("ShopItem", Ui<VShopItem>(row => ShopTappable(row.ButtonCost, row.ButtonBuy))));
            AssetBundleManager.RegisterAsset(MenuBundle, "ShopItemChest", EngineLoop.Prefab("ShopItemChest", Ui<VChestShopItem>(row => ShopTappable(row.ButtonCost, row.ButtonBuy))));
            AssetBundleManager.RegisterAsset(MenuBundle, "OfferBadge", EngineLoop.Prefab("OfferBadge", Ui<VOfferBadge>(badge =>
            {
                badge.OfferTimer = ShopTimer(badge.transform);
                ShopTappable(badge.BadgeIcon, badge.OnClick);
            })));
        }

        private static bool s_ShopRowsRegistered;

        /// <summary>
        /// The framework's item store: for each item of StoreController's that goes into an equipment
        /// slot, its binder with soft and hard buys, unlock and equip; the stat upgrade of the mine; the
        /// owned items (InventoryBinder) and the equipment slots (EquipmentBinder); a direct buy (BuyButton).
        /// </summary>
        private static void ItemStore(GameObject panel)
        {
            var t = panel.transform;
            var items = new[] { IXTERELItemKeys.MINES, IXTERELItemKeys.SHIPYARD };
            for (var i = 0; i < items.Length; i++)
            {
                var key = items[i];
                var y = 600f - i * 300f;
                var binder = Scenes.Add<BFStoreItemBinder>(key.ToString(), t);
                binder.ItemKey = key;
                binder.Offer = new OfferData { OfferItemKey = key, OfferAmount = 1, PriceItemKey = IXTERELItemKeys.GOLD, PriceAmount = 50 };
                binder.HardOffer = new OfferData { OfferItemKey = key, OfferAmount = 1, PriceItemKey = IXTERELItemKeys.TICKET, PriceAmount = 5 };
                ShopButton("BuySoft", binder.transform, new Vector2(-400f, y), binder.BuyWithSoft);
                ShopButton("BuyHard", binder.transform, new Vector2(-250f, y), binder.BuyWithHard);
                binder.Locked = new[] { ShopButton("Unlock", binder.transform, new Vector2(-100f, y), binder.Unlock).gameObject };
                binder.Unlocked = new[] { Scenes.Image("Unlocked", binder.transform).gameObject };
                binder.Owned = new[] { ShopButton("Equip", binder.transform, new Vector2(50f, y), binder.Equip).gameObject };
            }

            var upgrade = ShopImage("UpgradeDamage", t, new Vector2(200f, 600f)).gameObject.AddComponent<UpgradeStatButton>();
            upgrade.ItemKey = IXTERELItemKeys.MINES;
            upgrade.Name = "Mine";
            upgrade.Upgrades = new List<UpgradeData>
            {
                ShopUpgrade(IXTERELStatKeys.Damage, 1f, 20), ShopUpgrade(IXTERELStatKeys.Damage, 2f, 40)
            };

            var inventory = Scenes.Add<InventoryBinder>("Inventory", t);
            inventory.Grid = Scenes.Image("Grid", inventory.transform).transform;
            inventory.ItemBinderPrefab = EngineLoop.Prefab("UserItem", go =>
            {
                go.AddComponent<RectTransform>();
                var item = go.AddComponent<BF_UserItemBinder>();
                ShopTappable(go.AddComponent<Image>(), item.OnClick);
            });

            var equipment = Scenes.Add<EquipmentBinder>("Equipment", t);
            equipment.ItemGroupBinders = new List<BF_ItemGruopBinder>();
            for (var slot = 0; slot < 2; slot++)
            {
                var image = ShopImage("Slot" + slot, equipment.transform, new Vector2(-400f + slot * 150f, -300f));
                equipment.ItemGroupBinders.Add(image.gameObject.AddComponent<BF_ItemGruopBinder>());
            }

            // A direct buy of a ticket: it shows the confirmation panel and sets its offer on the
            // SmartDialog of its own object.
            var buy = ShopImage("BuyTicket", t, new Vector2(-400f, -600f)).gameObject.AddComponent<BuyButton>();
            Scenes.Ui(buy.gameObject.AddComponent<SmartDialog>());
            buy.Offer = new OfferData { OfferItemKey = IXTERELItemKeys.TICKET, OfferAmount = 1, PriceItemKey = IXTERELItemKeys.GOLD, PriceAmount = 10 };

            ShopButton("CloseButton", t, new Vector2(450f, 850f), () => BFEventsGameFlow.Back());
        }

        private static UpgradeData ShopUpgrade(IXTERELStatKeys stat, float value, int gold)
        {
            return new UpgradeData
            {
                Upgrade = new List<UpgradeStat> { new UpgradeStat { StatKey = stat, UpgradeValue = value } },
                PriceItemKey = IXTERELItemKeys.GOLD,
                PriceAmount = gold
            };
        }

        /// <summary>An offer banner (the price is its buy button) with its timer and three info icons.</summary>
        private static VOfferShopBanner ShopOfferBanner(string name, Transform parent, Vector2 at)
        {
            var go = Scenes.New(name, parent);
            ((RectTransform)go.AddComponent<RectTransform>()).anchoredPosition = at;
            var banner = Scenes.Ui(go.AddComponent<VOfferShopBanner>());
            banner.OfferTimer = ShopTimer(go.transform);
            ShopTappable(ShopAt(banner.Price, new Vector2(300f, 0f)), banner.Buy);
            banner.InfoIcons = new Transform[3];
            for (var i = 0; i < 3; i++)
            {
                var info = Scenes.Image("Info" + i, go.transform).gameObject.AddComponent<VOfferShopBannerInfo>();
                ((RectTransform)info.transform).anchoredPosition = new Vector2(-300f + i * 150f, -150f);
                info.Banner = banner;
                info.Index = i;
                banner.InfoIcons[i] = info.transform;
            }
            return banner;
        }

        private static Timer ShopTimer(Transform parent)
        {
            var timer = Scenes.New("OfferTimer", parent);
            timer.AddComponent<RectTransform>();
            return Scenes.Ui(timer.AddComponent<Timer>());
        }

        /// <summary>A counter of the player's currency, its label showing the balance.</summary>
        private static Currency_Binder ShopCurrency(string key, Transform parent, Vector2 at)
        {
            var image = ShopImage(key, parent, at);
            var binder = image.gameObject.AddComponent<Currency_Binder>();
            binder.Currency_Key = key;
            binder.Currency_Label = Scenes.Add<TextMeshProUGUI>("Label", image.transform);
            return binder;
        }

        /// <summary>Puts the UI object at a place of its own in its parent, where it can be tapped.</summary>
        private static T ShopAt<T>(T ui, Vector2 at) where T : Component
        {
            ((RectTransform)ui.transform).anchoredPosition = at;
            return ui;
        }

        /// <summary>A UI image at a place on the screen (a tap on it reaches its object's scripts).</summary>
        private static Image ShopImage(string name, Transform parent, Vector2 at)
        {
            return ShopAt(Scenes.Image(name, parent), at);
        }

        /// <summary>A button of its own at a place on the screen, calling onClick.</summary>
        private static Button ShopButton(string name, Transform parent, Vector2 at, UnityAction onClick)
        {
            return ShopTappable(ShopImage(name, parent, at), onClick);
        }

        /// <summary>Makes the UI object a button calling onClick.</summary>
        private static Button ShopTappable(Component on, UnityAction onClick)
        {
            var button = on.gameObject.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
