/*
 * Arrays of strings for badge, popup and shop-banner display, held by MOffer.
 */
using System;
[Serializable]
public class MShowMode
{
    public string[] ShowBadge;
    public string[] ShowPopup;
    public string[] ShowShopBanner;
    public MShowMode()
    {
        
    }
}
