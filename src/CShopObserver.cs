/*
 * Receives in-app purchase transaction updates and routes them. Purchased or restored transactions
 * go to CShop for validation, while deferred and failed ones hide the spinner, and failed ones are
 * also finished. SimulateValidation holds a client-side path that updates spend counters and
 * grants the reward through PlayFab calls.
 */
using System.Collections.Generic;
using SA.CrossPlatform.InApp;
using SA.Foundation.Templates;
using Midelio;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using System.Linq;

public class CShopObserver : UM_iTransactionObserver {
  public void OnRestoreTransactionsComplete(SA_Result result) {
    Debug.Log("On restore transaction complete");
    BFHelpers.HideSpinner();
  }

  public void OnTransactionUpdated(UM_iTransaction transaction) {
    // States not listed here are ignored.
    switch (transaction.State) {
    case UM_TransactionState.Purchased:
    case UM_TransactionState.Restored:
      ValidatePurchase(transaction);
      break;
    case UM_TransactionState.Deferred:
      Debug.Log("transaction deferred");
      BFHelpers.HideSpinner();
      break;
    case UM_TransactionState.Failed:
      Debug.Log("transaction failed");
      BFHelpers.HideSpinner();
      // The other branches don't call FinishTransaction here.
      UM_InAppService.Client.FinishTransaction(transaction);
      break;
    }
  }

  private void PrintTransactionInfo(UM_iTransaction transaction) {
    Debug.Log("transaction.Id: " + transaction.Id);
    Debug.Log("transaction.State: " + transaction.State);
    Debug.Log("transaction.ProductId: " + transaction.ProductId);
    Debug.Log("transaction.Timestamp: " + transaction.Timestamp);
  }

  private string GetPrice(string value) {
    // Drops the first character, so "$4.99" becomes "4.99"; the value must be non-empty.
    return value.Substring(1, value.Length - 1);
  }

  private void ValidatePurchase(UM_iTransaction transaction) {
    var product = UM_InAppService.Client.GetProductById(transaction.ProductId);
    // The stripped price is only logged; validation gets the product itself.
    string localizedPrice = GetPrice(product.Price);
    CrashlyticsLogger.Log($"{product.Price} {localizedPrice}");
    CShop.Instance.ValidateGooglePlayPurchase(transaction, product);
  }

  private void SimulateValidation(UM_iTransaction transaction) {
    List<MCounter> counters = new List<MCounter>();
    MCounter spenderCounter = new MCounter {
        Type = "spender",
        Amount = "true"
    };
    counters.Add(spenderCounter);

    List<string> priceList = new List<string>();
    // The counter holds up to three comma-separated prices, and the oldest is dropped when it is
    // full so the new price keeps the window at three.
    string last3IapCounter = PFPlayerData.GetCounter("last_three_iaps_array");
    if (!string.IsNullOrEmpty(last3IapCounter)) {
      char[] delimiters = {','};
      string[] splitString = last3IapCounter.Split(delimiters);
      priceList = splitString.ToList();
    }

    if (priceList != null && priceList.Count == 3) {
      priceList.RemoveAt(0);
    }

    var product = UM_InAppService.Client.GetProductById(transaction.ProductId);
    // Takes the text before the first space, so "2.99 USD" gives "2.99".
    string[] productInfo = product.Price.Split(' ');
    Debug.Log($"{product.Price} {productInfo[0]}");
    priceList.Add(productInfo[0]);
    last3IapCounter = string.Empty;

    float totalAmount = 0;
    for (int i = 0; i < priceList.Count; i++) {
      last3IapCounter += priceList[i];
      if (i < priceList.Count - 1) {
        last3IapCounter += ",";
      }

      totalAmount += float.Parse(priceList[i]);
    }

    // Example: "1.99,4.99,9.99" plus 2.99 becomes "4.99,9.99,2.99", with an average of 5.99 stored
    // as last_three_iaps.
    totalAmount = totalAmount / priceList.Count;
    var last3Iap = new MCounter {
        Type = "last_three_iaps",
        Amount = totalAmount.ToString()
    };
    counters.Add(last3Iap);

    var counter = new MCounter {
        Type = "last_three_iaps_array",
        Amount = last3IapCounter
    };
    counters.Add(counter);

    var offerIap = COfferManager.GetCatalogItem(transaction.ProductId);
    // A catalog offer item counts one more purchase of the current offer and gets its reward from
    // the server; its counters are saved only after the server completes the purchase.
    if (offerIap != null) {
      var currentOffer = COfferManager.GetCurrentOffer();
      counter = new MCounter {
          Type = currentOffer.Id,
          Amount = "1",
          ShouldAdd = true
      };
      counters.Add(counter);
      MRewardRequest rewardRequest = JsonWrapper.DeserializeObject<MRewardRequest>(offerIap.CustomData);
      SPlayfab.CompleteOfferPurchase(rewardRequest, counters, (rewardResultData) => {
        PFPlayerData.SetCounters(counters, true);
        var r = JsonWrapper.DeserializeObject<MRewardResult>(rewardResultData.Data);
        SPlayfab.AddRewardLocal(r);
        CShop.Instance.BoughtIAP(offerIap.ItemId, r, offerIap.ItemClass);
      }, (error) => { });
    }
    else {
      // Plain purchases save the counters right away, then grant the catalog item and apply the
      // reward read from its CustomData.
      PFPlayerData.SetCounters(counters, false);
      var iap = CShop.Instance.GetIAPCatalogItem(transaction.ProductId);
      if (iap != null) {
        SPlayfab.GrantItem(iap.ItemId, string.Empty, string.Empty, "Shop", (result) => {
          MShopItem storeCatalogItem = JsonWrapper.DeserializeObject<MShopItem>(iap.CustomData);
          SPlayfab.AddRewardLocal(storeCatalogItem.Reward);
          CShop.Instance.BoughtIAP(iap.ItemId, storeCatalogItem.Reward, iap.ItemClass);
        }, (error) => { Debug.Log($"error: {error}"); });
      }
    }
  }
}
