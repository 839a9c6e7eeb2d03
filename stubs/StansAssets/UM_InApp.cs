// Stand-in for Stan's Assets Ultimate Mobile in-app purchases (SA.CrossPlatform.InApp) and the Android
// billing inventory it fills (SA.Android.Vending.Billing). The store here answers UNPAID: every
// payment ends, on a following frame, as a failed transaction. Only tests may set TestPaidForTests.
using System;
using System.Collections.Generic;
using SA.Android.Vending.Billing;
using SA.Foundation.Templates;
using UnityEngine;

namespace SA.CrossPlatform.InApp
{
    public enum UM_TransactionState
    {
        Purchased,
        Failed,
        Restored,
        Deferred
    }

    public interface UM_iProduct
    {
        string Id { get; }
        string Price { get; }
    }

    public interface UM_iTransaction
    {
        string Id { get; }
        string ProductId { get; }
        UM_TransactionState State { get; }
        DateTime Timestamp { get; }
    }

    public interface UM_iTransactionObserver
    {
        void OnTransactionUpdated(UM_iTransaction transaction);
        void OnRestoreTransactionsComplete(SA_Result result);
    }

    public class UM_Product : UM_iProduct
    {
        public string Id { get; set; }
        public string Price { get; set; }
    }

    public class UM_Transaction : UM_iTransaction
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public UM_TransactionState State { get; set; }
        public DateTime Timestamp { get; set; }
        /// <summary>Set once the game calls FinishTransaction for it.</summary>
        public bool Finished { get; set; }
    }

    public static class UM_InAppService
    {
        /// <summary>
        /// SET ONLY BY TESTS. False (the default) means the store answers unpaid: every payment fails.
        /// True lets a payment for a product added with RegisterProduct end as Purchased. Nothing in
        /// src, stubs or host sets it.
        /// </summary>
        public static bool TestPaidForTests;

        private static UM_InAppClient s_Client;

        public static UM_InAppClient Client => s_Client ?? (s_Client = new UM_InAppClient());

        /// <summary>Adds a product to the store's product list (as the store console would), e.g. ("pack_1", "$1.99").</summary>
        public static void RegisterProduct(string id, string price)
        {
            Client.Products[id] = new UM_Product { Id = id, Price = price };
        }
    }

    /// <summary>The store connection: records every payment asked and its transaction.</summary>
    public class UM_InAppClient
    {
        private UM_iTransactionObserver m_Observer;

        internal readonly Dictionary<string, UM_Product> Products = new Dictionary<string, UM_Product>();

        /// <summary>Every transaction the store produced, oldest first.</summary>
        public readonly List<UM_Transaction> Transactions = new List<UM_Transaction>();

        public void Connect(Action<SA_Result> callback)
        {
            EngineLoop.Post(() => callback(new SA_Result()));
        }

        public void SetTransactionObserver(UM_iTransactionObserver observer)
        {
            m_Observer = observer;
        }

        public UM_iProduct GetProductById(string productId)
        {
            return Products.TryGetValue(productId, out var product) ? product : null;
        }

        public void AddPayment(string productId)
        {
            var transaction = new UM_Transaction
            {
                Id = "GPA." + (Transactions.Count + 1).ToString("D4"),
                ProductId = productId,
                Timestamp = DateTime.UtcNow,
                State = UM_TransactionState.Failed
            };
            // Unpaid (the default), or a product the store doesn't sell: the transaction stays Failed.
            if (UM_InAppService.TestPaidForTests && Products.ContainsKey(productId))
            {
                transaction.State = UM_TransactionState.Purchased;
                AN_Billing.Inventory.Add(transaction);
            }
            Transactions.Add(transaction);
            EngineLoop.Post(() => m_Observer?.OnTransactionUpdated(transaction));
        }

        public void FinishTransaction(UM_iTransaction transaction)
        {
            if (transaction is UM_Transaction t) t.Finished = true;
        }
    }
}

namespace SA.Android.Vending.Billing
{
    public class AN_Purchase
    {
        public string ProductId { get; set; }
        public string OriginalJson { get; set; }
        public string Signature { get; set; }
    }

    public class AN_Inventory
    {
        private readonly List<AN_Purchase> m_Purchases = new List<AN_Purchase>();

        internal void Add(SA.CrossPlatform.InApp.UM_Transaction transaction)
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                orderId = transaction.Id,
                productId = transaction.ProductId,
                purchaseTime = new DateTimeOffset(transaction.Timestamp).ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = Guid.NewGuid().ToString("N")
            });
            m_Purchases.Add(new AN_Purchase
            {
                ProductId = transaction.ProductId,
                OriginalJson = json,
                Signature = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(json)))
            });
        }

        /// <summary>Whether this receipt is one the store recorded for a paid purchase.</summary>
        internal bool IsPaid(string json, string signature)
        {
            return m_Purchases.Exists(p => p.OriginalJson == json && p.Signature == signature);
        }

        public AN_Purchase GetPurchaseByProductId(string productId)
        {
            return m_Purchases.FindLast(p => p.ProductId == productId);
        }
    }

    public static class AN_Billing
    {
        public static AN_Inventory Inventory { get; } = new AN_Inventory();
    }
}
