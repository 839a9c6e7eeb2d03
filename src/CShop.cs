/*
 * Connects the cross-platform in-app purchase client once localization has initialized, starts
 * purchases and validates Google Play receipts with PlayFab. After a successful validation it
 * updates spending counters, then either completes an offer purchase through SPlayfab or grants a
 * shop item's reward read from its catalog custom data. Listeners are told through the public
 * actions, which are raised only when they have subscribers. The transaction is finished whether
 * validation succeeds or fails. InitShopController must supply the catalog before
 * GetIAPCatalogItem can find shop items.
 */
using System.Collections.Generic;
using System.Globalization;
using Midelio;
using SA.Android.Vending.Billing;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Linq;
using System;

public class CShop : Singleton<CShop>
{
    // success  event
	public Action<string, MRewardResult, string> OnBoughtIAP;

    /// <summary>
    /// Raised with the catalog item and the validation request in both the offer branch and the
    /// generic shop-item branch.
    /// </summary>
    public Action<CatalogItem, ValidateGooglePlayPurchaseRequest> OnBoughtIAP_Google;
    public Action<CatalogItem, ValidateIOSReceiptRequest> OnBoughtIAP_IOS;
    

    /// <summary>
    /// Null until InitShopController is called; GetShopItems returns this list itself.
    /// </summary>
    private List<CatalogItem> _shopItems;

    public void BoughtIAP(string id, MRewardResult reward, string origin)
    {
        if (OnBoughtIAP != null)
            OnBoughtIAP(id, reward, origin);
    }

    public void BoughtIAP_Google(CatalogItem item, ValidateGooglePlayPurchaseRequest request)
    {
        if (OnBoughtIAP_Google != null)
            OnBoughtIAP_Google(item, request);
    }

