/*
 * Shop entry pairing display fields and a float price with a reward result.
 */
using System;
[Serializable]
public class MShopItem
{
    public string Id;
    public string Name;
    public string Class;
    public string Icon;
    public float Price;
    public MRewardResult Reward;
    public MShopItem()
    {

    }
}
