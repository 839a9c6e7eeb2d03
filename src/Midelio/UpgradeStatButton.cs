/*
 * Buys the next upgrade level of one item stat, asking for confirmation first and then charging
 * the price for that level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Midelio
{
    public class UpgradeStatButton : MonoBehaviour
    {
        public IXTERELItemKeys ItemKey;
        public string Name;
        public List<UpgradeData> Upgrades;
        
        private int _upgradeLevel;
        
        // Start is called before the first frame update
        void Start()
        {
            
        }
        
        void OnClick()
        {
            // The level comes from the user's copy of the item, read from the first stat of the
            // first entry, and it indexes Upgrades, so level 0 buys Upgrades[0].
            _upgradeLevel = Singleton<UserController>.Instance.Inventory.GetItem(ItemKey).GetStat(Upgrades[0].Upgrade[0].StatKey).UpgradeLevel;
            
            // Once the level reaches Upgrades.Count, for example level 3 with 3 entries, the click
            // does nothing.
            if (_upgradeLevel < Upgrades.Count
                && Singleton<UserController>.Instance.Inventory.GetItemAmount(Upgrades[_upgradeLevel].PriceItemKey) >= Upgrades[_upgradeLevel].PriceAmount)
            {
                BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, (panel) =>
                {
                    var titleText = "ARE YOU SURE?";
                    var contentText = Name + " x " +
                                      Upgrades[_upgradeLevel].PriceAmount.ToString() + " " + Upgrades[_upgradeLevel].PriceItemKey;
                    panel.GetComponent<SmartDialog>().Config(titleText, contentText, ConfirmUpgrade);
                });
            }
        }

        private void ConfirmUpgrade()
        {
            // The level stored at click time picks the entry, and the upgrade event is raised
            // before the price is charged.
            BFEventsStore.UpgradeConfirmed(ItemKey, Upgrades[_upgradeLevel]);
            BFEventsUser.ItemAmountChanged(Upgrades[_upgradeLevel].PriceItemKey, -Upgrades[_upgradeLevel].PriceAmount);
        }
    }
}
