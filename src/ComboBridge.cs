/*
 * Wraps the Prime31 IAP and GoogleIAB calls behind the BridgeIAP interface that IAPStoreManager
 * uses for all store work. Init must run first, with the active key from IAPSettings. After that,
 * product queries, purchases, consumption and service unbinding each go straight to the plugin.
 * SendProductsForValidation hands each purchase the store still lists back to the caller, paired
 * with the backend id of the matching game store item.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class ComboBridge : BridgeIAP
{
    public ComboBridge()
    {
        
    }

    /// <summary>
    /// The GameObject argument is ignored, and the plugin is set up only from the key held in
    /// IAPSettings.
    /// </summary>
    public override void Init(GameObject notUsed)
    {
        string key = IAPSettings.Instance.IAPActiveKey;

        Debug.Log("iap>>init> --------");

        IAP.init(key);

        Debug.Log("iap>>initOK>");
    }

    public override void RequestProductData(string[] storeProductsIds, Action<List<Prime31.IAPProduct>> completionHandler)
    {
        Debug.Log("iap>>rpd>");
        // The same id array is passed for both id arguments, and completionHandler goes to the
        // plugin unchanged.
        IAP.requestProductData(storeProductsIds, storeProductsIds, completionHandler);
        Debug.Log("iap>>rpdOK>");
    }

    public override void SendProductsForValidation(Action<InAppTransaction, string> purchaseValidationHandler)
    {
        Debug.Log("iap>>vp> validating transactions that are purchased but not consumed; this list of unprocessed transactions, come from play store");

        Debug.Log("iap>>vp> no of already purchased transactions: " + (IAP.androidPurchasedItems as List<GooglePurchase>).Count);
        foreach (GooglePurchase item in (IAP.androidPurchasedItems as List<GooglePurchase>))
        {
            InAppTransaction iapTransaction = new InAppTransaction(item);

            // The store purchase is matched to the game's item by store product id, because the
            // validator needs the backend id rather than the store id.
            IAPStoreProduct article = Game.Instance.InAppPurchaseStoreItems.Find(x => x.ProductId == iapTransaction.Transaction.productId);
            purchaseValidationHandler(iapTransaction, article.ProductBackEndId);
        }
    }

    public override void PurchaseConsumableProduct(string productId, Action<bool, string, InAppTransaction> completionHandler)
    {
        Debug.Log("iap>>purchase consumable>");
        IAP.purchaseNonconsumableProduct(productId, completionHandler);
        Debug.Log("iap>>purchase consumable> | finished");
    }

    /// <summary>
    /// Called after every purchase that finishes, whether it succeeds or fails, and it unbinds the
    /// Google billing service.
    /// </summary>
    public override void PuchaseFinishedEvent()
    {
        GoogleIAB.unbindService();
        Debug.Log("iap>>purchase finished>");
    }

    public override void ConsumePurchase(InAppTransaction transaction)
    {
        Debug.Log("iap>>consume>");
        // Consumption goes by product id alone, so the caller must pass a transaction whose
        // GooglePurchase has productId set.
        GoogleIAB.consumeProduct(transaction.Transaction.productId);
    }
}
