/*
 * Serializable records for store pricing. An offer trades PriceAmount of one item for OfferAmount
 * of another, and each upgrade entry pairs a list of stat increases with its price.
 */
using System.Collections.Generic;

namespace Midelio
{
    [System.Serializable]
    public class OfferData
    {
        public IXTERELItemKeys OfferItemKey;
        public int OfferAmount;
        public IXTERELItemKeys PriceItemKey;
        public int PriceAmount;
    }

    [System.Serializable]
    public class UpgradeData
    {
        public List<UpgradeStat> Upgrade;
        public IXTERELItemKeys PriceItemKey;
        public int PriceAmount;
    }

    [System.Serializable]
    public class UpgradeStat
    {
        public IXTERELStatKeys StatKey;
        public float UpgradeValue;
    }

    [System.Serializable]
    public class Value
    {
        public IXTERELCurrencyKeys Currency;
        public float Cost;
    }
}
