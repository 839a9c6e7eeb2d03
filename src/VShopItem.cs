/*
 * One shop entry. ConfigVShopItem parses the catalog item's CustomData JSON into an MShopItem and
 * fills in the name, reward, price and icon. ButtonBuy asks CShop to buy the item by its id. While
 * enabled, every item listens to CShop.OnBoughtIAP, but only the item whose id matches opens
 * ChestOpenUI with the reward. Members are virtual and protected so subclasses can change this.
 */
using DarkTonic.MasterAudio;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VShopItem : MonoBehaviour
{
    public string ClickSound = "boton";

    public Image Icon;
    public TextMeshProUGUI ButtonCost;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Reward1;

    protected string _id;
    protected string _name;
    protected string _image;
    protected string _price;

    protected virtual void OnEnable()
    {
        Midelio.Singleton<CShop>.Instance.OnBoughtIAP += BoughtIAP;
    }

    protected virtual void OnDisable()
    {
        Midelio.Singleton<CShop>.Instance.OnBoughtIAP -= BoughtIAP;
    }

    private void BoughtIAP(string id, MRewardResult reward, string origin)
    {
        if(_id == id)
        {
            Midelio.BFEventsGameFlow.ShowPanelAndKeepPrevious(Midelio.IXTERELPanelNames.ChestOpenUI, (go) =>
            {
                // The previous panel is kept, so the shop is still there after the chest screen
                // closes.
                go.GetComponent<ChestOpen>().ConfigChestOpen(reward, false, null, null);
            });
        }
    }

    public virtual void ConfigVShopItem(PlayFab.ClientModels.CatalogItem item)
    {
        // CustomData must hold JSON that maps to MShopItem; all later fields come from it.
        var data = JsonWrapper.DeserializeObject<MShopItem>(item.CustomData);
        _id = data.Id;
        _name = data.Name;
        _image = data.Icon;
        _price = data.Price.ToString();

        // Only Name is optional; Reward1, ButtonCost and Icon are used without null checks.
        if (Name != null)
        {
            Name.text = Localization.Get(string.Format("shop_item_{0}_name", _name));
        }

        Reward1.text = data.Reward.HA.ToString();
        // A price of 0 leaves the button label empty, while 5 gives "$ 5".
        ButtonCost.text = _price == "0" ? string.Empty : string.Format("$ {0}", _price);

        Icon.sprite = SAssetBundles.LoadWoolIcon(_image);
        // Resizes the image to the sprite's own pixel size, so the icons can differ in size.
        Icon.SetNativeSize();
    }

    public virtual void ButtonBuy()
    {
        MasterAudio.PlaySound(ClickSound);
        Midelio.Singleton<CShop>.Instance.PurchaseItem(_id);
    }
}
