using Midelio;
using TMPro;
using UnityEngine;

public static class WWHelpers
{
    public static string GetFormattedValue(int amount)
    {

        string keyValue = (amount >= 0) ? "" : "-";
        amount = Mathf.Abs(amount);

        if (amount < 1000) {
            return keyValue + amount.ToString();
        }
        else if (amount >= 1000 && amount < 1000000) {
            return keyValue + amount / 1000f + "k";
        }
        else {
            return keyValue + amount / 1000000f + "m";
        }
    }
}
