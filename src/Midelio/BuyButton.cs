/*
 * Confirms and pays for a single offer. When the user holds at least the price amount, it opens
 * the confirmation panel and configures the SmartDialog on this object with Confirm and Cancel.
 * Confirm adds the offered amount and subtracts the price through two amount-change events.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Midelio
{
    public class BuyButton : MonoBehaviour
    {
        public OfferData Offer;

        private void OnClick()
        {
            if (CanBuy())
            {
                BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure);
                var titleText = "ARE YOU SURE?";
                var contentText = Offer.OfferAmount.ToString() + " " + Offer.OfferItemKey +
                                  " x " + Offer.PriceAmount.ToString() + " " + Offer.PriceItemKey;
                GetComponent<SmartDialog>().Config(titleText, contentText, Confirm, Cancel);
            }
        }

        private bool CanBuy()
        {
            // Holding exactly the price is enough: 50 held against a price of 50 passes.
            if (Singleton<UserController>.Instance.Inventory.GetItemAmount(Offer.PriceItemKey) >= Offer.PriceAmount)
            {
                return true;
            }

            return false;
        }

        private void Confirm()
        {
            BFEventsUser.ItemAmountChanged(Offer.OfferItemKey, Offer.OfferAmount);
            BFEventsUser.ItemAmountChanged(Offer.PriceItemKey, -Offer.PriceAmount);
        }

        private void Cancel()
        {
        }
    }
}
