/*
 * Formats an integer compactly: below 1000 it is shown as is, below a million as thousands with k,
 * otherwise as millions with m, keeping the sign. For example, 1500 gives 1.5k and -2500000 gives
 * -2.5m.
 */
using Midelio;
using TMPro;
using UnityEngine;

public static class WWHelpers
{
    public static string GetFormattedValue(int amount)
    {

        string sign = (amount >= 0) ? "" : "-";
        amount = Mathf.Abs(amount);

        if (amount < 1000) {
            return sign + amount.ToString();
        }
        else if (amount >= 1000 && amount < 1000000) {
            return sign + amount / 1000f + "k";
        }
        else {
            return sign + amount / 1000000f + "m";
        }
    }
}
