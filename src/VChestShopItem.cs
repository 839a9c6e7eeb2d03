/*
 * Shop entry for a chest. It reads the chest model from the catalog item's JSON custom data and
 * shows the chest's name, rewards, price and icon. Buying checks the HA balance and asks for
 * confirmation. It then buys the chest through SPlayfab and, on success, opens the chest-opening
 * panel with the result.
 */
using System;
using Midelio;
using DarkTonic.MasterAudio;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using TMPro;
using UnityEngine;

public class VChestShopItem : VShopItem
{
    public TextMeshProUGUI Reward2;
    public TextMeshProUGUI Reward3;

    private Chest_Model _chest;

    public override void ConfigVShopItem(CatalogItem item)
    {
        var chest = JsonWrapper.DeserializeObject<Chest_Model>(item.CustomData);
        _chest = chest;

        if (Name != null)
        {
            Name.text = Localization.Get(String.Format("shop_chest_{0}_name", _chest.Name.ToLower()));
        }

        Reward1.text = String.Format("{0}-{1}", chest.MinSO.ToString(), chest.MaxSO.ToString());
        // Reward2 shows the text between the first and second 'x' in PartsItemId; an id with no
        // 'x' makes split[1] throw.
        var split = chest.PartsItemId.Split('x');
        Reward2.text = split[1];
        // A probability of 0.25 is shown as "25 %".
        Reward3.text = String.Format("{0} %", (chest.HammersProb * 100).ToString());
        ButtonCost.text = chest.Price.HA.ToString();
        Icon.sprite = SAssetBundles.LoadChestIcon(chest.Name);
        Icon.SetNativeSize();
    }

    public override void ButtonBuy()
    {
        MasterAudio.PlaySound(ClickSound);
        // With too little HA, a tap only plays the sound.
        if (_chest.Price.HA <= PFPlayerData.GetCurrencyBalance("HA"))
        {
            BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.AreYouSure, (go) =>
            {
                go.GetComponent<SmartDialog>().Config("are_you_sure", "", CompletePurchase);
            });
        }
    }

    private void CompletePurchase()
    {
        SPlayfab.BuyChest(_chest, _chest.Price, "shop", result =>
        {
            BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.ChestOpenUI, (go) =>
            {
                go.GetComponent<ChestOpen>().ConfigChestOpen(result, true, _chest);
            });
        }, error =>
        {

        });
    }
}
