/*
 * Keeps a label showing one currency balance. It refreshes once immediately on enable and again on
 * each balance change while enabled.
 */
using TMPro;
using UnityEngine;

public class Currency_Binder : MonoBehaviour
{
    public string Currency_Key;
    public TextMeshProUGUI Currency_Label;

    private void OnEnable()
    {
        PFPlayerData.OnCurrencyBalanceChanged += this.UpdateCurrency;

        UpdateCurrency();
    }

    private void OnDisable()
    {
        PFPlayerData.OnCurrencyBalanceChanged -= this.UpdateCurrency;
    }

    void UpdateCurrency()
    {
        Currency_Label.text = PFPlayerData.GetCurrencyBalance(Currency_Key).ToString();
    }
}
