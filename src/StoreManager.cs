using System;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases of the chapters through the platform store. A chapter counts as bought only
/// while the store holds its receipt.
/// </summary>
public class StoreManager : BaseManager<StoreManager>
{
    /// <summary>
    /// Chapter n is sold as this prefix plus n, as AndroidDLCStrategy builds it.
    /// </summary>
    const string ChapterProductPrefix = "com.evtanor.onedayinlondon.chapter";

    public static bool HasReceipt(int chapter)
    {
        return BillingStore.HasReceipt(ChapterProductPrefix + chapter);
    }

    /// <summary>
    /// Asks the store to buy the product; onPaid runs only when the store reports it paid.
    /// </summary>
    public void Purchase(string productId, Action onPaid)
    {
        BillingStore.Purchase(productId, paid =>
        {
            if (paid)
            {
                onPaid();
            }
        });
    }
}