    public void BoughtIAP_IOS(CatalogItem item, ValidateIOSReceiptRequest request)
    {
        if (OnBoughtIAP_IOS != null)
            OnBoughtIAP_IOS(item, request);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means Connect runs on each localization init
    /// event only while the component is enabled.
    /// </summary>
    void OnEnable()
    {
        InitLocalization.OnLocalizationInited += Connect;
    }

    void OnDisable()
    {
        InitLocalization.OnLocalizationInited -= Connect;
    }


    private void Connect()
    {
        // The transaction observer is registered only after a successful connection; on failure
        // the error is logged and nothing else happens.
        SA.CrossPlatform.InApp.UM_InAppService.Client.Connect(delegate (SA.Foundation.Templates.SA_Result result)
        {
            if (result.IsSucceeded)
            {
                CShopObserver observer = new CShopObserver();
                SA.CrossPlatform.InApp.UM_InAppService.Client.SetTransactionObserver(observer);
            }
            else
            {
                UnityEngine.Debug.Log("Connection failed: " + result.Error.FullMessage);
            }
        });
    }

    public void PurchaseItem(string iapId)
    {
        // The spinner is hidden later, in the validation callbacks or in OnValidationError.
        Midelio.BFHelpers.ShowSpinner();
        SA.CrossPlatform.InApp.UM_InAppService.Client.AddPayment(iapId);
    }


    public void InitShopController(List<CatalogItem> shopItems)
    {
        _shopItems = shopItems;
    }

    public List<CatalogItem> GetShopItems()
    {
        return _shopItems;
    }

    public CatalogItem GetIAPCatalogItem(string id)
    {
        return _shopItems.Where(x => x.ItemId == id).FirstOrDefault();
    }

    public void ValidateGooglePlayPurchase(SA.CrossPlatform.InApp.UM_iTransaction transaction, SA.CrossPlatform.InApp.UM_iProduct product)
    {
        AN_Purchase googlePurchase = AN_Billing.Inventory.GetPurchaseByProductId(transaction.ProductId);
        CatalogItem catalogItem = PFGameData.GetItemFromCatalog("Shop", product.Id);
        uint priceInCents = catalogItem.VirtualCurrencyPrices["RM"];
        // The catalog price is held in cents under "RM"; for example, 499 becomes "4.99". The
        // invariant culture keeps a dot as the decimal separator whatever the device locale, which
        // matters because the string is parsed back the same way below.
        string price = ((float)priceInCents / 100).ToString(CultureInfo.InvariantCulture);
        
        ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest()
        {
            ReceiptJson = googlePurchase.OriginalJson,
            Signature = googlePurchase.Signature,
            CurrencyCode = "USD",
            PurchasePrice = priceInCents
        };

        PlayFabClientAPI.ValidateGooglePlayPurchase(request,
            googleResult =>
            {
                List<MCounter> counters = new List<MCounter>();
                MCounter spender = new MCounter
                {
                    Type = "spender",
                    Amount = "true"
                };
                counters.Add(spender);

                //LAST THREE IAPS
                List<string> lastThreeIAPs = new List<string>();
                // The counter holds up to three recent prices, oldest first and separated by
                // commas. Example: "0.99,4.99,9.99" plus a new 1.99 drops 0.99, leaving
                // "4.99,9.99,1.99", with an average of about 5.66.
                string counterStr = PFPlayerData.GetCounter("last_three_iaps_array");
                if (!string.IsNullOrEmpty(counterStr))
                {
                    char[] separator = new char[] { ',' };
                    string[] strlist = counterStr.Split(separator);
                    lastThreeIAPs = strlist.ToList();
                }
                

                if (lastThreeIAPs != null && lastThreeIAPs.Count == 3)
                {
                    lastThreeIAPs.RemoveAt(0);
                }
                lastThreeIAPs.Add(price);

                counterStr = string.Empty;
                float newLastThreeIAPs = 0;
                for (int i = 0; i < lastThreeIAPs.Count; i++)
                {
                    counterStr += lastThreeIAPs[i];
                    if (i < lastThreeIAPs.Count - 1)
                    {
                        counterStr += ","; 
                    }
                    newLastThreeIAPs += float.Parse(lastThreeIAPs[i], CultureInfo.InvariantCulture);
                }
                
                // The count is at least 1 because the current price was just added, so this
                // division always has a nonzero divisor.
                newLastThreeIAPs = newLastThreeIAPs / lastThreeIAPs.Count;

                MCounter LastThreeIAPs = new MCounter
                {
                    Type = "last_three_iaps",
                    Amount = newLastThreeIAPs.ToString()
                };
                
                MCounter LastThreeIAPsArray = new MCounter
                {
                    Type = "last_three_iaps_array",
                    Amount = counterStr
                };

                counters.Add(LastThreeIAPs);
                counters.Add(LastThreeIAPsArray);

                // Offer branch: the counters go to the server with CompleteOfferPurchase and are
                // saved locally (flag true) only on success. They include a counter keyed by the
                // current offer's Id that adds 1.
                CatalogItem offerIap = COfferManager.GetCatalogItem(product.Id);
                if (offerIap != null)
                {
                    BoughtIAP_Google(offerIap, request);
                    UnityEngine.Debug.Log("first event");

                    MOffer currentOffer = COfferManager.GetCurrentOffer();
                    if (currentOffer == null)
                    {
                        UnityEngine.Debug.Log("offer is null");
                    }

                    MCounter currentOfferCounter = new MCounter()
                    {
                        Type = currentOffer.Id,
                        Amount = "1",
                        ShouldAdd = true
                    };
                    counters.Add(currentOfferCounter);

                    UnityEngine.Debug.Log(offerIap.CustomData);
                    MRewardRequest reward = JsonWrapper.DeserializeObject<MRewardRequest>(offerIap.CustomData);

                    if (reward == null)
                    {
                        UnityEngine.Debug.Log("reward is null");
                    }

                    SPlayfab.CompleteOfferPurchase(reward, counters, onSuccess: (PFBaseResponse rewardResultData) => {
                        BFHelpers.HideSpinner();

                        PFPlayerData.SetCounters(counters, true);

                        MRewardResult reward_result = JsonWrapper.DeserializeObject<MRewardResult>(rewardResultData.Data);
                        SPlayfab.AddRewardLocal(reward_result);

                        Singleton<CShop>.Instance.BoughtIAP(offerIap.ItemId, reward_result, offerIap.ItemClass);
                    }, onFail: (string error)=>{});

                } else
                {
                    // Generic branch: the counters are saved immediately with the flag false.
                    PFPlayerData.SetCounters(counters, false);

                    // event generico
                    CatalogItem shopItem = Singleton<CShop>.Instance.GetIAPCatalogItem(transaction.ProductId);
                    // If the product is not in the shop list, no reward is granted here, but the
                    // transaction is still finished below.
                    if (shopItem != null)
                    {
                        BFHelpers.HideSpinner();

                        Singleton<CShop>.Instance.BoughtIAP_Google(shopItem, request);
                        MShopItem mItem = JsonWrapper.DeserializeObject<MShopItem>(shopItem.CustomData);
                        Singleton<CShop>.Instance.BoughtIAP(shopItem.ItemId, mItem.Reward, shopItem.ItemClass);
                        SPlayfab.AddRewardLocal(mItem.Reward);
                    }
                }
                //success
                SA.CrossPlatform.InApp.UM_InAppService.Client.FinishTransaction(transaction);
            },
            error =>
            {
                //failed
                SA.CrossPlatform.InApp.UM_InAppService.Client.FinishTransaction(transaction);
                // Runs after the transaction is finished, so a failed validation does not leave it
                // pending.
                OnValidationError(error);
            }
        );
    }



    /// <summary>
    /// Hides the spinner shown by PurchaseItem and logs PlayFab's error message.
    /// </summary>
    void OnValidationError(PlayFabError error)
    {
        UnityEngine.Debug.Log("validation failed");
        Midelio.BFHelpers.HideSpinner();
        UnityEngine.Debug.LogWarning("Error validating receipt: " + error.ErrorMessage);
    }
}
