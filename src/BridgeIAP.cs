using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store-neutral purchase bridge. IAPStoreManager.SetUpDeployStore picks the implementation for the
/// store the build is deployed to.
/// </summary>
public abstract class BridgeIAP
{
	public abstract void Init(GameObject gameObject);

	public abstract void RequestProductData(string[] storeProductsIds, Action<List<Prime31.IAPProduct>> completionHandler);

	public abstract void SendProductsForValidation(Action<InAppTransaction, string> purchaseValidationHandler);

	public abstract void PurchaseConsumableProduct(string productId, Action<bool, string, InAppTransaction> completionHandler);

	public abstract void PuchaseFinishedEvent();

	public abstract void ConsumePurchase(InAppTransaction transaction);
}
