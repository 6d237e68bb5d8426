// Stand-in for the billing service under StoreManager (Unity IAP): no store is connected, so
// nothing is paid; only a test's own RecordPurchase call puts a receipt on record.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store's receipts by product id.
    /// </summary>
    public static class BillingStore
    {
        private static readonly HashSet<string> _receipts = new HashSet<string>();

        public static bool HasReceipt(string productId)
        {
            return _receipts.Contains(productId);
        }

        /// <summary>
        /// Asks to buy the product; onResult gets at once whether it is paid (unpaid unless a
        /// test recorded the purchase).
        /// </summary>
        public static void Purchase(string productId, Action<bool> onResult)
        {
            Debug.Log("Store: purchase " + productId + (HasReceipt(productId) ? " paid" : " not paid"));
            onResult(HasReceipt(productId));
        }

        /// <summary>
        /// For tests: the player has paid for the product.
        /// </summary>
        public static void RecordPurchase(string productId)
        {
            _receipts.Add(productId);
        }

        /// <summary>
        /// For tests: forgets every receipt.
        /// </summary>
        public static void Clear()
        {
            _receipts.Clear();
        }
    }
}
