/*
 * Extends the item binder with soft and hard currency offers and with the locked, unlocked and
 * owned views of a store item. A buy first checks, at click time, that the user holds enough of
 * the price item, then opens a confirmation panel. Confirming raises two amount changes: one adds
 * the offered item and one subtracts the price. The button views follow the user inventory through
 * owned and unlocked events, and these events only affect non-consumable items.
 */
using UnityEngine;

namespace Midelio
{
    public class BFStoreItemBinder : BFItemBinder
    {
        [Tooltip("Soft buy information")] [Header("Store Offer")]
        public OfferData Offer;

        [Tooltip("Hard buy information")]
        public OfferData HardOffer;
        /// <summary>
        /// Object groups that UpdateButtons switches on and off so that exactly one of the three
        /// sets is active for a non-consumable item.
        /// </summary>
        public GameObject[] Locked;
        public GameObject[] Unlocked;
        public GameObject[] Owned;

        public string PriceSoft
        {
            get { return Offer.PriceAmount.ToString(); }
        }

        public Sprite IconSoft
        {
            // Price icons always come from the items sheet, not from SpriteSheetPath.
            get { return BFHelpers.GetSpriteFromSpriteSheet("items", Offer.PriceItemKey.ToString()); }
        }

        public string PriceHard
        {
            get { return HardOffer.PriceAmount.ToString(); }
        }

        public Sprite IconHard
        {
            get { return BFHelpers.GetSpriteFromSpriteSheet("items", HardOffer.PriceItemKey.ToString()); }
        }

        public void BuyWithSoft()
        {
            // When the user can't afford the soft price, nothing happens.
            if (Singleton<UserController>.Instance.Inventory.GetItemAmount(Offer.PriceItemKey) >= Offer.PriceAmount)
            {
                BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, (panel) =>
                {
                    var titleText = "ARE YOU SURE?";
                    // Enum names are written as text. With an offer of 1 of item A for 50 of item
                    // B, the text reads "1 A x 50 B".
                    var contentText = Offer.OfferAmount.ToString() + " " + Offer.OfferItemKey +
                                      " x " + Offer.PriceAmount.ToString() + " " + Offer.PriceItemKey;
                    panel.GetComponent<SmartDialog>().Config(titleText, contentText, ConfirmSoftBuy);
                });
            }
        }

        private void ConfirmSoftBuy()
        {
            // Runs only from the dialog. The balance was checked when the dialog opened, and the
            // grant is raised before the charge.
            BFEventsUser.ItemAmountChanged(Offer.OfferItemKey, Offer.OfferAmount);
            BFEventsUser.ItemAmountChanged(Offer.PriceItemKey, -Offer.PriceAmount);
        }

        public void BuyWithHard()
        {
            if (Singleton<UserController>.Instance.Inventory.GetItemAmount(HardOffer.PriceItemKey) >= HardOffer.PriceAmount)
            {
                BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, (panel) =>
                {
                    var titleText = "ARE YOU SURE?";
                    var contentText = HardOffer.OfferAmount.ToString() + " " + HardOffer.OfferItemKey +
                                      " x " + HardOffer.PriceAmount.ToString() + " " + HardOffer.PriceItemKey;
                    panel.GetComponent<SmartDialog>().Config(titleText, contentText, ConfirmHardBuy);
                });
            }
            else
            {
                // A user who is short of the hard price is sent to the shop panel, which replaces
                // the current one.
                BFEventsGameFlow.ShowPanelAndHidePrevious(IXTERELPanelNames.ShopUI);
            }
        }

        private void ConfirmHardBuy()
        {
            BFEventsUser.ItemAmountChanged(HardOffer.OfferItemKey, HardOffer.OfferAmount);
            BFEventsUser.ItemAmountChanged(HardOffer.PriceItemKey, -HardOffer.PriceAmount);
        }

        private void UpdateButtons(IXTERELItemKeys key)
        {
            // Consumable items keep their buttons as they are, and events for other keys are
            // ignored.
            if (key == ItemKey && Singleton<StoreController>.Instance.GetStoreItem(ItemKey).IsConsumable == false)
            {
                // Ownership is read from the offer's item key, not from ItemKey.
                var item = Singleton<UserController>.Instance.Inventory.GetItem(Offer.OfferItemKey);
                // An item in the inventory with a positive amount shows Owned, one in the
                // inventory with zero shows Unlocked, and an absent item shows Locked.
                if (item != null)
                {
                    for (int i = 0; i < Locked.Length; i++)
                    {
                        Locked[i].SetActive(false);
                    }

                    if (item.ItemAmount > 0)
                    {
                        for (int i = 0; i < Unlocked.Length; i++)
                        {
                            Unlocked[i].SetActive(false);
                        }

                        for (int i = 0; i < Owned.Length; i++)
                        {
                            Owned[i].SetActive(true);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Unlocked.Length; i++)
                        {
                            Unlocked[i].SetActive(true);
                        }

                        for (int i = 0; i < Owned.Length; i++)
                        {
                            Owned[i].SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < Locked.Length; i++)
                    {
                        Locked[i].SetActive(true);
                    }

                    for (int i = 0; i < Unlocked.Length; i++)
                    {
                        Unlocked[i].SetActive(false);
                    }

                    for (int i = 0; i < Owned.Length; i++)
                    {
                        Owned[i].SetActive(false);
                    }
                }
            }
        }

        public void Sell()
        {
        }

        public void Upgrade()
        {
        }

        public void Equip()
        {
            Singleton<UserController>.Instance.Inventory.EquipItem(ItemKey);
        }

        public void Unlock()
        {
            // Passes the catalogue entry, not just the key, to the inventory.
            Singleton<UserController>.Instance.Inventory.UnlockItem(Singleton<StoreController>.Instance.GetStoreItem(ItemKey));
        }

        protected override void Start()
        {
            // The base Start must run first so that item is resolved. The initial view is then set
            // from the current inventory before the events are subscribed.
            base.Start();

            UpdateButtons(ItemKey);
            BFEventsUser.OnItemOwned += UpdateButtons;
            BFEventsUser.OnItemUnlocked += UpdateButtons;
        }

        void OnDestroy()
        {
            BFEventsUser.OnItemOwned -= UpdateButtons;
            BFEventsUser.OnItemUnlocked -= UpdateButtons;
        }
    }
}
