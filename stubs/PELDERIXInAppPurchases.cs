// Stand-in for the billing service: it answers every purchase unpaid.
using UnityEngine;

public interface IGSSInAppPurchases
{
    void PurchaseSuccessful(string sku);
    void PurchaseCanceled(string sku);
}

public static class PELDERIXInAppPurchases
{
    public static void PurchaseItem(string sku, IGSSInAppPurchases listener)
    {
        Debug.Log("Billing " + sku + ": unpaid");
        listener.PurchaseCanceled(sku);
    }
}
